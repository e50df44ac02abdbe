/*
 * Holds one key and one value with settable properties, built empty or from both.
 */
namespace SelleZo.Sequence.AzureServiceBus.Contracts
{
    public class PropertyPair<TKey, TValue>
    {
        public TKey Key { get;set; }
        public TValue Value { get; set; }

        public PropertyPair() { }

        public PropertyPair(TKey key, TValue value)
        {
            this.Key = key;
            this.Value = value;
        }
    }
}
