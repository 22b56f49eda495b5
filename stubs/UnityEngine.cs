// Stand-in for the Unity engine (values, math, rendering, physics, audio, animation, data, input), written for this
// project from the game's calls. It is not the Unity engine itself: components hold their values, nothing is drawn,
// simulated or heard. The object model, loop and scenes are in UnityEngine.Objects.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }

        public float sqrMagnitude { get { return x * x + y * y; } }
        public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        /// <summary>Approximate: equal when the squared distance is below 1e-10.</summary>
        public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

        public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }

        public override bool Equals(object o) { return o is Vector2 v && x == v.x && y == v.y; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }

        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        /// <summary>Approximate: equal when the squared distance is below 1e-10.</summary>
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
        /// <summary>Moves at most maxDistanceDelta; returns exactly target once it is within reach.</summary>
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            float m = d.magnitude;
            return m <= maxDistanceDelta || m == 0f ? target : current + d / m * maxDistanceDelta;
        }

        public override bool Equals(object o) { return o is Vector3 v && x == v.x && y == v.y && z == v.z; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); } }

        /// <summary>Approximate, like Vector3.</summary>
        public static bool operator ==(Color x, Color y)
        {
            float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
            return dr * dr + dg * dg + db * db + da * da < 1e-10f;
        }
        public static bool operator !=(Color x, Color y) { return !(x == y); }
        public override bool Equals(object o) { return o is Color c && r == c.r && g == c.g && b == c.b && a == c.a; }
        public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    }

    /// <summary>An axis-aligned box.</summary>
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
    }

    public static class Random
    {
        private static System.Random sRng = new System.Random();
        /// <summary>0 to 1, both included.</summary>
        public static float value { get { return (float)(sRng.Next(0x1000001) / (double)0x1000000); } }
        /// <summary>min to max, both included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }
        /// <summary>min included, max excluded (min when they are equal).</summary>
        public static int Range(int min, int max)
        {
            if (min > max) { int t = min; min = max; max = t; }
            return min == max ? min : sRng.Next(min, max);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
    }

    public static class Application
    {
        private static string sDataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
        /// <summary>The folder PlayerPrefs lives in; the host may point it elsewhere.</summary>
        public static string persistentDataPath { get { return sDataPath; } set { sDataPath = value; } }
        /// <summary>Stand-in only: set by Quit().</summary>
        public static bool quitRequested;
        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Quit only sets quitRequested here and the process keeps running, unlike Unity's built
        /// player, which shuts down.
        /// </summary>
        public static void Quit() { quitRequested = true; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public enum KeyCode { Escape = 27, A = 97 }

    /// <summary>Keys pressed this frame and axes as the host sets them (no device is read).</summary>
    public static class Input
    {
        static readonly Dictionary<KeyCode, int> sPressedUntil = new Dictionary<KeyCode, int>();
        static readonly Dictionary<string, float> sAxes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key) { return sPressedUntil.ContainsKey(key); }
        /// <summary>
        /// An axis that was never set gives 0 in this stub, unlike Unity, which throws an
        /// ArgumentException for an axis that is not set up in the Input Manager.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return sAxes.TryGetValue(axisName, out float v) ? v : 0f; }

        /// <summary>Stand-in only: GetKeyDown(key) is true until the end of the next frame.</summary>
        public static void PressKey(KeyCode key) { sPressedUntil[key] = Time.frameCount + 1; }
        /// <summary>Stand-in only: the axis holds this value until set again.</summary>
        public static void SetAxisRaw(string axisName, float value) { sAxes[axisName] = value; }

        internal static void Clear() { sPressedUntil.Clear(); sAxes.Clear(); }

        internal static void EndFrame()
        {
            foreach (KeyCode k in new List<KeyCode>(sPressedUntil.Keys))
                if (sPressedUntil[k] <= Time.frameCount) sPressedUntil.Remove(k);
        }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
        public override string ToString() { return text; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            mFloats = new Dictionary<string, float>(source.mFloats);
        }
        public void SetFloat(string name, float value) { mFloats[name] = value; }
        public float GetFloat(string name) { return mFloats.TryGetValue(name, out var v) ? v : 0f; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        /// <summary>
        /// The base bounds are a zero-size box at the transform's position in this stub, unlike
        /// Unity, which computes a renderer's bounds from its mesh or sprite.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }
        /// <summary>A unit square at the position, scaled by the lossy scale; empty without a sprite.</summary>
        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                // The box ignores the sprite's own size, pixels-per-unit and pivot, which Unity
                // uses for a SpriteRenderer's bounds.
                return new Bounds(transform.position, sprite ? new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) : Vector3.zero);
            }
        }
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class SkinnedMeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get; set; } = 16f / 9f;
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    /// <summary>Records whether it plays (with its children by default) and its collision planes.</summary>
    public class ParticleSystem : Component
    {
        private bool mPlaying;
        private readonly Dictionary<int, Transform> mPlanes = new Dictionary<int, Transform>();

        /// <summary>
        /// isPlaying stays true until Stop is called in this stub, unlike Unity, where a
        /// non-looping system stops playing once its duration has passed and its particles have
        /// died.
        /// </summary>
        public bool isPlaying { get { return mPlaying; } }
        public void Play(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.mPlaying = true; }
        public void Stop(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.mPlaying = false; }
        private ParticleSystem[] Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

        public CollisionModule collision { get { return new CollisionModule(this); } }

        public struct CollisionModule
        {
            private readonly ParticleSystem mSystem;
            internal CollisionModule(ParticleSystem system) { mSystem = system; }
            public void SetPlane(int index, Transform transform) { mSystem.mPlanes[index] = transform; }
        }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    /// <summary>Holds its values; forces change the velocities as one physics step would (nothing moves by itself).</summary>
    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; }
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool freezeRotation { get; set; }
        public bool simulated { get; set; } = true;

        private bool Moves { get { return simulated && bodyType == RigidbodyType2D.Dynamic; } }
        public void AddForce(Vector2 force)
        {
            if (Moves) velocity += force / mass * Time.fixedDeltaTime;
        }
        /// <summary>The moment of inertia is taken as the mass.</summary>
        public void AddTorque(float torque)
        {
            if (Moves && !freezeRotation) angularVelocity += torque / mass * (180f / (float)Math.PI) * Time.fixedDeltaTime;
        }
    }

    /// <summary>A 2D collider: its bounds follow the transform (no contacts are computed).</summary>
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        internal abstract Vector2 LocalExtents { get; }
        internal virtual Vector2 LocalCenter { get { return offset; } }
        public Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                var c = LocalCenter;
                var e = LocalExtents;
                return new Bounds(transform.position + new Vector3(c.x * s.x, c.y * s.y),
                    new Vector3(Math.Abs(e.x * s.x) * 2f, Math.Abs(e.y * s.y) * 2f));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        internal override Vector2 LocalExtents { get { return size * 0.5f; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Vector2 LocalExtents { get { return new Vector2(radius, radius); } }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
        private Vector2 Min { get { var m = points[0]; foreach (var p in points) m = new Vector2(Math.Min(m.x, p.x), Math.Min(m.y, p.y)); return m; } }
        private Vector2 Max { get { var m = points[0]; foreach (var p in points) m = new Vector2(Math.Max(m.x, p.x), Math.Max(m.y, p.y)); return m; } }
        internal override Vector2 LocalExtents { get { return (Max - Min) * 0.5f; } }
        internal override Vector2 LocalCenter { get { return offset + (Max + Min) * 0.5f; } }
    }

    /// <summary>What OnCollisionEnter2D receives; the host fills it in.</summary>
    public class Collision2D
    {
        public GameObject gameObject { get; set; }
    }

    public struct AnimatorStateInfo
    {
        private readonly string mName;
        internal AnimatorStateInfo(string name) { mName = name ?? ""; }
        /// <summary>Matches the short state name or "Layer.State".</summary>
        public bool IsName(string name)
        {
            string s = mName ?? "", shortName = s.Substring(s.LastIndexOf('.') + 1);
            return s.Length > 0 && (name == s || name == shortName || (s == shortName && name.EndsWith("." + shortName)));
        }
    }

    /// <summary>Records parameters, fired triggers and the last state played (no state machine runs).</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> mParameters = new Dictionary<string, object>();
        private string mState = "";
        /// <summary>Stand-in only: every trigger fired, in order.</summary>
        public List<string> triggers = new List<string>();
        public float speed { get; set; } = 1f;

        public void SetTrigger(string name) { mParameters[name] = true; triggers.Add(name); }
        public void SetBool(string name, bool value) { mParameters[name] = value; }
        public bool GetBool(string name) { return mParameters.TryGetValue(name, out var v) && v is bool b && b; }
        public void SetInteger(string name, int value) { mParameters[name] = value; }
        public int GetInteger(string name) { return mParameters.TryGetValue(name, out var v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { mParameters[name] = value; }
        public float GetFloat(string name) { return mParameters.TryGetValue(name, out var v) && v is float f ? f : 0f; }
        /// <summary>
        /// The layer and normalizedTime arguments are ignored, and the stored name counts as the
        /// current state at once, unlike Unity, which switches to the played state on the
        /// Animator's next update.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { mState = stateName; }
        /// <summary>
        /// The layerIndex argument is ignored in this stub: every layer reports the last state
        /// passed to Play.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(mState); }
    }

    /// <summary>Legacy animation: records the clip playing until stopped.</summary>
    public class Animation : Behaviour
    {
        private string mPlaying;
        public bool isPlaying { get { return mPlaying != null; } }
        public bool Play() { mPlaying = ""; return true; }
        /// <summary>
        /// Both Play overloads return true and record the name without checking it, unlike Unity,
        /// which returns false when there is no such clip or no default clip; isPlaying then stays
        /// true until Stop, whereas in Unity it turns false when a non-looping clip ends.
        /// </summary>
        public bool Play(string animation) { mPlaying = animation; return true; }
        public void Stop() { mPlaying = null; }
    }

    /// <summary>Records what it plays; the sound is not rendered, so a started clip plays until stopped.</summary>
    public class AudioSource : Behaviour
    {
        /// <summary>Stand-in only: clip names in the order played (Play, PlayOneShot).</summary>
        public static List<string> playLog = new List<string>();
        private bool mPlaying;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float time { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get { return mPlaying && isActiveAndEnabled; } }

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (!clip) return;
            mPlaying = true;
            playLog.Add(clip.name);
        }
        public void Stop() { mPlaying = false; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            // A null clip is skipped silently in this stub, unlike Unity, which logs an error when
            // PlayOneShot gets a null AudioClip; volumeScale is ignored because no sound is
            // produced.
            if (clip) playLog.Add(clip.name);
        }
    }

    public static class ScreenCapture
    {
        private static readonly byte[] sBlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");
        /// <summary>Writes a blank (transparent 1x1) placeholder PNG: nothing is rendered.</summary>
        public static void CaptureScreenshot(string filename, int superSize = 1) { File.WriteAllBytes(filename, sBlankPng); }
    }

    /// <summary>Assets under AppContext.BaseDirectory/Resources: text files become TextAssets, images blank Sprites and
    /// sounds AudioClips, each named after its file. Loading the same file again gives the same object.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();
        private static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (var f in Files(path, false))
            {
                var a = Asset(f);
                if (a != null && systemTypeInstance.IsInstanceOfType(a)) return a;
            }
            return null;
        }

        /// <summary>Every asset of type T in the folder (in file-name order), or at the path.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            foreach (var f in Files(path, true)) if (Asset(f) is T a) list.Add(a);
            return list.ToArray();
        }

        private static List<string> Files(string path, bool folder)
        {
            var full = Path.Combine(Root, path);
            var list = new List<string>();
            if (folder && Directory.Exists(full)) list.AddRange(Directory.GetFiles(full));
            else
            {
                var dir = Path.GetDirectoryName(full);
                if (Directory.Exists(dir))
                    foreach (var f in Directory.GetFiles(dir))
                        if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full)) list.Add(f);
            }
            list.Sort((a, b) => NaturalCompare(Path.GetFileName(a), Path.GetFileName(b)));
            return list;
        }

        /// <summary>Name order with digit runs compared as numbers ("Card_2" before "Card_10").</summary>
        private static int NaturalCompare(string a, string b)
        {
            int i = 0, j = 0;
            while (i < a.Length && j < b.Length)
            {
                if (char.IsDigit(a[i]) && char.IsDigit(b[j]))
                {
                    int si = i, sj = j;
                    while (i < a.Length && char.IsDigit(a[i])) i++;
                    while (j < b.Length && char.IsDigit(b[j])) j++;
                    string na = a.Substring(si, i - si).TrimStart('0'), nb = b.Substring(sj, j - sj).TrimStart('0');
                    int c = na.Length != nb.Length ? na.Length.CompareTo(nb.Length) : string.CompareOrdinal(na, nb);
                    if (c != 0) return c;
                }
                else
                {
                    int c = a[i].CompareTo(b[j]);
                    if (c != 0) return c;
                    i++; j++;
                }
            }
            return (a.Length - i).CompareTo(b.Length - j);
        }

        private static Object Asset(string file)
        {
            if (sCache.TryGetValue(file, out var cached)) return cached;
            Object a;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".xml": case ".txt": case ".json": case ".csv": case ".bytes": case ".html": case ".yaml":
                    a = new TextAsset(File.ReadAllText(file)); break;
                case ".png": case ".jpg": case ".jpeg": case ".psd": case ".tga": case ".gif": case ".bmp":
                    a = new Sprite(); break;
                case ".wav": case ".mp3": case ".ogg": case ".aif": case ".aiff":
                    a = new AudioClip(); break;
                default: return null;
            }
            a.name = Path.GetFileNameWithoutExtension(file);
            return sCache[file] = a;
        }
    }

    /// <summary>Keyed ints, floats and strings, written through to one file in Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        internal static string sLoadedFrom;
        private static readonly Dictionary<string, object> sValues = new Dictionary<string, object>();

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (sLoadedFrom == Application.persistentDataPath) return sValues;
                sValues.Clear();
                sLoadedFrom = Application.persistentDataPath;
                if (!File.Exists(FilePath)) return sValues;
                using (var doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                    foreach (var p in doc.RootElement.EnumerateObject())
                        foreach (var v in p.Value.EnumerateObject())
                            sValues[p.Name] = v.Name == "int" ? v.Value.GetInt32() : v.Name == "float" ? v.Value.GetSingle() : (object)v.Value.GetString();
                return sValues;
            }
        }

        private static T Get<T>(string key, T defaultValue) { return Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue; }
        private static void Set(string key, object value) { Values[key] = value; Save(); }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static void Save()
        {
            var values = Values;
            Directory.CreateDirectory(Application.persistentDataPath);
            using (var stream = File.Create(FilePath))
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                w.WriteStartObject();
                foreach (var p in values)
                {
                    w.WriteStartObject(p.Key);
                    if (p.Value is int i) w.WriteNumber("int", i);
                    else if (p.Value is float f) w.WriteNumber("float", f);
                    else w.WriteString("string", (string)p.Value);
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
        }
    }

    /// <summary>JSON of the serialisable fields (public, or [SerializeField]) in declaration order, base class first:
    /// numbers, bools, strings, enums (as numbers), arrays, List&lt;T&gt; and nested [Serializable] classes or structs.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) WriteObject(w, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>A new T (its default constructor runs) with the JSON's values written over its fields.</summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            using (var doc = JsonDocument.Parse(json))
                return (T)ReadValue(doc.RootElement, typeof(T), Activator.CreateInstance(typeof(T), true));
        }

        private static List<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(MonoBehaviour); t = t.BaseType) chain.Insert(0, t);
            var fields = new List<FieldInfo>();
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType, true))
                        fields.Add(f);
            return fields;
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1) return t.GetElementType();
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        private static bool Serializable(Type t, bool allowList)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            var e = ElementType(t);
            if (e != null) return allowList && Serializable(e, false);
            if (t.IsGenericType || t.IsAbstract || t.IsInterface) return false;
            return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (var f in Fields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, f.GetValue(obj));
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, Type t, object v)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsPrimitive || t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
            else if (ElementType(t) is Type e)
            {
                w.WriteStartArray();
                if (v != null) foreach (var x in (IEnumerable)v) WriteValue(w, e, x);
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? Activator.CreateInstance(t, true));
        }

        private static object ReadValue(JsonElement j, Type t, object current)
        {
            if (t == typeof(string)) return j.ValueKind == JsonValueKind.String ? j.GetString() : current;
            if (t == typeof(bool)) return j.ValueKind == JsonValueKind.True || j.ValueKind == JsonValueKind.False ? j.GetBoolean() : current;
            if (t.IsPrimitive || t.IsEnum)
            {
                if (j.ValueKind != JsonValueKind.Number) return current;
                if (t == typeof(float)) return j.GetSingle();
                if (t == typeof(double)) return j.GetDouble();
                long n = j.TryGetInt64(out var l) ? l : (long)j.GetDouble();
                return t.IsEnum ? Enum.ToObject(t, n) : Convert.ChangeType(n, t, CultureInfo.InvariantCulture);
            }
            var e = ElementType(t);
            if (e != null)
            {
                if (j.ValueKind != JsonValueKind.Array) return current;
                var items = new List<object>();
                foreach (var x in j.EnumerateArray()) items.Add(ReadValue(x, e, DefaultOf(e)));
                if (t.IsArray)
                {
                    var arr = Array.CreateInstance(e, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in items) list.Add(x);
                return list;
            }
            if (j.ValueKind != JsonValueKind.Object) return current;
            var obj = current ?? Activator.CreateInstance(t, true);
            foreach (var f in Fields(t))
                if (j.TryGetProperty(f.Name, out var v)) f.SetValue(obj, ReadValue(v, f.FieldType, f.GetValue(obj)));
            return obj;
        }

        private static object DefaultOf(Type t)
        {
            return t.IsValueType ? Activator.CreateInstance(t) : t == typeof(string) ? null : ElementType(t) != null ? null : Activator.CreateInstance(t, true);
        }
    }
}
