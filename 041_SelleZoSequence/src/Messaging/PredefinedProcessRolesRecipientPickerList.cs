/*
 * Process-role variant of the predefined list: it changes only the reported RecipientType and
 * inherits the base listing.
 */
using System;

namespace SelleZo.Sequence.Messaging
{
    [Serializable]
    public sealed class PredefinedProcessRolesRecipientPickerList : PredefinedUserRecipientsPickerList
    {
        public override RecipientPickerListType RecipientType => RecipientPickerListType.ProcessRole;
    }
}
