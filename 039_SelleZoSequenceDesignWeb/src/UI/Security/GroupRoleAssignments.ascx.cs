/*
 * Server-side code of a user control that shows the groups assigned to one role in a grid and lets
 * the user add, edit and remove them. The RoleAssignments collection is loaded lazily in
 * OnPreRender through the base NeedDataSource event. After that, every add, checkbox change, combo
 * change and delete edits that collection in place and rebinds the grid to it. Each row binding
 * copies one assignment into its labels, combo and checkbox and wires client script. The
 * assignment last touched is marked selected, so the registered OnGroupGridCreated script can
 * scroll it into view. After each bind, GroupGrid_DataBound reports the row count through
 * OnRoleAssignmentsLoaded.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI.Obs;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Forms.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
	public partial class GroupRoleAssignments : BaseRoleAssignmentsControl
	{
		#region Events

		private static readonly object RoleAssignmentsLoadedEvent = new object();

		#endregion

		#region Public Properties

		/// <summary>
		/// Passes straight through to the control's update panel, so the host can decide whether
		/// postbacks from the grid's own controls refresh the panel.
		/// </summary>
		public override bool ChildrenAsTriggers
		{
			get
			{
				return this.updatePanel.ChildrenAsTriggers;
			}
			set
			{
				this.updatePanel.ChildrenAsTriggers = value;
			}
		}

		/// <summary>
		/// Stored on the grid's client scrolling settings, which bound the scroll area that the
		/// OnGroupGridCreated script measures.
		/// </summary>
		public override Unit ScrollHeight
		{
			get
			{
				return this.GroupGrid.ClientSettings.Scrolling.ScrollHeight;
			}
			set
			{
				this.GroupGrid.ClientSettings.Scrolling.ScrollHeight = value;
			}
		}

		#endregion

		#region Protected Properties

		#region Overriden

		protected override SelleZo.Sequence.Forms.Web.UI.Controls.Grid Grid
		{
			get { return this.GroupGrid; }
		}

		protected override RoleAssignmentsDataSourceType DataSourceType
		{
			get { return RoleAssignmentsDataSourceType.Group; }
		}

		#endregion

		#endregion

		#region Event Handlers

		/// <summary>
		/// Runs for every grid item, but only data rows (plain and alternating) carry a
		/// RoleAssignmentData; header and footer items are skipped by the type check.
		/// </summary>
		protected void GroupGrid_ItemDataBound(object sender, GridItemEventArgs e)
		{
			if (e.Item.ItemType == GridItemType.AlternatingItem || e.Item.ItemType == GridItemType.Item)
			{
				var data = (RoleAssignmentData)e.Item.DataItem;

				var nameLabel = e.Item.FindControl<SelleZo.Sequence.Forms.Web.UI.Controls.Label>("NameLabel");
				var pathLabel = e.Item.FindControl<SelleZo.Sequence.Forms.Web.UI.Controls.Label>("PathLabel");
				var includeChildrenCheckbox = e.Item.FindControl<SelleZo.Sequence.Forms.Web.UI.Controls.CheckBox>("IncludeChildrenCheckBox");
				var rolesInGrupComboBox = e.Item.FindControl<SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox>("RolesInGroupComboBox");
				var deleteImageButton = e.Item.FindControl<ImageButton>("DeleteImageButton");

				var roleInGroupValidator = e.Item.FindControl<CustomValidator>("RolesInGroupCustomValidator");
				var roleInGroupSummaryValidator = e.Item.FindControl<ValidationSummary>("RolesInGroupValidationSummary");

				var roleInGroupId = data.RoleInGroupId;


				nameLabel.Text = data.GroupName;
				nameLabel.ToolTip = data.GroupName;

				pathLabel.Text = data.GroupPath;
				pathLabel.ToolTip = data.GroupPath;

				// The validation group is built from the combo's ClientID, which differs per row,
				// so each row's validator and summary check only that row's combo and not every
				// row at once.
				rolesInGrupComboBox.ValidationGroup = "RolesInGroup" + rolesInGrupComboBox.ClientID;

				roleInGroupValidator.ValidationGroup = rolesInGrupComboBox.ValidationGroup;
				roleInGroupSummaryValidator.ValidationGroup = rolesInGrupComboBox.ValidationGroup;

				//When an item is dataBound is need to set the right value to the role comboBox defined in the grid.
				if (!roleInGroupId.HasValue || roleInGroupId.Value == -1)
				{
					// A missing id or -1 both mean no role in the group is chosen, shown as value
					// "-1" with empty text; the same -1 is the fallback value that the change
					// handlers start from.
					rolesInGrupComboBox.SelectedValue = "-1";
					rolesInGrupComboBox.Text = string.Empty;
				}
				else
				{
					rolesInGrupComboBox.SelectedValue = roleInGroupId.ToString();
					rolesInGrupComboBox.Text = data.RoleInGroupName;
				}

				includeChildrenCheckbox.Checked = data.IncludeChildren;

                // This is a reference comparison with the item the change handlers last stored, so
                // only that exact object's row is selected after a rebind.
                if (data == RoleAssignments.LastAddedOrModifiedAssignment)
                {
                    e.Item.Selected = true;
                }

				// ItemIndex is the row's position in the bound collection; the client SelectRow
				// call uses it to select the row before the postback.
				includeChildrenCheckbox.Attributes["onclick"] = $"SelectRow('{GroupGrid.ClientID}', {e.Item.ItemIndex});";
                rolesInGrupComboBox.OnClientFocus = "OnComboBoxClientFocus";

                // Selects the row first, then lets the browser confirm dialog cancel the delete
                // postback when the user declines.
                deleteImageButton.Attributes["onclick"] = $"SelectRow('{GroupGrid.ClientID}', {e.Item.ItemIndex}); return confirm('Are you sure you want to delete this group?');";
			}
		}

		/// <summary>
		/// Gives the data source a context built on the data model resolved for the
		/// "sys.internal:Security" namespace and tied to the current SequencePage.
		/// </summary>
		protected void DataSource_ContextCreating(object sender, EntityDataSourceContextEventArgs e)
		{
			var dataModelService = this.GetService<IEntityDataModelService>();
			var dataModel = dataModelService.GetDataModel((EntityNamespace)"sys.internal:Security");
			e.DataContext = DataContextManager.CreateDataContext(dataModel, this.SequencePage);
		}

		#endregion

		#region Event Triggers

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Lets the picker's GroupFound event refresh the update panel asynchronously instead
			// of posting back the whole page.
			var asyncTrigger = new AsyncPostBackTrigger() { ControlID = this.GroupSearchTextBox.ID, EventName = "GroupFound" };
			this.updatePanel.Triggers.Add(asyncTrigger);

			/* 
             * We have to assign our own javascript here parallel to GridLayout.js because we're unable to add more than 1 ClientEvents.OnGridCreated function to the grid.
            */
			this.GroupGrid.ClientSettings.ClientEvents.OnGridCreated = "OnGroupGridCreated";
			// The script sizes the first column from the table width and then scrolls the selected
			// row into view. Example: with a window 1000 wide and a table 1200 wide, the table is
			// cut to 860, the first column set to 495 and its labels to 480.
			ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "GroupGridCreated", "function OnGroupGridCreated(sender, eventArgs) {    \r\n    var table = $(\".rgMasterTable\");\r\n    var firstTDs = $(\".rgRow td:first-child, .rgAltRow td:first-child\");\r\n\r\n    var windowWidth = $(window).width();\r\n    var tableWidth = $(table).width();\r\n\r\n    if (windowWidth - 140 < tableWidth)\r\n    {\r\n        tableWidth = windowWidth - 140;\r\n        $(table).width(tableWidth);\r\n    }       \r\n        \r\n    var width = tableWidth - 365;\r\n    $(\".rgHeader:first-child\").width(width);\r\n    $(firstTDs).width(width);\r\n    $(\".rgMasterTable col:first-child\").width(width);    \r\n\r\n    width = width - 15;\r\n    $(\".rgRow td:first-child span:first-child.RadLabel, .rgAltRow td:first-child span:first-child.RadLabel, .rgRow td:first-child span:nth-child(2).RadLabel, .rgAltRow td:first-child span:nth-child(2).RadLabel\").width(width);   \r\n    \r\n    var selectedRows = sender.get_masterTableView().get_selectedItems();\r\n    \r\n    if (selectedRows.length > 0)\r\n    {\r\n        var scrollArea = document.getElementById(sender.get_element().id + \"_GridData\");\r\n        var row = selectedRows[0];\r\n        \r\n        //if the position of the selected row is below the viewable grid area  \r\n        if (row) {\r\n            if ((row.get_element().offsetTop - scrollArea.scrollTop) + row.get_element().offsetHeight + 20 > scrollArea.offsetHeight) {\r\n                //scroll down to selected row  \r\n                scrollArea.scrollTop = scrollArea.scrollTop + ((row.get_element().offsetTop - scrollArea.scrollTop) +\r\n                row.get_element().offsetHeight - scrollArea.offsetHeight) + row.get_element().offsetHeight;\r\n            }\r\n            //if the position of the selected row is above the viewable grid area  \r\n            else if ((row.get_element().offsetTop - scrollArea.scrollTop) < 0) {\r\n                //scroll the selected row to the top  \r\n                scrollArea.scrollTop = row.get_element().offsetTop;\r\n            }\r\n        }\r\n    }\r\n}", true);

			// A null collection means nothing has been loaded yet. On every later request the
			// stored collection is reused and the handlers rebind it themselves.
			if (this.RoleAssignments == null)
			{
				// The grid is passed as sender; the handler must leave a
				// RoleAssignmentDataCollection (or null) in GroupGrid.DataSource, because the next
				// line casts it.
				OnNeedDataSource(this.GroupGrid, new RoleAssignmentsNeedDataSourceEventArgs(RoleAssignmentsDataSourceType.Group));

				this.RoleAssignments = (RoleAssignmentDataCollection)this.GroupGrid.DataSource;

				// The explicit bind fires ItemDataBound for each row and then GroupGrid_DataBound,
				// which reports the count.
				this.GroupGrid.DataBind();
			}

			// Exposes the grid on the client under the name "RoleAssignmentGrid".
			ScriptManager.GetCurrent(this.Page).RegisterControlOnClient("RoleAssignmentGrid", this.GroupGrid);
		}

		/// <summary>
		/// Adds the group picked in the search box as a new row. Nothing is added, and the search
		/// box is not cleared, unless the request has an integer roleId.
		/// </summary>
		protected void GroupSearchTextBox_GroupFound(object sender, ObsGroupPickerGroupFoundEventArgs e)
		{
			var roleAssignments = this.RoleAssignments;

			int roleId;
			if (int.TryParse(this.Request["roleId"], out roleId))
			{
				// The id is the negated current UTC tick count, so a new row gets a large negative
				// id. The role-in-group fields are null, so the row binds with an empty combo.
				var roleAssignmentData = new RoleAssignmentData(DateTime.UtcNow.Ticks * -1,
										  roleId,
															RoleAssignmentEntryType.Group,
															e.Id, e.Name,
															e.Path,
															null, null, null, null, null);
				roleAssignments.Add(roleAssignmentData);
				this.GroupGrid.DataSource = roleAssignments;
				this.GroupGrid.Rebind();

				GroupSearchTextBox.ClearSearchBox();
			}
		}

		/// <summary>
		/// Fires after every bind or rebind, so the tab count stays in step with adds and deletes.
		/// </summary>
		protected void GroupGrid_DataBound(object sender, EventArgs e)
		{
			this.OnRoleAssignmentsLoaded(this.RoleAssignments.Count);
		}

		/// <summary>
		/// Outside callbacks, the row is valid only when the combo's text equals the value the
		/// validator read. This rejects text typed into the combo that does not match the value. On
		/// callbacks IsValid is left untouched.
		/// </summary>
		protected void RolesInGroupCustomValidator_ServerValidate(object source, ServerValidateEventArgs args)
		{
			if (!this.Page.IsCallback)
			{
				args.IsValid = false;
				var customValidator = (CustomValidator)source;
				var control = customValidator.NamingContainer.FindControl<SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox>(customValidator.ControlToValidate);

				if (control.Text == args.Value)
				{
					args.IsValid = true;
				}
			}
		}

		/// <summary>
		/// Stores the new include-children state on the row's assignment. Both roleId and the row
		/// combo's SelectedValue must parse as integers, or nothing is saved.
		/// </summary>
		protected void IncludeChildrenCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			var checkBox = (SelleZo.Sequence.Forms.Web.UI.Controls.CheckBox)sender;
			var container = (GridDataItem)checkBox.NamingContainer;
			var rolesInGroupComboBox = container.FindControl<SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox>("RolesInGroupComboBox");
			int roleId;
			int roleInGroupId = -1;
			if (int.TryParse(this.Request["roleId"], out roleId) && int.TryParse(rolesInGroupComboBox.SelectedValue, out roleInGroupId))
			{
				var roleAssignments = this.RoleAssignments;
				// Relies on the grid rows being in the same order as the collection, which holds
				// because the grid is bound directly to this collection.
				var roleAssignment = roleAssignments[container.ItemIndex];
				// Checked is nullable here, and null counts as false.
				roleAssignment.IncludeChildren = checkBox.Checked.HasValue && checkBox.Checked.Value;
				// Marking the row makes the next ItemDataBound select it, and the client script
				// then scrolls it into view.
				roleAssignments.LastAddedOrModifiedAssignment = roleAssignment;

				this.GroupGrid.DataSource = roleAssignments;
				this.GroupGrid.Rebind();
			}
		}

		protected void RolesInGroupComboBox_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
		{
			// Runs only when page validation passed, which includes the per-row RolesInGroup
			// validator.
			if (this.Page.IsValid)
			{
				var rolesInGroupComboBox = (SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox)sender;
				var container = (GridDataItem)rolesInGroupComboBox.NamingContainer;
				var includeChildrenCheckbox = container.FindControl<SelleZo.Sequence.Forms.Web.UI.Controls.CheckBox>("IncludeChildrenCheckBox");
				int roleId;
				int oldRoleInGroupId = -1;
				int roleInGroupId = -1;
				// The old value, the new value and roleId must all parse as integers, or the
				// selection is not stored. The checkbox is re-read so its current state is kept
				// with the new role.
				if (int.TryParse(this.Request["roleId"], out roleId) && int.TryParse(e.OldValue, out oldRoleInGroupId) && int.TryParse(e.Value, out roleInGroupId))
				{
					var roleAssignments = this.RoleAssignments;
					var roleAssignment = roleAssignments[container.ItemIndex];
					roleAssignment.IncludeChildren = includeChildrenCheckbox.Checked.HasValue && includeChildrenCheckbox.Checked.Value;
					roleAssignment.RoleInGroupId = roleInGroupId;
					roleAssignment.RoleInGroupName = e.Text;
					roleAssignments.LastAddedOrModifiedAssignment = roleAssignment;

					this.GroupGrid.DataSource = roleAssignments;
					this.GroupGrid.Rebind();
				}
			}
		}

		/// <summary>
		/// Deletes are handled only for data rows, and only when the request has an integer roleId.
		/// </summary>
		protected void GroupGrid_DeleteCommand(object sender, GridCommandEventArgs e)
		{
			if (e.Item.ItemType == GridItemType.AlternatingItem || e.Item.ItemType == GridItemType.Item)
			{
				int roleId;
				if (int.TryParse(this.Request["roleId"], out roleId))
				{
					var roleAssignments = this.RoleAssignments;
					// The row's ItemIndex picks the assignment, so the grid order must match the
					// collection order; the rebind then shows the shortened list and a new count.
					roleAssignments.Remove(roleAssignments[e.Item.ItemIndex]);
					this.GroupGrid.DataSource = roleAssignments;
					this.GroupGrid.Rebind();
				}
			}
		}

		#endregion
	}
}
