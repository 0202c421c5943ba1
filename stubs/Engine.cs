// Stand-in for Unity's player loop: the loaded scene, the messages Unity sends (Awake, OnEnable,
// Start, Update, OnDisable, OnDestroy and the application events), coroutines, Destroy at the end of
// the frame, Instantiate's copy and scene loading. host/ and the tests drive it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<Object> _toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        static string _pendingScene;
        static bool _loading;
        static double _time;
        static int _frame;

        /// <summary>The fixed length of a frame, set by the host.</summary>
        public static float deltaTime = 1f / 60f;
        public static string sceneName { get; private set; }
        /// <summary>Set by Application.Quit; the host sends OnApplicationQuit and stops.</summary>
        public static bool quitRequested { get; internal set; }
        public static IReadOnlyList<GameObject> sceneRoots => roots;

        /// <summary>A scene builder creates its objects; they get Awake and OnEnable once all exist.</summary>
        public static void RegisterScene(string name, Action build) => _scenes[name] = build;
        internal static bool HasScene(string name) => _scenes.ContainsKey(name);
        internal static void RequestLoad(string name) => _pendingScene = name;

        /// <summary>Makes a root object that lives outside the scene, as a prefab does.</summary>
        public static GameObject CreateAsset(string name)
        {
            var go = new GameObject(name);
            roots.Remove(go);
            go.asset = true;
            return go;
        }

        /// <summary>A fresh start: the scene and all running state are dropped.</summary>
        public static void Reset()
        {
            Unload();
            _pendingScene = null;
            sceneName = null;
            quitRequested = false;
            _time = 0;
            InputSystem.InputAction.ResetAll();
            DG.Tweening.DOTween.tweens.Clear();
        }

        /// <summary>
        /// Each frame here sends only Start and Update and then steps coroutines; Unity also sends
        /// FixedUpdate and LateUpdate, which this loop never calls.
        /// </summary>
        public static void Frame()
        {
            if (_pendingScene != null) Load();
            _frame++;
            _time += deltaTime;
            foreach (Behaviour b in _behaviours.ToArray())
            {
                if (b.started || b.destroyed || !b.isActiveAndEnabled) continue;
                b.started = true;
                Send(b, "Start");
            }
            foreach (Behaviour b in _behaviours.ToArray())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Send(b, "Update");
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) co.done = true;
                else if (!co.done && co.frame < _frame && _time + 1e-6 >= co.resumeAt) Step(co);
            }
            _coroutines.RemoveAll(co => co.done);
            DG.Tweening.DOTween.Update(deltaTime);
            int count = _toDestroy.Count;
            foreach (Object obj in _toDestroy.GetRange(0, count)) DestroyNow(obj);
            _toDestroy.RemoveRange(0, count);
        }

        /// <summary>Sends a message to every active, enabled behaviour (OnApplicationPause and the like).</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (Behaviour b in _behaviours.ToArray())
                if (!b.destroyed && b.isActiveAndEnabled) Send(b, message, args);
        }

        static void Load()
        {
            string name = _pendingScene;
            _pendingScene = null;
            Unload();
            sceneName = name;
            _loading = true;
            try { _scenes[name](); }
            finally { _loading = false; }
            foreach (GameObject root in roots.ToArray()) Activate(root);
        }

        // The scene's objects get OnDisable and OnDestroy; its coroutines and pending destroys go.
        static void Unload()
        {
            foreach (GameObject root in roots.ToArray()) DestroyNow(root);
            _coroutines.Clear();
            _toDestroy.Clear();
        }

        internal static void Send(Behaviour b, string message, params object[] args)
        {
            Type type = b.GetType();
            if (!_messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                _messages[(type, message)] = method;
            }
            if (method == null) return;
            try { method.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Awake (once) and OnEnable for the object and its active children.</summary>
        internal static void Activate(GameObject go)
        {
            if (_loading || !go.inScene || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is not Behaviour b || b.destroyed) continue;
                if (!b.awoken)
                {
                    b.awoken = true;
                    _behaviours.Add(b);
                    Send(b, "Awake");
                }
                SetOn(b);
            }
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Behaviour b in go.GetComponentsInChildren<Behaviour>(true))
            {
                if (!b.on) continue;
                b.on = false;
                Send(b, "OnDisable");
            }
        }

        internal static void SetOn(Behaviour b)
        {
            if (!b.awoken || !b.gameObject.activeInHierarchy || b.on == b.enabled) return;
            b.on = b.enabled;
            Send(b, b.on ? "OnEnable" : "OnDisable");
        }

        /// <summary>
        /// A Transform is queued like any other component, and DestroyNow then removes it from its
        /// object; Unity refuses to destroy a Transform and logs an error instead.
        /// </summary>
        internal static void QueueDestroy(Object obj)
        {
            if (obj is not null && !_toDestroy.Contains(obj)) _toDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Component component)
            {
                Kill(component);
                component.gameObject.components.Remove(component);
            }
            else if (obj is GameObject go)
            {
                foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
                {
                    foreach (Component part in t.gameObject.components) Kill(part);
                    t.gameObject.destroyed = true;
                }
                if (go.transform.parent is null) roots.Remove(go);
                else go.transform.parent.children.Remove(go.transform);
            }
            _behaviours.RemoveAll(b => b.destroyed);
        }

        static void Kill(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.on)
                {
                    b.on = false;
                    Send(b, "OnDisable");
                }
                if (b.awoken) Send(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        /// <summary>Components on active objects of the scene, in hierarchy order; prefabs are skipped.</summary>
        internal static IEnumerable<T> FindAll<T>()
        {
            foreach (GameObject root in roots.ToArray())
                foreach (T found in root.GetComponentsInChildren<T>()) yield return found;
        }

        /// <summary>
        /// The routine starts even when the owner's object is inactive; Unity refuses to start a
        /// coroutine on an inactive object and logs an error.
        /// </summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            Step(co);
            if (!co.done) _coroutines.Add(co);
            return co;
        }

        /// <summary>Runs to the next yield: null waits a frame, WaitForSeconds its time, and a nested
        /// IEnumerator runs at once and hands back when it ends.</summary>
        static void Step(Coroutine co)
        {
            co.frame = _frame;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                // Any other yielded value, such as a Coroutine or WaitForEndOfFrame, resumes on
                // the next frame in this stub; Unity waits for a yielded Coroutine to finish.
                co.resumeAt = top.Current is WaitForSeconds wait ? _time + wait.seconds : 0;
                return;
            }
        }

        /// <summary>Copies the object tree with its components' serialized fields (public or
        /// [SerializeField]); references into the tree point at the copy, lists and arrays are copied.</summary>
        internal static T Clone<T>(T original, out GameObject root) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            var map = new Dictionary<Object, Object>();
            root = CopyTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform) { active = source.active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Skip(1))
            {
                var part = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(part);
                map[c] = part;
            }
            foreach (Transform child in source.transform.children)
            {
                Transform childCopy = CopyTree(child.gameObject, map).transform;
                childCopy._parent = copy.transform;
                copy.transform.children.Add(childCopy);
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly)
                        f.SetValue(to, MapValue(f.GetValue(from), map));
        }

        /// <summary>
        /// Any other value is passed on as it is, so an instance of a plain [Serializable] class,
        /// or a Dictionary, ends up shared by the original and the copy; Unity deep-copies
        /// serializable classes and leaves types it cannot serialize out of the copy.
        /// </summary>
        static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj) return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            if (value is not IList list) return value;
            IList copy = value is Array array
                ? Array.CreateInstance(array.GetType().GetElementType(), array.Length)
                : (IList)Activator.CreateInstance(value.GetType());
            for (int i = 0; i < list.Count; i++)
            {
                if (copy.IsFixedSize) copy[i] = MapValue(list[i], map);
                else copy.Add(MapValue(list[i], map));
            }
            return copy;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int frame;
        internal double resumeAt;
    }
}
