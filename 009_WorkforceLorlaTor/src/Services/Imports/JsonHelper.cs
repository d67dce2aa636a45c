/*
 * Converts values to and from JSON text with DataContractJsonSerializer, using UTF-8 for the bytes
 * in between.
 */
using System.IO;
using System.Text;
using System.Runtime.Serialization.Json;

namespace Workforce.LorlaTor.Services.Imports
{
    public static class JsonHelper
    {
        #region Serialize

        public static string JsonSerializer<T>(T t)
        {
            var ds = new DataContractJsonSerializer(typeof(T));
            string jsonString = string.Empty;
            // A null value is not serialized at all, so the result is an empty string.
            if (t != null)
            {
                using (var ms = new MemoryStream())
                {
                    ds.WriteObject(ms, t);
                    jsonString = Encoding.UTF8.GetString(ms.ToArray());
                }
            }

            return jsonString;
        }

        public static T JsonDeserialize<T>(string jsonString)
        {
            // Null or empty input returns default(T), for example null for a class or 0 for an
            // int.
            if (string.IsNullOrEmpty(jsonString))
                return default(T);

            var ds = new DataContractJsonSerializer(typeof(T));

            using (var jsonMs = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
            {
                // The string is encoded back to UTF-8 bytes and read through a memory stream,
                // mirroring the serializer above.
                return (T)ds.ReadObject(jsonMs);
            }

        }

        #endregion

    }
}
