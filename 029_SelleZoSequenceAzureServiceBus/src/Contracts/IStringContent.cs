namespace SelleZo.Sequence.AzureServiceBus.Contracts
{
    /// <summary>
    /// Lets MessageBodyContent read any string-based body without knowing its generic type.
    /// </summary>
    public interface IStringContent
    {
        StringBody Body { get; }
    }
}
