namespace SelleZo.Sequence.AzureServiceBus.Contracts
{
    /// <summary>
    /// Exposes the message body as a StringBody without the caller needing the content's generic
    /// body type.
    /// </summary>
    public interface IStringContent
    {
        StringBody Body { get; }
    }
}
