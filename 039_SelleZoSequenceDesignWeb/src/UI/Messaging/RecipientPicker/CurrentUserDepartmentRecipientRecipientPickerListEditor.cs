/*
 * Edits a CurrentUserDepartmentsMembersRecipientPickerList through one auto-posting checkbox bound
 * to the list's CascadeDown flag. The base PickerList setter builds the checkbox, and then
 * Initialize copies the flag into it. A change on postback writes the flag back to the list and
 * marks the editor as changed.
 */
using System;
using SelleZo.Sequence.Messaging;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker
{
	public sealed class CurrentUserDepartmentRecipientRecipientPickerListEditor : RecipientPickerListSourceEditor
	{
		private static readonly Type supportedListType = typeof(CurrentUserDepartmentsMembersRecipientPickerList);
		private CheckBox cascadeDownCheckBox;

		internal override Type SupportedListType
		{
			get { return supportedListType; }
		}

		protected override void CreateListValueControls()
		{
			cascadeDownCheckBox = new CheckBox();
			cascadeDownCheckBox.Text = "Cascade to child departments";
			cascadeDownCheckBox.CheckedChanged += OnCascadeDownCheckBoxCheckedChanged;
			cascadeDownCheckBox.AutoPostBack = true;
			Controls.Add(cascadeDownCheckBox);
		}

		protected override void Initialize(RecipientPickerList list)
		{
			var selectorList = list as CurrentUserDepartmentsMembersRecipientPickerList;
			if (list != null)
			{
				cascadeDownCheckBox.Checked = selectorList.CascadeDown;
			}
			base.Initialize(list);
		}

		/// <summary>
		/// Writes into the list held in view state and sets hasChanges, so the base class raises
		/// PickerListValueChanged once, at page LoadComplete.
		/// </summary>
		private void OnCascadeDownCheckBoxCheckedChanged(object sender, EventArgs e)
		{
			((CurrentUserDepartmentsMembersRecipientPickerList)PickerList).CascadeDown = cascadeDownCheckBox.Checked;
			hasChanges = true;
		}
	}
}
