// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform): a plain replacement, not the engine, so that the game's scripts run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public abstract class PropertyAttribute : Attribute { }

    public class Object
    {
        internal bool m_destroyed;
        string m_name;

        public virtual string name { get => m_name; set => m_name = value; }

        internal virtual bool IsAlive => !m_destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || !a.IsAlive, bNull = b is null || !b.IsAlive;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && !IsAlive);

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.m_dontDestroy = true;
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = Engine.Copy(original, parent);
            copy.name = original.name + "(Clone)";
            Engine.Activate(copy);
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_active = true;
        internal bool m_asset;
        internal bool m_dontDestroy;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            Engine.s_roots.Add(this);
            foreach (var type in components)
                AddComponent(type);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            bool parentActive = m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy;
            if (!value && parentActive) Engine.Deactivate(this);
            m_active = value;
            if (value && parentActive) Engine.Activate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(UI.Graphic).IsAssignableFrom(type) || type == typeof(RectTransform)) EnsureRect();
            if (typeof(Transform).IsAssignableFrom(type)) return m_transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Engine.s_behaviours.Add(mb);
                if (activeInHierarchy) Engine.Wake(mb);
            }
            return c;
        }

        // Adding a UI graphic makes the object's transform a RectTransform, keeping its place in the hierarchy.
        internal void EnsureRect()
        {
            if (m_transform is RectTransform) return;
            var old = m_transform;
            var rt = new RectTransform { m_gameObject = this, m_parent = old.m_parent, m_localPosition = old.m_localPosition, m_localScale = old.m_localScale, m_angle = old.m_angle };
            rt.m_children.AddRange(old.m_children);
            foreach (var child in rt.m_children) child.m_parent = rt;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            m_components[0] = m_transform = rt;
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => m_components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => m_components.OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        // "/A/B" is a path from a root; otherwise the last names of any active object's path must match.
        public static GameObject Find(string name)
        {
            var parts = name.Trim('/').Split('/');
            foreach (var go in Engine.All(Engine.s_roots.ToArray()))
            {
                if (!go.activeInHierarchy) continue;
                var t = go.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.name == parts[i]) { t = t.m_parent; i--; }
                if (i < 0 && (!name.StartsWith("/") || t == null)) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.m_transform;
        public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }
        internal override bool IsAlive => !m_destroyed && !m_gameObject.m_destroyed;

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public bool TryGetComponent<T>(out T component) => m_gameObject.TryGetComponent(out component);
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_enabled, m_started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Engine.s_coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.m_done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in Engine.s_coroutines)
                if (c.m_owner == this && c.m_root == routine) c.m_done = true;
        }

        public void Invoke(string methodName, float time) => Engine.s_invokes.Add((this, methodName, Time.time + time));
    }

    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Vector3 m_localScale = Vector3.one;
        /// <summary>
        /// Rotation is only this angle about z, whereas Unity keeps a full 3D rotation, so
        /// eulerAngles here always reports 0 for x and y and ignores them when set.
        /// </summary>
        internal float m_angle;

        public Transform parent => m_parent;
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }

        float WorldAngle => (m_parent?.WorldAngle ?? 0) + m_angle;
        Vector3 LossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.LossyScale, m_localScale);

        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.position + Rotate(Vector3.Scale(m_parent.LossyScale, m_localPosition), m_parent.WorldAngle);
            set
            {
                if (m_parent == null) { m_localPosition = value; return; }
                var s = m_parent.LossyScale;
                var p = Rotate(value - m_parent.position, -m_parent.WorldAngle);
                m_localPosition = new Vector3(s.x == 0 ? 0 : p.x / s.x, s.y == 0 ? 0 : p.y / s.y, s.z == 0 ? 0 : p.z / s.z);
            }
        }

        public Vector3 eulerAngles
        {
            get => new Vector3(0, 0, ((WorldAngle % 360) + 360) % 360);
            set => m_angle = value.z - (m_parent?.WorldAngle ?? 0);
        }

        public Vector3 up
        {
            get => Rotate(Vector3.up, WorldAngle);
            set => eulerAngles = new Vector3(0, 0, (float)(Math.Atan2(-value.x, value.y) * 180 / Math.PI));
        }

        static Vector3 Rotate(Vector3 v, float degrees)
        {
            double r = degrees * Math.PI / 180, c = Math.Cos(r), s = Math.Sin(r);
            return new Vector3((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var world = position;
            if (m_parent != null) m_parent.m_children.Remove(this);
            else Engine.s_roots.Remove(gameObject);
            m_parent = parent;
            if (parent != null) parent.m_children.Add(this);
            else Engine.s_roots.Add(gameObject);
            if (worldPositionStays) position = world;
        }

        // Finds a descendant by a path of names, "A/B", inactive ones too.
        internal Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
                if ((t = t?.m_children.FirstOrDefault(c => c.name == part)) == null) return null;
            return t;
        }
    }

    public class RectTransform : Transform
    {
        internal Vector2 m_size = new Vector2(100, 100);

        /// <summary>
        /// The size is fixed at 100 by 100 and the rect is always centred, because this stub has no
        /// anchors, sizeDelta or pivot. In Unity, the rect follows from those values.
        /// </summary>
        public Rect rect => new Rect(-m_size.x / 2, -m_size.y / 2, m_size.x, m_size.y);
    }
}
