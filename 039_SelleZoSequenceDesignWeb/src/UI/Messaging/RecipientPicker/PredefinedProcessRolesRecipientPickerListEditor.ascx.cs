/*
 * Configures the predefined-recipients editor for process roles. It sets the label text, opens the
 * selection wizard with the ProcessRole recipient type and declares
 * PredefinedProcessRolesRecipientPickerList as its supported list.
 */
using System;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker
{
	public sealed class PredefinedProcessRolesRecipientPickerListEditor : PredefinedUserRecipientsPickerListEditor
	{
		private static readonly Type supportedListType = typeof(PredefinedProcessRolesRecipientPickerList);

		protected override string RecipientLabelText
		{
			get { return "Process Roles:"; }
		}

		internal override RecipientPickerListSelector.RecipientType RecipientType
		{
			// Sent as the wizard's recipientType query value, so the dialog lists process roles.
			get { return RecipientPickerListSelector.RecipientType.ProcessRole; }
		}

		internal override Type SupportedListType
		{
			get { return PredefinedProcessRolesRecipientPickerListEditor.supportedListType; }
		}
	}
}
