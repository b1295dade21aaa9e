// Stand-in for Unity: JsonUtility, on Newtonsoft.Json with Unity's serialization rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>Public and [SerializeField] fields of serializable types only: no properties, no dictionaries, enums as
    /// numbers; null strings, lists and nested objects are written empty, as Unity's serializer does.</summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityRules(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Ignore,
            FloatParseHandling = FloatParseHandling.Double,
            DateParseHandling = DateParseHandling.None
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            var text = new StringWriter();
            using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
            {
                // Newtonsoft writes any value here, so a top-level array, list or primitive comes
                // out as JSON of that kind, while Unity's JsonUtility handles only objects at the
                // top level and gives "{}" for such values.
                JsonSerializer.Create(s_settings).Serialize(writer, obj);
            }
            return text.ToString();
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                // A MonoBehaviour or ScriptableObject type is built here like any other class,
                // while Unity's FromJson throws for those types and needs FromJsonOverwrite
                // instead.
                return JsonConvert.DeserializeObject(json, type, s_settings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        private sealed class UnityRules : DefaultContractResolver
        {
            [ThreadStatic] private static int s_depth;

            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    chain.Insert(0, t);
                }
                var members = new List<MemberInfo>();
                foreach (Type t in chain)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                        if (marked && !f.IsInitOnly && !f.IsNotSerialized && IsSerializable(f.FieldType))
                        {
                            members.Add(f);
                        }
                    }
                }
                // Unity's own structs (Vector2Int, ...) may keep their components behind properties.
                if (members.Count == 0 && type.IsValueType && type.Namespace == "UnityEngine")
                {
                    string[] names = { "x", "y", "z", "w", "r", "g", "b", "a", "width", "height" };
                    members.AddRange(names.Select(n => type.GetProperty(n)).Where(p => p != null && p.CanWrite && p.GetSetMethod() != null));
                }
                return members;
            }

            protected override JsonObjectContract CreateObjectContract(Type type)
            {
                JsonObjectContract contract = base.CreateObjectContract(type);
                // Unity never calls a constructor with parameters: the parameterless one if there is
                // one (private too), else the object is made without a constructor.
                if (!type.IsValueType && !type.IsAbstract)
                {
                    bool plain = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
                    contract.DefaultCreator = () => plain ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                    contract.DefaultCreatorNonPublic = false;
                }
                contract.OnSerializingCallbacks.Add((o, c) => s_depth++);
                contract.OnSerializedCallbacks.Add((o, c) => s_depth--);
                return contract;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.PropertyName = member.Name;
                property.Readable = true;
                property.Writable = true;
                property.ValueProvider = new EmptyForNull(property.ValueProvider, property.PropertyType);
                return property;
            }

            /// <summary>Types Unity serializes in a field: primitives, strings, enums, Unity's structs, [Serializable]
            /// classes and structs of the game, and arrays and lists of those.</summary>
            private static bool IsSerializable(Type t)
            {
                Type element = ElementOf(t);
                if (element != null)
                {
                    return ElementOf(element) == null && IsSerializable(element);
                }
                if (t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr) || t == typeof(string) || t.IsEnum)
                {
                    return true;
                }
                if (t.IsValueType && t.Namespace == "UnityEngine")
                {
                    return true;
                }
                bool system = t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."));
                return !system && !t.IsAbstract && !t.IsInterface && !t.IsGenericType && !typeof(Object).IsAssignableFrom(t)
                    && t.IsDefined(typeof(SerializableAttribute), false);
            }

            private static Type ElementOf(Type t)
            {
                if (t.IsArray)
                {
                    return t.GetArrayRank() == 1 ? t.GetElementType() : typeof(void);
                }
                return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            }

            private sealed class EmptyForNull : IValueProvider
            {
                private readonly IValueProvider _inner;
                private readonly Type _type;

                public EmptyForNull(IValueProvider inner, Type type)
                {
                    _inner = inner;
                    _type = type;
                }

                public void SetValue(object target, object value)
                {
                    _inner.SetValue(target, value);
                }

                public object GetValue(object target)
                {
                    object value = _inner.GetValue(target);
                    if (value != null)
                    {
                        return value;
                    }
                    if (_type == typeof(string))
                    {
                        return "";
                    }
                    if (_type.IsArray)
                    {
                        return Array.CreateInstance(_type.GetElementType(), 0);
                    }
                    // Unity stops filling nested objects past a depth of 10.
                    return typeof(IList).IsAssignableFrom(_type) || s_depth < 10 ? Activator.CreateInstance(_type) : null;
                }
            }
        }
    }
}
