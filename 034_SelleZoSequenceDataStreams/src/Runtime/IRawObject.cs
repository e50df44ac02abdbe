/*
 * Lets an object serialize itself by pushing tokens into an IRawObjectWriter instead of returning
 * text. The writer's methods are named like those of a JSON writer: start and end calls open and
 * close arrays or objects, and WritePropertyName names the next value inside an object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelleZo.Sequence.Specialized;
using SelleZo.Linq;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public interface IRawObject
    {
        void WriteTo(IRawObjectWriter writer);
    }

    public interface IRawObjectWriter
    {
        void WriteStartArray();
        void WriteEndArray();
        void WriteStartObject();
        void WriteEndObject();
        void WritePropertyName(string name);
        void WriteValue(object value);
        /// <summary>
        /// Takes text already in output form, unlike WriteValue, which takes an object.
        /// </summary>
        void WriteRawValue(string value);
    }
}
