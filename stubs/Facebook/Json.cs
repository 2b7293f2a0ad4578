// Stand-in for the Facebook SDK's Facebook.MiniJSON.Json (the SDK is not part of this project).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;

namespace Facebook.MiniJSON
{
    /// <summary>
    /// MiniJSON's plain JSON: objects are Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;,
    /// whole numbers long, other numbers double, then bool, string and null. The tokens are read and
    /// written by Newtonsoft.Json.
    /// </summary>
    public static class Json
    {
        /// <summary>Parses JSON text; null text or text that is not valid JSON gives null.</summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    if (!reader.Read())
                    {
                        return null;
                    }
                    object value = ReadValue(reader);
                    // Anything but whitespace after the value makes the text invalid.
                    if (reader.Read())
                    {
                        return null;
                    }
                    return value;
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object ReadValue(JsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    while (reader.Read() && reader.TokenType != JsonToken.EndObject)
                    {
                        string key = (string)reader.Value;
                        if (!reader.Read())
                        {
                            throw new JsonReaderException("Unexpected end of object.");
                        }
                        dict[key] = ReadValue(reader);
                    }
                    return dict;
                case JsonToken.StartArray:
                    List<object> list = new List<object>();
                    while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                    {
                        list.Add(ReadValue(reader));
                    }
                    return list;
                case JsonToken.Integer:
                    // A whole number too large for a long is kept as a double.
                    if (reader.Value is BigInteger big)
                    {
                        return (double)big;
                    }
                    return Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture);
                case JsonToken.Float:
                    return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
                case JsonToken.String:
                case JsonToken.Boolean:
                    return reader.Value;
                case JsonToken.Null:
                    return null;
                default:
                    throw new JsonReaderException("Unexpected token " + reader.TokenType);
            }
        }

        /// <summary>
        /// Writes a value as JSON: dictionaries as objects (keys as text), other collections as
        /// arrays, numbers, bools, strings and chars as themselves, null as null, anything else as its
        /// text.
        /// </summary>
        public static string Serialize(object obj)
        {
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                WriteValue(writer, obj);
            }
            return text.ToString();
        }

        static void WriteValue(JsonWriter writer, object value)
        {
            switch (value)
            {
                case null:
                    writer.WriteNull();
                    break;
                case string s:
                    writer.WriteValue(s);
                    break;
                case bool b:
                    writer.WriteValue(b);
                    break;
                case char c:
                    writer.WriteValue(c.ToString());
                    break;
                case IDictionary dict:
                    writer.WriteStartObject();
                    foreach (DictionaryEntry entry in dict)
                    {
                        writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                        WriteValue(writer, entry.Value);
                    }
                    writer.WriteEndObject();
                    break;
                case IEnumerable items:
                    writer.WriteStartArray();
                    foreach (object item in items)
                    {
                        WriteValue(writer, item);
                    }
                    writer.WriteEndArray();
                    break;
                case float f:
                    writer.WriteValue(f);
                    break;
                case double d:
                    writer.WriteValue(d);
                    break;
                case decimal m:
                    writer.WriteValue(m);
                    break;
                case sbyte _:
                case byte _:
                case short _:
                case ushort _:
                case int _:
                case uint _:
                case long _:
                    writer.WriteValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                    break;
                case ulong u:
                    writer.WriteValue(u);
                    break;
                default:
                    writer.WriteValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;
            }
        }
    }
}
