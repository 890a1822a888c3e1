// Stand-in of the Unity player, which is not rebuilt: it opens the game's first scene, builds each
// scene the scripts load from its layout in Scenes/, runs frames of 1/60 s, and feeds the game
// taps, holds, swipes and keys. It reads the screen back as text; what a disabled Canvas holds
// is not drawn, so it is neither read nor pressed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class StandInPlayer
{
    public const float FrameTime = 1f / 60f;

    public bool HasQuit { get; private set; }

    public readonly string DataFolder;

    /// <summary>The saves of the game go into dataFolder, so two runs on it continue one game.</summary>
    public StandInPlayer(string dataFolder)
    {
        DataFolder = Path.GetFullPath(dataFolder);
        Directory.CreateDirectory(DataFolder);
        // The game writes some saves beside the working directory, as a desktop player does.
        Directory.SetCurrentDirectory(DataFolder);
        Application.persistentDataPath = DataFolder;
        EngineLoop.SceneBuilder = BuildScene;
        Application.quitting += () => HasQuit = true;
        // The game's scripts must be loaded for the layouts to find their components.
        System.Reflection.Assembly.Load("Game");
    }

    static void BuildScene(string name)
    {
        string file = Path.Combine(AppContext.BaseDirectory, "Scenes", name + ".json");
        if (File.Exists(file)) Layout.LoadScene(file);
        else Console.WriteLine("Scene " + name + " has no layout in the stand-in player: it is empty.");
    }

    public void Start() { EngineLoop.OpenScene("MainMenu"); }

    /// <summary>Runs frames for the given seconds, or until the game quits.</summary>
    public void Wait(float seconds)
    {
        for (float t = 0; t < seconds - FrameTime / 2 && !HasQuit; t += FrameTime) EngineLoop.Frame(FrameTime);
    }

    /// <summary>
    /// The object at a path from a root of the scene; "Name[2]" is the third of siblings that
    /// share a name, as ReadScreen prints it.
    /// </summary>
    static GameObject Find(string path)
    {
        Transform current = null;
        foreach (string part in path.Split('/'))
        {
            int index = 0, open = part.LastIndexOf('[');
            string name = part;
            if (open > 0 && part.EndsWith("]") && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out index)) name = part.Substring(0, open);
            current = Siblings(current).Where(t => t.name == name).ElementAtOrDefault(index);
            if (current == null) return null;
        }
        return current == null ? null : current.gameObject;
    }

    /// <summary>The children of parent, or the scene's roots for none.</summary>
    static IEnumerable<Transform> Siblings(Transform parent)
    {
        return parent != null ? parent.Cast<Transform>() : EngineLoop.AllObjects().Where(go => go.transform.parent == null).Select(go => go.transform);
    }

    static string PathOf(GameObject go)
    {
        string path = "";
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            List<Transform> namesakes = Siblings(t.parent).Where(s => s.name == t.name).ToList();
            string part = namesakes.Count > 1 ? t.name + "[" + namesakes.IndexOf(t) + "]" : t.name;
            path = path.Length == 0 ? part : part + "/" + path;
        }
        return path;
    }

    /// <summary>Presses the Button, or flips the Toggle, at a path from a root of the scene.</summary>
    public string Click(string path)
    {
        // A frame first, as a tap lands inside a frame: a scene loaded by the last command has started.
        Wait(FrameTime);
        GameObject go = Find(path);
        if (go == null || !Shown(go)) return "no active object at " + path;
        Button button = go.GetComponent<Button>();
        Toggle toggle = go.GetComponent<Toggle>();
        if (button != null)
        {
            if (!button.interactable || !button.enabled) return path + " is not interactable";
            button.onClick.Invoke();
        }
        else if (toggle != null)
        {
            if (!toggle.interactable) return path + " is not interactable";
            if (!(toggle.isOn && toggle.group != null && !toggle.group.allowSwitchOff)) toggle.isOn = !toggle.isOn;
        }
        else return "no button or toggle at " + path;
        Wait(FrameTime);
        return null;
    }

    public string Type(string path, string text)
    {
        Wait(FrameTime);
        GameObject go = Find(path);
        InputField field = go != null && Shown(go) ? go.GetComponent<InputField>() : null;
        if (field == null) return "no input field at " + path;
        field.text = text;
        Wait(FrameTime);
        return null;
    }

    /// <summary>Holds the screen (Mouse0) on its left or right half.</summary>
    public void Hold(float seconds, bool left)
    {
        Input.SetMouse(true, new Vector3(Screen.width * (left ? 0.25f : 0.75f), Screen.height * 0.5f, 0));
        Wait(seconds);
        Input.SetMouse(false, Input.mousePosition);
        Wait(FrameTime);
    }

    /// <summary>A touch that starts low and ends high on the screen.</summary>
    public void Swipe()
    {
        Input.AddTouch(TouchPhase.Began, new Vector2(Screen.width / 2f, Screen.height * 0.2f));
        Wait(FrameTime);
        Input.AddTouch(TouchPhase.Ended, new Vector2(Screen.width / 2f, Screen.height * 0.8f));
        Wait(FrameTime);
    }

    public string Key(string name)
    {
        KeyCode key;
        if (!Enum.TryParse(name, out key)) return "no key " + name;
        Input.PressKey(key);
        Wait(FrameTime);
        return null;
    }

    /// <summary>The scene's name and each active Text, Button, Toggle, InputField and Slider.</summary>
    public string ReadScreen()
    {
        StringBuilder sb = new StringBuilder("Scene " + EngineLoop.ActiveScene + "\n");
        foreach (GameObject go in EngineLoop.AllObjects())
        {
            if (!Shown(go)) continue;
            string path = PathOf(go);
            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled) sb.Append("  " + path + ": \"" + text.text + "\"\n");
            Button button = go.GetComponent<Button>();
            if (button != null) sb.Append("  " + path + " [button" + (button.interactable && button.enabled ? "" : ", not interactable") + "]\n");
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null) sb.Append("  " + path + " [toggle " + (toggle.isOn ? "on" : "off") + "]\n");
            InputField field = go.GetComponent<InputField>();
            if (field != null) sb.Append("  " + path + " [input \"" + field.text + "\"]\n");
            Slider slider = go.GetComponent<Slider>();
            if (slider != null) sb.Append("  " + path + " [slider " + slider.value + "/" + slider.maxValue + "]\n");
        }
        return sb.ToString();
    }

    /// <summary>Active, and under no disabled Canvas.</summary>
    static bool Shown(GameObject go)
    {
        if (!go.activeInHierarchy) return false;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            Canvas canvas = t.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled) return false;
        }
        return true;
    }

    /// <summary>Runs one command line; gives what it prints, or null.</summary>
    public string Run(string line)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0 || parts[0].StartsWith("#")) return null;
        float seconds;
        switch (parts[0])
        {
            case "wait":
                if (parts.Length < 2 || !float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)) return "wait takes seconds";
                Wait(seconds);
                return null;
            case "click": return parts.Length < 2 ? "click takes a path" : Click(parts[1]);
            case "type": return parts.Length < 2 ? "type takes a path and a text" : Type(parts[1], parts.Length > 2 ? parts[2] : "");
            case "hold":
                if (parts.Length < 3 || !float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds) || (parts[2] != "left" && parts[2] != "right"))
                    return "hold takes seconds and left or right";
                Hold(seconds, parts[2] == "left");
                return null;
            case "swipe": Swipe(); return null;
            case "key": return parts.Length < 2 ? "key takes a name" : Key(parts[1]);
            case "screen": return ReadScreen();
            default: return "unknown command " + parts[0];
        }
    }

    /// <summary>Ends the run as the app quits: every object gets OnDisable and OnDestroy, then PlayerPrefs are saved.</summary>
    public void Stop()
    {
        EngineLoop.Reset();
        PlayerPrefs.Save();
    }
}
