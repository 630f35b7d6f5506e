// Replacement of Behavior Designer's tree serialization at run time: per-instance tree copies and the tree's Unity object list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// A tree's data is the graph reached from the root through data fields: public or [SerializeField]
    /// instance fields that are not readonly or [NonSerialized] (Task's runner bookkeeping is not data).
    /// In that graph, tasks, shared variables and plain objects of the game's own classes (such as
    /// CollisionData) are copied once each, so an object held in two places is still one object in
    /// the copy; lists and arrays are copied element by element; Unity objects go through the given
    /// map (or stay as they are); strings, value types and the objects of System and UnityEngine classes
    /// other than lists and arrays are kept as they are.
    /// </summary>
    internal static class TreeCopy
    {
        private static readonly Dictionary<Type, List<FieldInfo>> s_DataFields = new Dictionary<Type, List<FieldInfo>>();

        private static List<FieldInfo> DataFields(Type type)
        {
            if (s_DataFields.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        list.Add(f);
            s_DataFields[type] = list;
            return list;
        }

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>Objects copied field by field: tasks, shared variables and the game's own plain classes.</summary>
        private static bool IsCopiedByFields(Type t) =>
            t.IsClass && !t.IsArray && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly &&
            !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal) && !(t.Namespace ?? "").StartsWith("UnityEngine", StringComparison.Ordinal) &&
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        internal static Task Copy(Task root, IDictionary<UnityEngine.Object, UnityEngine.Object> objects) =>
            (Task)CopyValue(root, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), objects);

        private static object CopyValue(object value, Dictionary<object, object> copies, IDictionary<UnityEngine.Object, UnityEngine.Object> objects)
        {
            if (value is null) return null;
            if (value is UnityEngine.Object uo) return objects.TryGetValue(uo, out var mapped) ? mapped : uo;
            Type t = value.GetType();
            if (t.IsValueType || value is string) return value;
            if (copies.TryGetValue(value, out var done)) return done;
            if (value is Array source)
            {
                var array = Array.CreateInstance(t.GetElementType(), source.Length);
                copies[value] = array;
                for (int i = 0; i < source.Length; i++) array.SetValue(CopyValue(source.GetValue(i), copies, objects), i);
                return array;
            }
            if (IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                copies[value] = list;
                foreach (var item in (IList)value) list.Add(CopyValue(item, copies, objects));
                return list;
            }
            if (!IsCopiedByFields(t)) return value;
            object copy = Activator.CreateInstance(t, true);
            copies[value] = copy;
            foreach (var f in DataFields(t)) f.SetValue(copy, CopyValue(f.GetValue(value), copies, objects));
            return copy;
        }

        /// <summary>The distinct Unity objects reached through the tree's data, in a fixed order.</summary>
        internal static List<UnityEngine.Object> CollectObjects(Task root)
        {
            var found = new List<UnityEngine.Object>();
            Visit(root, new HashSet<object>(ReferenceEqualityComparer.Instance), found);
            return found;
        }

        private static void Visit(object value, HashSet<object> seen, List<UnityEngine.Object> found)
        {
            if (value is null || value is string || value.GetType().IsValueType) return;
            if (!seen.Add(value)) return;
            if (value is UnityEngine.Object uo) { found.Add(uo); return; }
            if (value is Array || IsList(value.GetType()))
            {
                foreach (var item in (IEnumerable)value) Visit(item, seen, found);
                return;
            }
            if (!IsCopiedByFields(value.GetType())) return;
            foreach (var f in DataFields(value.GetType())) Visit(f.GetValue(value), seen, found);
        }

        /// <summary>Gives the task's null shared-variable fields a fresh instance of their type.</summary>
        internal static void FillSharedVariables(Task task)
        {
            foreach (var f in DataFields(task.GetType()))
                if (typeof(SharedVariable).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.GetValue(task) == null)
                    f.SetValue(task, Activator.CreateInstance(f.FieldType, true));
        }
    }
}
