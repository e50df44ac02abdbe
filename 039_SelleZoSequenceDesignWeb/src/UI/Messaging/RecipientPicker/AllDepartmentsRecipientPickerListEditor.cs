/*
 * Editor for the all-departments list type. It only reports AllDepartmentsRecipientPickerList as
 * its supported type and creates no child controls, so choosing this type shows an empty editor
 * panel.
 */
using SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker;
using System;
using pobs = SelleZo.Sequence.Obs;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker
{
	public sealed class AllDepartmentsRecipientPickerListEditor : RecipientPickerListSourceEditor
	{
		private static readonly Type supportedListType = typeof(AllDepartmentsRecipientPickerList);

		internal override Type SupportedListType
		{
			get { return supportedListType; }
		}

		protected override void CreateListValueControls()
		{
		}
	}
}
