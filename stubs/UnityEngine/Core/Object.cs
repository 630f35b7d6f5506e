// Stand-in for UnityEngine.Object: names, Unity's "destroyed equals null" rule, Instantiate (deep clone) and Destroy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Object
    {
        private static int s_NextId;
        private readonly int m_InstanceID = ++s_NextId;
        internal bool m_Destroyed;
        private string m_Name = "";

        public virtual string name
        {
            get => m_Name;
            set => m_Name = value ?? "";
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => m_InstanceID;

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => m_InstanceID;
        public override string ToString() => $"{name} ({GetType().Name})";

        // ----- Instantiate -----
        public static T Instantiate<T>(T original) where T : Object => (T)CloneObject(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)CloneObject(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)CloneObject(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)CloneObject(original, null, true, (position, rotation));

        private static Object CloneObject(Object original, Transform parent, bool worldPositionStays, (Vector3 pos, Quaternion rot)? pose)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so) return ScriptableObject.CloneAsset(so);
            GameObject sourceGo = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            EngineLoop.Hold();
            GameObject clone;
            try { clone = CloneInto(sourceGo, parent, worldPositionStays, pose, map); }
            finally { EngineLoop.Release(); }
            EngineLoop.Wake(clone);
            return original is GameObject ? clone : map[original];
        }

        private static GameObject CloneInto(GameObject sourceGo, Transform parent, bool worldPositionStays, (Vector3 pos, Quaternion rot)? pose, Dictionary<Object, Object> map)
        {
            GameObject clone = GameObject.CloneHierarchy(sourceGo, map);
            clone.name = sourceGo.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component src && pair.Value is Component dst && !(dst is Transform))
                    SerializedFields.CopyInto(src, dst, map);
            Transform t = clone.transform;
            if (pose.HasValue)
            {
                t.SetParent(parent, false);
                t.position = pose.Value.pos;
                t.rotation = pose.Value.rot;
            }
            else if (parent != null)
            {
                // Unity keeps the local values when a prefab is instantiated under a parent, unless asked to keep the world pose.
                if (worldPositionStays)
                {
                    Vector3 wp = sourceGo.transform.position; Quaternion wr = sourceGo.transform.rotation;
                    t.SetParent(parent, false);
                    t.position = wp; t.rotation = wr;
                }
                else t.SetParent(parent, false);
            }
            else
            {
                t.localPosition = sourceGo.transform.position;
                t.localRotation = sourceGo.transform.rotation;
            }
            foreach (var c in clone.GetComponentsInChildren<MonoBehaviour>(true)) EngineLoop.ComponentAdded(c);
            return clone;
        }

        // ----- Destroy -----
        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        /// <summary>
        /// allowDestroyingAssets is ignored here, so any object is destroyed at once. Unity refuses
        /// to destroy an asset unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            EngineLoop.DestroyNow(obj);
        }

        /// <summary>
        /// Does nothing in this stub. Unity moves the target into a scene that is kept when other
        /// scenes load.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var result = new List<T>();
            foreach (var go in EngineLoop.AllGameObjects)
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (go is T tg) result.Add(tg);
                foreach (var c in go.ComponentList)
                    if (c is T tc) result.Add(tc);
            }
            return result.ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        internal virtual void MarkDestroyed() => m_Destroyed = true;
    }

    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
}
