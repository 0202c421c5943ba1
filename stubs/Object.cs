// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform and ScriptableObject. Objects live in the one scene that Engine runs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }

    public class Object
    {
        internal bool destroyed;
        string _name;

        public virtual string name { get => _name; set => _name = value; }

        /// <summary>A destroyed object equals null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType().Name})";

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = Engine.Clone(original, out GameObject root);
            root.transform.SetParent(parent, false);
            root.transform.position = position;
            root.transform.localRotation = rotation;
            Engine.Activate(root);
            return copy;
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            T copy = Engine.Clone(original, out GameObject root);
            root.transform.SetParent(parent, instantiateInWorldSpace);
            Engine.Activate(root);
            return copy;
        }

        /// <summary>Deferred to the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.QueueDestroy(obj);

        public static T FindFirstObjectByType<T>() where T : Object
        {
            foreach (T found in Engine.FindAll<T>()) return found;
            return null;
        }

        /// <summary>
        /// The sort mode is ignored and results always come in hierarchy order; Unity sorts by
        /// instance ID when asked to.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object =>
            new List<T>(Engine.FindAll<T>()).ToArray();
    }

    public class ScriptableObject : Object { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;
        internal bool active = true;

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            Engine.roots.Add(this);
            foreach (Type type in components)
                if (type != typeof(RectTransform)) AddComponent(type);
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            transform = rect ? new RectTransform() : new Transform();
            Attach(transform);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>In the loaded scene: not a prefab, not destroyed.</summary>
        internal bool inScene
        {
            get
            {
                Transform top = transform;
                while (top.parent is not null) top = top.parent;
                return !top.gameObject.asset && !destroyed;
            }
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            if (!value) Engine.Deactivate(this);
            active = value;
            if (value) Engine.Activate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// [DisallowMultipleComponent] is not checked, so a second copy of such a component is
        /// added; Unity refuses to add it.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            Engine.Activate(this);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found && !c.destroyed) return found;
            return default;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T found && !c.destroyed) list.Add(found);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(GetComponents<T>());
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Collect(list, includeInactive);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool _enabled = true;
        internal bool awoken, on, started;

        public bool enabled
        {
            get => _enabled;
            set { _enabled = value; Engine.SetOn(this); }
        }
        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }
    }

    /// <summary>Positions add up through the parents; rotation and scale do not move children.</summary>
    public class Transform : Component, IEnumerable
    {
        [SerializeField] Vector3 _localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent => _parent;
        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Vector3 position
        {
            get => _parent is null ? _localPosition : _parent.position + _localPosition;
            set => _localPosition = _parent is null ? value : value - _parent.position;
        }

        /// <summary>
        /// Moving an object under an inactive parent, or out from under one, sends no OnDisable or
        /// OnEnable in this stub, though Unity sends them whenever reparenting changes
        /// activeInHierarchy.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (_parent is null) Engine.roots.Remove(gameObject);
            else _parent.children.Remove(this);
            _parent = parent;
            if (parent is null) Engine.roots.Add(gameObject);
            else parent.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t is not null; t = t._parent)
                if (ReferenceEquals(t, parent)) return true;
            return false;
        }

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    /// <summary>Lays out in screen pixels: a Canvas's rect is the screen, a child's rect follows its
    /// anchors, pivot, anchoredPosition and sizeDelta inside its parent's rect.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition, sizeDelta = new Vector2(100f, 100f);

        /// <summary>Lower-left, upper-left, upper-right, lower-right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            ScreenRect(out Vector2 min, out Vector2 max);
            fourCornersArray[0] = min;
            fourCornersArray[1] = new Vector2(min.x, max.y);
            fourCornersArray[2] = max;
            fourCornersArray[3] = new Vector2(max.x, min.y);
        }

        internal void ScreenRect(out Vector2 min, out Vector2 max)
        {
            min = Vector2.zero;
            max = new Vector2(Screen.width, Screen.height);
            if (GetComponent<Canvas>() != null) return;
            if (parent is RectTransform rect) rect.ScreenRect(out min, out max);
            Vector2 anchorLow = min + Vector2.Scale(max - min, anchorMin), anchorHigh = min + Vector2.Scale(max - min, anchorMax);
            Vector2 size = anchorHigh - anchorLow + sizeDelta;
            Vector2 pivotAt = anchorLow + Vector2.Scale(anchorHigh - anchorLow, pivot) + anchoredPosition;
            min = pivotAt - Vector2.Scale(size, pivot);
            max = min + size;
        }
    }
}
