/*
 * Edits the entity type behind one table data source query in a web designer. The type's
 * properties and associations are listed in a ListView, and the selected member, or the query
 * itself, is shown in a PropertyGrid. Every edit is written straight into the EntityModelBuilder
 * taken from the nearest IDataModel page or ancestor control. The query name, the selection, the
 * external-table flags and the cached column schema live in ViewState so they survive postbacks.
 * Event handlers change the model and assign SelectedItem, which flags the grid for reloading;
 * OnPreRender then rebinds the list, refreshes the grid when flagged and registers the client
 * scripts. For external tables, each property's data source name is checked against the table's
 * columns, which are read once through the LINQ data source definition.
 */
namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    using SelleZo.Sequence;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Data.Modeling.Design;
    using SelleZo.Sequence.Data.Modeling.Emit;
    using SelleZo.Sequence.DataAnnotations;
    using SelleZo.Sequence.Design;
    using SelleZo.Sequence.Design.ComponentModel;
    using SelleZo.Sequence.Design.Services;
    using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Extensions.Design.DataModel.DesignerOption;
    using SelleZo.Sequence.Linq;
    using SelleZo.Sequence.Runtime;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Serves as the designer view for a WorkflowElement and also implements the entity model
    /// client and the table entity type editor interfaces, so a host dialog can read the selection
    /// and add members through them.
    /// </summary>
    public class TableDataSourceEntityEditor : ComponentDesignerView<SelleZo.Sequence.WorkflowElement>, IEntityModelClient, IEntityModelComponentControl, ITableDataSourceEntityTypeEditor
    {
        /// <summary>
        /// Prefix of generated field names. Together with CurrentIndexNewField it yields names such
        /// as Field1 and Field2, and bound names that start with it are parsed back so the counter
        /// stays ahead of them.
        /// </summary>
        private const string newFieldName = "Field";
        /// <summary>
        /// Created in CreateChildControls only on full postbacks and removed from Page.Validators
        /// in OnUnload, so it stays null during asynchronous postbacks.
        /// </summary>
        private TableDataSourceEntityEditor.PropertyGridValidator propertyGridValidator;
        /// <summary>
        /// Plain field, so it resets on every request. Any assignment to SelectedItem sets it, and
        /// OnPreRender then reloads the grid's selected object.
        /// </summary>
        private bool propertyGridRequiresDataBinding;
        /// <summary>
        /// Per-request cache of the query builder named by QueryName, filled on first use of
        /// EntityQuery.
        /// </summary>
        private EntityQueryBuilder entityQuery;
        /// <summary>
        /// Per-request cache of the entity type whose name is the cached query's ElementType.
        /// </summary>
        private EntityTypeBuilder entityType;
        private IEntityDataModelService entityDataModelService;
        private DataModelDesignerOptions designerOptions;
        private IDataModel model;
        /// <summary>
        /// Per-request cache mapping EntityTypeKind names to their descriptions, built on first
        /// read for the mode in effect at that moment.
        /// </summary>
        private Dictionary<string, string> entityTypeKindValues;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary ControlValidationSummary;
        protected HiddenField BindingTreeViewX;
        protected HiddenField BindingTreeViewY;
        protected LinkButton DataSourceNameLabel;
        protected HtmlGenericControl DataSourceFieldsListContainer;
        protected ListView DataSourceFieldsListView;
        protected LinkButton AddNewFieldLinkButton;
        protected PropertyGrid PropertyGridControl;
        protected LinkButton SwitchModeLinkButton;
        /// <summary>
        /// Next number used for a generated field name. ViewState yields 0 when the key was never
        /// set, and the getter maps that to 1, so the first generated field is Field1; a stored 5
        /// makes the next one Field5.
        /// </summary>
        private int CurrentIndexNewField
        {
            get
            {
                return (this.ViewState.Get<int>("CurrentIndexNewField") == 0) ? 1 : this.ViewState.Get<int>("CurrentIndexNewField");
            }
            set
            {
                this.ViewState.Set<int>("CurrentIndexNewField", value);
            }
        }


        /// <summary>
        /// Name of the selected property or association. Empty means the query itself is selected.
        /// The setter also sets propertyGridRequiresDataBinding so the grid follows the new
        /// selection at pre-render.
        /// </summary>
        private string SelectedItem
        {
            get
            {
                return this.ViewState.Get<string>("SelectedItem", string.Empty);
            }
            set
            {
                this.ViewState.Set<string>("SelectedItem", value);
                this.propertyGridRequiresDataBinding = true;
            }
        }
        /// <summary>
        /// Column schema of the external table keyed by column name. EnsureExternalFields builds it
        /// with a case-insensitive comparer and stores it in ViewState on first read.
        /// </summary>
        private Dictionary<string, DbTableColumn> ExternalFields
        {
            get
            {
                this.EnsureExternalFields();
                return this.ViewState.Get<Dictionary<string, DbTableColumn>>("ExternalFields");
            }
        }

        /// <summary>
        /// Builder of the design-time model, reached through the factory of the IDataModel found by
        /// EnsureModel.
        /// </summary>
        private EntityModelBuilder EntityModel
        {
            get
            {
                return this.EntityModelFactory.Builder;
            }
        }
        /// <summary>
        /// Resolved from the model container by the current QueryName the first time it is read in
        /// a request.
        /// </summary>
        private EntityQueryBuilder EntityQuery
        {
            get
            {
                if (this.entityQuery == null)
                {
                    this.entityQuery = this.EntityModel.Container.GetQuery(this.QueryName);
                }
                return this.entityQuery;
            }
        }
        /// <summary>
        /// Depends on EntityQuery being resolvable, because the entity is looked up by the query's
        /// ElementType name.
        /// </summary>
        private EntityTypeBuilder EntityType
        {
            get
            {
                if (this.entityType == null)
                {
                    this.entityType = this.EntityModel.Container.GetEntity(this.EntityQuery.ElementType);
                }
                return this.entityType;
            }
        }
        /// <summary>
        /// Resolved lazily from the workflow runtime engine's services and cached for the rest of
        /// the request.
        /// </summary>
        private IEntityDataModelService EntityDataModelService
        {
            get
            {
                if (this.entityDataModelService == null)
                {
                    this.entityDataModelService = WorkflowRuntime.Engine.GetService<IEntityDataModelService>();
                }
                return this.entityDataModelService;
            }
        }
        /// <summary>
        /// Reads false when no DataModelDesignerOptions are available. The setter then does
        /// nothing, so toggling has no effect in that case.
        /// </summary>
        private bool UseAdvancedMode
        {
            get
            {
                return this.DesignerOptions != null && this.DesignerOptions.UseAdvancedMode;
            }
            set
            {
                if (this.DesignerOptions != null)
                {
                    this.DesignerOptions.UseAdvancedMode = value;
                }
            }
        }
        /// <summary>
        /// Obtained from the data model designer through the designer option service. The cast uses
        /// as, so a different options type leaves this null.
        /// </summary>
        private DataModelDesignerOptions DesignerOptions
        {
            get
            {
                if (this.designerOptions == null)
                {
                    this.designerOptions = base.GetService<IDesignerOptionServiceWrapper>().GetDataModelDesigner().DesignerOptions as DataModelDesignerOptions;
                }
                return this.designerOptions;
            }
        }
        /// <summary>
        /// Calls EnsureModel on every read; while no IDataModel has been found the search is
        /// repeated and null is returned.
        /// </summary>
        private IDataModel Model
        {
            get
            {
                this.EnsureModel();
                return this.model;
            }
        }
        /// <summary>
        /// Filled once per request by GetEntityTypeKindValues. The list binding code may add extra
        /// kinds to it at run time.
        /// </summary>
        private Dictionary<string, string> EntityTypeKindValues
        {
            get
            {
                if (this.entityTypeKindValues == null)
                {
                    this.entityTypeKindValues = GetEntityTypeKindValues();
                }
                return this.entityTypeKindValues;
            }
        }

        /// <summary>
        /// Besides ViewState, the setter writes the name into Session under "SelectedQueryName".
        /// </summary>
        public string QueryName
        {
            get
            {
                return this.ViewState.Get<string>("QueryName");
            }
            set
            {
                this.Session["SelectedQueryName"] = value;
                this.ViewState.Set<string>("QueryName", value);
            }
        }
        public bool IsNew
        {
            get
            {
                return this.ViewState.Get<bool>("IsNew");
            }
            set
            {
                this.ViewState.Set<bool>("IsNew", value);
            }
        }
        /// <summary>
        /// When true, the entity maps onto the existing table TableName, and data source names are
        /// checked against that table's columns.
        /// </summary>
        public bool IsExternal
        {
            get
            {
                return this.ViewState.Get<bool>("IsExternal");
            }
            set
            {
                this.ViewState.Set<bool>("IsExternal", value);
            }
        }
        public string TableName
        {
            get
            {
                return this.ViewState.Get<string>("TableName");
            }
            set
            {
                this.ViewState.Set<string>("TableName", value);
            }
        }
        public string ConnectioName
        {
            get
            {
                return this.ViewState.Get<string>("ConnectioName");
            }
            set
            {
                this.ViewState.Set<string>("ConnectioName", value);
            }
        }
        public EntityDataModel DataModel
        {
            get
            {
                return this.Model.DataModel;
            }
        }
        /// <summary>
        /// Falls back to the host's ComponentQuery until a value has been stored.
        /// </summary>
        public string DataModelQuery
        {
            get
            {
                return this.ViewState.Get<string>("DataModelQuery", base.Host.ComponentQuery);
            }
            set
            {
                this.ViewState.Set<string>("DataModelQuery", value);
            }
        }

        /// <summary>
        /// BindData and SetProperties test this for null before touching the list or the label.
        /// </summary>
        protected DesigntimeEntityModelFactory EntityModelFactory
        {
            get
            {
                return this.Model.EntityModelFactory;
            }
        }

        /// <summary>
        /// Passed as ClientValueControl to the association data source dialog built while the list
        /// is bound.
        /// </summary>
        protected virtual string EntityModelClientName
        {
            get
            {
                return "__EntityModelBuilder";
            }
        }

        #region External Fields
        /// <summary>
        /// Holds a property's DataSourceName between the grid's changing and changed events, so a
        /// value naming a missing column can be put back. It is reset to empty after each such
        /// change.
        /// </summary>
        private string externalFieldName = string.Empty;
        #endregion

        /// <summary>
        /// Non-external entities always pass. For external ones each property's DataSourceName must
        /// name a column; at the first miss a single error naming the property, column and table is
        /// shown and false is returned. For example, a property bound to "Amount" on a table
        /// without that column fails.
        /// </summary>
        public bool ValidateDataModel()
        {
            bool result = true;

            if (this.IsExternal)
            {
                foreach (EntityPropertyBuilder entityProperty in this.EntityType.Properties)
                {
                    if (!this.ExternalFields.ContainsKey(entityProperty.DataSourceName.ToLower()))
                    {
                        base.Host.GetService<IUIService>().ShowError(string.Format("The Data Source Name of property '{0}' is set to the column '{1}' which does not exist in the table '{2}'!",
                        entityProperty.Name, entityProperty.DataSourceName, this.TableName));
                        result = false;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same as the full overload with clearSelection false, so the current selection is kept.
        /// </summary>
        public void SetProperties(string queryName, bool isNew, bool isExternal, string tableName, string connectioName)
        {
            this.SetProperties(queryName, isNew, isExternal, tableName, connectioName, false);
        }


        /// <summary>
        /// Stores all five values in ViewState first, because the label text below reads QueryName
        /// back from it. The label is updated only once the model factory is available.
        /// </summary>
        public void SetProperties(string queryName, bool isNew, bool isExternal, string tableName, string connectioName, bool clearSelection)
        {
            this.QueryName = queryName;
            this.IsNew = isNew;
            this.IsExternal = isExternal;
            this.TableName = tableName;
            this.ConnectioName = connectioName;
            if (this.EntityModelFactory != null)
            {
                this.DataSourceNameLabel.Text = this.QueryName;
            }
            if (clearSelection)
            {
                this.ClearSelection();
            }

        }

        public override void SaveTo(SelleZo.Sequence.WorkflowElement component)
        {
            // All the data is updated in real-time to the LinqDataSourceDefinition, so there is no need
            // for the component to take the data from the framework
        }

        /// <summary>
        /// Event wiring runs after the base has created the child controls, since the handlers
        /// attach to those controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            this.PropertyGridControl.PropertyValueChanging += new EventHandler<PropertyValueChangingEventArgs>(this.OnPropertyGridControlPropertyValueChanging);
            this.PropertyGridControl.PropertyValueChanged += new EventHandler<PropertyValueChangedEventArgs>(this.OnPropertyGridControlPropertyValueChanged);
            this.PropertyGridControl.FilterProperties += new EventHandler<PropertyGridFilterEventArgs>(this.OnPropertyGridControlFilterProperties);
            this.DataSourceFieldsListView.ItemDeleting += new EventHandler<ListViewDeleteEventArgs>(this.OnDataSourceFieldsListViewItemDeleting);
            this.SwitchModeLinkButton.Click += new EventHandler(this.OnSwitchModeLinkButtonClick);
            // The validator is registered only outside asynchronous postbacks.
            // ScriptManager.GetCurrent must find a ScriptManager on the page here.
            if (!ScriptManager.GetCurrent(Page).IsInAsyncPostBack)
            {
                this.propertyGridValidator = new TableDataSourceEntityEditor.PropertyGridValidator(this.PropertyGridControl);
                Page.Validators.Add(this.propertyGridValidator);
            }
        }
        /// <summary>
        /// Runs after all postback events, so the list is rebound from the already-updated model
        /// before the grid is reloaded and the scripts are registered.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.RegisterControlOnClient(this.BindingTreeViewX);
            this.RegisterControlOnClient(this.BindingTreeViewY);
            this.RegisterControlOnClient(this.DataSourceFieldsListContainer);
            this.BindData();
            // The grid's object is reloaded on the first render and whenever SelectedItem changed
            // during the request; otherwise the grid keeps its previous object.
            if (!base.Initialized || this.propertyGridRequiresDataBinding)
            {
                this.OnRetrieveSelectedObject(null, EventArgs.Empty);
                base.Initialized = true;
            }
            SwitchModeLinkButton.Text = UseAdvancedMode ? "Switch to Basic Mode" : "Switch to Advanced Mode";
            // The query label is shown bold when no member is selected, which is when the grid
            // shows the query.
            DataSourceNameLabel.Font.Bold = SelectedItem == string.Empty;
            // The list's scroll position is saved on every submit and restored at startup, so
            // rebinding does not jump the list back to the top.
            ScriptManager.RegisterOnSubmitStatement(this, this.GetType(), "saveScroll", "SaveListViewScrollPosition();");
            ScriptManager.RegisterStartupScript(this, this.GetType(), "tableDataSourceEntityEditorStartupScript", "RestoreListViewScrollPosition();\nWrapDisabledDropDowns();", true);
            // Publishes the selected member name to the client as the script variable selectedKey.
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "setSelectedKey", "selectedKey = \"" + SelectedItem + "\"", true);
        }
        /// <summary>
        /// Removes the validator added in CreateChildControls before the base unload, so it does
        /// not remain in Page.Validators.
        /// </summary>
        protected override void OnUnload(EventArgs e)
        {
            if (propertyGridValidator != null)
            {
                Page.Validators.Remove(propertyGridValidator);
            }
            base.OnUnload(e);
        }
        /// <summary>
        /// Toggles the mode and clears the selection, because basic mode hides system properties
        /// and the fldId column from the list and the grid could otherwise show a hidden member.
        /// </summary>
        protected virtual void OnSwitchModeLinkButtonClick(object sender, EventArgs e)
        {
            this.UseAdvancedMode = !this.UseAdvancedMode;
            this.ClearSelection();
        }

        /// <summary>
        /// The deleted row's data key is tried as a property name first and then as an association
        /// name.
        /// </summary>
        protected void OnDataSourceFieldsListViewItemDeleting(object sender, ListViewDeleteEventArgs e)
        {
            EntityMemberBuilder entity = EntityType.GetProperty((string)DataSourceFieldsListView.DataKeys[e.ItemIndex].Value);
            if (entity == null)
            {
                entity = EntityType.GetAssociation((string)DataSourceFieldsListView.DataKeys[e.ItemIndex].Value);
            }
            // Selection moves to the row above the deleted one. Deleting the first row (index 0)
            // gives -1, which selects the query itself.
            int nextIndex = e.ItemIndex - 1;

            if (nextIndex < 0)
            {
                SelectedItem = string.Empty;
            }
            else
            {
                SelectedItem = (string)DataSourceFieldsListView.DataKeys[nextIndex].Value;
            }

            if (entity is EntityAssociationBuilder)
            {
                // Dependent properties are collected into a list before removal so the loop does
                // not enumerate a collection it changes. For an attachment named Doc this removes
                // DocValue and DocText.
                List<EntityPropertyBuilder> toRemove = EntityType.Properties.Where(p => p.DependsOn == entity.Name).ToList();
                foreach (EntityPropertyBuilder p in toRemove)
                {
                    EntityType.RemoveProperty(p.Name);
                }
                EntityType.RemoveAssociation(entity.Name);
            }
            else
            {
                EntityType.RemoveProperty(entity.Name);
            }

            // Resets the ListView's own selection; the selected member is tracked through
            // SelectedItem instead.
            DataSourceFieldsListView.SelectedIndex = -1;
        }
        /// <summary>
        /// Takes the data key of the newly selected row as the selected member name.
        /// </summary>
        protected void OnDataSourceFieldsListViewSelectedIndexChanged(object sender, EventArgs e)
        {
            SelectedItem = (string)(sender as ListView).SelectedValue;
        }
        protected void OnDataSourceFieldsListViewSelectedIndexChanging(object sender, ListViewSelectEventArgs e)
        {
            (sender as ListView).SelectedIndex = e.NewSelectedIndex;
        }
        /// <summary>
        /// Configures one list row for a property or an association. Properties use the regular
        /// row; associations use the list row and show their dependent properties in a nested list.
        /// Only the selected row is editable, and a fixed set of system fields is always locked.
        /// </summary>
        protected void OnDataSourceFieldsListViewItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                using (ListViewDataItem item = (ListViewDataItem)e.Item)
                {
                    EntityPropertyBuilder entityProperty = item.DataItem as EntityPropertyBuilder;
                    ImageButton selectImageButton = null;
                    TextBox txtName = e.Item.FindControl<TextBox>("NameTextBox");
                    DropDownList typeDropDownList = e.Item.FindControl<DropDownList>("TypeDropDownList");
                    DropDownList externalTableTypeDropDownList = e.Item.FindControl<DropDownList>("ExternalTableTypeDropDownList");
                    Button addDataSourceButton = e.Item.FindControl<Button>("AddDataSourceButton");
                    Image keyIcon = e.Item.FindControl<Image>("keyIcon");
                    HtmlTableRow regularRow = e.Item.FindControl("RegularRow") as HtmlTableRow;
                    HtmlTableRow listRow = e.Item.FindControl("ListRow") as HtmlTableRow;
                    HtmlTableRow listRowItems = e.Item.FindControl("ListItemsRow") as HtmlTableRow;
                    // A row whose data item is not a property is treated as an association and
                    // shows the list rows instead of the regular row.
                    regularRow.Visible = entityProperty != null;
                    listRow.Visible = listRowItems.Visible = !regularRow.Visible;
                    EntityMemberBuilder rowView = ((EntityMemberBuilder)item.DataItem);
                    if (entityProperty != null)
                    {
                        selectImageButton = e.Item.FindControl("SelectImageButton") as ImageButton;
                        if (keyIcon != null)
                        {
                            keyIcon.Style.Add("visibility", (entityProperty.IsPrimaryKey) ? "visible" : "hidden");
                        }
                        // External tables show only the Auto and List choices added in
                        // ItemCreated, with Auto labelled by the detected kind.
                        if (IsExternal)
                        {
                            externalTableTypeDropDownList.Items.FindByValue("Auto").Selected = true;
                            if (!this.UseAdvancedMode)
                            {
                                // In basic mode a kind that is missing from the map (one not
                                // browsable in that mode) is added under its own name, so the
                                // lookups that follow always find it.
                                var entityTypeKindValue = rowView.TypeKind.ToString();
                                if (!EntityTypeKindValues.ContainsKey(entityTypeKindValue))
                                {
                                    EntityTypeKindValues.Add(entityTypeKindValue, entityTypeKindValue);
                                }
                                externalTableTypeDropDownList.Items[0].Text = EntityTypeKindValues[entityTypeKindValue];
                            }
                            else
                            {
                                // Advanced mode labels Auto with the enum name followed by "Auto
                                // Detect".
                                externalTableTypeDropDownList.Items[0].Text = string.Format("{0} - Auto Detect", Enum.GetName(typeof(EntityTypeKind), rowView.TypeKind));
                            }
                            externalTableTypeDropDownList.ToolTip = EntityTypeKindValues[rowView.TypeKind.ToString()];
                        }
                        else
                        {
                            // Non-external rows select their kind in the full type list, adding it
                            // when it is missing.
                            SelectTypeKind(typeDropDownList, rowView.TypeKind);
                        }
                    }
                    else if (rowView is EntityAssociationBuilder)
                    {
                        // Association rows use the controls in the list row, so the name box and
                        // select button are taken from there instead.
                        EntityAssociationBuilder entityAssociationProperty = (EntityAssociationBuilder)rowView;
                        selectImageButton = (ImageButton)e.Item.FindControl("ListSelectImageButton");
                        txtName = e.Item.FindControl<TextBox>("ListNameTextBox");
                        //Disable dropdowns
                        typeDropDownList.Enabled = false;
                        externalTableTypeDropDownList.Enabled = false;
                        //Set type value and diplay Add data source button
                        TextBox typeTextBox = e.Item.FindControl("TypeTextBox") as TextBox;
                        // Shows the related query when one is set, otherwise the description of
                        // the association's kind.
                        typeTextBox.ToolTip = typeTextBox.Text = string.IsNullOrEmpty(entityAssociationProperty.RelatedEntityQuery) ? Utils.GetEnumValueDescription(rowView.TypeKind) : entityAssociationProperty.RelatedEntityQuery;
                        // Attachment references point at a fixed related query, so their button is
                        // disabled. Other associations open the association data source wizard in
                        // an 800 by 610 modal dialog.
                        if (entityAssociationProperty.TypeKind == EntityTypeKind.EntityReference)
                        {
                            addDataSourceButton.Enabled = false;
                        }
                        else
                        {
                            DataSourcesOptions dialog = new DataSourcesOptions(this, this.DataModelQuery)
                            {
                                QueryName = QueryName,
                                PropertyName = rowView.Name,
                                IsNew = false,
                                ClientValueControl = EntityModelClientName,
                                Width = 800,
                                Height = 610,
                                Url = "~/Web/UI/Extensions/DataModel/AssociationDataSourceWizard.aspx",
                                CancelPostBack = false
                            };

                            addDataSourceButton.OnClientClick = ScriptManager.GetCurrent(this.Page).GetShowModalDialogReference(dialog);
                        }
                        ListView itemsListView = listRowItems.FindControl("ItemsListView") as ListView;
                        // Lists the declaring type's properties that depend on this association
                        // under the association row.
                        itemsListView.DataSource = entityAssociationProperty.DeclaringType.Properties.Where(p => p.DependsOn == rowView.Name);
                        itemsListView.DataBind();
                    }
                    // The rename handler is attached on each bind, and the box shows the current
                    // member name.
                    txtName.TextChanged += new EventHandler(this.OnNameTextBoxTextChanged);
                    txtName.Text = rowView.Name;
                    // Focusing the name box calls SetSelectedRow on the client with the member
                    // name and the row's select button.
                    txtName.Attributes["onfocus"] = "SetSelectedRow(\"" + txtName.Text + "\",\"" + selectImageButton.ClientID + "\")";

                    // Keeps the generated-name counter ahead of existing names. "Field7" parses to
                    // 7 and moves a counter of 3 to 8. A suffix that is not a number, as in
                    // "FieldX", parses to 0 and leaves the counter alone.
                    if (txtName.Text.StartsWith(newFieldName))
                    {
                        int index;
                        int.TryParse(txtName.Text.Replace(newFieldName, ""), out index);
                        CurrentIndexNewField = (index >= CurrentIndexNewField) ? index + 1 : CurrentIndexNewField;
                    }
                    //check if item is selected
                    if (SelectedItem.Equals(rowView.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        // For the selected row, focus moves to the name box, the type controls and
                        // the add button are enabled, the name becomes editable and the row gets
                        // the selected style and the black arrow.
                        ScriptManager.GetCurrent(Page).SetFocus(txtName.ClientID);
                        typeDropDownList.Enabled = true;
                        externalTableTypeDropDownList.Enabled = true;
                        txtName.ReadOnly = false;
                        addDataSourceButton.Enabled = true;
                        (regularRow.Visible ? regularRow : listRow).Attributes.Add("class", "lwSelectedRow");
                        selectImageButton.ImageUrl = selectImageButton.ImageUrl.Replace("arrowEmpty.png", "arrowBlack.png");
                    }
                    else
                    {
                        // Other rows are locked. Clicking their type list selects the row on the
                        // client first.
                        typeDropDownList.Enabled = false;
                        externalTableTypeDropDownList.Enabled = false;
                        typeDropDownList.Attributes["onclick"] = "SetSelectedRow(\"" + txtName.Text + "\",\"" + selectImageButton.ClientID + "\")";
                        txtName.ReadOnly = true;
                        addDataSourceButton.Enabled = false;
                    }
                    // These system field names stay read-only and cannot be deleted, whichever row
                    // is selected.
                    if (rowView.Name == "fldId" ||
                        rowView.Name == "fldIWfId" ||
                        rowView.Name == "fldIActId" ||
                        rowView.Name == "fldAIId" ||
                        rowView.Name == "fldMasterIWfId")
                    {
                        typeDropDownList.Enabled = false;
                        externalTableTypeDropDownList.Enabled = false;
                        txtName.ReadOnly = true;
                        ((ImageButton)e.Item.FindControl("DeleteImageButton")).Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Before an external property's DataSourceName changes, the current value is saved so the
        /// changed handler can restore it.
        /// </summary>
        protected void OnPropertyGridControlPropertyValueChanging(object sender, PropertyValueChangingEventArgs e)
        {
            #region External Field
            if (this.IsExternal && e.Property.Name == "DataSourceName")
            {
                EntityPropertyBuilder entityPropertyBuilder = ((EntityPropertyBuilderDescriptor)this.PropertyGridControl.SelectedObject).Property;
                this.externalFieldName = entityPropertyBuilder.DataSourceName;
            }
            #endregion
        }

        /// <summary>
        /// After a grid edit, a rename of the query is carried into the model and a changed column
        /// binding is checked. SetProperties then runs again so the label matches QueryName.
        /// </summary>
        protected void OnPropertyGridControlPropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // Update linq query
            if (e.Property.ComponentType == typeof(EntityQueryBuilder) && e.Property.Name == "Name")
            {
                // When the query itself is in the grid, its new name is copied to its DataSource
                // and ElementType.
                var entityQuery = (EntityQueryBuilder)PropertyGridControl.SelectedObject;
                string newName = entityQuery.Name;
                //Property set in EntityQueryBuilder
                entityQuery.DataSource = newName;
                entityQuery.ElementType = newName;
                //Property not set in EntityQueryBuilder
                this.DataModel.DataSources
                  .OfType<LinqDataSourceDefinition>()
                  .FirstOrDefault(d => d.Name == QueryName).Name = newName;
                // The data source and the entity are still found under the old QueryName, so
                // QueryName is updated only after these lookups.
                this.EntityModel.Container.GetDataSource(QueryName).Name = newName;
                this.EntityModel.Container.GetEntity(QueryName).Name = newName;
                this.EntityModel.Container.GetEntity(QueryName).DataSource = newName;

                QueryName = newName;

                this.DataSourceNameLabel.Text = newName;
            }

            #region External Field
            // For external tables the new column name must exist; the lookup ignores case.
            if (this.IsExternal && e.Property.Name == "DataSourceName")
            {
                EntityPropertyBuilder entityPropertyBuilder = ((EntityPropertyBuilderDescriptor)this.PropertyGridControl.SelectedObject).Property;
                if (!this.ExternalFields.ContainsKey(entityPropertyBuilder.DataSourceName))
                {
                    base.Host.GetService<IUIService>().ShowError(string.Format("The column '{0}' does not exist in the table '{1}'!",
                        entityPropertyBuilder.DataSourceName, this.TableName));
                    // Reverts to the column name saved in the changing event.
                    entityPropertyBuilder.DataSourceName = this.externalFieldName;
                }
                else
                {
                    // A valid column overwrites the property's type, key, nullability, size and
                    // display name from the table schema.
                    this.UpdateExternalTableProperty(entityPropertyBuilder);
                }
                this.externalFieldName = string.Empty;
                // Reselecting the property flags the grid to reload, so it shows the reverted or
                // updated values.
                SelectedItem = entityPropertyBuilder.Name;
            }
            #endregion

            this.SetProperties(this.QueryName, IsNew, IsExternal, this.TableName, this.ConnectioName);
        }

        /// <summary>
        /// Copies the schema facts of the column named by the property's DataSourceName onto the
        /// property and does nothing when no such column exists. Values derived from the data
        /// source are cleared, and SyncMode is set to Never.
        /// </summary>
        private void UpdateExternalTableProperty(EntityPropertyBuilder property)
        {
            DbTableColumn dbTableColumn = null;
            if (ExternalFields.TryGetValue(property.DataSourceName, out dbTableColumn))
            {
                var typeKind = EntityTypeKindConverter.GetTypeKind(dbTableColumn.DbType);

                // A text column whose size is -1 becomes MultilineText. A sized text column stays
                // Text, and its size becomes MaxLength.
                if (typeKind == EntityTypeKind.Text && dbTableColumn.Size == -1)
                {
                    typeKind = EntityTypeKind.MultilineText;
                }

                property.IsGenerated = false;
                property.IsPrimaryKey = dbTableColumn.IsKey;
                property.Nullable = dbTableColumn.AllowDbNull;
                property.TypeKind = typeKind;
                property.IsSystem = false;
                property.DefaultValue = null;
                property.DisplayName = dbTableColumn.ColumnName;
                property.DataSourceExpression = null;
                property.DataSourceName = dbTableColumn.ColumnName;
                property.DataSourceType = null;
                property.IsPersistent = true;
                property.IsIdentity = dbTableColumn.IsAutoIncrement;
                property.MaxLength = dbTableColumn.Size;
                property.SyncMode = EntityPropertySyncMode.Never;
            }
        }

        /// <summary>
        /// Applies a rename from a row's name box. The "Editor" validation group must pass first.
        /// The old name comes from the row's data key and the new one from the box.
        /// </summary>
        protected void OnNameTextBoxTextChanged(object sender, EventArgs e)
        {
            Page.Validate("Editor");
            if (Page.IsValid)
            {
                TextBox txtName = sender as TextBox;
                ListViewDataItem container = txtName.NamingContainer as ListViewDataItem;
                ListView listView = container.NamingContainer as ListView;
                string name = listView.DataKeys[container.DataItemIndex].Value.ToString();
                string newName = txtName.Text;
                // The selection follows the renamed member when it was selected.
                if (SelectedItem == name)
                {
                    SelectedItem = newName;
                }
                EntityPropertyBuilder property = EntityType.GetProperty(name);
                if (property != null)
                {
                    // A dependent property's rename is carried into its association. DisplayMember
                    // is replaced on a case-insensitive match, and in KeyMembers only matching
                    // entries change: renaming aValue to x turns "aValue,bValue" into "x,bValue".
                    if (!string.IsNullOrEmpty(property.DependsOn))
                    {
                        var ass = this.entityType.GetAssociation(property.DependsOn);

                        if (ass != null)
                        {
                            if (!string.IsNullOrEmpty(ass.DisplayMember) && ass.DisplayMember.Equals(name, StringComparison.OrdinalIgnoreCase))
                            {
                                ass.DisplayMember = newName;
                            }
                            if (!string.IsNullOrEmpty(ass.KeyMembers))
                            {
                                var keyMembers = ass.KeyMembers.Split(',').ToList();
                                ass.KeyMembers = string.Join(",", keyMembers.Select(k => k.Equals(name, StringComparison.OrdinalIgnoreCase) ? newName : k).ToArray());
                            }
                        }
                    }

                    string dataSourceName = property.DataSourceName;
                    // The property is renamed, removed and redefined from its attribute under the
                    // new name, and its saved position is restored so the list order does not
                    // change.
                    property.Name = newName;
                    //Important: Here we need preserve the position of the property
                    int position = property.Position;
                    EntityType.RemoveProperty(name);
                    var newProperty = EntityType.DefineProperty(newName, property.Attribute);
                    newProperty.Position = position;
                    // In external mode, if the redefined property's data source name differs from
                    // the old one, its column metadata is refreshed.
                    if (IsExternal && !dataSourceName.Equals(newProperty.DataSourceName, StringComparison.OrdinalIgnoreCase))
                    {
                        this.UpdateExternalTableProperty(newProperty);
                    }
                }
                else
                {
                    // An association rename first points each dependent property's DependsOn at
                    // the new name, then redefines the association at the same position.
                    EntityAssociationBuilder association = this.entityType.GetAssociation(name);
                    if (association != null)
                    {
                        foreach (EntityPropertyBuilder dependsProperty in Utils.GetDependsProperties(association))
                        {
                            dependsProperty.DependsOn = newName;
                        }
                        association.Name = newName;
                        //Important: Here we need preserve the position of the association
                        int position = association.Position;
                        EntityType.RemoveAssociation(name);
                        var newAssociation = EntityType.DefineAssociation(newName, association.IsMany, association.Attribute);
                        newAssociation.Position = position;
                    }
                }
            }
        }

        /// <summary>
        /// The generated name uses the counter before incrementing it, so a counter of 3 gives
        /// Field3 and leaves 4. The new Text field then becomes the selection.
        /// </summary>
        protected void OnAddNewFieldLinkButtonClick(object sender, EventArgs e)
        {
            string newName = string.Concat(newFieldName, CurrentIndexNewField++);
            AddNewField(newName, EntityTypeKind.Text);
            SelectedItem = newName;
        }
        /// <summary>
        /// Chooses what the grid edits. SelectedItem wins, and the ListView's selected data key is
        /// used only when it is empty. A matching property is tried before an association, and a
        /// found member is wrapped in a type descriptor built from the data model, query and
        /// component context. With no match, the query builder itself is shown.
        /// </summary>
        protected void OnRetrieveSelectedObject(object sender, EventArgs e)
        {
            object selectedMember = null;
            string selectedKey = this.SelectedItem;
            if (string.IsNullOrEmpty(SelectedItem) && this.DataSourceFieldsListView.SelectedDataKey != null)
            {
                selectedKey = this.DataSourceFieldsListView.SelectedDataKey.Value.ToString();
            }

            if (!string.IsNullOrEmpty(selectedKey))
            {
                selectedMember = this.EntityType.GetProperty(selectedKey);
                if (selectedMember == null)
                {
                    selectedMember = this.EntityType.GetAssociation(selectedKey);
                }
            }

            if (selectedMember != null)
            {
                var component = this.Component;
                this.PropertyGridControl.SelectedObject = new EntityMemberBuilderTypeDescriptionProvider(this.DataModel, this.EntityQuery, component.Context).GetTypeDescriptor(selectedMember);
            }
            else
            {
                PropertyGridControl.SelectedObject = this.EntityQuery;
            }

        }

        /// <summary>
        /// Clicking the query name clears the selection, so the grid shows the query.
        /// </summary>
        protected void OnDataSourceNameLabelClick(object sender, EventArgs e)
        {
            this.ClearSelection();
        }

        /// <summary>
        /// In basic mode, members lose every property whose BasicUIBrowsable attribute is not
        /// browsable. The query builder always shows all of its properties. The loop runs backwards
        /// so RemoveAt does not skip entries.
        /// </summary>
        protected virtual void OnPropertyGridControlFilterProperties(object sender, PropertyGridFilterEventArgs e)
        {
            if (!this.UseAdvancedMode && !(this.PropertyGridControl.SelectedObject is EntityQueryBuilder))
            {
                for (int i = e.Properties.Count - 1; i >= 0; i--)
                {
                    BasicUIBrowsableAttribute basicUIBrowsableAttribute = (BasicUIBrowsableAttribute)e.Properties[i].Attributes[typeof(BasicUIBrowsableAttribute)];
                    if (!basicUIBrowsableAttribute.Browsable)
                    {
                        e.Properties.RemoveAt(i);
                    }
                }
            }
        }
        /// <summary>
        /// Applies a new kind from a row's type list. The enum value is parsed ignoring case.
        /// </summary>
        protected void OnTypeDropDownListSelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList ddList = sender as DropDownList;
            ListViewDataItem container = ddList.NamingContainer as ListViewDataItem;
            string name = (string)this.DataSourceFieldsListView.DataKeys[container.DataItemIndex].Values[0];
            EntityPropertyBuilder property = this.EntityType.GetProperty(name);
            EntityTypeKind entityTypeKind = (EntityTypeKind)Enum.Parse(typeof(EntityTypeKind), ddList.SelectedValue, true);
            // An attachment reference replaces the property with an association at the same
            // position, unless the names it would add (name plus Value or Text) are already taken;
            // then an alert is queued and the property is left as it is.
            if (entityTypeKind == EntityTypeKind.EntityReference)
            {
                if (!this.AssociationFieldExists(name))
                {
                    int position = property.Position;
                    this.entityType.RemoveProperty(name);
                    var association = this.CreateAttachmentAssociation(name);
                    association.Position = position;
                }
            }
            else if (entityTypeKind == EntityTypeKind.List)
            {
                int position = property.Position;
                this.EntityType.RemoveProperty(name);
                var association = this.CreateListAssociation(name);
                association.Position = position;
            }
            else
            {
                property.TypeKind = entityTypeKind;
            }
            SelectedItem = name;
        }
        /// <summary>
        /// Handles the external-table type list. The property is replaced by a list association at
        /// the same position, and the row stays selected.
        /// </summary>
        protected void OnExternalTableTypeDropDownListSelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList ddList = sender as DropDownList;
            ListViewDataItem container = ddList.NamingContainer as ListViewDataItem;
            string name = (string)this.DataSourceFieldsListView.DataKeys[container.DataItemIndex].Values[0];
            int position = EntityType.GetProperty(name).Position;
            this.EntityType.RemoveProperty(name);
            var association = this.CreateListAssociation(name);
            association.Position = position;
            SelectedItem = name;
        }
        /// <summary>
        /// Configures a row of the nested list under an association, listing one dependent
        /// property.
        /// </summary>
        protected void OnItemsListViewItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                using (ListViewDataItem container = (ListViewDataItem)e.Item)
                {
                    EntityPropertyBuilder entityProperty = (EntityPropertyBuilder)container.DataItem;
                    EntityAssociationBuilder entityAssociationPrperty = Utils.GetAssociationProperty(entityProperty);
                    TextBox txtName = e.Item.FindControl("ItemNameTextBox") as TextBox;
                    Image keyIcon = e.Item.FindControl("keyIcon") as Image;
                    DropDownList typeDropDownList = e.Item.FindControl("ItemTypeDropDownList") as DropDownList;
                    ImageButton selectImageButton = (ImageButton)e.Item.FindControl("ItemSelectImageButton");

                    txtName.Text = entityProperty.Name;
                    txtName.Attributes["onfocus"] = "SetSelectedRow(\"" + txtName.Text + "\",\"" + selectImageButton.ClientID + "\")";

                    // The key icon shows for primary keys and for names in the association's
                    // comma-separated KeyMembers. The match is exact, so case must agree. Primary
                    // keys get the yellow key and key members the gray one.
                    var keyMembers = entityAssociationPrperty.KeyMembers.Split(',');
                    keyIcon.Style.Add("visibility", (entityProperty.IsPrimaryKey || keyMembers.Contains(entityProperty.Name)) ? "visible" : "hidden");
                    string imageUrl = "key_gray.png";
                    if (entityProperty.IsPrimaryKey)
                        imageUrl = "key_yellow.png";
                    keyIcon.ImageUrl = "~/Web/UI/Extensions/Resources/Images/DataModel/" + imageUrl;

                    // Nested rows bind their own type list here, whereas main rows are bound in
                    // ItemCreated.
                    typeDropDownList.DataSource = this.EntityTypeKindValues;
                    typeDropDownList.DataTextField = "Value";
                    typeDropDownList.DataValueField = "Key";
                    typeDropDownList.DataBind();
                    this.SelectTypeKind(typeDropDownList, entityProperty.TypeKind);
                    // Rows other than the selected one are read-only. Clicking their type list
                    // selects them on the client first.
                    if (string.IsNullOrEmpty(SelectedItem) || !SelectedItem.Equals(entityProperty.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        typeDropDownList.Enabled = false;
                        typeDropDownList.Attributes["onclick"] = "SetSelectedRow(\"" + txtName.Text + "\",\"" + selectImageButton.ClientID + "\")";
                        txtName.ReadOnly = true;
                    }
                    // The selected nested row gets focus, the selected style and the black arrow.
                    if (SelectedItem == txtName.Text)
                    {
                        ScriptManager.GetCurrent(this.Page).SetFocus(txtName.ClientID);
                        HtmlTableRow regularRow = e.Item.FindControl<HtmlTableRow>("ListItemRow");
                        regularRow.Attributes.Add("class", "lwSelectedRow");
                        selectImageButton.ImageUrl = selectImageButton.ImageUrl.Replace("arrowEmpty.png", "arrowBlack.png");
                    }
                }
            }
        }
        /// <summary>
        /// After the data source wizard, the stored settings are applied again so the label
        /// reflects the current QueryName.
        /// </summary>
        protected void OnAddDataSourceButtonClick(object sender, EventArgs e)
        {
            this.SetProperties(this.QueryName, this.IsNew, this.IsExternal, this.TableName, this.ConnectioName);
        }

        /// <summary>
        /// Server validator for uniqueness. The row's old name comes from its data key, so a row
        /// keeping its own name passes.
        /// </summary>
        protected void CheckPropertyName(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;
            CustomValidator validator = source as CustomValidator;
            string newName = args.Value;
            ListViewDataItem container = validator.NamingContainer as ListViewDataItem;
            string oldName = ((ListView)container.NamingContainer).DataKeys[container.DataItemIndex].Values[0].ToString();
            args.IsValid = this.NameIsNotExists(newName, oldName);
        }

        /// <summary>
        /// Server validator for allowed characters in a member name.
        /// </summary>
        protected void CheckPropertyNameSymbols(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;
            string newName = args.Value;

            args.IsValid = this.NameIsValidSymbol(newName);

        }

        /// <summary>
        /// Empty string and null both count as empty.
        /// </summary>
        protected bool NameIsNotNullOrEmpty(string newName)
        {
            if (string.IsNullOrEmpty(newName))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Names must be one or more word characters. Empty names and names with spaces or
        /// punctuation such as "-" fail, and an alert is queued for the client.
        /// </summary>
        protected bool NameIsValidSymbol(string propertyName)
        {
            var r = new Regex(@"^[\d|\w]+$");
            if (!r.IsMatch(propertyName))
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "CheckPropertyNameSymbolsFailed", "alert(\"- A name of a property can contain only letters and digits.\");", true);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Renames that change only letter case always pass. Otherwise the new name must not match
        /// any property or association, and a failure queues an alert.
        /// </summary>
        protected bool NameIsNotExists(string newName, string oldName)
        {
            if (string.Compare(newName, oldName, true) != 0)
            {
                if (EntityType.GetProperty(newName) != null || EntityType.GetAssociation(newName) != null)
                {
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "CheckPropertyNameFailed", "alert(\"- A property with this name already exists.\");", true);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// An attachment association named Doc would add DocValue and DocText. If any property or
        /// association already uses either name, an alert is queued and true is returned.
        /// </summary>
        protected bool AssociationFieldExists(string name)
        {
            if (EntityType.GetProperty(name + "Value") != null || EntityType.GetAssociation(name + "Value") != null ||
                EntityType.GetProperty(name + "Text") != null || EntityType.GetAssociation(name + "Text") != null)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "CheckPropertyNameFailed", string.Format("alert(\"- An association with the prefix: '{0}' Can not be created. Please change the prefix\");", name), true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs whenever an item's controls are created, including re-creation on postback. This is
        /// what gives the type lists their items and SelectedIndexChanged handlers before postback
        /// events are raised.
        /// </summary>
        protected void OnDataSourceFieldsListViewItemCreated(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                DropDownList externalTableTypeDropDownList = e.Item.FindControl<DropDownList>("ExternalTableTypeDropDownList");
                DropDownList typeDropDownList = e.Item.FindControl<DropDownList>("TypeDropDownList");
                if (IsExternal)
                {
                    // External rows offer only Auto and List. Other rows get the full kind list,
                    // keyed by enum name and showing descriptions.
                    externalTableTypeDropDownList.Items.Add(new ListItem("Auto", "Auto"));
                    externalTableTypeDropDownList.Items.Add(new ListItem(EntityTypeKindValues[EntityTypeKind.List.ToString()], EntityTypeKind.List.ToString()));
                    externalTableTypeDropDownList.SelectedIndexChanged += new EventHandler(this.OnExternalTableTypeDropDownListSelectedIndexChanged);
                    externalTableTypeDropDownList.Visible = true;
                    typeDropDownList.Visible = false;
                }
                else
                {
                    typeDropDownList.DataSource = this.EntityTypeKindValues;
                    typeDropDownList.DataTextField = "Value";
                    typeDropDownList.DataValueField = "Key";
                    typeDropDownList.DataBind();
                    typeDropDownList.SelectedIndexChanged += new EventHandler(this.OnTypeDropDownListSelectedIndexChanged);
                    externalTableTypeDropDownList.Visible = false;
                    typeDropDownList.Visible = true;
                }
            }
        }

        /// <summary>
        /// Clears the ListView's selection and SelectedItem together, so the grid goes back to
        /// showing the query.
        /// </summary>
        private void ClearSelection()
        {
            this.DataSourceFieldsListView.SelectedIndex = -1;
            this.SelectedItem = string.Empty;
        }

        /// <summary>
        /// Rebinds the list from the entity's members ordered by Position. Nothing is bound until
        /// the model factory is available.
        /// </summary>
        private void BindData()
        {
            if (this.EntityModelFactory != null)
            {
                this.DataSourceFieldsListView.DataSource = this.GetMembers(this.EntityType, this.UseAdvancedMode).OrderBy(m => m.Position);
                DataSourceFieldsListView.DataBind();
            }
        }

        /// <summary>
        /// Yields the members shown as rows in the main list. Dependent properties are always
        /// skipped because they appear nested under their association. Outside advanced mode,
        /// system properties and the property bound to fldId are skipped too. Members that are
        /// neither properties nor associations are never yielded.
        /// </summary>
        private IEnumerable<EntityMemberBuilder> GetMembers(EntityTypeBuilder entityType, bool forAdvancedMode)
        {
            foreach (EntityMemberBuilder member in entityType.Members)
            {
                EntityPropertyBuilder entityProperty = member as EntityPropertyBuilder;
                if (entityProperty != null)
                {
                    if (!string.IsNullOrEmpty(entityProperty.DependsOn))
                    {
                        continue;
                    }
                    if (!forAdvancedMode && (entityProperty.IsSystem || string.Equals(entityProperty.DataSourceName, "fldId", StringComparison.OrdinalIgnoreCase)))
                    {
                        continue;
                    }
                    yield return member;
                }
                else if (member is EntityAssociationBuilder)
                {
                    yield return member;
                }
            }
            yield break;
        }
        /// <summary>
        /// Selects a list row by index and takes its data key as the selected member, which also
        /// flags the grid to reload.
        /// </summary>
        private void SelectListItem(ListView list, int index)
        {
            list.SelectedIndex = index;
            this.SelectedItem = list.SelectedDataKey.Value.ToString();
        }
        /// <summary>
        /// Maps each enum name to its description, keeping only the kinds browsable in the current
        /// mode. In advanced mode the map can hold more kinds than in basic mode.
        /// </summary>
        private Dictionary<string, string> GetEntityTypeKindValues()
        {
            Dictionary<string, string> values =
            (from f in Enum.GetValues(typeof(EntityTypeKind)).OfType<EntityTypeKind>().Where(f => Utils.GetBrowsableValue(f, this.UseAdvancedMode))
             select new { v = f.ToString(), k = Utils.GetEnumValueDescription((Enum)f) }).ToDictionary(a => a.v, a => a.k);
            return values;
        }
        /// <summary>
        /// Looks for the data model first on the page, then on this control and each of its
        /// ancestors in turn. When nothing implements IDataModel, model stays null and the search
        /// runs again on the next access.
        /// </summary>
        private void EnsureModel()
        {
            if (this.model == null)
            {
                if (this.Page is IDataModel)
                {
                    this.model = (IDataModel)this.Page;
                    return;
                }
                Control parent = this;
                while (parent != null)
                {
                    if (parent is IDataModel)
                    {
                        this.model = (IDataModel)parent;
                        return;
                    }
                    parent = parent.Parent;
                }
            }
        }

        /// <summary>
        /// Loads the external table's columns once per view state. The empty dictionary is stored
        /// before loading, so a failure is shown once and is not retried on later reads. Columns
        /// are read only when the query's data source is a LinqDataSourceDefinition.
        /// </summary>
        private void EnsureExternalFields()
        {
            if (this.ViewState["ExternalFields"] == null)
            {
                try
                {
                    Dictionary<string, DbTableColumn> fields = new Dictionary<string, DbTableColumn>(StringComparer.OrdinalIgnoreCase);
                    this.ViewState.Set<Dictionary<string, DbTableColumn>>("ExternalFields", fields);
                    LinqDataSourceDefinition dataSourceDefinition = this.DataModel.DataSources[this.EntityQuery.DataSource] as LinqDataSourceDefinition;

                    if (dataSourceDefinition != null)
                    {
                        // Install a dummy operation context manager to correctly initialize the
                        // DataSource object.
                        using (DummyWorkflowContext dummyWorkflowContext = new DummyWorkflowContext(this.Component.Context))
                        {
                            // A context is attached only when the definition has none, so a
                            // context it already has is left in place.
                            if (dataSourceDefinition.Context == null)
                            {
                                dataSourceDefinition.SetAsOwner();
                                dataSourceDefinition.AttachContext(dummyWorkflowContext);
                            }
                            foreach (DbTableColumn column in dataSourceDefinition.TableSchema.Columns)
                            {
                                // A duplicate column name, compared ignoring case, throws here;
                                // the catch below reports it and keeps the columns added so far.
                                fields.Add(column.ColumnName, column);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    base.Host.GetService<IUIService>().ShowError(ex.Message);
                }
            }
        }

        /// <summary>
        /// New fields are nullable and persistent. In external mode their DataSourceName is
        /// cleared, so they map to no column until one is chosen in the grid.
        /// </summary>
        private void AddNewField(string name, EntityTypeKind typeKind)
        {
            EntityPropertyBuilder property = this.EntityType.DefineProperty(name, new EntityPropertyAttribute()
            {
                TypeKind = typeKind,
                Nullable = true,
                IsPersistent = true,
            });

            if (IsExternal)
            {
                property.DataSourceName = string.Empty;
            }
        }
        /// <summary>
        /// Selects the kind when the list already holds it. A defined kind that is missing is
        /// appended and selected only when it is browsable; otherwise the list is left unchanged.
        /// </summary>
        private void SelectTypeKind(DropDownList typeDropDownList, EntityTypeKind typeKind)
        {
            if (!typeDropDownList.TrySetSelectedValue(typeKind.ToString()) && Enum.IsDefined(typeof(EntityTypeKind), typeKind))
            {
                EntityTypeKind tk = typeKind;
                if (Utils.GetBrowsableValue(tk))
                {
                    ListItem li = new ListItem(Utils.GetEnumValueDescription(tk), tk.ToString());
                    li.Selected = true;
                    typeDropDownList.Items.Add(li);
                }
            }
        }

        /// <summary>
        /// Builds an attachment reference. It ensures the attachments import exists, then defines
        /// the association plus two dependent properties: for Doc, DocValue (Int32) holds the key
        /// and DocText (Text) the display value, matched to Id and FileName of the related query.
        /// </summary>
        private EntityAssociationBuilder CreateAttachmentAssociation(string name)
        {
            var import = this.EntityModel.GetImport("sys.internal:Attachments");

            if (import == null)
            {
                this.EntityModel.DefineImport("sys.internal:Attachments");
            }

            var association = this.EntityType.DefineAssociation(name, false);
            association.TypeKind = EntityTypeKind.EntityReference;
            association.DisplayMember = name + "Text";
            association.KeyMembers = name + "Value";
            association.RelatedEntityQuery = "sys.internal:Attachments/Attachments";
            association.RelatedKeyMembers = "Id";
            association.RelatedDisplayMember = "FileName";
            association.IsForeignKey = true;

            EntityPropertyBuilder valueProperty = this.entityType.DefineProperty(name + "Value");
            valueProperty.TypeKind = EntityTypeKind.Int32;
            valueProperty.Nullable = true;
            valueProperty.DependsOn = name;

            EntityPropertyBuilder textProperty = this.entityType.DefineProperty(name + "Text");
            textProperty.TypeKind = EntityTypeKind.Text;
            textProperty.Nullable = true;
            textProperty.DependsOn = name;

            return association;
        }
        /// <summary>
        /// A list association carries no related query or key members when created; those are set
        /// up later, for example through the data source wizard.
        /// </summary>
        private EntityAssociationBuilder CreateListAssociation(string name)
        {
            var association = this.EntityType.DefineAssociation(name, false);
            association.TypeKind = EntityTypeKind.List;
            association.IsForeignKey = true;

            return association;
        }
        /// <summary>
        /// Returns the name unchanged when no listed member uses it. Otherwise it returns Field
        /// followed by one more than the largest number used after the prefix. Members are listed
        /// as in advanced mode, which still leaves out dependent properties.
        /// </summary>
        private string FindFieldName(string name)
        {
            var members = this.GetMembers(this.EntityType, true);
            if (members.Any(m => m.Name == name))
            {
                int index = 0;
                // For members Field5 then Field2, index goes to 6 and stays there, so the result
                // is Field6. A name with no number after the prefix counts as 0, so the result is
                // at least Field1.
                foreach (var m in members)
                {
                    if (m.Name.StartsWith(newFieldName))
                    {
                        int i;
                        int.TryParse(m.Name.Replace(newFieldName, ""), out i);
                        index = (i >= index) ? i + 1 : index;
                    }
                }
                name = string.Concat(newFieldName, index++);
            }
            return name;
        }

        #region Implementation of IEntityModelClient and IEntityModelComponentControl
        /// <summary>
        /// Exposes the protected virtual name, so subclasses that override it change what the
        /// interface reports.
        /// </summary>
        string IEntityModelClient.EntityModelClientName
        {
            get { return this.EntityModelClientName; }
        }
        #endregion

        #region Implementation of ITableDataSourceEntityTypeEditor
        /// <summary>
        /// An empty value means the query itself is selected.
        /// </summary>
        string ITableDataSourceEntityTypeEditor.SelectedPropertyName
        {
            get { return this.SelectedItem; }
        }

        /// <summary>
        /// Adds a member requested through the editor interface. The name is first made unique,
        /// then an attachment association, a list association or a plain field is created depending
        /// on the kind, and the new member is selected.
        /// </summary>
        void ITableDataSourceEntityTypeEditor.AddProperty(string name, EntityTypeKind typeKind)
        {
            string fieldName = name;
            fieldName = FindFieldName(fieldName);

            if (typeKind == EntityTypeKind.EntityReference)
            {
                this.CreateAttachmentAssociation(fieldName);
            }
            else if (typeKind == EntityTypeKind.List)
            {
                this.CreateListAssociation(fieldName);
            }
            else
            {
                AddNewField(fieldName, typeKind);
            }
            this.SelectedItem = fieldName;
        }

        #endregion

        /// <summary>
        /// Turns PropertyGrid validation errors into a page validator. Exceptions raised by the
        /// grid are captured and marked handled, and they make the page invalid only once Validate
        /// has run.
        /// </summary>
        class PropertyGridValidator : IValidator
        {
            bool validated;
            PropertyGrid propertyGrid;
            Exception propertyGridValidationException;

            public PropertyGridValidator(PropertyGrid propertyGrid)
            {
                this.propertyGrid = propertyGrid;
                this.propertyGrid.ValidationError += new EventHandler<PropertyGrigValidationErrorEventArgs>(OnPropertyGrigValidationError);
            }

            /// <summary>
            /// Keeps only the most recent exception and marks it handled, so the grid itself does
            /// not raise it.
            /// </summary>
            void OnPropertyGrigValidationError(object sender, PropertyGrigValidationErrorEventArgs e)
            {
                this.propertyGridValidationException = e.Exception;
                e.ExceptionHandled = true;
            }

            /// <summary>
            /// Empty until Validate has run and an exception has been captured. The setter ignores
            /// assigned values.
            /// </summary>
            public string ErrorMessage
            {
                get
                {
                    if (this.validated && this.propertyGridValidationException != null)
                    {
                        return this.propertyGridValidationException.Message;
                    }
                    return string.Empty;
                }
                set { }
            }

            /// <summary>
            /// Reads valid before Validate runs, so an error caught earlier is not reported until
            /// validation happens. Assigned values are ignored.
            /// </summary>
            public bool IsValid
            {
                get { return !this.validated || this.propertyGridValidationException == null; }
                set { }
            }

            /// <summary>
            /// Only marks the validator as validated. Validity then depends on whether the grid
            /// raised an error.
            /// </summary>
            public void Validate()
            {
                this.validated = true;
            }
        }
    }
}
