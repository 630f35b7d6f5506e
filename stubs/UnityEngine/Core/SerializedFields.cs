// Stand-in for Unity's serializer, as far as the runtime shows it: which fields are serialized, null serialized
// fields filled when an object is created, and the field-by-field copy that Instantiate makes of a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        private static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        internal static List<FieldInfo> Of(Type type)
        {
            if (s_Fields.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true);
                    if (marked && IsSerializable(f.FieldType)) list.Add(f);
                }
            }
            s_Fields[type] = list;
            return list;
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsGenericType) return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface;
        }

        private static bool IsPlainClass(Type t) =>
            t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray &&
            !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        /// <summary>Gives null serialized strings, lists, arrays and [Serializable] class fields a value, as Unity's serializer does.</summary>
        internal static void FillNulls(object target) => FillNulls(target, 0);

        private static void FillNulls(object target, int depth)
        {
            // Filling stops below eight nested levels here (depth 0 to 7), while Unity's
            // serializer goes ten levels deep before it stops.
            if (target == null || depth > 7) return;
            foreach (var f in Of(target.GetType()))
            {
                Type t = f.FieldType;
                object value = f.GetValue(target);
                if (value == null)
                {
                    if (t == typeof(string)) value = "";
                    else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                    else if (IsPlainClass(t) && !t.IsGenericTypeDefinition && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                        value = Activator.CreateInstance(t, true);
                    else continue;
                    f.SetValue(target, value);
                    if (IsPlainClass(t)) FillNulls(value, depth + 1);
                }
                else if (IsPlainClass(t) && t != target.GetType()) FillNulls(value, depth + 1);
            }
        }

        /// <summary>Copies the serialized fields of 'source' into 'target', pointing references inside the cloned
        /// hierarchy (the map) at their clones.</summary>
        internal static void CopyInto(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var f in Of(source.GetType()))
                f.SetValue(target, Copy(f.GetValue(source), f.FieldType, map, 0));
        }

        private static object Copy(object value, Type declared, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy. Unity's Instantiate passes through its
            // serializer, so in the clone it gives a null string, array, list or [Serializable]
            // class field an empty value.
            if (value == null) return null;
            if (value is Object uo) return map != null && map.TryGetValue(uo, out var mapped) ? mapped : uo;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || depth > 7) return value;
            if (t.IsArray)
            {
                var src = (Array)value;
                var dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(Copy(src.GetValue(i), t.GetElementType(), map, depth + 1), i);
                return dst;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var dst = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value) dst.Add(Copy(item, t.GetGenericArguments()[0], map, depth + 1));
                return dst;
            }
            if (!IsSerializable(t)) return value;
            // The copy takes the value's runtime type, so a field declared as a base class keeps a
            // derived instance. Outside [SerializeReference], Unity's serializer rebuilds such a
            // field as its declared type.
            object copy = t.IsValueType ? value : Activator.CreateInstance(t, true);
            if (t.IsValueType && t.Namespace == "UnityEngine") return value;
            foreach (var f in Of(t)) f.SetValue(copy, Copy(f.GetValue(value), f.FieldType, map, depth + 1));
            return copy;
        }
    }
}
