// Stand-in for JsonFx.Json's JsonWriter (JsonFx is not part of this project); the work is handed to
// Newtonsoft.Json with JsonFx's rules (see JsonFxRules).
using Newtonsoft.Json;

namespace JsonFx.Json
{
    public static class JsonWriter
    {
        /// <summary>
        /// Writes compact JSON of the public fields and the public read/write properties of the value,
        /// enums by name.
        /// </summary>
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, JsonFxRules.Settings);
        }
    }
}
