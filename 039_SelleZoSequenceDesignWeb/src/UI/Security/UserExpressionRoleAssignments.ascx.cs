/*
 * Edits a role's user-expression assignments in a grid inside an update panel, building on the
 * base control's view-state collection and NeedDataSource loading. Each row holds an expression
 * picker; its RetrieveRuntime request is answered with the cached SharingActivity, or forwarded to
 * the page when no activity is cached yet. Adding, editing and deleting rows change the in-memory
 * collection, record the last touched item and rebind the grid. Binding then marks that item
 * selected, and a client script registered in prerender resizes the grid columns and scrolls the
 * selected row into view. Edits are applied only when the page validates and the request carries a
 * numeric roleId.
 */
using System;
using System.Linq.Expressions;
using System.Security.Policy;
using System.Web;
using System.Web.Services.Protocols;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.LMBroker;
using SelleZo.Sequence.Locks;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Obs.Data;
using SelleZo.Sequence.Processes;
using SelleZo.Sequence.Rules;
using SelleZo.Sequence.Security.AccessControl.Activities;
using SelleZo.Sequence.Services;
using SelleZo.Sequence.Web.Runtime;
using SelleZo.Sequence.Web.Services;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Web.UI.DataSources;
using SelleZo.Rad.Web.UI;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Linq;
using System.Web.Services;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public class UserExpressionRoleAssignments : BaseRoleAssignmentsControl
    {
		protected global::System.Web.UI.UpdatePanel updatePanel;
		protected SelleZo.Sequence.Forms.Web.UI.Controls.Grid UserExpressionGrid;
		protected SelleZo.Rad.Web.UI.RadButton AddUserExpressionButton;
        #region Public properties

        /// <summary>
        /// Stored on the update panel rather than in the base auto-property, so the value lives
        /// with the panel it controls.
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
        /// Reads and writes the grid's client scroll height directly, replacing the base
        /// auto-property.
        /// </summary>
        public override Unit ScrollHeight
        {
            get
            {
                return UserExpressionGrid.ClientSettings.Scrolling.ScrollHeight;
            }
            set
            {
                UserExpressionGrid.ClientSettings.Scrolling.ScrollHeight = value;
            }
        }

        #endregion

        #region Protected properties

        protected override Grid Grid
        {
            get
            {
                return UserExpressionGrid;
            }
        }

        protected override RoleAssignmentsDataSourceType DataSourceType
        {
            get
            {
                return RoleAssignmentsDataSourceType.UserExpression;
            }
        }

        #endregion
        
        #region Event handlers

        protected void UserExpressionGrid_ItemDataBound(object sender, GridItemEventArgs e)
        {
            // Only data rows are handled, because header and footer items carry no
            // RoleAssignmentData.
            if (e.Item.ItemType == GridItemType.AlternatingItem || e.Item.ItemType == GridItemType.Item)
            {
                RoleAssignmentData data = (RoleAssignmentData)e.Item.DataItem;
                ExpressionPickerTextBox expressionTextbox = e.Item.FindControl<ExpressionPickerTextBox>("ExpressionTextbox");
                ImageButton deleteImageButton = e.Item.FindControl<ImageButton>("DeleteImageButton");

                expressionTextbox.Text = data.UserExpression?.ToString();
                // The handler is attached at bind time. CreateChildControls attaches it again for
                // rows that are rebuilt on postback without binding.
                expressionTextbox.RetrieveRuntime += ExpressionTextbox_RetrieveRuntime;

                // A reference comparison against the last added or edited item. The resulting
                // selection is what the client script scrolls to.
                if (data == this.RoleAssignments.LastAddedOrModifiedAssignment)
                {
                    e.Item.Selected = true;
                }

                // The row is selected client-side before the wizard opens; for item index 2 the
                // script becomes SelectRow('<grid client id>', 2);.
                expressionTextbox.OnClientBeforeExpressionWizardOpen = string.Format("SelectRow('{0}', {1});", UserExpressionGrid.ClientID, e.Item.ItemIndex);

                // A false return from confirm cancels the click, so the delete command is raised
                // only after the user agrees.
                deleteImageButton.Attributes["onclick"] = string.Format("SelectRow('{0}', {1});return confirm('Are you sure you want to delete this user expression?');", UserExpressionGrid.ClientID, e.Item.ItemIndex);
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Items restored on postback are not data-bound again. Without this loop their pickers
            // would raise RetrieveRuntime with no handler from this control.
            foreach (GridDataItem item in UserExpressionGrid.Items)
            {
                ExpressionPickerTextBox expressionTextbox = item.FindControl<ExpressionPickerTextBox>("ExpressionTextbox");

                expressionTextbox.RetrieveRuntime += ExpressionTextbox_RetrieveRuntime;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            UserExpressionGrid.ClientSettings.ClientEvents.OnGridCreated = "OnUserExpressionGridCreated";

			// The script sizes the layout from the window width. For example, a 1000px window and
			// a 1200px table shrink the table to 860, the first column to 810 and its input to
			// 773. A selected row whose bottom comes within 20px of the visible area's lower edge
			// is scrolled down into view; a row above the top is scrolled to the top.
			ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "UserExpressionGridCreated",
				 @"function OnUserExpressionGridCreated(sender, eventArgs) {
   var table = $("".rgMasterTable"");
    var firstTDs = $("".rgRow td:first-child, .rgAltRow td:first-child"");

    var windowWidth = $(window).width();
    var tableWidth = $(table).width();

    if (windowWidth - 140 < tableWidth)
    {
        tableWidth = windowWidth - 140;
        $(table).width(tableWidth);
    }       
        
    var width = tableWidth - 50;            
    $("".rgHeader:first-child"").width(width);
    $(firstTDs).width(width);
    $("".rgMasterTable col:first-child"").width(width);    

    width = width - 37;
    $("".rgRow td:first-child .RadInput, .rgAltRow td:first-child .RadInput"").width(width);     
    
    var selectedRows = sender.get_masterTableView().get_selectedItems();
    
    if (selectedRows.length > 0)
    {
        var scrollArea = document.getElementById(sender.get_element().id + ""_GridData"");
        var row = selectedRows[0];
        
        //if the position of the selected row is below the viewable grid area  
        if (row) {
            if ((row.get_element().offsetTop - scrollArea.scrollTop) + row.get_element().offsetHeight + 20 > scrollArea.offsetHeight) {
                //scroll down to selected row  
                scrollArea.scrollTop = scrollArea.scrollTop + ((row.get_element().offsetTop - scrollArea.scrollTop) +
                row.get_element().offsetHeight - scrollArea.offsetHeight) + row.get_element().offsetHeight;
            }
            //if the position of the selected row is above the viewable grid area  
            else if ((row.get_element().offsetTop - scrollArea.scrollTop) < 0) {
                //scroll the selected row to the top  
                scrollArea.scrollTop = row.get_element().offsetTop;
            }
        }
    }
}", true);

            // Performs the same lazy load as EnsureItems and then calls DataBind, so the first
            // render shows the loaded data. Later requests keep the view-state collection and skip
            // binding here.
            if (this.RoleAssignments == null)
            {
                OnNeedDataSource(UserExpressionGrid, new RoleAssignmentsNeedDataSourceEventArgs(this.DataSourceType));

                this.RoleAssignments = (RoleAssignmentDataCollection)UserExpressionGrid.DataSource;
                
                UserExpressionGrid.DataBind();
            }

            ScriptManager sm = ScriptManager.GetCurrent(this.Page);

            // Registers the grid with the client under the fixed name "RoleAssignmentGrid".
            sm.RegisterControlOnClient("RoleAssignmentGrid", UserExpressionGrid);
        }

        protected void UserExpressionGrid_DataBound(object sender, EventArgs e)
        {
            // Reports the size of the collection rather than the grid row count. It relies on
            // RoleAssignments being set before any bind, as the prerender and edit handlers do.
            this.OnRoleAssignmentsLoaded(this.RoleAssignments.Count);
        }

        protected void ExpressionTextbox_TextChanged(object source, EventArgs args)
        {
            if (this.Page.IsValid)
            {
                ExpressionPickerTextBox expressionTextbox = (ExpressionPickerTextBox)source;
                // The picker's naming container is its grid row. The row's ItemIndex is used as
                // the collection index, which assumes rows appear in collection order.
                GridDataItem editedItem = (GridDataItem)expressionTextbox.NamingContainer;

                int roleId;
                // The edit applies only when the request's roleId parses as an integer.
                if (Int32.TryParse(Request["roleId"], out roleId))
                {
                    RoleAssignmentData data = this.RoleAssignments[editedItem.ItemIndex];

                    data.UserExpression = expressionTextbox.ExpressionValue;

                    // Marks the item so that the rebind selects it and the client script scrolls
                    // to it.
                    this.RoleAssignments.LastAddedOrModifiedAssignment = data;

                    UserExpressionGrid.DataSource = this.RoleAssignments;
                    UserExpressionGrid.Rebind();
                }
            }
        }

        protected void UserExpressionGrid_DeleteCommand(object sender, GridCommandEventArgs e)
        {
            if (e.Item.ItemType == GridItemType.AlternatingItem || e.Item.ItemType == GridItemType.Item)
            {
                long assignmentId = (long)((GridDataItem)e.Item).GetDataKeyValue("Id");

                int roleId;
                if (Int32.TryParse(Request["roleId"], out roleId))
                {
                    RoleAssignmentDataCollection allRA = this.RoleAssignments;
                    // The item is located by row index, matching the collection order used in
                    // binding.
                    RoleAssignmentData data = allRA[e.Item.ItemIndex];

                    allRA.Remove(data);

                    UserExpressionGrid.DataSource = allRA;
                    UserExpressionGrid.Rebind();
                }
            }
        }

        protected void AddUserExpressionButton_Click(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                RoleAssignmentData data = null;
                int roleId;
                if (Int32.TryParse(Request["roleId"], out roleId))
                {
                    // The new, empty assignment gets a negative id from the current UTC ticks. For
                    // example, ticks 638000000000000000 give -638000000000000000, so adds made at
                    // different ticks get different ids.
                    data = new RoleAssignmentData(DateTime.UtcNow.Ticks * -1, roleId, false, null, null, null, null, null, null, null, null, null, null);
                    this.RoleAssignments.Add(data);
                    this.RoleAssignments.LastAddedOrModifiedAssignment = data;
                }

                // The grid is rebound even when roleId does not parse, in which case the rows are
                // redrawn unchanged.
                UserExpressionGrid.DataSource = this.RoleAssignments;
                UserExpressionGrid.Rebind();
            } 
        }

        /// <summary>
        /// Handling expression textbox event in each item of grid
        /// </summary>
        void ExpressionTextbox_RetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            // Get data from parent class
            if (this.Activity == null)
            {
                // Forwards the request to the page and caches the first runtime argument as the
                // activity; later requests from any row reuse it.
                this.OnRetrieveRuntime(e);

                this.Activity = (SharingActivity)e.RuntimeArguments[0];

                return;
            }

            // After creation of the design activity, we can send it as runtime argument pro programmatically way
            e.RuntimeArguments = new object[] { this.Activity };
        }

        protected void ExpressionCustomValidator_ServerValidate(object source, ServerValidateEventArgs args)
        {
            // Default is valid
            args.IsValid = true;

            // Empty input fails without calling the expression check.
            if (string.IsNullOrEmpty(args.Value))
            {
                args.IsValid = false;
                return;
            }

            CustomValidator validator = (CustomValidator)source;
            // Finds the validated picker inside the validator's own row.
            ExpressionPickerTextBox expressionCtrl = validator.NamingContainer.FindControl<ExpressionPickerTextBox>(validator.ControlToValidate);

            try
            {
                // The expression is checked against UserView. Any exception counts as invalid
                // instead of reaching the page.
                args.IsValid = expressionCtrl.ValidateExpression<UserView>();
            }
            catch
            {
                args.IsValid = false;
            }
        }
        #endregion

        public override void Validate()
        {
            base.Validate();

            // Runs only the validators in the "UserExpressionTextbox" group, in addition to
            // whatever the base does.
            this.Page.Validate("UserExpressionTextbox");
        }
    }
}
