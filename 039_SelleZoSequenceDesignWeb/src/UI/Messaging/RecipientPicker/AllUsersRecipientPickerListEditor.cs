/*
 * Editor for AllUsersRecipientPickerList that reports its supported type and builds no child
 * controls.
 */
namespace SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker
{
	using System;
	using SelleZo.Sequence.Messaging;

	public class AllUsersRecipientPickerListEditor : RecipientPickerListSourceEditor
	{
		internal override Type SupportedListType
		{
			get { return typeof(AllUsersRecipientPickerList); }
		}

		protected override void CreateListValueControls()
		{
		}
	}
}
