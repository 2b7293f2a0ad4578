// Stand-in for JsonFx.Json's JsonReader (JsonFx is not part of this project); the work is handed to
// Newtonsoft.Json with JsonFx's rules (see JsonFxRules).
using Newtonsoft.Json;

namespace JsonFx.Json
{
    public static class JsonReader
    {
        /// <summary>
        /// Builds a T from JSON: members named in the text are set (read/write properties even with a
        /// non-public setter), members not named keep their initial values, unknown names are skipped.
        /// Malformed text throws.
        /// </summary>
        public static T Deserialize<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value, JsonFxRules.Settings);
        }
    }
}
