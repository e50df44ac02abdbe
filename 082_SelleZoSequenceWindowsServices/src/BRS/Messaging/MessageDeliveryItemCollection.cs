using System.Collections.ObjectModel;

namespace SelleZo.Sequence.WindowsServices.BRS.Messaging
{
    /// <summary>
    /// The messages a delivery data provider reads as not yet sent, in the order it reads them.
    /// </summary>
    public sealed class MessageDeliveryItemCollection : Collection<MessageDeliveryItem>
    {
    }
}
