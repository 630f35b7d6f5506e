// Stand-in for UnityEngine.JsonUtility: JSON with the rules of Unity's serializer (public and [SerializeField] fields only,
// no properties, Dictionary/HashSet and other unsupported types skipped, [Serializable] classes/structs and List<>/arrays
// of them nested, enums as numbers, Unity structs by their fields), written and read by Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's JsonUtility, this stub has no FromJsonOverwrite. JSON can only be read into a
    /// new object through FromJson, never into an existing one.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
            TypeNameHandling = TypeNameHandling.None,
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        /// <summary>The object's serialized fields as JSON; "" for null. Pretty printing indents by four spaces.</summary>
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var serializer = JsonSerializer.Create(s_Settings);
            using var text = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            using (var writer = new JsonTextWriter(text))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                serializer.Serialize(writer, obj, obj.GetType());
            }
            return text.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        /// <summary>A new object of 'type' (its constructor runs, so fields absent from the JSON keep their initial values).</summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeof(MonoBehaviour).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
                throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            try { return JsonConvert.DeserializeObject(json, type, s_Settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        /// <summary>Which fields Unity's serializer writes, and the null values it never writes.</summary>
        private sealed class UnityFieldsResolver : DefaultContractResolver
        {
            private static bool IsListType(Type t) =>
                (t.IsArray && t.GetArrayRank() == 1) || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

            private static Type ElementOf(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

            private static bool IsUnityStruct(Type t) => t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.Namespace == "UnityEngine";

            /// <summary>A type whose fields are written as a nested JSON object.</summary>
            private static bool IsComposite(Type t) =>
                IsUnityStruct(t) ||
                (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !t.IsPrimitive &&
                 !t.IsEnum && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t) && !IsListType(t) &&
                 !typeof(Object).IsAssignableFrom(t) && !typeof(System.Collections.IDictionary).IsAssignableFrom(t) &&
                 !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(HashSet<>)));

            private static bool IsValueField(Type t) =>
                t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || IsComposite(t);

            private static bool IsSerializableField(Type t) =>
                IsValueField(t) || (IsListType(t) && IsValueField(ElementOf(t)));

            protected override JsonContract CreateContract(Type objectType)
            {
                if (IsComposite(objectType) || (typeof(Object).IsAssignableFrom(objectType))) return CreateObjectContract(objectType);
                // Types that are neither composite nor Object-derived, such as a top-level array
                // or List, fall through to Newtonsoft's own contracts. So ToJson of an array gives
                // a JSON array, where Unity's JsonUtility does not serialize a top-level array and
                // gives "{}".
                return base.CreateContract(objectType);
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var chain = new List<Type>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    // Unity's own component classes contribute nothing to a script's JSON.
                    if (typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly) break;
                    chain.Insert(0, t);
                }
                bool allFields = IsUnityStruct(objectType);
                var members = new List<MemberInfo>();
                var names = new HashSet<string>();
                foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Compiler-generated fields are skipped here, so an auto-property's backing
                    // field marked [field: SerializeField] is never written or read. Unity
                    // serializes such a field under its backing-field name.
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
                    bool marked = allFields || f.IsPublic || f.IsDefined(typeof(SerializeField), true);
                    // A field whose type derives from UnityEngine.Object fails
                    // IsSerializableField, because IsComposite excludes Object types, so the
                    // reference is left out of the JSON entirely. Unity's ToJson writes such a
                    // reference as an object holding its instanceID.
                    if (!marked || !IsSerializableField(f.FieldType) || !names.Add(f.Name)) continue;
                    members.Add(f);
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.PropertyName = member.Name;
                property.Readable = true;
                property.Writable = true;
                property.Ignored = false;
                property.ShouldSerialize = null;
                property.DefaultValueHandling = DefaultValueHandling.Include;
                property.NullValueHandling = NullValueHandling.Include;
                property.ValueProvider = new NoNullsProvider(property.ValueProvider, ((FieldInfo)member).FieldType);
                return property;
            }

            /// <summary>Unity never writes null: strings become "", lists and arrays [], nested classes a fresh instance
            /// (a class that can contain itself is left null rather than expanded without end).</summary>
            private sealed class NoNullsProvider : IValueProvider
            {
                private readonly IValueProvider m_Inner;
                private readonly Type m_Type;

                public NoNullsProvider(IValueProvider inner, Type type) { m_Inner = inner; m_Type = type; }

                public void SetValue(object target, object value) => m_Inner.SetValue(target, value);

                public object GetValue(object target) => m_Inner.GetValue(target) ?? Blank(m_Type);

                private static object Blank(Type t)
                {
                    if (t == typeof(string)) return "";
                    if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
                    if (IsListType(t)) return Activator.CreateInstance(t);
                    if (t.IsClass && IsComposite(t) && !ContainsItself(t, t, new HashSet<Type>()))
                        return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                            ? Activator.CreateInstance(t, true)
                            : RuntimeHelpers.GetUninitializedObject(t);
                    return null;
                }

                private static bool ContainsItself(Type root, Type t, HashSet<Type> seen)
                {
                    if (!seen.Add(t)) return false;
                    for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                    foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        Type ft = IsListType(f.FieldType) ? ElementOf(f.FieldType) : f.FieldType;
                        if (!ft.IsClass || !IsComposite(ft)) continue;
                        if (ft == root || ContainsItself(root, ft, seen)) return true;
                    }
                    return false;
                }
            }
        }
    }
}
