// Stand-in for the Unity engine (object model, frame loop, coroutines, scenes, events, event system), written for
// this project from the game's calls. It is not the Unity engine itself: it does plainly what the scripts rely on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Base of everything the engine owns. A destroyed (or unloaded) object equals null and is false.</summary>
    public class Object
    {
        private string mName = "";
        internal bool mDestroyed;

        /// <summary>
        /// Members of a destroyed object stay usable here, and its name can still be read and set.
        /// Unity instead throws MissingReferenceException when engine members such as name,
        /// transform or gameObject are used on a destroyed object.
        /// </summary>
        public virtual string name { get { return mName; } set { mName = value; } }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && mDestroyed; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>First component of type T on an active GameObject (the component itself may be disabled).</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in GameObject.sAll)
                if (go.activeInHierarchy)
                    foreach (var c in go.mComponents) if (c is T t) return t;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in GameObject.sAll)
                if (go.activeInHierarchy)
                    foreach (var c in go.mComponents) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        /// <summary>Copies a GameObject (hierarchy, components and their fields) or a component's GameObject.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // The copy gets every field that the component's own classes declare, including
            // private fields that are not serialized. List fields and instances of [Serializable]
            // classes are shared between the copy and the original, while arrays are copied. Unity
            // clones through serialization instead, so fields that are not serialized start at
            // their defaults in the copy, and lists and serializable class instances become
            // separate copies.
            if (original is GameObject go) return EngineLoop.Clone(go) as T;
            if (original is Component c)
            {
                var copy = EngineLoop.Clone(c.gameObject);
                return copy.mComponents[c.gameObject.mComponents.IndexOf(c)] as T;
            }
            // For objects that are neither a GameObject nor a Component, this stub makes a shallow
            // member copy. Unity copies their serialized data instead.
            var o = (Object)original.MemberwiseClone();
            o.name = original.name + "(Clone)";
            return (T)o;
        }

        /// <summary>Moves the object's root into the scene that scene loads never unload.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object here moves its whole root hierarchy into the kept scene. Unity only
            // accepts root GameObjects, or components on them. For a child it logs a warning and
            // leaves the object where it was.
            if (go) go.transform.root.gameObject.mScene = SceneManager.sKeep;
        }
    }

    /// <summary>An entity in a scene: a name, an active flag, a Transform and components.</summary>
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> sAll = new List<GameObject>();
        internal readonly List<Component> mComponents = new List<Component>();
        internal SceneData mScene;
        internal bool mActiveSelf = true;

        public int layer { get; set; }
        public Transform transform { get; internal set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            mScene = SceneManager.NewObjectScene;
            sAll.Add(this);
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Attach(rect ? new RectTransform() : new Transform());
            if (components != null)
                foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal void Attach(Component c)
        {
            c.mGameObject = this;
            mComponents.Add(c);
            if (c is Transform t) transform = t;
            if (c is MonoBehaviour mb) EngineLoop.sBehaviours.Add(mb);
        }

        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return !mDestroyed && mActiveSelf && (transform.mParent == null || transform.mParent.gameObject.activeInHierarchy); }
        }
        public Scene scene { get { return new Scene(transform.root.gameObject.mScene); } }
        public GameObject gameObject { get { return this; } }

        /// <summary>Sets the active flag; behaviours below get Awake/OnEnable/OnDisable as their state changes.</summary>
        public void SetActive(bool value)
        {
            if (mActiveSelf == value) return;
            mActiveSelf = value;
            RefreshTree(transform);
        }

        internal static void RefreshTree(Transform t)
        {
            foreach (var c in t.gameObject.mComponents.ToArray()) if (c is MonoBehaviour mb) mb.Refresh();
            foreach (var child in t.mChildren.ToArray()) RefreshTree(child);
        }

        /// <summary>Adds the component (and the ones its [RequireComponent] names); a behaviour on an active object
        /// gets Awake and OnEnable now. Adding a RectTransform turns the Transform into one.</summary>
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.BecomeRect();
                return transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!r.m_Type0.IsAbstract && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is MonoBehaviour) FillSerialized(c, 0);
            Attach(c);
            if (c is MonoBehaviour mb) mb.Refresh();
            return c;
        }

        /// <summary>As the engine's serializer leaves a new script: serialized fields (public or [SerializeField])
        /// that are null get "" for strings, empty arrays and lists, and new instances of [Serializable]
        /// classes, array entries included.</summary>
        static void FillSerialized(object o, int depth)
        {
            if (depth > 6) return;
            foreach (var f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) || f.IsDefined(typeof(NonSerializedAttribute), true)) continue;
                Type t = f.FieldType; object v = f.GetValue(o);
                if (t == typeof(string)) { if (v == null) f.SetValue(o, ""); }
                else if (t.IsArray)
                {
                    var a = (Array)v ?? Array.CreateInstance(t.GetElementType(), 0);
                    f.SetValue(o, a);
                    if (IsSerializedClass(t.GetElementType()))
                        for (int i = 0; i < a.Length; i++) a.SetValue(NewOrFilled(a.GetValue(i), t.GetElementType(), depth), i);
                }
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) { if (v == null) f.SetValue(o, Activator.CreateInstance(t)); }
                else if (IsSerializedClass(t)) f.SetValue(o, NewOrFilled(v, t, depth));
            }
        }
        static bool IsSerializedClass(Type t)
        {
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t != typeof(string) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null;
        }
        static object NewOrFilled(object v, Type t, int depth)
        {
            v = v ?? Activator.CreateInstance(t);
            FillSerialized(v, depth + 1);
            return v;
        }

        public T GetComponent<T>()
        {
            foreach (var c in mComponents) if (c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in mComponents) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in mComponents) if (c is T t) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(transform, list, includeInactive, true);
            return list.Count > 0 ? list[0] : default(T);
        }
        /// <summary>Self first, then descendants depth-first in sibling order; active objects only unless asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(transform, list, includeInactive, false);
            return list.ToArray();
        }

        private static bool Collect<T>(Transform t, List<T> list, bool includeInactive, bool first)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return false;
            foreach (var c in t.gameObject.mComponents)
                if (c is T x) { list.Add(x); if (first) return true; }
            foreach (var child in t.mChildren) if (Collect(child, list, includeInactive, first)) return true;
            return false;
        }

        /// <summary>Active object by name, or by a path matched against the end of its hierarchy path ("/A/B" from a root).</summary>
        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            int start = rooted ? 1 : 0;
            foreach (var go in sAll)
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                var t = go.transform;
                int i = parts.Length - 2;
                for (; i >= start; i--)
                {
                    t = t.mParent;
                    if (t == null || t.name != parts[i]) break;
                }
                if (i < start && (!rooted || t.mParent == null)) return go;
            }
            return null;
        }

        /// <summary>Calls the named method (private ones too) on every MonoBehaviour of this object, now.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool found = false;
            foreach (var c in mComponents.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                var m = EngineLoop.FindMethod(mb.GetType(), methodName, value, true);
                if (m == null) continue;
                found = true;
                EngineLoop.Call(m, mb, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    /// <summary>Something attached to a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.transform; } }
        public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, object value = null) { mGameObject.SendMessage(methodName, value); }
    }

    /// <summary>Position, rotation and scale in a parent/child hierarchy. Enumerating it visits the direct children.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform mParent;
        internal List<Transform> mChildren = new List<Transform>();
        internal Vector3 mLocalPosition, mLocalScale = Vector3.one, mLocalEuler;

        public Transform parent { get { return mParent; } set { SetParent(value); } }
        public Transform root { get { var t = this; while (t.mParent != null) t = t.mParent; return t; } }
        public Transform GetChild(int index) { return mChildren[index]; }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < mChildren.Count; i++) yield return mChildren[i];
        }

        private List<GameObject> Siblings()
        {
            var scene = gameObject.mScene;
            return GameObject.sAll.FindAll(g => g.transform.mParent == null && g.mScene == scene);
        }
        public int GetSiblingIndex() { return mParent != null ? mParent.mChildren.IndexOf(this) : Siblings().IndexOf(gameObject); }
        public void SetAsLastSibling()
        {
            if (mParent != null) { mParent.mChildren.Remove(this); mParent.mChildren.Add(this); }
            else { GameObject.sAll.Remove(gameObject); GameObject.sAll.Add(gameObject); }
        }

        /// <summary>Child by name or relative path ("a/b/c"); inactive children are found too. Null when missing.</summary>
        public Transform Find(string path) { return Find(path.Split('/'), 0); }
        private Transform Find(string[] parts, int i)
        {
            foreach (var c in mChildren)
            {
                if (c.name != parts[i]) continue;
                if (i == parts.Length - 1) return c;
                var r = c.Find(parts, i + 1);
                if (r != null) return r;
            }
            return null;
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        /// <summary>Reparents; by default the world position, rotation and scale are kept.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, mParent)) return;
            Vector3 wp = position, we = eulerAngles, ws = lossyScale;
            if (p == null) gameObject.mScene = root.gameObject.mScene;
            mParent?.mChildren.Remove(this);
            mParent = p;
            p?.mChildren.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                mLocalEuler = p == null ? we : we - p.eulerAngles;
                mLocalScale = p == null ? ws : Div(ws, p.lossyScale);
            }
            GameObject.RefreshTree(this);
        }

        private static float D(float a, float b) { return b == 0f ? 0f : a / b; }
        private static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(D(a.x, b.x), D(a.y, b.y), D(a.z, b.z)); }
        private static Vector3 RotZ(Vector3 v, float degrees)
        {
            if (degrees == 0f) return v;
            double r = degrees * Math.PI / 180.0, c = Math.Cos(r), s = Math.Sin(r);
            return new Vector3((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
        }

        /// <summary>Local point to world point (scale, then the z rotation, then the position, up the parent chain).</summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            // Only the z angle turns points here, and the x and y angles are ignored. Unity
            // applies the full rotation. For example, an object turned 90 degrees about y still
            // maps local (1,0,0) to the world x axis here.
            var q = mLocalPosition + RotZ(Vector3.Scale(mLocalScale, p), mLocalEuler.z);
            return mParent == null ? q : mParent.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            var q = mParent == null ? w : mParent.InverseTransformPoint(w);
            return Div(RotZ(q - mLocalPosition, -mLocalEuler.z), mLocalScale);
        }

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
        public Vector3 lossyScale { get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }
        public Vector3 localEulerAngles { get { return mLocalEuler; } set { mLocalEuler = value; } }
        public Vector3 eulerAngles
        {
            // Angles here are summed per axis and never wrapped. Unity composes rotations as
            // quaternions and reports euler angles from 0 to 360. For example, a parent at 350 and
            // a child at 20 about z give 370 here, but 10 in Unity.
            get { return mParent == null ? mLocalEuler : mParent.eulerAngles + mLocalEuler; }
            set { mLocalEuler = mParent == null ? value : value - mParent.eulerAngles; }
        }

        /// <summary>Replaces this Transform on its GameObject with a RectTransform holding the same state.</summary>
        internal void BecomeRect()
        {
            var rt = new RectTransform
            {
                mParent = mParent, mChildren = mChildren,
                mLocalPosition = mLocalPosition, mLocalScale = mLocalScale, mLocalEuler = mLocalEuler,
            };
            if (mParent != null) mParent.mChildren[mParent.mChildren.IndexOf(this)] = rt;
            foreach (var c in mChildren) c.mParent = rt;
            var go = gameObject;
            go.mComponents.Remove(this);
            go.mComponents.Insert(0, rt);
            rt.mGameObject = go;
            go.transform = rt;
            mDestroyed = true;
        }
    }

    /// <summary>Transform of a UI element: a size and an anchored position (the local x/y here).</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        private bool mEnabled = true;
        public bool enabled
        {
            get { return mEnabled; }
            set { if (mEnabled == value) return; mEnabled = value; EnabledChanged(); }
        }
        public bool isActiveAndEnabled { get { return mEnabled && gameObject.activeInHierarchy; } }
        internal virtual void EnabledChanged() { }
    }

    /// <summary>Base of the game's scripts: messages by reflection, coroutines and Invoke.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken, mStarted, mOn;

        internal override void EnabledChanged() { Refresh(); }

        /// <summary>Brings the messages up to date: Awake once active, OnEnable/OnDisable as it turns on or off.</summary>
        internal void Refresh()
        {
            if (mDestroyed) return;
            bool active = gameObject.activeInHierarchy;
            if (active && !mAwoken)
            {
                mAwoken = true;
                EngineLoop.Send(this, "Awake");
                if (mDestroyed) return;
            }
            bool on = active && enabled;
            if (on != mOn)
            {
                mOn = on;
                OnStateChanged(on);
                EngineLoop.Send(this, on ? "OnEnable" : "OnDisable");
            }
            if (!active) StopAllCoroutines();
        }
        internal virtual void OnStateChanged(bool on) { }

        /// <summary>Runs the routine now up to its first yield, then once per frame as its yields allow.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { mOwner = this, mRoutine = routine };
            c.mStack.Push(routine);
            EngineLoop.sCoroutines.Add(c);
            c.Advance();
            return c;
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in EngineLoop.sCoroutines) if (c.mOwner == this && c.mRoutine == routine) c.mDone = true;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.mOwner == this) routine.mDone = true; }
        public void StopAllCoroutines()
        {
            foreach (var c in EngineLoop.sCoroutines) if (ReferenceEquals(c.mOwner, this)) c.mDone = true;
        }

        /// <summary>Calls the named parameterless method (private too) after the delay; never in the calling frame.</summary>
        public void Invoke(string methodName, float time)
        {
            EngineLoop.sInvokes.Add(new EngineLoop.Invocation
            { owner = this, method = methodName, due = EngineLoop.sTime + time, frame = Time.frameCount });
        }
        public void CancelInvoke() { EngineLoop.sInvokes.RemoveAll(i => ReferenceEquals(i.owner, this)); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    /// <summary>Waits the given scaled seconds.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    /// <summary>A scene load or unload; yielding it waits until it is done.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress is only ever 0 or 1 here. Unity's progress climbs through values in between
        /// while a load runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    /// <summary>A running coroutine: a stack of routines (nested IEnumerators) and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal object mWait;
        internal double mDue;
        internal int mFrame;
        internal bool mDone;

        internal void Advance()
        {
            while (!mDone)
            {
                var top = mStack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { mDone = true; Debug.LogException(e); return; }
                if (mDone) return;
                if (!more)
                {
                    mStack.Pop();
                    if (mStack.Count == 0) mDone = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { mStack.Push(nested); continue; }
                if (y is AsyncOperation done && done.isDone) continue;   // an operation already done goes on at once
                mWait = y;
                mFrame = Time.frameCount;
                if (y is WaitForSeconds w) mDue = EngineLoop.sTime + w.mSeconds;
                return;
            }
        }

        internal bool Ready()
        {
            if (Time.frameCount <= mFrame) return false;
            if (mWait is WaitForSeconds) return EngineLoop.sTime >= mDue - EngineLoop.Epsilon;
            if (mWait is Coroutine c) return c.mDone;
            if (mWait is AsyncOperation op) return op.isDone;
            return true;
        }
    }

    /// <summary>The frame clock.</summary>
    public static class Time
    {
        public static float time { get { return (float)EngineLoop.sTime; } }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Here this only holds a value, because no FixedUpdate message is ever sent. Unity calls
        /// FixedUpdate on enabled scripts at this interval.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    /// <summary>Stand-in only: the host advances the engine frame by frame.</summary>
    public static class EngineLoop
    {
        internal const double Epsilon = 1e-5;
        internal static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        internal static readonly List<Invocation> sInvokes = new List<Invocation>();
        internal static double sTime;
        /// <summary>Called once per frame with the scaled delta (set by the DOTween stand-in).</summary>
        internal static Action<float> TweenStep;
        /// <summary>Called by Reset to drop every tween (set by the DOTween stand-in).</summary>
        internal static Action TweenReset;

        internal sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public int frame;
        }

        /// <summary>One frame: clock, Start, scene loads, Update, coroutines, Invoke timers, LateUpdate, then tweens
        /// (the input's pressed buttons end there). A loaded scene's objects start in the next frame, after the
        /// coroutines that waited for the load have gone on.</summary>
        public static void Step(float seconds)
        {
            Time.frameCount++;
            Time.deltaTime = seconds * Time.timeScale;
            sTime += Time.deltaTime;
            for (bool any = true; any;)
            {
                any = false;
                foreach (var b in sBehaviours.ToArray())
                {
                    if (!b.mOn || b.mStarted || b.mDestroyed) continue;
                    b.mStarted = any = true;
                    if (Send(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
            }
            SceneManager.ApplyPending();
            Message("Update");
            RunCoroutines();
            foreach (var i in sInvokes.ToArray())
            {
                if (!sInvokes.Contains(i)) continue;
                if (i.owner.mDestroyed) { sInvokes.Remove(i); continue; }
                if (Time.frameCount <= i.frame || sTime < i.due - Epsilon) continue;
                sInvokes.Remove(i);
                var m = FindMethod(i.owner.GetType(), i.method, null, false);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called."); continue; }
                if (Call(m, i.owner, null) is IEnumerator routine) i.owner.StartCoroutine(routine);
            }
            Message("LateUpdate");
            TweenStep?.Invoke(Time.deltaTime);
            Input.EndFrame();
        }

        /// <summary>Steps frames of the given length until the given time has passed (the last frame may be shorter).</summary>
        public static void Run(float seconds, float frame = 1f / 60f)
        {
            for (double left = seconds; left > 1e-6; left -= frame)
            {
                Step((float)Math.Min(frame, left));
            }
        }

        /// <summary>Destroys every object and clears scenes, time, input, tweens, timers, caches; for test isolation.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.sAll)
            {
                go.mDestroyed = true;
                foreach (var c in go.mComponents) c.mDestroyed = true;
            }
            GameObject.sAll.Clear();
            sBehaviours.Clear();
            sCoroutines.Clear();
            sInvokes.Clear();
            sTime = 0;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            SceneManager.Reset();
            EventSystem.sSystems.Clear();
            TweenReset?.Invoke();
            Input.Clear();
            PlayerPrefs.sLoadedFrom = null;
            Resources.sCache.Clear();
            AudioSource.playLog.Clear();
            Application.quitRequested = false;
        }

        private static void Message(string name)
        {
            foreach (var b in sBehaviours.ToArray())
                if (b.mOn && b.mStarted && !b.mDestroyed) Send(b, name);
        }

        private static void RunCoroutines()
        {
            foreach (var c in sCoroutines.ToArray())
            {
                if (c.mDone) continue;
                if (c.mOwner.mDestroyed || !c.mOwner.gameObject.activeInHierarchy) { c.mDone = true; continue; }
                if (c.Ready()) c.Advance();
            }
            sCoroutines.RemoveAll(c => c.mDone);
        }

        /// <summary>Destroys now: OnDisable and OnDestroy for the behaviours, then the object and its children are null.</summary>
        internal static void DestroyNow(GameObject go)
        {
            if (go.mDestroyed) return;
            var all = go.GetComponentsInChildren<Component>(true);
            foreach (var c in all) if (c is MonoBehaviour mb) Kill(mb);
            foreach (var c in all) { c.mDestroyed = true; c.gameObject.mDestroyed = true; }
            go.transform.mParent?.mChildren.Remove(go.transform);
            GameObject.sAll.RemoveAll(g => g.mDestroyed);
            sBehaviours.RemoveAll(b => b.mDestroyed);
        }

        private static void Kill(MonoBehaviour mb)
        {
            if (mb.mDestroyed) return;
            if (mb.mOn)
            {
                mb.mOn = false;
                mb.OnStateChanged(false);
                Send(mb, "OnDisable");
            }
            mb.StopAllCoroutines();
            mb.CancelInvoke();
            if (mb.mAwoken) Send(mb, "OnDestroy");
            mb.mDestroyed = true;
        }

        /// <summary>Copies a GameObject hierarchy: components are created, then their fields copied (references into
        /// the copied hierarchy point at the copies), then the copies wake up.</summary>
        internal static GameObject Clone(GameObject src)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(src, null, map);
            copy.name = src.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Transform t)
                {
                    var ct = (Transform)pair.Value;
                    ct.mLocalPosition = t.mLocalPosition;
                    ct.mLocalScale = t.mLocalScale;
                    ct.mLocalEuler = t.mLocalEuler;
                    CopyFields(t, ct, typeof(Transform), map);
                }
                else if (pair.Key is Component c) CopyFields(c, pair.Value, typeof(Component), map);
            }
            GameObject.RefreshTree(copy.transform);
            return copy;
        }

        private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            g.mActiveSelf = src.mActiveSelf;
            g.layer = src.layer;
            map[src] = g;
            map[src.transform] = g.transform;
            if (parent != null) { g.transform.mParent = parent; parent.mChildren.Add(g.transform); }
            foreach (var c in src.mComponents)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                map[c] = n;
            }
            foreach (var child in src.transform.mChildren) CloneTree(child.gameObject, g.transform, map);
            return g;
        }

        private static void CopyFields(object from, object to, Type stop, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != stop && t != null; t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour)) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(from);
                    if (v is Object o && map.TryGetValue(o, out var mapped)) v = mapped;
                    else if (v is Array a)
                    {
                        var arr = (Array)a.Clone();
                        for (int i = 0; i < arr.Length; i++)
                            if (arr.GetValue(i) is Object e && map.TryGetValue(e, out var me)) arr.SetValue(me, i);
                        v = arr;
                    }
                    f.SetValue(to, v);
                }
            }
        }

        private static readonly Dictionary<(Type, string), MethodInfo> sMessages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a parameterless message (private too; the most derived declaration), if the script has it.</summary>
        internal static object Send(MonoBehaviour b, string name)
        {
            var key = (b.GetType(), name);
            if (!sMessages.TryGetValue(key, out var m)) sMessages[key] = m = FindMethod(b.GetType(), name, null, false);
            return m == null ? null : Call(m, b, null);
        }

        internal static MethodInfo FindMethod(Type type, string name, object arg, bool hasArg)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0) return m;
                    if (hasArg && ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
                }
            return null;
        }

        /// <summary>Calls a script method; like the engine, an exception is logged and the frame goes on.</summary>
        internal static object Call(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Each attribute names only one type here. Unity's RequireComponent also has constructors
        /// taking two or three types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    /// <summary>The immediate-mode GUI event; only used as a field type.</summary>
    public sealed class Event { }
}

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        public string name;
        public bool loaded = true;
    }

    /// <summary>A loaded (or once loaded) scene; equal when it is the same scene.</summary>
    public struct Scene
    {
        internal readonly SceneData d;
        internal Scene(SceneData data) { d = data; }
        public string name { get { return d?.name; } }
        public bool isLoaded { get { return d != null && d.loaded; } }
        public static bool operator ==(Scene a, Scene b) { return a.d == b.d; }
        public static bool operator !=(Scene a, Scene b) { return a.d != b.d; }
        public override bool Equals(object o) { return o is Scene s && s.d == d; }
        public override int GetHashCode() { return d == null ? 0 : d.GetHashCode(); }
    }

    public enum LoadSceneMode { Single, Additive }

    /// <summary>Records which scenes are loaded. Loads apply on the next frame; the host builds their content in
    /// sceneLoaded handlers (new objects go to the scene being loaded then).</summary>
    public static class SceneManager
    {
        internal static readonly List<SceneData> sScenes = new List<SceneData>();
        internal static readonly SceneData sKeep = new SceneData { name = "DontDestroyOnLoad" };
        internal static SceneData sActive, sLoading;
        private static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> sPending = new List<(string, LoadSceneMode, AsyncOperation)>();

        static SceneManager() { Reset(); }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static SceneData NewObjectScene { get { return sLoading ?? sActive; } }
        public static int sceneCount { get { return sScenes.Count; } }
        public static Scene GetSceneAt(int index) { return new Scene(sScenes[index]); }
        public static Scene GetActiveScene() { return new Scene(sActive); }

        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // Any name is accepted and becomes an empty scene, whose content only sceneLoaded
            // handlers build. Unity logs an error and loads nothing for a name that is not in the
            // build settings.
            var op = new AsyncOperation();
            sPending.Add((sceneName, mode, op));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var d = sScenes.Find(s => s.name == sceneName);
            if (d == null) throw new ArgumentException("Scene to unload is invalid");
            return UnloadSceneAsync(new Scene(d));
        }

        /// <summary>Destroys the scene's objects now and drops it from the loaded scenes.</summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded || !sScenes.Contains(scene.d)) throw new ArgumentException("Scene to unload is invalid");
            if (sScenes.Count == 1) { Debug.LogWarning("Unloading the last loaded scene is not supported."); return null; }
            // Here the scene's objects are destroyed, and the scene leaves the loaded list, before
            // this method returns. In Unity the unload finishes on a later frame, so the objects
            // still exist right after the call and the returned operation is not yet done.
            DestroyRoots(g => g.mScene == scene.d);
            scene.d.loaded = false;
            sScenes.Remove(scene.d);
            if (sActive == scene.d) sActive = sScenes[0];
            return new AsyncOperation { isDone = true };
        }

        private static void DestroyRoots(Predicate<GameObject> which)
        {
            foreach (var g in GameObject.sAll.ToArray())
                if (!g.mDestroyed && g.transform.mParent == null && which(g)) EngineLoop.DestroyNow(g);
        }

        internal static void ApplyPending()
        {
            var ops = sPending.ToArray();
            sPending.Clear();
            foreach (var (name, mode, op) in ops)
            {
                var d = new SceneData { name = name };
                if (mode == LoadSceneMode.Single)
                {
                    DestroyRoots(g => g.mScene != sKeep);
                    foreach (var s in sScenes) s.loaded = false;
                    sScenes.Clear();
                    sActive = d;
                }
                sScenes.Add(d);
                sLoading = d;
                try { sceneLoaded?.Invoke(new Scene(d), mode); }
                finally { sLoading = null; }
                op.isDone = true;
            }
        }

        internal static void Reset()
        {
            sPending.Clear();
            sScenes.Clear();
            sActive = new SceneData { name = "Untitled" };
            sScenes.Add(sActive);
            sLoading = null;
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Listeners of an event added at run time; no scene wires persistent ones here.</summary>
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> mRuntime = new List<Delegate>();

        public int GetPersistentEventCount() { return 0; }
        public void RemoveAllListeners() { mRuntime.Clear(); }
        internal void Add(Delegate d) { mRuntime.Add(d); }
        internal void Remove(Delegate d) { mRuntime.RemoveAll(x => x.Equals(d)); }
        internal List<Delegate> Calls() { return new List<Delegate>(mRuntime); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (UnityAction a in Calls()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls()) a(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { currentEventSystem = eventSystem; }
        public EventSystem currentEventSystem { get; private set; }
        /// <summary>
        /// In this stub the property only stores a value. In Unity it reads the event system's
        /// current selection, and setting it calls SetSelectedGameObject on that system.
        /// </summary>
        public GameObject selectedObject { get; set; }
    }

    /// <summary>Keeps the selected UI object. `current` is the first enabled EventSystem unless set.</summary>
    public class EventSystem : MonoBehaviour
    {
        internal static readonly List<EventSystem> sSystems = new List<EventSystem>();
        private GameObject mSelected;

        public static EventSystem current
        {
            get { return sSystems.Count > 0 ? sSystems[0] : null; }
            set { sSystems.Remove(value); if (value != null) sSystems.Insert(0, value); }
        }

        internal override void OnStateChanged(bool on)
        {
            if (!on) sSystems.Remove(this);
            else if (!sSystems.Contains(this)) sSystems.Add(this);
        }

        public GameObject currentSelectedGameObject { get { return mSelected; } }

        /// <summary>Selects the object and calls OnSelect on its enabled ISelectHandler components.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            // The object that was selected before gets no call here. Unity sends OnDeselect to the
            // old object's IDeselectHandler components before it selects the new one.
            if (selected == mSelected) return;
            mSelected = selected;
            if (!selected) return;
            foreach (var h in selected.GetComponents<ISelectHandler>())
                if (!(h is Behaviour b) || b.isActiveAndEnabled) h.OnSelect(new BaseEventData(this) { selectedObject = selected });
        }
    }
}

namespace UnityEngine.Tilemaps
{
    internal sealed class TilemapNamespace { }
}
