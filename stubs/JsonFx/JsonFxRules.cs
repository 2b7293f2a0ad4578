// Stand-in for JsonFx.Json (JsonFx is not part of this project): the Newtonsoft.Json settings that
// reproduce what JsonFx reads and writes.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using NewtonsoftReader = Newtonsoft.Json.JsonReader;
using NewtonsoftWriter = Newtonsoft.Json.JsonWriter;

namespace JsonFx.Json
{
    internal static class JsonFxRules
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            Formatting = Formatting.None,
            // A collection made by a field initializer is replaced by the one read, not appended to.
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            DateParseHandling = DateParseHandling.DateTime,
            Converters = new List<JsonConverter> { new StringEnumConverter(), new ByteArrayConverter(), new DelegateConverter() },
        };

        /// <summary>
        /// JsonFx's members: public instance fields, and public properties that have both a getter and
        /// a setter (the setter may be non-public); get-only properties and indexers are left out.
        /// </summary>
        sealed class Resolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                foreach (PropertyInfo p in objectType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (p.GetIndexParameters().Length > 0 || p.GetGetMethod() == null || p.GetSetMethod(true) == null)
                    {
                        continue;
                    }
                    members.Add(p);
                }
                foreach (FieldInfo f in objectType.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    members.Add(f);
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                if (member is PropertyInfo p && p.GetSetMethod(true) != null)
                {
                    property.Writable = true;
                }
                return property;
            }
        }

        /// <summary>Byte arrays are written as arrays of numbers; base64 text is read too.</summary>
        sealed class ByteArrayConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(byte[]);
            }

            public override void WriteJson(NewtonsoftWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartArray();
                foreach (byte b in (byte[])value)
                {
                    writer.WriteValue(b);
                }
                writer.WriteEndArray();
            }

            public override object ReadJson(NewtonsoftReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }
                if (reader.TokenType == JsonToken.String)
                {
                    return Convert.FromBase64String((string)reader.Value);
                }
                List<byte> bytes = serializer.Deserialize<List<byte>>(reader);
                return bytes.ToArray();
            }
        }

        /// <summary>A delegate has no JSON form: it is written as null and read back as null.</summary>
        sealed class DelegateConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Delegate).IsAssignableFrom(objectType);
            }

            public override void WriteJson(NewtonsoftWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteNull();
            }

            public override object ReadJson(NewtonsoftReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                reader.Skip();
                return null;
            }
        }
    }
}
