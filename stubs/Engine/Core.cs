// Stand-in of the Unity engine's services: Time, Input, Screen, Application, SystemInfo, Debug,
// Resources (read from the game's src/Resources, copied beside the program), TextAsset,
// PlayerPrefs (kept in a file under persistentDataPath), SceneManager, and the Android bridge,
// which throws as it does off Android.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static bool inFixedStep;
        static float frameDelta;
        static float frameTime;

        public static float fixedDeltaTime { get { return EngineLoop.FixedStep; } }
        public static float fixedTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : frameDelta; }
            internal set { frameDelta = value; }
        }

        public static float time
        {
            get { return inFixedStep ? fixedTime : frameTime; }
            internal set { frameTime = value; }
        }
    }

    public enum KeyCode { Escape = 27, Mouse0 = 323 }

    public enum TouchPhase { Began = 0, Ended = 3 }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        static bool mouseHeld;
        static Vector3 mouse;
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly List<Touch> touches = new List<Touch>();

        public static Vector3 mousePosition { get { return mouse; } }

        /// <summary>
        /// A key other than Mouse0 counts as held only in the frame it is pressed, where Unity's
        /// GetKey stays true while it is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return key == KeyCode.Mouse0 ? mouseHeld : down.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static int touchCount { get { return touches.Count; } }

        public static Touch GetTouch(int index) { return touches[index]; }

        /// <summary>Host: the screen held (Mouse0) or let go, at a position in pixels.</summary>
        public static void SetMouse(bool held, Vector3 position) { mouseHeld = held; mouse = position; }

        /// <summary>Host: a key pressed during the next frame.</summary>
        public static void PressKey(KeyCode key) { down.Add(key); }

        /// <summary>Host: the touches of the next frame.</summary>
        public static void AddTouch(TouchPhase phase, Vector2 position) { touches.Add(new Touch { phase = phase, position = position }); }

        internal static void EndFrame() { down.Clear(); touches.Clear(); }
    }

    public static class Screen
    {
        public static int width = 540;
        public static int height = 960;
        public static bool fullScreen;
    }

    public enum RuntimePlatform { LinuxPlayer = 13, Android = 11 }

    public enum SystemLanguage { English = 10, Russian = 30 }

    public static class Application
    {
        /// <summary>The folder the saves go to; the host sets it from its setting.</summary>
        public static string persistentDataPath { get; set; } = Path.GetFullPath("data");

        /// <summary>
        /// A fixed version, where Unity returns the one set in the project.
        /// </summary>
        public static string version { get { return "1.0"; } }

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static SystemLanguage systemLanguage { get; set; } =
            System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru" ? SystemLanguage.Russian : SystemLanguage.English;

        public static event Action quitting;

        /// <summary>
        /// Runs the quitting handlers but does not end the program, unlike Unity's player.
        /// </summary>
        public static void Quit() { quitting?.Invoke(); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "stand-in-player-device"; } }
        public static string deviceModel { get { return "Stand-in player (" + RuntimeInformation.OSArchitecture + ")"; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        /// <summary>
        /// Gives 0 here and for graphicsMemorySize, where Unity reports the device's values.
        /// </summary>
        public static int processorFrequency { get { return 0; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static int graphicsMemorySize { get { return 0; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }

        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }

        public static void LogException(Exception exception)
        {
            EngineLoop.ErrorCount++;
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // The game's Resources folder, copied beside the program by the build.
        static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// Loads only prefabs, where Unity's Resources.Load returns an asset of any type at the
        /// path.
        /// </summary>
        public static Object Load(string path) { return Load<GameObject>(path); }

        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).Name + ":" + path;
            if (loaded.TryGetValue(key, out Object cached)) return (T)cached;
            Object asset = null;
            string file = Path.Combine(Folder, path + ".json");
            if (typeof(T) == typeof(TextAsset))
            {
                if (File.Exists(file)) asset = new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            }
            else if (typeof(T) == typeof(GameObject))
            {
                if (File.Exists(file)) asset = Layout.LoadPrefab(file);
            }
            else if (typeof(T) == typeof(Sprite) || typeof(T) == typeof(AudioClip))
            {
                // No art or sound ships: a blank placeholder named after the path's last part.
                if (!string.IsNullOrEmpty(path)) asset = (Object)Activator.CreateInstance(typeof(T), true);
                if (asset != null) asset.name = Path.GetFileName(path);
            }
            if (asset != null) loaded[key] = asset;
            // A sprite or clip is returned for any non-empty path, where Unity returns null when
            // no asset is there.
            return (T)asset;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static void SetString(string key, string value) { Values[key] = value; }

        public static string GetString(string key) { return Values.TryGetValue(key, out string v) ? v : ""; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void DeleteAll() { Values.Clear(); }

        /// <summary>
        /// The file is written only here; Unity also saves the preferences when the application
        /// quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className) { throw new Exception("AndroidJavaObject " + className + " is only on Android"); }

        public T GetStatic<T>(string fieldName) { throw new NotSupportedException(); }

        public T Call<T>(string methodName, params object[] args) { throw new NotSupportedException(); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads the scene after the current frame, as the engine does.</summary>
        public static void LoadScene(string sceneName) { EngineLoop.LoadScene(sceneName); }
    }
}
