// Stand-in of the Unity engine's built-in components that draw, play or simulate: they keep the
// values the scripts set and draw or play nothing. Sprites and clips are blank placeholders;
// cameras and textures keep their sizes, and a released temporary texture is handed out again;
// an Animator's state has length 0; a Rigidbody keeps the force it is given. BoxCollider gives
// the box that EngineLoop tests for trigger contacts.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Sprite : Object
    {
        internal Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // Texture, rect and pivot are ignored, where Unity builds the sprite from that part of
            // the texture.
            return new Sprite { name = "Generated" };
        }
    }

    public enum TextureFormat { ARGB32 = 5 }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Copies no pixels, where Unity reads them from the active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }
    }

    public class RenderTexture : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }

        public static RenderTexture active { get; set; }

        // Temporary textures given back, which GetTemporary hands out again for the same size.
        static readonly List<RenderTexture> released = new List<RenderTexture>();

        /// <summary>
        /// Reuse matches width and height only; depth and format are ignored.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            RenderTexture reused = released.Find(r => r.width == width && r.height == height);
            if (reused == null) return new RenderTexture { width = width, height = height };
            released.Remove(reused);
            return reused;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !released.Contains(temp)) released.Add(temp);
        }
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public float orthographicSize = 5f;

        /// <summary>Nothing is drawn.</summary>
        public void Render() { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
        internal AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, where Unity clears it when a clip that does not loop
        /// ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }

        public void Stop() { isPlaying = false; }
    }

    public struct AnimatorStateInfo
    {
        public float length;
        public float normalizedTime;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;

        /// <summary>
        /// Always gives length 0 and time 0, where Unity gives the state that is playing.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }

    public class ParticleSystem : Component { }

    public enum ForceMode { Impulse = 1 }

    public class Rigidbody : Component
    {
        /// <summary>The sum of the forces given to it.</summary>
        public Vector3 force;

        /// <summary>
        /// The force mode is ignored and the body does not move, where Unity changes its velocity.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) { this.force += force; }
    }

    public class Canvas : Behaviour { }

    public class Collider : Component
    {
        static int lastId;
        internal readonly int id = ++lastId;
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal Bounds WorldBounds()
        {
            // Rotation is not applied, where Unity's bounds enclose the rotated box.
            Vector3 s = transform.lossyScale;
            Vector3 c = transform.position + Vector3.Scale(s, center);
            Vector3 z = Vector3.Scale(s, size);
            return new Bounds(c, new Vector3(Math.Abs(z.x), Math.Abs(z.y), Math.Abs(z.z)));
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A handler bound in a layout: a method of a component, with an optional argument.</summary>
    public abstract class UnityEventBase
    {
        internal readonly List<(Object target, string method, object argument)> persistent = new List<(Object, string, object)>();

        internal void AddPersistentListener(Object target, string method, object argument)
        {
            persistent.Add((target, method, argument));
        }

        protected void InvokePersistent(object[] dynamicArgs)
        {
            foreach (var (target, method, argument) in persistent.ToArray())
            {
                if (target == null) continue;
                foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (m.Name != method) continue;
                    int n = m.GetParameters().Length;
                    object[] args = argument != null ? new[] { Convert.ChangeType(argument, m.GetParameters()[0].ParameterType) } : n == 0 ? null : dynamicArgs;
                    if ((args?.Length ?? 0) != n) continue;
                    try { m.Invoke(target, args); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    break;
                }
            }
        }

        internal UnityEventBase Copy(Dictionary<Object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var (target, method, argument) in persistent)
                copy.persistent.Add((map.TryGetValue(target, out Object t) ? t : target, method, argument));
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void Invoke() { InvokePersistent(null); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) { InvokePersistent(new object[] { arg0 }); }
    }
}
