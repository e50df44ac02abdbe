/*
 * Editor for AllOrganizationRolesRecipientPickerList. SetActiveEditor shows it only when the
 * chosen list has exactly this type, and it creates no child controls, so it offers nothing to
 * edit.
 */
using SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker;
using System;
using pobs = SelleZo.Sequence.Obs;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker
{
	public sealed class AllOrganizationRolesRecipientPickerListEditor : RecipientPickerListSourceEditor
	{
		private static readonly Type supportedListType = typeof(AllOrganizationRolesRecipientPickerList);

		internal override Type SupportedListType
		{
			get { return supportedListType; }
		}

		protected override void CreateListValueControls()
		{
		}
	}
}
