using System.Collections.ObjectModel;

namespace SelleZo.Sequence.WindowsServices.BRS.Messaging
{
    /// <summary>
    /// The delegates of a message's recipient, each with the e-mail address a copy goes to.
    /// </summary>
    public sealed class MessageDelegateItemCollection : Collection<MessageDelegateItem>
    {
    }
}
