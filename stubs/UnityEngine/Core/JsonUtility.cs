// Stand-in for Unity's JsonUtility, handed to Newtonsoft.Json with Unity's rules: the fields that are public or
// [SerializeField] (not [NonSerialized], not static), no properties; text that is not JSON throws an ArgumentException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        internal sealed class UnityContractResolver : DefaultContractResolver
        {
            readonly bool m_ResolveAssets;

            public UnityContractResolver(bool resolveAssets)
            {
                m_ResolveAssets = resolveAssets;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                List<Type> chain = new List<Type>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    chain.Insert(0, t);
                }
                foreach (Type t in chain)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // With resolveAssets off, fields holding engine objects are left out,
                        // unlike Unity, which writes them as instance IDs.
                        if (IsSerialized(f) && (m_ResolveAssets || !typeof(Object).IsAssignableFrom(f.FieldType)))
                        {
                            members.Add(f);
                        }
                    }
                }
                return members;
            }

            internal static bool IsSerialized(FieldInfo f)
            {
                if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
                {
                    return false;
                }
                if (f.Name.Contains("<"))
                {
                    return false;
                }
                return f.IsPublic || f.GetCustomAttributes(typeof(SerializeField), true).Length > 0;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                {
                    // like Unity, a class without a parameterless constructor is made without running one
                    c.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                    c.DefaultCreatorNonPublic = false;
                }
                if (typeof(ScriptableObject).IsAssignableFrom(objectType))
                {
                    c.DefaultCreator = () => ScriptableObject.CreateInstance(objectType);
                }
                return c;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                if (m_ResolveAssets && typeof(Object).IsAssignableFrom(objectType) && !typeof(ScriptableObject).IsAssignableFrom(objectType))
                {
                    JsonContract contract = base.CreateContract(objectType);
                    contract.Converter = new AssetReferenceConverter();
                    return contract;
                }
                return base.CreateContract(objectType);
            }
        }

        /// <summary>In data assets a field holding an engine object names it by address.</summary>
        sealed class AssetReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }
                string address = reader.Value as string;
                return EngineAssets.Find(address, objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                Object o = value as Object;
                writer.WriteValue(o ? o.name : null);
            }
        }

        internal static JsonSerializerSettings Settings(bool resolveAssets)
        {
            return new JsonSerializerSettings
            {
                ContractResolver = new UnityContractResolver(resolveAssets),
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                NullValueHandling = NullValueHandling.Include,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                Error = (s, e) =>
                {
                    // a field of the wrong type is skipped, as Unity does; text that is not JSON is not handled here
                    if (!(e.ErrorContext.Error is JsonReaderException))
                    {
                        Debug.LogWarning("JsonUtility: " + e.ErrorContext.Error.Message);
                        e.ErrorContext.Handled = true;
                    }
                }
            };
        }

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
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings(false));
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
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            try
            {
                // A top-level array or primitive deserializes here, unlike Unity, which throws
                // when the JSON is not an object.
                return JsonConvert.DeserializeObject(json, type, Settings(false));
            }
            catch (JsonReaderException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
        }

        /// <summary>Fills a data asset from its JSON; engine objects named in it are looked up by address.</summary>
        internal static void FromAssetJson(string json, object target)
        {
            JsonConvert.PopulateObject(json, target, Settings(true));
        }
    }
}
