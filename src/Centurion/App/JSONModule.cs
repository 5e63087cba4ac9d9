using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Centurion_v1._0.Centurion.App
{
    /// <summary>
    /// Thin wrappers over Json.NET; a null or malformed string gives Json.NET's own result or
    /// exception, not a handled value.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class JsonModule
    {
        public static string SerializeDictionary(Dictionary<string, string> inputDictionary)
        {
            return JsonConvert.SerializeObject(inputDictionary);
        }

        public static string SerializeDynamic(dynamic inputObject)
        {
            // Indented output, unlike SerializeDictionary, which writes compact JSON for the
            // database columns.
            string jsonOutput = JsonConvert.SerializeObject(inputObject, Newtonsoft.Json.Formatting.Indented);
            return jsonOutput;
        }

        public static dynamic DeserializeIntoDynamic(string jsonString)
        {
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

        /// <summary>
        /// Used for the history, chat, employees and orders columns; the JSON text "null" returns
        /// null, and non-string values are converted to strings where Json.NET can.
        /// </summary>
        public static Dictionary<string, string> DeserializeIntoDictionary(string jsonString)
        {
            var deserializedObject = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);
            return deserializedObject;
        }

        public static Dictionary<string, dynamic> DeserializeIntoDynamicDictionary(string jsonString)
        {
            var deserializedObject = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(jsonString);
            return deserializedObject;
        }

        /// <summary>
        /// Reads a colour stored as "r,g,b", like every other colour column; other text gives white.
        /// </summary>
        public static Brush DeserializeIntoBrush(string colourString)
        {
            return new SolidColorBrush(Tools.TranslateColorFromString(colourString));
        }

        /// <summary>
        /// Reads an image stored as base64 text; an empty value means no image and gives null.
        /// </summary>
        public static ImageSource DeserializeIntoImageSource(string base64String)
        {
            if (string.IsNullOrEmpty(base64String)) return null;

            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = new MemoryStream(Convert.FromBase64String(base64String));
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            return bitmapImage;
        }
    }
}
