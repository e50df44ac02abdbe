/*
 * Configures the predefined-recipients editor for organization roles. It labels the selection
 * "Organization Roles:", opens the picker wizard with the EmployeeRole recipient type and declares
 * PredefinedOrganizationRolesRecipientPickerList as its supported list type.
 */
using System;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Design;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker
{
	public sealed class PredefinedOrganizationRolesRecipientPickerListEditor : PredefinedUserRecipientsPickerListEditor
	{
		private static readonly Type supportedListType = typeof(PredefinedOrganizationRolesRecipientPickerList);

		protected override string RecipientLabelText
		{
			get { return "Organization Roles:"; }
		}

		internal override RecipientPickerListSelector.RecipientType RecipientType
		{
			// Becomes the recipientType query value of the selection wizard URL.
			get { return RecipientPickerListSelector.RecipientType.EmployeeRole; }
		}

		internal override Type SupportedListType
		{
			get { return PredefinedOrganizationRolesRecipientPickerListEditor.supportedListType; }
		}
	}
}
