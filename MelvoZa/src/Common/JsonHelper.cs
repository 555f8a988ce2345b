using Newtonsoft.Json;

namespace MelvoZa.Common
{
    /// <summary>
    /// JSON reading helpers.
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// Reads the text as a T; an empty or unreadable text gives the default passed in.
        /// </summary>
        public static T JosnDeserialize<T>(string json, T defaultValue)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return defaultValue;
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException)
            {
                return defaultValue;
            }
        }

        public static string JsonSerialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
