/*
 * Lets Json.NET write any IRawObject by handing its WriteTo an adapter over the JsonWriter, and
 * builds serializers configured with that converter and the data-stream contract resolver. Values
 * that are themselves IRawObject go through a fresh serializer whose converter loops back into
 * WriteJson, so nested raw objects serialize recursively. Reading is not supported.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelleZo.Sequence.DataStreams.Contracts;
using SelleZo.Sequence.DataStreams.Runtime;
using System;

namespace SelleZo.Sequence.DataStreams.Serialization
{
    internal class JsonObjectConverter : JsonConverter
    {
        public override bool CanConvert(Type valueType)
        {
            return typeof(IRawObject).IsAssignableFrom(valueType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Write-only: deserializing any IRawObject type with this converter throws
            // NotSupportedException.
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            ((IRawObject)value).WriteTo(new JsonObjectWriter(writer));
        }

        private class JsonObjectWriter : IRawObjectWriter
        {
            private JsonWriter writer;

            public JsonObjectWriter(JsonWriter writer)
            {
                this.writer = writer;
            }

            public void WriteStartArray()
            {
                writer.WriteStartArray();
            }

            public void WriteEndArray()
            {
                writer.WriteEndArray();
            }

            public void WriteStartObject()
            {
                writer.WriteStartObject();
            }

            public void WriteEndObject()
            {
                writer.WriteEndObject();
            }

            public void WritePropertyName(String name)
            {
                writer.WritePropertyName(name);
            }

            public void WriteValue(Object value)
            {
                if (value != null && typeof(IRawObject).IsAssignableFrom(value.GetType()))
                {
                    // The nested serializer is new, so only JsonSerializerHelper's settings apply
                    // inside the nested object, not those of the outer serializer.
                    JsonSerializerHelper.CreateSerializer().Serialize(writer, value);    
                }
                else
                {
                    writer.WriteValue(value);
                }              
            }

            public void WriteRawValue(String value)
            {
                writer.WriteRawValue(value);
            }
        }
    }

    public static class JsonSerializerHelper
    {
        public static JsonSerializer CreateSerializer()
        {
            var settings = new JsonSerializerSettings();
            ConfigureSerializerSettings(settings);
            return JsonSerializer.Create(settings);
        }

        public static void ConfigureSerializerSettings(JsonSerializerSettings settings)
        {
            // MaxDepth limits nesting to 20 levels while reading. TypeNameHandling.None neither
            // writes nor honours type metadata, and unknown members in the input are skipped.
            settings.MaxDepth = 20;
            settings.ContractResolver = new DataStreamContractResolver();
            settings.MissingMemberHandling = MissingMemberHandling.Ignore;
            // Null-valued properties are omitted from serialized output.
            settings.NullValueHandling = NullValueHandling.Ignore;
            settings.TypeNameHandling = TypeNameHandling.None;
            settings.Converters.Add(new JsonObjectConverter());

        }
    }
}
