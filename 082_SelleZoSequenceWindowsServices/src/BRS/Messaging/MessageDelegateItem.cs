/*
 * Holds a delegate's display name and email address.
 */
namespace SelleZo.Sequence.WindowsServices.BRS.Messaging
{
    public class MessageDelegateItem
    {
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
