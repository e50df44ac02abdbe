/*
 * Lets the user edit one distribution list of a message: the recipients in a grid, an optional
 * condition, and a message behavior type. The list is fetched lazily through the NeedDataSource
 * event and cached for the current request only. A recipient set that arrives without a context
 * gets the dummy context built in OnInit, so OnInit must run before the first DataSource access.
 * Grid rows get their editor controls when the grid creates them and are filled when it binds
 * them. Insert and update commands write editor values back through SaveRecipient, under three
 * custom validators. The owner then copies the results out with SaveRecipientSet or
 * SaveConditionAndBehavior.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Web.SessionState;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.Messaging;
using SelleZo.Sequence.Design.Web.UI.Messaging.Editors;
using SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using Button = SelleZo.Sequence.Forms.Web.UI.Controls.Button;
using Label = System.Web.UI.WebControls.Label;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    public class RecipientGrid : MessageDesignerView
    {
        /// <summary>
        /// Created in OnInit from the designer's workflow element context and attached only to
        /// recipient sets that arrive without a context.
        /// </summary>
        SelleZo.Sequence.Runtime.DummyWorkflowContext dummyContext;
        /// <summary>
        /// Request-level cache that is not kept in view state; null means not fetched yet, so the
        /// next DataSource read raises NeedDataSource again.
        /// </summary>
        RecipientDefinition dataSource;
        
        #region Protected Members

        protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary GridValidationSummary;
        protected BusinessRuleExpressionPickerTextBox ConditionPickerTextBox;
        protected ComboBox MessageBehaviorTypesComboBox;
        protected Button RemoveButton;
        protected Grid Grid;
        protected CustomValidator GridEmptyCustomValidator;
        protected CustomValidator GridStateCustomValidator;
        protected CustomValidator GridUniqueRecipientsValidator;
        /// <summary>
        /// A non-empty value on load switches off the state validator for that one postback; OnLoad
        /// clears it again. The update and insert buttons pass this field's client id to
        /// UpsertClick.
        /// </summary>
        protected HiddenField PostBackSourceId;
        /// <summary>
        /// A non-empty value on load switches off the empty-list validator for that postback;
        /// OnLoad clears it again.
        /// </summary>
        protected HiddenField AddRecipientButtonId;
        /// <summary>
        /// Holds the selected row index as text in a form field, so it survives postbacks.
        /// </summary>
        protected HiddenField SelectedDataItemIndex;
        protected Button AddRecipientButton;
        protected Panel RecipientTypeContainer;
        protected LinkButton GroupRecipientItem;
        protected LinkButton GroupExpressionRecipientItem;
        protected LinkButton UserRecipientItem;
        protected LinkButton UserExpressionRecipientItem;
        protected LinkButton ExtrenalUserRecipientItem;
        protected LinkButton ProcessRoleRecipientItem;
        protected LinkButton EmployeeRoleRecipientItem;

        #endregion

        /// <summary>
        /// Raised by EnsureDataSource, and the handler must fill args.DataSource. With no handler,
        /// or a null answer, the cache stays null and the event is raised again on the next read.
        /// </summary>
        public event EventHandler<RecipientGridNeedDataSourceEventArgs> NeedDataSource;

        #region Private Properties

        /// <summary>
        /// Recipient shown in the grid's insert row, held in ViewState between the add click and
        /// the insert command; OnGridDataBound clears it once no insert row is open.
        /// </summary>
        private Recipient InsertedRecipient
        {
            get { return ViewState.Get<Recipient>("InsertedRecipient"); }
            set { ViewState.Set<Recipient>("InsertedRecipient", value); }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Reading this raises NeedDataSource once per request when the cache is empty; the private
        /// setter is used only by ResetDataSource to force a fresh fetch.
        /// </summary>
        public RecipientDefinition DataSource
        {
            get
            {
                EnsureDataSource();
                return dataSource;
            }
            private set { dataSource = value; }
        }

        /// <summary>
        /// Zero-based position of this list, passed to the NeedDataSource handler and shown
        /// one-based in the empty-list message: index 2 gives "Distribution list #3 is empty."
        /// </summary>
        public int ListViewDisplayIndex
        {
            get { return ViewState.Get<int>("ListViewDisplayIndex"); }
            set { ViewState.Set<int>("ListViewDisplayIndex", value); }
        }

        /// <summary>
        /// An empty or non-numeric field parses to -1, meaning no selected row; the setter writes
        /// the number back as text, so -1 round-trips as "-1".
        /// </summary>
        public int SelectedRowIndex
        {
            get
            {

                int index;
                if (!Int32.TryParse(SelectedDataItemIndex.Value, out index))
                    index = -1;
                return index;
            }
            set
            {
                SelectedDataItemIndex.Value = value.ToString();
            }
        }

        /// <summary>
        /// Lets OnPreRender rebind the grid only when nothing else did. OnInit turns it off in
        /// callbacks, and DataBind and a condition change turn it off after updating the grid
        /// themselves.
        /// </summary>
        private bool rebindGrid = true;
        #endregion

        #region Private Methods

        /// <summary>
        /// Fetches the list only when the cache is empty. SetAsOwner and AttachContext run only
        /// when the set has no context, so a set already bound to a context is left as it is.
        /// </summary>
        private void EnsureDataSource()
        {
            if (dataSource == null)
            {
                RecipientGridNeedDataSourceEventArgs args = new RecipientGridNeedDataSourceEventArgs(ListViewDisplayIndex);
                OnNeedDataSource(args);
                dataSource = args.DataSource;
                if (dataSource?.RecipientSet != null && dataSource.RecipientSet.Context == null)
                {
                    dataSource.RecipientSet.SetAsOwner();
                    dataSource.RecipientSet.AttachContext(dummyContext);
                }
            }
        }

        internal void ResetDataSource()
        {
            this.DataSource = null;
        }

        /// <summary>
        /// Copies the delegate to a local before the null check and call, so a handler removed in
        /// between cannot cause a null reference.
        /// </summary>
        private void OnNeedDataSource(RecipientGridNeedDataSourceEventArgs args)
        {
            var newDataSource = NeedDataSource;
            if (newDataSource != null)
                newDataSource(this, args);
        }

        /// <summary>
        /// Rebinds straight from the recipient list, so DataSource and its RecipientSet must be
        /// non-null here.
        /// </summary>
        protected void OnGridNeedDataSource(Object sender, GridNeedDataSourceEventArgs e)
        {
            Grid.DataSource = DataSource.RecipientSet.Recipients;
        }

        /// <summary>
        /// The combo box items and the error message are set only on the first bind, because
        /// FillMessageBehaviorTypes appends items and would duplicate them. Later binds only push
        /// condition, behavior type and recipients into the controls.
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();
            if (DataSource != null)
            {
                RecipientDefinition def = DataSource;
                RecipientSet set = def.RecipientSet;
                if (!this.Initialized)
                {
                    FillMessageBehaviorTypes(MessageBehaviorTypesComboBox);
                    GridEmptyCustomValidator.ErrorMessage = String.Format("Distribution list #{0} is empty.", ListViewDisplayIndex + 1);
                }

                ConditionPickerTextBox.Object = set.Condition;
                ConditionPickerTextBox.Text = set.Condition?.ToString();
                // MessageBehaviorType is a Guid, and its default ToString text matches the item
                // values written in FillMessageBehaviorTypes.
                MessageBehaviorTypesComboBox.SelectedValue = def.MessageBehaviorType.ToString();
                Grid.DataSource = set.Recipients;
                Grid.Rebind();
                // The grid was just rebound here, so OnPreRender must not bind it a second time.
                rebindGrid = false;

                Initialized = true;
            }
        }
        #endregion

        /// <summary>
        /// Answers the condition picker's RetrieveRuntime request with a one-element array holding
        /// the current Activity.
        /// </summary>
        private void OnRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            e.RuntimeArguments = new object[] { Activity };
        }

        #region Web Form Methods

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Must come before any DataSource read, since EnsureDataSource attaches this context.
            dummyContext = new DummyWorkflowContext(Designer.WorkflowElement.Context);
            ConditionPickerTextBox.RetrieveRuntime += OnRetrieveRuntime;
            // The summary stays off unless a failed insert, update or uniqueness check turns it on
            // later in the request.
            GridValidationSummary.Enabled = false;
            // Prevents rebinding when page is in popup window
            rebindGrid = !Page.IsCallback; 
        }

        /// <summary>
        /// Both hidden-field flags are cleared after being read, so each one affects only the
        /// postback that carried it.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!String.IsNullOrEmpty(PostBackSourceId.Value))
            {
                PostBackSourceId.Value = null;
                // While a row is open for insert or edit, the state validator would report
                // invalid, so it is off for this postback; the insert and update handlers switch
                // it back on.
                GridStateCustomValidator.Enabled = false;
            }
            if (!String.IsNullOrEmpty(AddRecipientButtonId.Value))
            {
                AddRecipientButtonId.Value = null;
                GridEmptyCustomValidator.Enabled = false;
            }
            else
                GridEmptyCustomValidator.Enabled = true;  // Check for empty recipient list only for stand-alone Grid

            // Reassigned on every load; null-safe, so a missing definition or set leaves the
            // picker with null.
            ConditionPickerTextBox.Object = this.DataSource?.RecipientSet?.Condition;
        }

        /// <summary>
        /// Returning true marks a bubbled event as handled and stops it here; only events from
        /// RemoveButton return false and keep travelling to parent controls.
        /// </summary>
        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            // Mute the parsing events from child controls (i.e. use LinkButton instead of ImageButton).
            // See details on http://msdn.microsoft.com/en-us/library/system.web.ui.templatecontrol.onbubbleevent.aspx
            return source != RemoveButton;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Runs unless DataBind or a condition change already rebound, or OnInit turned it off
            // for a callback; a null definition or set binds null.
            if (rebindGrid)
            {
                RecipientDefinition def = DataSource;
                Grid.DataSource= def?.RecipientSet?.Recipients;
                Grid.Rebind();
            }
            // Behavior types can be chosen only for Task messages that are not rollback messages.
            MessageBehaviorTypesComboBox.Enabled = Message is Task && !IsRollBackMessage;
            // Close the recipient type combobox when the Add button is clicked.
            AddRecipientButton.OnClientClick = "return OnAddRecipientButtonClick(\"" + AntiXss.JavaScriptEncode(AddRecipientButton.ClientID) + "\", \"" + AntiXss.JavaScriptEncode(RecipientTypeContainer.ClientID) + "\", event);";

            // Registered against the parent when there is one, so grids sharing a parent register
            // the "RecipientGrid" include under the same type and key.
            var registeredControl = Parent ?? this;
            ScriptManager.RegisterClientScriptInclude(registeredControl, registeredControl.GetType(), "RecipientGrid", UrlUtility.GetFingerprint("~/Web/UI/Resources/JavaScript/Messaging/RecipientGrid.js"));

            // Exposes the list index to client-side validation as the validator's
            // listviewdisplayindex attribute.
            ScriptManager.RegisterExpandoAttribute(GridEmptyCustomValidator, GridEmptyCustomValidator.ClientID, "listviewdisplayindex", ListViewDisplayIndex.ToString(), true);
        }

        /// <summary>
        /// The insert row shows InsertedRecipient. Data rows use their data item, or the list entry
        /// at the same index when the row carries none. Only edit, normal and alternating rows are
        /// filled.
        /// </summary>
        protected void OnGridItemDataBound(object sender, GridItemEventArgs e)
        {
            SelleZo.Sequence.Messaging.Recipient recipient = null;

            if (e.Item is IGridInsertItem)
            {
                recipient = InsertedRecipient;
            }
            else if (e.Item is GridDataItem)
            {
                recipient = (SelleZo.Sequence.Messaging.Recipient)e.Item.DataItem ?? DataSource.RecipientSet.Recipients[e.Item.ItemIndex];
            }

            if (e.Item.ItemType == GridItemType.EditItem || e.Item.ItemType == GridItemType.AlternatingItem || e.Item.ItemType == GridItemType.Item)
            {
                GridItem gridItem = e.Item;
                Label TypeLabel = gridItem.FindControl<Label>("TypeLabel");
                RecipientEditor recipientEditor = gridItem.FindControl<RecipientEditor>("RecipientEditor");
                RoleEditor RoleEditor = gridItem.FindControl<RoleEditor>("RoleEditor");
                HierarchyEditor hierarchyEditor = gridItem.FindControl<HierarchyEditor>("HierarchyEditor");

                // HTML-encoded because the display name goes into label markup.
                TypeLabel.Text = AntiXss.HtmlEncode(recipient.RecipientTypeDisplayName);

                if (recipientEditor != null)
                {
                    recipientEditor.SetRecipient(recipient);
                }

                if (RoleEditor != null)
                {
                    RoleEditor.SetRole(recipient);
                }

                if (hierarchyEditor != null)
                {
                    hierarchyEditor.SetHierarchy(recipient);
                }

                if (RoleEditor != null)
                {
                    // Runs after SetHierarchy, so the role editor syncs with the hierarchy editor
                    // already loaded for this recipient.
                    RoleEditor.SynchronizeWithHierarchyEditor(hierarchyEditor);
                }

                // -1 matches no row index, so no row is selected in that case.
                gridItem.Selected = gridItem.ItemIndex == SelectedRowIndex;
                if (recipientEditor.IsEditable)
                {
                    recipientEditor.Validate();
                }
            }
        }

        /// <summary>
        /// After a bind with no insert row open, for example after a finished insert, the pending
        /// recipient is dropped from ViewState.
        /// </summary>
        protected void OnGridDataBound(object sender, EventArgs e)
        {
            if (!Grid.MasterTableView.IsItemInserted)
            {
                InsertedRecipient = null;
            }
        }

        /// <summary>
        /// Adds one item per behavior type, with the name as text and the Id as value; items are
        /// appended, so this must run only once, which DataBind ensures.
        /// </summary>
        private void FillMessageBehaviorTypes(ComboBox cmbMessageBehaviorTypes)
        {

            IEnumerable<MessageBehaviorType> list = SelleZo.Sequence.Messaging.MessageBehaviorType.GetMessageBehaviorTypes(this);

            foreach (MessageBehaviorType behavior in list)
            {
                RadComboBoxItem cmbBehailorItem = new RadComboBoxItem(behavior.Name, behavior.Id.ToString());
                cmbMessageBehaviorTypes.Items.Add(cmbBehailorItem);
            }
        }

        /// <summary>
        /// Runs whenever the grid builds a row, including rebuilding it on postback, so the editors
        /// exist before the bind and command handlers look them up by ID. The insert row is always
        /// built in edit mode; data rows only while they are in edit mode.
        /// </summary>
        protected void OnGridItemCreated(object sender, GridItemEventArgs e)
        {
            if (e.Item is IGridInsertItem)
            {
                SelleZo.Sequence.Messaging.Recipient recipient = InsertedRecipient;
                CreateGridItemControls(e.Item, recipient, true);
            }
            else if (e.Item is GridDataItem)
            {
                SelleZo.Sequence.Messaging.Recipient recipient = (SelleZo.Sequence.Messaging.Recipient)e.Item.DataItem ?? DataSource.RecipientSet.Recipients[e.Item.ItemIndex];
                CreateGridItemControls(e.Item, recipient, e.Item.IsInEditMode);
            }
        }

        /// <summary>
        /// Cells are found by the column names "Recipient", "Role" and "Hierarchy". If the
        /// generator returns null, the cells stay empty and no buttons are wired.
        /// </summary>
        private void CreateGridItemControls(GridItem item, SelleZo.Sequence.Messaging.Recipient recipient, bool edit)
        {
            RecipientControls controls = RecipientEditorGenerator.Create(recipient, edit);

            TableCell cell = ((GridDataItem)item)["Recipient"];
            TableCell cellRole = ((GridDataItem)item)["Role"];
            TableCell cellHierarchy = ((GridDataItem)item)["Hierarchy"];
            if (controls != null)
            { //Initialize the controls
                RecipientEditor recipientEditor = controls.RecipientEditor;
                RoleEditor roleEditor = controls.RoleEditor;
                HierarchyEditor hierarchyEditor = controls.HierarchyEditor;
                ImageButton editButton = item.FindControl<ImageButton>("EditButton");
                ImageButton deleteButton = item.FindControl<ImageButton>("gbcDeleteButtonColumn");
                ImageButton updateButton = item.FindControl<ImageButton>("UpdateButton");
                ImageButton insertButton = item.FindControl<ImageButton>("PerformInsertButton");

                if (editButton != null)
                {
                    editButton.CausesValidation = true;
                    // The edit button shows only when the generated recipient editor is editable.
                    editButton.Visible = recipientEditor.IsEditable;
                }

                if (deleteButton != null)
                {
                    deleteButton.CausesValidation = true;
                    // While the row is in edit mode, delete uses the "DoNotValidate" group, so
                    // validators in other groups do not run; otherwise it uses the default group.
                    deleteButton.ValidationGroup = item.IsInEditMode ? "DoNotValidate" : String.Empty;
                }

                // Update and insert clicks give the client script the ids of the state validator
                // and the PostBackSourceId field.
                string clientScript = "UpsertClick(\"" + AntiXss.JavaScriptEncode(GridStateCustomValidator.ClientID) + "\", \"" + AntiXss.JavaScriptEncode(PostBackSourceId.ClientID) + "\")";
                if (updateButton != null)
                {
                    updateButton.OnClientClick = clientScript;
                }

                if (insertButton != null)
                {
                    insertButton.OnClientClick = clientScript;
                }

                // Fixed IDs let FindControl in binding, saving and validation locate these
                // editors; the role and hierarchy editors below are optional and may be absent.
                recipientEditor.ID = "RecipientEditor";
                cell.Controls.Add(recipientEditor);
                recipientEditor.OnClientFocus = "OnClientFocus";

                // if role editor exists than add it to the response
                if (roleEditor != null)
                {
                    roleEditor.ID = "RoleEditor";
                    cellRole.Controls.Add(roleEditor);
                    roleEditor.OnClientFocus = "OnClientFocus";
                }
                
                // If hierarchy editor exists (in addition to role editor), add it to the response
                if (hierarchyEditor  != null)
                {
                    hierarchyEditor.ID = "HierarchyEditor";
                    cellHierarchy.Controls.Add(hierarchyEditor);
                    hierarchyEditor.OnClientFocus = "OnClientFocus";
                }
            }
        }

        /// <summary>
        /// CommandArgument holds a type name. Type.GetType is called with throwOnError and
        /// ignoreCase set, so an unresolvable name throws. The type needs a parameterless
        /// constructor, and the new recipient goes into ViewState and the grid's insert row.
        /// </summary>
        protected void OnAddRecipientItemClick(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                Type type = Type.GetType((sender as LinkButton).CommandArgument, true, true);
                SelleZo.Sequence.Messaging.Recipient recipient = InsertedRecipient = (SelleZo.Sequence.Messaging.Recipient)Activator.CreateInstance(type);
                // Any earlier selection is cleared while the insert row is open.
                SelectedRowIndex = -1; // This ensures an index of 'null' (no rows selected).
                Grid.MasterTableView.InsertItem(recipient);
            }
        }

        /// <summary>
        /// An insert-row delete removes InsertedRecipient, and a data-row delete removes the entry
        /// at the row index. Edit indexes are then cleared and the insert row closed. The command
        /// is cancelled when the page is invalid.
        /// </summary>
        protected void OnGridDeleteCommand(object sender, GridCommandEventArgs e)
        {
            RecipientDefinition def = DataSource;
            if (Page.IsValid)
            {
                SelleZo.Sequence.Messaging.Recipient recipient = null;
                if (e.Item is IGridInsertItem)
                {
                    recipient = InsertedRecipient;
                }
                else
                {
                    recipient = def.RecipientSet.Recipients[e.Item.ItemIndex];
                }

                def.RecipientSet.Recipients.Remove(recipient);

                // If the (grid) item was selected and it is was the last index, decrement the SelectedRowIndex by one.
                // This serves as a way to "save" the selection state so no already edited values will be lost.
                if (e.Item.Selected && SelectedRowIndex > -1 && SelectedRowIndex >= def.RecipientSet.Recipients.Count)
                    SelectedRowIndex--;

                Grid.EditIndexes.Clear();
                Grid.MasterTableView.IsItemInserted = false;
            }

            e.Canceled = !Page.IsValid;
        }

        /// <summary>
        /// The row being edited becomes the selected row.
        /// </summary>
        protected void OnGridEditCommand(object sender, GridCommandEventArgs e)
        {
            SelectedRowIndex = e.Item.ItemIndex;
        }

        /// <summary>
        /// When valid, the pending recipient is appended and selected (index Count - 1).
        /// SaveRecipient then writes the editor values into that same object. Otherwise the summary
        /// is shown only if the expression validator or the uniqueness validator failed, and
        /// cancelling keeps the insert row open.
        /// </summary>
        protected void OnGridInsertCommand(object sender, GridCommandEventArgs e)
        {
            RecipientDefinition def = DataSource;
            if(Page.IsValid)
            {
                def.RecipientSet.Recipients.Add(InsertedRecipient);
                SelectedRowIndex = def.RecipientSet.Recipients.Count - 1;
                SaveRecipient(e.Item, InsertedRecipient);
            }
            else
            {
                ExpressionTextBoxValidator validator = e.Item.FindControl<RecipientEditor>("RecipientEditor")?.FindControl<ExpressionTextBoxValidator>("ExpressionPickerTextBoxExpressionValidator");
                CustomValidator customValidator = this.FindControl<CustomValidator>("GridUniqueRecipientsValidator");
                GridValidationSummary.Enabled = (validator != null && !(validator.IsValid)) || (customValidator != null && !(customValidator.IsValid));
            }
            // Switches the state validator back on after OnLoad may have turned it off for this
            // postback.
            GridStateCustomValidator.Enabled = true;
            e.Canceled = !Page.IsValid;
        }

        /// <summary>
        /// When valid, editor values are saved straight into the list entry at the row's index, and
        /// that row becomes selected; on failure the row stays in edit mode.
        /// </summary>
        protected void OnGridUpdateCommand(object sender, GridCommandEventArgs e)
        {
            RecipientDefinition def = DataSource;
            if (Page.IsValid)
            {
                SelectedRowIndex = e.Item.ItemIndex;
                SelleZo.Sequence.Messaging.Recipient recipient = def.RecipientSet.Recipients[e.Item.ItemIndex];
                SaveRecipient(e.Item, recipient);
            }
            else
            {
                ExpressionTextBoxValidator validator = e.Item.FindControl<RecipientEditor>("RecipientEditor")?.FindControl<ExpressionTextBoxValidator>("ExpressionPickerTextBoxExpressionValidator");
                CustomValidator customValidator = this.FindControl<CustomValidator>("GridUniqueRecipientsValidator");
                GridValidationSummary.Enabled = (validator != null && !(validator.IsValid)) || (customValidator != null && !(customValidator.IsValid));
            }
            GridStateCustomValidator.Enabled = true;
            e.Canceled = !Page.IsValid;
        }

        /// <summary>
        /// Keeps the cancelled row as the selection.
        /// </summary>
        protected void OnGridCancelCommand(object sender, GridCommandEventArgs e)
        {
            SelectedRowIndex = e.Item.ItemIndex;
        }

        /// <summary>
        /// Valid when rows exist or an insert or edit row is open. It also passes when an earlier
        /// validator already failed, or in a callback.
        /// </summary>
        protected void OnGridEmptyServerValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = Grid.MasterTableView.Items.Count > 0
                           || Grid.MasterTableView.IsItemInserted
                           || Grid.EditItems.Count > 0
                           || !Page.IsValid  // (i.e. Do no validate if another controls does not validate - performance short cut).
                           || Page.IsCallback; // Do not validate in a popup window
        }

        // Checks whether is it save to add a recipient to the recipient set from the state point of view
        protected void OnGridStateServerValidate(object source, ServerValidateEventArgs args)
        {
            // && binds tighter than ||, so this reads (no insert row and no edit rows) || page
            // already invalid || callback.
            args.IsValid = !Grid.MasterTableView.IsItemInserted
                           && Grid.EditItems.Count == 0
                           || !Page.IsValid  // (i.e. Do no validate if another controls does not validate - performance short cut).
                           || Page.IsCallback; // Do not validate in a popup window
        }

        /// <summary>
        /// Only the first edit row, or else the insert row, is checked. Editor values are saved
        /// into a Clone(true) copy, so the list itself is left untouched. The copy is then compared
        /// with == against every entry whose Id differs; any match fails the check, shows the
        /// summary and focuses that row's editor.
        /// </summary>
        protected void OnGridUniqueRecipientValidate(object source, ServerValidateEventArgs args)
        {
            SelleZo.Sequence.Messaging.Recipient recipientEdit = null;
            GridItem item = null;
            if (!Page.IsValid || Page.IsCallback)
            { // Do not validate if other validators don't validate or if in popup window
                args.IsValid = true;
                return;
            }

            if (Grid.EditItems.Count > 0)
            {
                item = Grid.EditItems[0];
                recipientEdit = (SelleZo.Sequence.Messaging.Recipient)DataSource.RecipientSet.Recipients[item.ItemIndex].Clone(true);
            }
            else if (Grid.MasterTableView.IsItemInserted)
            {
                item = Grid.MasterTableView.GetInsertItem();
                recipientEdit = (SelleZo.Sequence.Messaging.Recipient)InsertedRecipient.Clone(true);
            }

            if (item != null)
            {
                SaveRecipient(item, recipientEdit);
                args.IsValid = !DataSource.RecipientSet.Recipients.Where(r => r.Id != recipientEdit.Id).Any(r => r == recipientEdit);
            }
            else
            {
                args.IsValid = true;
            }

            if (!args.IsValid)
            {
                GridValidationSummary.Enabled = true;
                RecipientEditor recipientEditor = item?.FindControl<RecipientEditor>("RecipientEditor");
                recipientEditor?.Focus();
            }
        }
        #endregion

        /// <summary>
        /// The recipient editor is required, while the role and hierarchy editors are saved only
        /// when the row has them, as CreateGridItemControls added them.
        /// </summary>
        private void SaveRecipient(GridItem item, SelleZo.Sequence.Messaging.Recipient recipient)
        {
            //Save the Recipient values
            RecipientEditor recipientEditor = item.FindControl<RecipientEditor>("RecipientEditor");
            RoleEditor roleEditor = item.FindControl<RoleEditor>("RoleEditor");
            HierarchyEditor hierarchyEditor = item.FindControl<HierarchyEditor>("HierarchyEditor");

            recipientEditor.Save(recipient);

            if (roleEditor != null)
            {
                roleEditor.Save(recipient);
            }

            if (hierarchyEditor != null)
            {
                hierarchyEditor.Save(recipient);
            }
        }

        /// <summary>
        /// A null expression clears the text. Turning off rebindGrid keeps OnPreRender from
        /// rebinding the grid on this postback.
        /// </summary>
        protected void OnBusinessRuleExpressionChanged(object sender, BusinessRuleExpressionChangedEventArgs e)
        {

            if (e.Expression != null)
            {
                ConditionPickerTextBox.Text = e.Expression.ToString();
            }
            else
            {
                ConditionPickerTextBox.Text = String.Empty;
            }
            DataSource.RecipientSet.Condition = e.Expression;
            ConditionPickerTextBox.Object = e.Expression;
            rebindGrid = false;
        }

        protected void OnMessageBehaviorTypesComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // new Guid throws FormatException if the selected value is empty or malformed.
            DataSource.MessageBehaviorType = new Guid(MessageBehaviorTypesComboBox.SelectedValue);
        }

        /// <summary>
        /// Writes the condition and behavior first, then replaces the target's recipients with the
        /// same recipient objects held by this grid's set.
        /// </summary>
        internal void SaveRecipientSet(RecipientSet recipientSet)
        {
            // save condition
            SaveConditionAndBehavior(recipientSet);

            // copy recipients to destination recipientSet
            RecipientSet source = DataSource.RecipientSet;
            recipientSet.Recipients.Clear();

            foreach (SelleZo.Sequence.Messaging.Recipient recipient in source.Recipients)
            {
                recipientSet.Recipients.Add(recipient);
            }
        }

        /// <summary>
        /// The behavior type goes into this grid's own definition, not into recipientSet; the
        /// condition is copied across, or null when the definition has no set.
        /// </summary>
        internal void SaveConditionAndBehavior(RecipientSet recipientSet)
        {
            RecipientDefinition def = DataSource;
            def.MessageBehaviorType = new Guid(MessageBehaviorTypesComboBox.SelectedValue);
            recipientSet.Condition = def.RecipientSet?.Condition;
        }
    }
}
