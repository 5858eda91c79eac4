/*
 * Re-indents a JSON string by streaming its tokens from a JsonTextReader straight into a
 * JsonTextWriter set to indented formatting. Structure and values are kept and only whitespace
 * changes; malformed input throws from Newtonsoft.Json.
 */
using Newtonsoft.Json;
using System.IO;

namespace ValvoTec.Core.Utils
{
    class JSONUtils
    {
        public static string JsonPrettify(string json)
        {
            using (var stringReader = new StringReader(json))
            using (var stringWriter = new StringWriter())
            {
                var jsonReader = new JsonTextReader(stringReader);
                var jsonWriter = new JsonTextWriter(stringWriter) { Formatting = Formatting.Indented};
                jsonWriter.WriteToken(jsonReader);
                return stringWriter.ToString();
            }
        }
    }
}
