/*
 * Converts DateTime values for System.Text.Json. Reading accepts any string that DateTime.TryParse
 * understands and otherwise falls back to the reader's strict parsing. Writing always emits a
 * "yyyy-MM-dd HH:mm:ss" string.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MelvoZa.WebApiServer
{
    public class EDatetimeJsonConverter : System.Text.Json.Serialization.JsonConverter<DateTime>
    {
        public override DateTime Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
        {
            // TryParse uses the current culture; a non-string token or unparseable text falls
            // through to GetDateTime, which throws unless the string is ISO 8601.
            if (reader.TokenType == JsonTokenType.String && DateTime.TryParse(reader.GetString(), out DateTime result))
            {
                return result;
            }

            return reader.GetDateTime();
        }

        public override void Write(System.Text.Json.Utf8JsonWriter writer, DateTime value, System.Text.Json.JsonSerializerOptions options)
        {
            // Fractional seconds, Kind and offset are dropped, so a value with milliseconds loses
            // them on a round trip.
            writer.WriteStringValue(value.ToString("yyyy-MM-dd HH:mm:ss"));
        }
    }
}
