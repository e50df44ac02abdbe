/*
 * Exposes the Ews client and the EmailListenerCommand a listener job handler works with.
 */
using Rebex.Net;

namespace SelleZo.Sequence.Jobs.Listeners.Email
{
    public interface IEwsEmailListenerJobHandler
    {
        Ews Ews { get; }
        EmailListenerCommand Command { get; }
    }
}
