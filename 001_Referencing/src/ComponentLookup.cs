/*
 * Caches Unity component searches per engine object and per requested type, so repeated lookups on
 * the same bullets, enemies or hit colliders become dictionary reads. Each source kind
 * (GameObject, Transform, Collider, Collider2D) has its own static tables for the object's own
 * components, its descendants and its ancestors. Each table maps the object to a second dictionary
 * from Type to the component found. The Get*Ref methods fill these tables lazily on the first
 * request, and GetPhysRef and GetRootParentRef chain the own lookup with the parent lookup.
 * Entries, null results included, leave only through ClearComponentBinding or ClearCache, so
 * callers must clear an object's binding when its components change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Referencing
{
    /// <summary>
    /// A method of binding the results of GetComponent<T>() calls for quicker retrieval at
    /// the cost of memory. Useful for many cross referenced objects like bullets, enemies, etc.
    /// </summary>
    public static class ComponentLookup
    {

        #region Operations
        /// <summary>
        /// There are twelve tables, three per key kind. A GameObject, its Transform and its
        /// colliders are separate keys with separate entries, even though they reach the same
        /// components. Being static, the tables keep their entries across scene loads until they
        /// are cleared.
        /// </summary>
        private static readonly Dictionary<GameObject, Dictionary<Type, object>> GameObjectComponentLookup = new();
        private static readonly Dictionary<GameObject, Dictionary<Type, object>> GameObjectChildComponentLookup = new();
        private static readonly Dictionary<GameObject, Dictionary<Type, object>> GameObjectParentComponentLookup = new();
        private static readonly Dictionary<Transform, Dictionary<Type, object>> TransformComponentLookup = new();
        private static readonly Dictionary<Transform, Dictionary<Type, object>> TransformChildComponentLookup = new();
        private static readonly Dictionary<Transform, Dictionary<Type, object>> TransformParentComponentLookup = new();
        private static readonly Dictionary<Collider, Dictionary<Type, object>> ColliderComponentLookup = new();
        private static readonly Dictionary<Collider, Dictionary<Type, object>> ColliderChildComponentLookup = new();
        private static readonly Dictionary<Collider, Dictionary<Type, object>> ColliderParentComponentLookup = new();
        private static readonly Dictionary<Collider2D, Dictionary<Type, object>> Collider2DComponentLookup = new();
        private static readonly Dictionary<Collider2D, Dictionary<Type, object>> Collider2DParentComponentLookup = new();
        private static readonly Dictionary<Collider2D, Dictionary<Type, object>> Collider2DChildComponentLookup = new();

        /// <summary>
        /// Returns the cached result for T on this object, or calls GetComponent once and stores
        /// whatever it returns, null included. T may be an interface, since the only constraint is
        /// class. Example: the first GetRef&lt;Rigidbody&gt;() on an enemy calls GetComponent and
        /// stores the result under typeof(Rigidbody), and the second call returns it without asking
        /// Unity. A null target throws from TryGetValue, because a dictionary key cannot be null.
        /// </summary>
        public static T GetRef<T>(this GameObject target)
            where T : class
        {
            if (GameObjectComponentLookup.TryGetValue(target, out var componentLookup))
            {
                // The stored value came from GetComponent<T> under the key typeof(T), so the as
                // cast yields that component or null and does not throw.
                if (componentLookup.TryGetValue(typeof(T), out var component)) return component as T;
            }
            else
            {
                // The per-object table is created on the first request and kept until
                // ClearComponentBinding removes it with the object key.
                componentLookup = new Dictionary<Type, object>();
                GameObjectComponentLookup.Add(target, componentLookup);
            }

            // This is reached both for a new object and for a type not yet requested on a known
            // object. While a null is cached for a type, a component added later with AddComponent
            // is not seen; clearing the binding makes the next call search again.
            var componentInstance = target.GetComponent<T>();
            // Add is used rather than the indexer. The branches above leave typeof(T) absent from
            // this inner table at this point, so Add does not meet a duplicate key.
            componentLookup.Add(typeof(T), componentInstance);
            return componentInstance;

        }

        /// <summary>
        /// This uses the same cache pattern over GetComponentInChildren, which checks the object
        /// itself before its descendants. The result is keyed by type only, so the flag of the
        /// first call for a type decides what is cached. For example, if
        /// GetChildRef&lt;Light&gt;(false) stores null, a later GetChildRef&lt;Light&gt;(true)
        /// returns that null without searching inactive children.
        /// </summary>
        public static T GetChildRef<T>(this GameObject target, bool includeInActive = true)
            where T : class
        {
            if (GameObjectChildComponentLookup.TryGetValue(target, out var componentLookup))
            {
                if (componentLookup.TryGetValue(typeof(T), out var component)) return component as T;
            }
            else
            {
                componentLookup = new Dictionary<Type, object>();
                GameObjectChildComponentLookup.Add(target, componentLookup);
            }

            var componentInstance = target.GetComponentInChildren<T>(includeInActive);
            componentLookup.Add(typeof(T), componentInstance);
            return componentInstance;

        }

        /// <summary>
        /// This uses the same cache pattern over GetComponentInParent, which checks the object
        /// itself and then each ancestor, returning the first match. Its table is separate from
        /// GetRef's, so one type can be cached twice per object, once in each table.
        /// </summary>
        public static T GetParentRef<T>(this GameObject target)
            where T : class
        {
            if (GameObjectParentComponentLookup.TryGetValue(target, out var componentLookup))
            {
                if (componentLookup.TryGetValue(typeof(T), out var component)) return component as T;
            }
            else
            {
                componentLookup = new Dictionary<Type, object>();
                GameObjectParentComponentLookup.Add(target, componentLookup);
            }

            var componentInstance = target.GetComponentInParent<T>();
            componentLookup.Add(typeof(T), componentInstance);
            return componentInstance;

        }

        /// <summary>
        /// This tries the object's own cached component first and only then the cached parent
        /// search. A null result from GetRef is cached, so the parent search runs on every call
        /// while the object lacks T. That parent search is itself cached after its first run.
        /// A missing or destroyed engine object counts as null, as Unity compares it.
        /// </summary>
        public static T GetRootParentRef<T>(this GameObject target)
            where T : class
        {
            var component = target.GetRef<T>();
            return IsNull(component) ? target.GetParentRef<T>() : component;
        }

        /// <summary>
        /// Looks up the object first and then its ancestors through the two cached tables, in the
        /// same order as GetRootParentRef. Example: a child mesh without Health under a parent that
        /// has one first caches null under Health in the own table. The parent search then finds
        /// the parent's Health and caches it in the parent table, and each later call costs two
        /// dictionary reads.
        /// </summary>
        public static T GetPhysRef<T>(this GameObject target)
            where T : class
        {
            var component = target.GetRef<T>();
            return IsNull(component) ? target.GetParentRef<T>() : component;
        }

        /// <summary>
        /// The Transform variant keeps its own tables keyed by the Transform. A result cached here
        /// is not visible to GetRef on the Transform's GameObject, and each is searched separately.
        /// </summary>
        public static T GetRef<T>(this Transform target)
            where T : class
        {
            if (TransformComponentLookup.TryGetValue(target, out var componentLookup))
            {
                if (componentLookup.TryGetValue(typeof(T), out var component)) return component as T;
            }
            else
            {
                componentLookup = new Dictionary<Type, object>();
                TransformComponentLookup.Add(target, componentLookup);
            }

            var componentInstance = target.GetComponent<T>();
            componentLookup.Add(typeof(T), componentInstance);
            return componentInstance;

        }

        /// <summary>
        /// The descendant search starts from the Transform, with the same first-call rule for
        /// includeInActive as the GameObject version.
        /// </summary>
        public static T GetChildRef<T>(this Transform target, bool includeInActive = true)
            where T : class
        {
            if (TransformChildComponentLookup.TryGetValue(target, out var componentLookup))
            {
                if (componentLookup.TryGetValue(typeof(T), out var component)) return component as T;
            }
            else
            {
                componentLookup = new Dictionary<Type, object>();
                TransformChildComponentLookup.Add(target, componentLookup);
            }

            var componentInstance = target.GetComponentInChildren<T>(includeInActive);
            componentLookup.Add(typeof(T), componentInstance);
            return componentInstance;

        }

        public static T GetParentRef<T>(this Transform target)
            where T : class
        {
            if (TransformParentComponentLookup.TryGetValue(target, out var componentLookup))
            {
                if (componentLookup.TryGetValue(typeof(T), out var component)) return component as T;
            }
            else
            {
                componentLookup = new Dictionary<Type, object>();
                TransformParentComponentLookup.Add(target, componentLookup);
            }

            var componentInstance = target.GetComponentInParent<T>();
            componentLookup.Add(typeof(T), componentInstance);
            return componentInstance;

        }

        /// <summary>
        /// The own table is checked first, and the parent table only when the own result is null or
        /// a destroyed engine object, as IsNull judges it.
        /// </summary>
        public static T GetRootParentRef<T>(this Transform target)
            where T : class
        {
            var component = target.GetRef<T>();
            return IsNull(component) ? target.GetParentRef<T>() : component;
        }

        public static T GetPhysRef<T>(this Transform target)
            where T : class
        {
            var component = target.GetRef<T>();
            return IsNull(component) ? target.GetParentRef<T>() : component;
        }

        /// <summary>
        /// The collider itself is the key, so two colliders on one object each build their own
        /// table and each call GetComponent once per type.
        /// </summary>
        public static T GetRef<T>(this Collider target)
            where T : class
        {
            if (ColliderComponentLookup.TryGetValue(target, out var componentLookup))
            {
                if (componentLookup.TryGetValue(typeof(T), out var component)) return component as T;
            }
            else
            {
                componentLookup = new Dictionary<Type, object>();
                ColliderComponentLookup.Add(target, componentLookup);
            }

            var componentInstance = target.GetComponent<T>();
            componentLookup.Add(typeof(T), componentInstance);
            return componentInstance;

        }

        public static T GetChildRef<T>(this Collider target, bool includeInActive = true)
            where T : class
        {
            if (ColliderChildComponentLookup.TryGetValue(target, out var componentLookup))
            {
                if (componentLookup.TryGetValue(typeof(T), out var component)) return component as T;
            }
            else
            {
                componentLookup = new Dictionary<Type, object>();
                ColliderChildComponentLookup.Add(target, componentLookup);
            }

            // The includeInActive value only matters on the first request for a type on this
            // collider, because later calls return the stored result.
            var componentInstance = target.GetComponentInChildren<T>(includeInActive);
            componentLookup.Add(typeof(T), componentInstance);
            return componentInstance;

        }

        public static T GetParentRef<T>(this Collider target)
            where T : class
        {
            if (ColliderParentComponentLookup.TryGetValue(target, out var componentLookup))
            {
                if (componentLookup.TryGetValue(typeof(T), out var component)) return component as T;
            }
            else
            {
                componentLookup = new Dictionary<Type, object>();
                ColliderParentComponentLookup.Add(target, componentLookup);
            }

            var componentInstance = target.GetComponentInParent<T>();
            componentLookup.Add(typeof(T), componentInstance);
            return componentInstance;

        }

        /// <summary>
        /// Resolves a collider to a component on its own object or on an ancestor. An example is a
        /// collider on a child object whose parent carries the script.
        /// </summary>
        public static T GetPhysRef<T>(this Collider target)
            where T : class
        {
            var component = target.GetRef<T>();
            return IsNull(component) ? target.GetParentRef<T>() : component;
        }

        /// <summary>
        /// Unwraps the hit's collider and uses the Collider tables, so results are shared with
        /// GetRef and GetParentRef called on that same collider. If the hit has no collider, the
        /// null key makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public static T GetPhysRef<T>(this RaycastHit target)
            where T : class
        {
            var collider = target.collider;
            var component = collider.GetRef<T>();
            return IsNull(component) ? collider.GetParentRef<T>() : component;
        }

        /// <summary>
        /// The 2D physics variant is keyed by Collider2D and follows the same pattern as the
        /// Collider lookup, with its own tables.
        /// </summary>
        public static T GetRef<T>(this Collider2D target)
            where T : class
        {
            if (Collider2DComponentLookup.TryGetValue(target, out var componentLookup))
            {
                if (componentLookup.TryGetValue(typeof(T), out var component)) return component as T;
            }
            else
            {
                componentLookup = new Dictionary<Type, object>();
                Collider2DComponentLookup.Add(target, componentLookup);
            }

            var componentInstance = target.GetComponent<T>();
            componentLookup.Add(typeof(T), componentInstance);
            return componentInstance;

        }

        public static T GetParentRef<T>(this Collider2D target)
            where T : class
        {
            if (Collider2DParentComponentLookup.TryGetValue(target, out var componentLookup))
            {
                if (componentLookup.TryGetValue(typeof(T), out var component)) return component as T;
            }
            else
            {
                componentLookup = new Dictionary<Type, object>();
                Collider2DParentComponentLookup.Add(target, componentLookup);
            }

            var componentInstance = target.GetComponentInParent<T>();
            componentLookup.Add(typeof(T), componentInstance);
            return componentInstance;

        }

        /// <summary>
        /// Example: a Collider2D with no T whose parent holds T returns the parent's component. The
        /// null from the own search and the found parent component are each cached in their own
        /// table.
        /// </summary>
        public static T GetPhysRef<T>(this Collider2D target)
            where T : class
        {
            var component = target.GetRef<T>();
            return IsNull(component) ? target.GetParentRef<T>() : component;
        }

        /// <summary>
        /// Reset the cache for the componet lookup. Dont use this unless you are testing or know why you need to
        /// </summary>
        public static void ClearCache()
        {
            GameObjectComponentLookup.Clear();
            GameObjectParentComponentLookup.Clear();
            GameObjectChildComponentLookup.Clear();
            TransformComponentLookup.Clear();
            TransformChildComponentLookup.Clear();
            TransformParentComponentLookup.Clear();
            ColliderComponentLookup.Clear();
            ColliderChildComponentLookup.Clear();
            ColliderParentComponentLookup.Clear();
            Collider2DComponentLookup.Clear();
            Collider2DParentComponentLookup.Clear();
            Collider2DChildComponentLookup.Clear();
        }

        /// <summary>
        /// Will reset the component lookup on this specific object.
        /// </summary>
        /// <param name="gameObject"></param>
        public static void ClearComponentBinding(this GameObject gameObject)
        {
            // The per-type results are emptied and the object key removed, so a destroyed object is
            // not kept. The Transform and Collider caches for the same object are not touched.
            if (GameObjectComponentLookup.TryGetValue(gameObject, out var componentLookup))
            {
                componentLookup.Clear();
                GameObjectComponentLookup.Remove(gameObject);
            }

            if (GameObjectParentComponentLookup.TryGetValue(gameObject, out componentLookup))
            {
                componentLookup.Clear();
                GameObjectParentComponentLookup.Remove(gameObject);
            }

            if (GameObjectChildComponentLookup.TryGetValue(gameObject, out componentLookup))
            {
                componentLookup.Clear();
                GameObjectChildComponentLookup.Remove(gameObject);
            }
        }

        /// <summary>
        /// Will reset the component lookup on this specific transform (component, child and parent).
        /// </summary>
        /// <param name="transform"></param>
        public static void ClearComponentBinding(this Transform transform)
        {
            // This clears and removes only the caches keyed by this Transform instance. The caches
            // keyed by its GameObject and its colliders are left as they are.
            if (TransformComponentLookup.TryGetValue(transform, out var componentLookup))
            {
                componentLookup.Clear();
                TransformComponentLookup.Remove(transform);
            }

            if (TransformChildComponentLookup.TryGetValue(transform, out componentLookup))
            {
                componentLookup.Clear();
                TransformChildComponentLookup.Remove(transform);
            }

            if (TransformParentComponentLookup.TryGetValue(transform, out componentLookup))
            {
                componentLookup.Clear();
                TransformParentComponentLookup.Remove(transform);
            }
        }

        /// <summary>
        /// Will reset the component lookup on this specific collider (component, child and parent).
        /// </summary>
        /// <param name="collider"></param>
        public static void ClearComponentBinding(this Collider collider)
        {
            // Each check is skipped when the collider has no entry in that table, so calling this
            // on a collider that was never looked up, or twice in a row, does nothing.
            if (ColliderComponentLookup.TryGetValue(collider, out var componentLookup))
            {
                componentLookup.Clear();
                ColliderComponentLookup.Remove(collider);
            }

            if (ColliderChildComponentLookup.TryGetValue(collider, out componentLookup))
            {
                componentLookup.Clear();
                ColliderChildComponentLookup.Remove(collider);
            }

            if (ColliderParentComponentLookup.TryGetValue(collider, out componentLookup))
            {
                componentLookup.Clear();
                ColliderParentComponentLookup.Remove(collider);
            }
        }

        /// <summary>
        /// Unity's null: a destroyed or missing engine object is a live reference that equals null.
        /// </summary>
        private static bool IsNull(object component) =>
            component is Object engineObject ? engineObject == null : component == null;
        #endregion

    }

}
