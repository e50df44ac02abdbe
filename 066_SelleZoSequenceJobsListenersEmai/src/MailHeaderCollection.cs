/*
 * Ordered, serializable list of the headers a mail message carries.
 */
using System;
using System.Collections.ObjectModel;

namespace SelleZo.Sequence.Jobs.Listeners.Email
{
    [Serializable]
    public sealed class MailHeaderCollection : Collection<MailHeader>
    {
    }
}
