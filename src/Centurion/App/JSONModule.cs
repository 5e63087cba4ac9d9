/*
 * Thin static wrappers over Newtonsoft.Json's JsonConvert. They turn string dictionaries and
 * dynamic values into JSON text, and parse JSON text back into dynamic values, dynamic arrays,
 * string lists and dictionaries. Each method makes a single JsonConvert call and keeps no state,
 * so parse errors reach the caller as Newtonsoft exceptions.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;

namespace Centurion_v1._0.Centurion.App
{
    [Obfuscation(Exclude = true)]
    public class JsonModule
    {
        public static string SerializeDictionary(Dictionary<string, string> inputDictionary)
        {
            // Produces compact output with no indentation. This is the form the order handlers
            // write into the history and chat columns.
            return JsonConvert.SerializeObject(inputDictionary);
        }

        public static string SerializeDynamic(dynamic inputObject)
        {
            // Indented output spreads the JSON over several lines, unlike SerializeDictionary.
            string jsonOutput = JsonConvert.SerializeObject(inputObject, Newtonsoft.Json.Formatting.Indented);
            return jsonOutput;
        }

        public static dynamic DeserializeIntoDynamic(string jsonString)
        {
            // With no target type, Newtonsoft returns JToken-based objects (JObject, JArray,
            // JValue), which callers reach through dynamic.
            var deserializedObject = JsonConvert.DeserializeObject(jsonString);
            return deserializedObject;
        }

        public static dynamic[] DeserializeIntoDynamicArray(string jsonString)
        {
            var deserializedObject = JsonConvert.DeserializeObject<dynamic[]>(jsonString);
            return deserializedObject;
        }

        public static List<string> DeserializeIntoList(string jsonString)
        {
            var deserializedObject = JsonConvert.DeserializeObject<List<string>>(jsonString);
            return deserializedObject;
        }

        public static Dictionary<string, string> DeserializeIntoDictionary(string jsonString)
        {
            // The JSON literal null yields null rather than an empty dictionary, so callers must
            // check for it.
            var deserializedObject = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);
            return deserializedObject;
        }

        public static Dictionary<string, dynamic> DeserializeIntoDynamicDictionary(string jsonString)
        {
            var deserializedObject = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(jsonString);
            return deserializedObject;
        }
    }
}
