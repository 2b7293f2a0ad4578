// Stand-in for CodeStage Anti-Cheat Toolkit's Obscured types (the toolkit is not part of this project):
// makes Newtonsoft.Json read and write an Obscured value as its plain value.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Writes an Obscured value as the plain number or string it holds, and reads the plain value back
    /// into a newly encrypted one.
    /// </summary>
    public sealed class ObscuredJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ObscuredInt) || objectType == typeof(ObscuredLong)
                || objectType == typeof(ObscuredULong) || objectType == typeof(ObscuredFloat)
                || objectType == typeof(ObscuredDouble) || objectType == typeof(ObscuredString);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            switch (value)
            {
                case null: writer.WriteNull(); break;
                case ObscuredInt v: writer.WriteValue((int)v); break;
                case ObscuredLong v: writer.WriteValue((long)v); break;
                case ObscuredULong v: writer.WriteValue((ulong)v); break;
                case ObscuredFloat v: writer.WriteValue((float)v); break;
                case ObscuredDouble v: writer.WriteValue((double)v); break;
                case ObscuredString v: writer.WriteValue((string)v); break;
                default: throw new JsonSerializationException("Not an Obscured value: " + value.GetType());
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                // A null string stays null; a null number reads as the type's zero.
                return objectType == typeof(ObscuredString) ? null : Activator.CreateInstance(objectType);
            }
            if (objectType == typeof(ObscuredInt)) return (ObscuredInt)serializer.Deserialize<int>(reader);
            if (objectType == typeof(ObscuredLong)) return (ObscuredLong)serializer.Deserialize<long>(reader);
            if (objectType == typeof(ObscuredULong)) return (ObscuredULong)serializer.Deserialize<ulong>(reader);
            if (objectType == typeof(ObscuredFloat)) return (ObscuredFloat)serializer.Deserialize<float>(reader);
            if (objectType == typeof(ObscuredDouble)) return (ObscuredDouble)serializer.Deserialize<double>(reader);
            return (ObscuredString)serializer.Deserialize<string>(reader);
        }
    }
}
