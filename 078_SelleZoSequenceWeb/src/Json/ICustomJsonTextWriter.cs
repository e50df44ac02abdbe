/*
 * A type that writes itself to a JsonTextWriter and supplies a JsonTypeInfo schema.
 */
namespace SelleZo.Sequence.Web.Json
{
    public interface ICustomJsonTextWriter
    {
        void Write(JsonTextWriter writer);
        JsonTypeInfo GetSchema();
    }
}
