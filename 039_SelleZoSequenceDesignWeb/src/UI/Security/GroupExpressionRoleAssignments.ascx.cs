/*
 * Shows a role's group-expression assignments in an editable grid and keeps the edits in the
 * inherited in-memory RoleAssignments collection. Each row handler finds its grid row through the
 * control's NamingContainer and changes the collection item at that row's ItemIndex. It then marks
 * that item as LastAddedOrModifiedAssignment, sets the collection as the grid's DataSource and
 * rebinds. On rebind, ItemDataBound selects the marked row, and the registered client script
 * scrolls it into view. If no handler loaded the collection earlier, OnPreRender loads and binds
 * it.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.UI;
using SelleZo.Rad.Web.UI;
using CheckBox = SelleZo.Sequence.Forms.Web.UI.Controls.CheckBox;
using CustomValidator = System.Web.UI.WebControls.CustomValidator;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
	public class GroupExpressionRoleAssignments : BaseRoleAssignmentsControl
	{
		private static readonly object RoleAssignmentsLoadedEvent = new object();
		/// <summary>
		/// {0} takes the grid's client ID and {1} the row index, so row 3 of a grid with client ID
		/// "G" yields "SelectRow('G', 3);".
		/// </summary>
		private const string SelectedFunctionFormat = "SelectRow('{0}', {1});";

		protected UpdatePanel updatePanel;
		protected SelleZo.Sequence.Forms.Web.UI.Controls.Grid GroupExpressionGrid;
		protected DataManagerControlProxy dmManagerProxy;
		protected SelleZo.Sequence.Forms.Web.UI.Controls.DataSource RolesDataSource;
		protected RadButton AddGroupExpressionButton;

		/// <summary>
		/// Passes straight through to the update panel, so the panel decides whether postbacks from
		/// the grid's row controls refresh it.
		/// </summary>
		public override bool ChildrenAsTriggers
		{
			get
			{
				return updatePanel.ChildrenAsTriggers;
			}
			set
			{
				updatePanel.ChildrenAsTriggers = value;
			}
		}

		/// <summary>
		/// Reads and writes the grid's client scrolling height directly. The client script in
		/// OnPreRender uses this scroll area to bring the selected row into view.
		/// </summary>
		public override Unit ScrollHeight
		{
			get
			{
				return GroupExpressionGrid.ClientSettings.Scrolling.ScrollHeight;
			}
			set
			{
				GroupExpressionGrid.ClientSettings.Scrolling.ScrollHeight = value;
			}
		}

		protected override SelleZo.Sequence.Forms.Web.UI.Controls.Grid Grid
		{
			get
			{
				return GroupExpressionGrid;
			}
		}

		protected override RoleAssignmentsDataSourceType DataSourceType
		{
			get
			{
				return RoleAssignmentsDataSourceType.GroupExpression;
			}
		}

		/// <summary>
		/// Only data rows (Item and AlternatingItem) are wired here; header, footer and other item
		/// types are left alone.
		/// </summary>
		protected void GroupExpressionGrid_ItemDataBound(object sender, GridItemEventArgs e)
		{
			if (e.Item.ItemType == GridItemType.AlternatingItem || e.Item.ItemType == GridItemType.Item)
			{
				RoleAssignmentData assignmentData = (RoleAssignmentData)e.Item.DataItem;
				ExpressionPickerTextBox expressionPickerTextBox = e.Item.FindControl<ExpressionPickerTextBox>("ExpressionTextbox");
				CheckBox checkBox = e.Item.FindControl<CheckBox>("IncludeChildrenCheckBox");
				SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox comboBox = e.Item.FindControl<SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox>("RolesInGroupComboBox");
				ImageButton deleteImageButton = e.Item.FindControl<ImageButton>("DeleteImageButton");
                CustomValidator customValidator = e.Item.FindControl<CustomValidator>("RolesInGroupCustomValidator");
                ValidationSummary validationSummary = e.Item.FindControl<ValidationSummary>("RolesInGroupValidationSummary");
                int? roleInGroupId = assignmentData.RoleInGroupId;
				expressionPickerTextBox.Text = assignmentData.GroupExpression?.ToString();
				// The handler is attached as each row binds; CreateChildControls attaches it again
				// for rows rebuilt on later requests.
				expressionPickerTextBox.RetrieveRuntime += ExpressionTextbox_RetrieveRuntime;
                // Joining the combo's client ID makes the validation group unique per row, so
                // validating one row's combo, custom validator and summary leaves the other rows
                // alone.
                comboBox.ValidationGroup = "RolesInGroup" + comboBox.ClientID;
                customValidator.ValidationGroup = comboBox.ValidationGroup;
                validationSummary.ValidationGroup = comboBox.ValidationGroup;
                // A null id and the value -1 are handled the same way: the combo gets "-1" as its
                // value and empty text.
                if (roleInGroupId.HasValue && roleInGroupId.Value != -1)
				{
					comboBox.SelectedValue = roleInGroupId.ToString();
					comboBox.Text = assignmentData.RoleInGroupName;
				}
				else
				{
					comboBox.SelectedValue = "-1";
					comboBox.Text = string.Empty;
				}
				checkBox.Checked = assignmentData.IncludeChildren;
				// Compares by reference, so only the exact item the last handler stored becomes
				// selected; the client script then scrolls to it.
				if (assignmentData == RoleAssignments.LastAddedOrModifiedAssignment)
				{
					e.Item.Selected = true;
				}
				expressionPickerTextBox.OnClientBeforeExpressionWizardOpen = string.Format(SelectedFunctionFormat, GroupExpressionGrid.ClientID, e.Item.ItemIndex);
				checkBox.Attributes["onclick"] = string.Format(SelectedFunctionFormat, GroupExpressionGrid.ClientID, e.Item.ItemIndex);
				comboBox.OnClientFocus = "OnComboBoxClientFocus";
				// The row is selected first, then the browser confirm dialog runs; returning false
				// on cancel stops the delete postback.
				deleteImageButton.Attributes["onclick"] = string.Format(SelectedFunctionFormat + " return confirm('Are you sure you want to delete this group expression?');", GroupExpressionGrid.ClientID, e.Item.ItemIndex);
			}
		}

		/// <summary>
		/// Rows rebuilt from view state on a postback are not rebound, so ItemDataBound does not
		/// run for them; the runtime handler is attached here so their expression pickers still
		/// raise it.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			foreach (GridDataItem item in GroupExpressionGrid.Items)
			{
				ExpressionPickerTextBox expressionPickerTextBox = item.FindControl<ExpressionPickerTextBox>("ExpressionTextbox");
				expressionPickerTextBox.RetrieveRuntime += ExpressionTextbox_RetrieveRuntime;
			}
		}

		protected void DataSource_ContextCreating(object sender, EntityDataSourceContextEventArgs e)
		{
			// The data context comes from the model named "sys.internal:Security" and is built
			// against the hosting SequencePage.
			EntityDataModel model = this.GetService<IEntityDataModelService>().GetDataModel((EntityNamespace)"sys.internal:Security");
			e.DataContext = DataContextManager.CreateDataContext(model, SequencePage);
		}

		/// <summary>
		/// This runs after the postback event handlers, so data is loaded here only when none of
		/// them has loaded it yet. Script registration and client registration happen on every
		/// request.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			GroupExpressionGrid.ClientSettings.ClientEvents.OnGridCreated = "OnGroupExpressionGridCreated";
			// The script limits the table to the window width minus 140 px and gives the first
			// column the rest after 365 px, with its inputs 37 px narrower. For example, a 1000 px
			// window and a 1200 px table give 860, 495 and 458 px. It then scrolls the grid's data
			// area so the first selected row is visible.
			ScriptManager.RegisterClientScriptBlock(this, GetType(), "GroupExpressionGridCreated", "function OnGroupExpressionGridCreated(sender, eventArgs) {    " + "\r\n" + "    var table = $(\".rgMasterTable\");" + "\r\n" + "    var firstTDs = $(\".rgRow td:first-child, .rgAltRow td:first-child\");        " + "\r\n" + "" + "\r\n" + "    var windowWidth = $(window).width();" + "\r\n" + "    var tableWidth = $(table).width();" + "\r\n" + "" + "\r\n" + "    if (windowWidth - 140 < tableWidth)" + "\r\n" + "    {" + "\r\n" + "        tableWidth = windowWidth - 140;" + "\r\n" + "        $(table).width(tableWidth);" + "\r\n" + "    }       " + "\r\n" + "        " + "\r\n" + "    var width = tableWidth - 365;            " + "\r\n" + "    $(\".rgHeader:first-child\").width(width);" + "\r\n" + "    $(firstTDs).width(width);" + "\r\n" + "    $(\".rgMasterTable col:first-child\").width(width);    " + "\r\n" + "" + "\r\n" + "    width = width - 37;" + "\r\n" + "    $(\".rgRow td:first-child .RadInput, .rgAltRow td:first-child .RadInput\").width(width);       " + "\r\n" + "    " + "\r\n" + "    var selectedRows = sender.get_masterTableView().get_selectedItems();" + "\r\n" + "    " + "\r\n" + "    if (selectedRows.length > 0)" + "\r\n" + "    {" + "\r\n" + "        var scrollArea = document.getElementById(sender.get_element().id + \"_GridData\");" + "\r\n" + "        var row = selectedRows[0];" + "\r\n" + "        " + "\r\n" + "        //if the position of the selected row is below the viewable grid area  " + "\r\n" + "        if (row) {" + "\r\n" + "            if ((row.get_element().offsetTop - scrollArea.scrollTop) + row.get_element().offsetHeight + 20 > scrollArea.offsetHeight) {" + "\r\n" + "                //scroll down to selected row  " + "\r\n" + "                scrollArea.scrollTop = scrollArea.scrollTop + ((row.get_element().offsetTop - scrollArea.scrollTop) +" + "\r\n" + "                row.get_element().offsetHeight - scrollArea.offsetHeight) + row.get_element().offsetHeight;" + "\r\n" + "            }" + "\r\n" + "            //if the position of the selected row is above the viewable grid area  " + "\r\n" + "            else if ((row.get_element().offsetTop - scrollArea.scrollTop) < 0) {" + "\r\n" + "                //scroll the selected row to the top  " + "\r\n" + "                scrollArea.scrollTop = row.get_element().offsetTop;" + "\r\n" + "            }" + "\r\n" + "        }" + "\r\n" + "    }" + "\r\n" + "}" + "\r\n", true);
			if (RoleAssignments == null)
			{
				// The data-source event fills the grid's DataSource; that object is then stored as
				// RoleAssignments, which later handlers edit by row index.
				OnNeedDataSource(GroupExpressionGrid, new RoleAssignmentsNeedDataSourceEventArgs(RoleAssignmentsDataSourceType.GroupExpression));
				RoleAssignments = (RoleAssignmentDataCollection)GroupExpressionGrid.DataSource;
				GroupExpressionGrid.DataBind();
			}
			ScriptManager.GetCurrent(Page).RegisterControlOnClient("RoleAssignmentGrid", GroupExpressionGrid);
		}

		/// <summary>
		/// Reports how many assignments the collection holds after each bind, including binds
		/// caused by Rebind in the edit handlers.
		/// </summary>
		protected void GroupExpressionGrid_DataBound(object sender, EventArgs e)
		{
			OnRoleAssignmentsLoaded(RoleAssignments.Count);
		}

		/// <summary>
		/// During callbacks the result is left as it came in. Otherwise the check passes only when
		/// the combo's current text equals the value the validator received.
		/// </summary>
		protected void RolesInGroupCustomValidator_ServerValidate(object source, ServerValidateEventArgs args)
		{
			if (!Page.IsCallback)
			{
                args.IsValid = false;
                CustomValidator rolesInGroupCustomValidator = (CustomValidator)source;
				// NamingContainer is the grid row, so the lookup finds the combo in the same row
				// as the validator.
				SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox rolesInGroupComboBox = rolesInGroupCustomValidator.NamingContainer.FindControl<SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox>(rolesInGroupCustomValidator.ControlToValidate);
                if (rolesInGroupComboBox.Text == args.Value)
                {
                    args.IsValid = true;
                }
			}
		}

		/// <summary>
		/// Changes are applied only when the page is valid and the "roleId" request value parses as
		/// an integer. Otherwise the new expression is not written to the collection and the grid
		/// is not rebound.
		/// </summary>
		protected void ExpressionTextbox_TextChanged(object source, EventArgs args)
		{
			if (Page.IsValid)
			{
				ExpressionPickerTextBox expressionTextbox = (ExpressionPickerTextBox)source;
				GridDataItem itemToBeDeleted = (GridDataItem)expressionTextbox.NamingContainer;
				long id = (long)itemToBeDeleted.GetDataKeyValue("Id");
				int roleId;
				if (int.TryParse(Request["roleId"], out roleId))
				{
					// The row's ItemIndex is used as the index into RoleAssignments, so the
					// collection's order must match the grid's row order.
					RoleAssignmentData assignmentData = RoleAssignments[itemToBeDeleted.ItemIndex];
					assignmentData.GroupExpression = expressionTextbox.ExpressionValue;
					RoleAssignments.LastAddedOrModifiedAssignment = assignmentData;
					GroupExpressionGrid.DataSource = RoleAssignments;
					GroupExpressionGrid.Rebind();
				}
			}
		}

		protected void IncludeChildrenCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			CheckBox includeChildrenCheckBox = (CheckBox)sender;
			GridDataItem item = (GridDataItem)includeChildrenCheckBox.NamingContainer;
			SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox rolesInGroupComboBox = item.FindControl<SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox>("RolesInGroupComboBox");
			int roleId;
			int selectedValue = -1;
			// If either parse fails, the toggle is dropped and the grid is not rebound.
			if (int.TryParse(Request["roleId"], out roleId) && int.TryParse(rolesInGroupComboBox.SelectedValue, out selectedValue))
			{
				RoleAssignmentDataCollection roleAssignments = RoleAssignments;
				RoleAssignmentData assignmentData = roleAssignments[item.ItemIndex];
				// Checked is nullable, and a null value counts as unchecked.
				assignmentData.IncludeChildren = (includeChildrenCheckBox.Checked.HasValue && includeChildrenCheckBox.Checked.Value);
				roleAssignments.LastAddedOrModifiedAssignment = assignmentData;
				GroupExpressionGrid.DataSource = roleAssignments;
				GroupExpressionGrid.Rebind();
			}
		}

		/// <summary>
		/// All three values (roleId, the old combo value and the new one) must parse as integers,
		/// or the change is ignored.
		/// </summary>
		protected void RolesInGroupComboBox_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
		{
			SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox rolesInGroupComboBox = (SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox)sender;
			GridDataItem item = (GridDataItem)rolesInGroupComboBox.NamingContainer;
			CheckBox includeChildrenCheckBox = item.FindControl<CheckBox>("IncludeChildrenCheckBox");
			int roleId;
			int oldValue = -1;
			int selectedValue = -1;
			if (int.TryParse(Request["roleId"], out roleId) && int.TryParse(e.OldValue, out oldValue) && int.TryParse(e.Value, out selectedValue))
			{
				RoleAssignmentDataCollection roleAssignments = RoleAssignments;
				RoleAssignmentData assignmentData = roleAssignments[item.ItemIndex];
				// The checkbox state is read again here, so the row's current checkbox value is
				// saved together with the new role choice.
				assignmentData.IncludeChildren = (includeChildrenCheckBox.Checked.HasValue && includeChildrenCheckBox.Checked.Value);
				assignmentData.RoleInGroupId = selectedValue;
				assignmentData.RoleInGroupName = e.Text;
				roleAssignments.LastAddedOrModifiedAssignment = assignmentData;
				GroupExpressionGrid.DataSource = roleAssignments;
				GroupExpressionGrid.Rebind();
			}
		}

		/// <summary>
		/// Removes the collection item at the row's index and rebinds. Nothing changes when
		/// "roleId" does not parse.
		/// </summary>
		protected void GroupExpressionGrid_DeleteCommand(object sender, GridCommandEventArgs e)
		{
			if (e.Item.ItemType == GridItemType.AlternatingItem || e.Item.ItemType == GridItemType.Item)
			{
				long groupExpId = (long)((GridDataItem)e.Item).GetDataKeyValue("Id");
				int roleId;
				if (int.TryParse(Request["roleId"], out roleId))
				{
					RoleAssignmentDataCollection roleAssignments = RoleAssignments;
					roleAssignments.Remove(roleAssignments[e.Item.ItemIndex]);
					GroupExpressionGrid.DataSource = roleAssignments;
					GroupExpressionGrid.Rebind();
				}
			}
		}

		/// <summary>
		/// The new assignment is added only when "roleId" parses, but the grid is rebound whenever
		/// the page is valid.
		/// </summary>
		protected void AddGroupExpressionButton_Click(object sender, EventArgs e)
		{
			if (Page.IsValid)
			{
				int roleId;
				RoleAssignmentData item = null;
				if (int.TryParse(Request["roleId"], out roleId))
				{
					// The key is the current UTC tick count negated, so a new unsaved row gets a
					// negative key that depends on the moment it was added.
					item = new RoleAssignmentData(DateTime.UtcNow.Ticks * -1L, roleId, false);
					RoleAssignments.Add(item);
					RoleAssignments.LastAddedOrModifiedAssignment = (item);
				}
				GroupExpressionGrid.DataSource = RoleAssignments;
				GroupExpressionGrid.Rebind();
			}
		}

		/// <summary>
		/// On the first call the runtime comes from OnRetrieveRuntime, and its first argument is
		/// cached in Activity as a SharingActivity. Later calls get that cached activity and skip
		/// OnRetrieveRuntime.
		/// </summary>
		private void ExpressionTextbox_RetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
		{
			if (Activity == null)
			{
				OnRetrieveRuntime(e);
				Activity = ((SelleZo.Sequence.Security.AccessControl.Activities.SharingActivity)e.RuntimeArguments[0]);
			}
			else
			{
				e.RuntimeArguments = new object[]
				{
					Activity
				};
			}
		}

		/// <summary>
		/// An empty value fails at once. Otherwise the row's picker checks its expression against
		/// GroupView, and any exception thrown during that check also marks the value invalid.
		/// </summary>
		protected void ExpressionCustomValidator_ServerValidate(object source, ServerValidateEventArgs args)
		{
			args.IsValid = true;
			if (string.IsNullOrEmpty(args.Value))
			{
				args.IsValid = false;
				return;
			}
			CustomValidator customValidator = (CustomValidator)source;
			ExpressionPickerTextBox expressionPickerTextBox = customValidator.NamingContainer.FindControl<ExpressionPickerTextBox>(customValidator.ControlToValidate);
			try
			{
				args.IsValid = expressionPickerTextBox.ValidateExpression<GroupView>();
			}
			catch
			{
				args.IsValid = false;
			}
		}

		/// <summary>
		/// The base checks run first, then the validators in the "GroupExpressionTextbox" group.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
			Page.Validate("GroupExpressionTextbox");
		}
	}
}
