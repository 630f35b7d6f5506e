using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace EditorExtensions.Attributes
{
    /// <summary>
    /// What the editor does for <see cref="RootOnlyAttribute"/>, <see cref="RootChildAttribute"/>,
    /// <see cref="ChildOnlyAttribute"/> and <see cref="AutoAttribute"/>, for objects built without
    /// it: every such field of every behaviour under a root that is still empty is filled.
    /// Fields already assigned are left alone, and so are [Auto] values such as numbers and flags.
    /// </summary>
    public static class AutoFill
    {
        private const BindingFlags InstanceFields =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private enum Source
        {
            /// <summary>The behaviour's own game object.</summary>
            Root,
            /// <summary>Objects below it, not the object itself.</summary>
            Children,
            /// <summary>The object first, then its children; a single reference falls back to its parents.</summary>
            SelfThenChildren
        }

        /// <summary>
        /// Fills the empty attributed fields of every behaviour on root and below it, inactive
        /// objects included.
        /// </summary>
        public static void Fill(GameObject root)
        {
            foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Fill(behaviour);
            }
        }

        private static void Fill(MonoBehaviour behaviour)
        {
            var fields = new List<FieldInfo>();
            for (var type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                fields.AddRange(type.GetFields(InstanceFields));
            }

            // [Auto] may derive from a sibling field, so it runs after the others are filled.
            foreach (var field in fields)
            {
                if (field.IsDefined(typeof(RootOnlyAttribute), true))
                {
                    FillField(behaviour, field, behaviour.gameObject, Source.Root, true);
                }
                else if (field.IsDefined(typeof(RootChildAttribute), true))
                {
                    FillField(behaviour, field, behaviour.gameObject, Source.Children, true);
                }
                else if (field.GetCustomAttribute<ChildOnlyAttribute>(true) is ChildOnlyAttribute childOnly)
                {
                    FillField(behaviour, field, behaviour.gameObject, Source.Children, childOnly.IncludeInactive);
                }
            }

            foreach (var field in fields)
            {
                if (field.IsDefined(typeof(AutoAttribute), true))
                {
                    var from = DerivedSource(behaviour, field, fields) ?? behaviour.gameObject;
                    FillField(behaviour, field, from, Source.SelfThenChildren, true);
                }
            }
        }

        /// <summary>
        /// An [Auto] field named after another reference field plus a word (_rootGO next to _root,
        /// _cameraTrm next to _camera, _boostPlateTweener next to _boostPlate) is searched for on
        /// that field's object. The longest such sibling wins.
        /// </summary>
        private static GameObject DerivedSource(MonoBehaviour behaviour, FieldInfo field, List<FieldInfo> fields)
        {
            FieldInfo best = null;
            foreach (var sibling in fields)
            {
                string name = sibling.Name;
                if (sibling == field || name.Length >= field.Name.Length) continue;
                if (!field.Name.StartsWith(name, StringComparison.Ordinal)) continue;
                if (!char.IsUpper(field.Name[name.Length])) continue;
                if (name.TrimStart('_').Length < 2 || name == "m_") continue;
                if (best != null && best.Name.Length >= name.Length) continue;

                if (ObjectOf(sibling.GetValue(behaviour)) != null)
                {
                    best = sibling;
                }
            }

            return best == null ? null : ObjectOf(best.GetValue(behaviour));
        }

        private static GameObject ObjectOf(object value)
        {
            switch (value)
            {
                case GameObject go when go != null: return go;
                case Component component when component != null: return component.gameObject;
                default: return null;
            }
        }

        private static void FillField(MonoBehaviour behaviour, FieldInfo field, GameObject from, Source source, bool includeInactive)
        {
            var fieldType = field.FieldType;
            var current = field.GetValue(behaviour);

            if (fieldType.IsArray || IsList(fieldType))
            {
                var elementType = fieldType.IsArray ? fieldType.GetElementType() : fieldType.GetGenericArguments()[0];
                if (!IsFillable(elementType) || ((current as ICollection)?.Count ?? 0) > 0) return;

                var found = Find(from, elementType, source, includeInactive, false);
                if (found.Count == 0) return;

                if (fieldType.IsArray)
                {
                    var array = Array.CreateInstance(elementType, found.Count);
                    for (int i = 0; i < found.Count; i++) array.SetValue(found[i], i);
                    field.SetValue(behaviour, array);
                }
                else
                {
                    var list = (IList)(current ?? Activator.CreateInstance(fieldType));
                    foreach (var item in found) list.Add(item);
                    field.SetValue(behaviour, list);
                }

                return;
            }

            if (!IsFillable(fieldType) || !IsEmpty(current)) return;

            var first = Find(from, fieldType, source, includeInactive, true);
            if (first.Count > 0)
            {
                field.SetValue(behaviour, first[0]);
            }
        }

        /// <summary>
        /// Matches in hierarchy order. A GameObject type matches objects (through their
        /// transforms).
        /// </summary>
        private static List<object> Find(GameObject from, Type type, Source source, bool includeInactive, bool single)
        {
            bool wantsObject = type == typeof(GameObject);
            var searchType = wantsObject ? typeof(Transform) : type;
            var found = new List<object>();

            IEnumerable<Component> candidates;
            switch (source)
            {
                case Source.Root:
                    candidates = from.GetComponents<Component>();
                    break;
                case Source.Children:
                    candidates = Below(from, includeInactive);
                    break;
                default:
                    candidates = from.GetComponentsInChildren<Component>(includeInactive);
                    break;
            }

            Collect(candidates, searchType, wantsObject, found, single);

            if (found.Count == 0 && single && source == Source.SelfThenChildren)
            {
                Collect(from.GetComponentsInParent<Component>(true), searchType, wantsObject, found, true);
            }

            return found;
        }

        private static IEnumerable<Component> Below(GameObject from, bool includeInactive)
        {
            foreach (var component in from.GetComponentsInChildren<Component>(includeInactive))
            {
                if (component.gameObject != from) yield return component;
            }
        }

        private static void Collect(IEnumerable<Component> candidates, Type type, bool wantsObject, List<object> found, bool single)
        {
            foreach (var component in candidates)
            {
                if (!type.IsInstanceOfType(component)) continue;

                found.Add(wantsObject ? (object)component.gameObject : component);
                if (single) return;
            }
        }

        private static bool IsList(Type type) =>
            type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>
        /// Game objects, components and interfaces components implement; not assets or values.
        /// </summary>
        private static bool IsFillable(Type type) =>
            type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsInterface;

        private static bool IsEmpty(object value) =>
            value == null || (value is UnityEngine.Object unityObject && unityObject == null);
    }
}
