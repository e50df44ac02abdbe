/*
 * Lists a recipient picker offers, with User at 0 and therefore the default.
 */
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Messaging
{
	public enum RecipientPickerListType
    {
        User,
        Department,
        ProcessRole,
        OrganizationRole
    }
}
