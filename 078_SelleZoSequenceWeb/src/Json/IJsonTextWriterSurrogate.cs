/*
 * Takes an object and returns the object to write in its place.
 */
namespace SelleZo.Sequence.Web.Json
{
    public interface IJsonTextWriterSurrogate
    {
        object GetObjectToWrite(object obj);
    }
}
