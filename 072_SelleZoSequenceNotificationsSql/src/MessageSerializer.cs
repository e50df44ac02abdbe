/*
 * Converts notification messages to and from UTF-16 JSON bytes used as broker message bodies. Type
 * names are embedded for every object so that Deserialize can rebuild the concrete
 * NotificationMessage subtype. Guid values are written through a write-only custom converter.
 */
namespace SelleZo.Sequence.Notifications.Sql
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using SelleZo.Sequence.Runtime;

    internal static class MessageSerializer
    {
        /// <summary>
        /// TypeNameHandling.All makes the serializer write $type entries for objects and
        /// collections and use them again when reading.
        /// </summary>
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All,
            Converters = new List<JsonConverter>()
            {
                new GuidConverter()
            }
        };

        internal static byte[] Serialize(NotificationMessage message)
        {
            string json = JsonConvert.SerializeObject(message, settings);
            // Encoding.Unicode is UTF-16 little-endian. Deserialize decodes with the same
            // encoding, and the two must stay in step or the JSON text comes back unreadable.
            return Encoding.Unicode.GetBytes(json);
        }

        internal static NotificationMessage Deserialize(byte[] buffer)
        {
            return JsonConvert.DeserializeObject<NotificationMessage>(Encoding.Unicode.GetString(buffer), settings);
        }

        /// <summary>
        /// Write-only converter that wraps each Guid as an object carrying $type and $value
        /// entries. Because CanRead is false, reading never reaches ReadJson and uses the
        /// serializer's default handling.
        /// </summary>
        private class GuidConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                if (ReferenceEquals(objectType, null))
                {
                    return false;
                }

                // True for Guid and for every type a Guid can be assigned to, for example object
                // or IComparable.
                return objectType.IsAssignableFrom(typeof(Guid));
            }

            public override bool CanRead => false;

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("$type");
                writer.WriteValue(typeof(Guid).FullName);
                writer.WritePropertyName("$value");
                writer.WriteValue((Guid)value);
                writer.WriteEndObject();
            }
        }
    }
}
