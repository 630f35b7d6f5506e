// Stand-in for UnityEngine.GameObject: components, active state and the component searches in Unity's order.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        private bool m_ActiveSelf = true;
        private Transform m_Transform;

        public GameObject(string name) : this(name, Array.Empty<Type>()) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_Transform = rect ? new RectTransform() : new Transform();
            Attach(m_Transform);
            EngineLoop.Register(this);
            foreach (var type in components)
                if (type != typeof(Transform) && type != typeof(RectTransform)) AddComponent(type);
        }

        private GameObject(bool bare) { }

        public Transform transform => m_Transform;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }
        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.parent)
                    if (!t.gameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool isActive = activeInHierarchy;
            if (wasActive && !isActive) EngineLoop.Deactivated(this);
            else if (!wasActive && isActive) EngineLoop.Wake(this);
        }

        private void Attach(Component c)
        {
            c.m_GameObject = this;
            ComponentList.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
            {
                var rect = new RectTransform();
                rect.CopyFrom(m_Transform);
                int index = ComponentList.IndexOf(m_Transform);
                rect.m_GameObject = this;
                ComponentList[index] = rect;
                m_Transform = rect;
                return rect;
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            SerializedFields.FillNulls(component);
            Attach(component);
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            EngineLoop.ComponentAdded(component);
            return component;
        }

        internal void RemoveComponent(Component c) => ComponentList.Remove(c);

        // ----- searches -----
        private static bool Alive(Component c) => c != null && !c.m_Destroyed;

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in ComponentList)
                if (Alive(c) && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in ComponentList)
                if (Alive(c) && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var found = FindInChildren(typeof(T), includeInactive);
            return found == null ? default : (T)(object)found;
        }

        internal Component FindInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            var own = GetComponent(type);
            if (own != null) return own;
            foreach (var child in m_Transform.Children)
            {
                var go = child.gameObject;
                if (!includeInactive && !go.activeSelf) continue;
                var found = go.FindInChildren(type, includeInactive);
                if (found != null) return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        private void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in ComponentList)
                if (Alive(c) && c is T t) list.Add(t);
            foreach (var child in m_Transform.Children)
                if (includeInactive || child.gameObject.activeSelf) child.gameObject.CollectInChildren(list, includeInactive);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        // ----- cloning (used by Object.Instantiate) -----
        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(true);
            clone.name = source.name;
            clone.layer = source.layer;
            clone.tag = source.tag;
            clone.isStatic = source.isStatic;
            clone.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = clone;
            foreach (var c in source.ComponentList)
            {
                if (!Alive(c)) continue;
                Component copy;
                if (c is Transform st)
                {
                    var nt = st is RectTransform ? new RectTransform() : new Transform();
                    nt.CopyFrom(st);
                    clone.m_Transform = nt;
                    copy = nt;
                }
                else copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                map[c] = copy;
            }
            EngineLoop.Register(clone);
            foreach (var child in source.m_Transform.Children)
            {
                var childClone = CloneHierarchy(child.gameObject, map);
                childClone.m_Transform.SetParent(clone.m_Transform, false);
            }
            return clone;
        }

        internal override void MarkDestroyed()
        {
            base.MarkDestroyed();
            foreach (var c in ComponentList) c.MarkDestroyed();
        }
    }
}
