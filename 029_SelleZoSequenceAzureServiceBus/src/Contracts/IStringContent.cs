namespace SelleZo.Sequence.AzureServiceBus.Contracts
{
    /// <summary>
    /// Exposes the message body as a StringBody without the caller needing the content's generic
    /// body type. Lets MessageBodyContent read any string-based body without knowing its generic type.
    /// </summary>
    public interface IStringContent
    {
        StringBody Body { get; }
    }
}
