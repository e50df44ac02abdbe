/*
 * Code-behind for a designer view that edits one query of an activity's entity data model. The
 * query is backed by a LINQ data source definition and is one of three table kinds picked in a
 * radio list: a new table, an external table, or a query taken from another activity in the same
 * workflow. On the first request OnLoad fills the form, either with a generated table name and the
 * next numbered alias or from the existing definition; on every load it wires the connection and
 * key-value wizards. The radio and list-box handlers refill the form on postbacks, and names and
 * flags are kept in ViewState between requests. DoUpdate writes the form back by creating or
 * merging the definition with matching data source, entity and query builders, or by renaming
 * existing ones. The data model and its builder come from the hosting page through IDataModel, and
 * SaveTo writes nothing.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.DataAnnotations;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.Data;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Rules;
using SelleZo.Sequence.Runtime;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    /// <summary>
    /// Bound to EntityDataModel through ComponentDesignerView, but it reads the model and builder
    /// from the hosting page, which it casts to IDataModel. If the page does not implement that
    /// interface, DataModel and EntityModelFactory throw InvalidCastException.
    /// </summary>
    public class TableDataSourceQueryProperties : ComponentDesignerView<EntityDataModel>
    {
        /// <summary>
        /// Its values "New", "ExternalTable" and "CurrentWorkflow" are compared as strings in
        /// DoUpdate, OnLoad, UpdateDataModel and the change handler, so renaming a list item
        /// changes which branch runs.
        /// </summary>
        protected RadioButtonList TableTypeRadioButtonList;
        /// <summary>
        /// Items carry a value of the form "&lt;query name&gt;##&lt;activity id&gt;".
        /// FillWorkflowActivitiesList builds these values, and they are split again when an item is
        /// chosen or saved.
        /// </summary>
        protected SelleZo.Rad.Web.UI.RadListBox CurrentWorkflowListBox;
        /// <summary>
        /// Holds a list value in the same "&lt;query&gt;##&lt;id&gt;" form.
        /// OnCurrentWorkflowListBoxSelectedIndexChanged reads this field, not the list box, to find
        /// the chosen query.
        /// </summary>
        protected HiddenField CurrentSelectedActivityQueryHiddenField;
        /// <summary>
        /// Registered for client access in OnPreRender together with the hidden field.
        /// </summary>
        protected Button RefreshCurrentSelectedActivityQueryButton;
        protected TextBox SelectedTableTextBox;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected TextBox AliasTextBox;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected CustomValidator CustomValidator1;
        protected CustomValidator CustomValidator2;
        protected TextBox FieldNameTextBox;
        protected TextBox FieldValueTextBox;
        protected Button KeyValueButton;
        protected TextBox SecondaryFieldNameTextBox;
        protected TextBox SecondaryFieldValueTextBox;
        protected Button SecondaryKeyValueButton;
        protected TextBox ConnectionStringTextBox;
        protected Button ConnectionStringButton;

        /// <summary>
        /// Name of the query being edited. UpdateDataModel uses it as the lookup key for the
        /// existing definition, data source, entity and query, so it must still hold the old name
        /// until those lookups finish. The setter also writes it to Session under
        /// "SelectedQueryName", which makes it readable outside this control's ViewState for the
        /// same session.
        /// </summary>
        public string QueryName
        {
            set
            {
                Session["SelectedQueryName"] = value;
                ViewState.Set<String>("QueryName", value);
            }
            get
            {
                return this.ViewState.Get<String>("QueryName");
            }
        }

        /// <summary>
        /// Kept across postbacks. For a new query it holds the name generated in OnLoad, which the
        /// "New" option restores after the radio change clears the table box.
        /// </summary>
        public string TableName
        {
            set
            {
                ViewState.Set<String>("TableName", value);
            }
            get
            {
                return ViewState.Get<String>("TableName");
            }
        }

        /// <summary>
        /// Generated once in OnLoad for a new query and passed to the LinqDataSourceDefinition
        /// constructor in GetOrCreateDataSource. It lasts between requests only through ViewState.
        /// </summary>
        private Guid dataSourceId
        {
            set
            {
                ViewState.Set<Guid>("dataSourceId", value);
            }
            get
            {
                return ViewState.Get<Guid>("dataSourceId");
            }
        }

        /// <summary>
        /// This control reads the flag but never sets it. It picks between filling in defaults and
        /// loading the existing query in OnLoad, and between creating and updating in DoUpdate.
        /// </summary>
        public bool IsNew
        {
            set
            {
                ViewState.Set<Boolean>("IsNew", value);
            }
            get
            {
                return ViewState.Get<Boolean>("IsNew");
            }
        }

        /// <summary>
        /// True when the current choice is an external table. FillWorkflowActivitiesList adds this
        /// activity's own queries only when neither this flag nor IsNew is set.
        /// </summary>
        public bool IsExternal
        {
            set
            {
                ViewState.Set<Boolean>("IsExternal", value);
            }
            get
            {
                return ViewState.Get<Boolean>("IsExternal");
            }
        }

        /// <summary>
        /// Backed by the text box rather than ViewState, so it always returns whatever the user or
        /// the connection-string wizard last put there.
        /// </summary>
        public string ConnectionName
        {
            set
            {
                ConnectionStringTextBox.Text = value;
            }
            get
            {
                return ConnectionStringTextBox.Text;
            }
        }

        /// <summary>
        /// Taken from the hosting page, not from the designer's Component. OnLoad and DoUpdate skip
        /// all their model work when it is null.
        /// </summary>
        public EntityDataModel DataModel
        {
            get
            {
                return ((IDataModel)Page).DataModel;
            }
        }

        /// <summary>
        /// Sets both the stored name and the alias box. A later CheckQueryName then treats that
        /// alias as unchanged and lets it pass.
        /// </summary>
        public void UpdateQueryName(string query)
        {
            this.QueryName = query;
            this.AliasTextBox.Text = query;
        }

        /// <summary>
        /// Writes the form into the data model. A new "CurrentWorkflow" query is merged from
        /// another activity. Any other new query gets a data source, entity and query, plus columns
        /// for an external or a new table. An existing query is re-keyed and renamed in place.
        /// Returns true in every case, including when DataModel is null.
        /// </summary>
        public bool DoUpdate()
        {
            if (DataModel != null)
            {
                if (IsNew)
                {
                    if (TableTypeRadioButtonList.SelectedValue == "CurrentWorkflow")
                    {
                        // This path stores TableName and QueryName itself, before it calls
                        // UpdateDataModel.
                        CreateTableBasedQueryFromExisting();
                    }
                    else
                    {
                        EntityTypeBuilder entity;
                        LinqDataSourceDefinition definition;

                        // With QueryName empty this builds fresh definitions and builders.
                        // Otherwise it reuses the existing entity and clears its members, so the
                        // column step below defines every property again.
                        GetOrCreateDataSource(out entity, out definition);
                        if (TableTypeRadioButtonList.SelectedValue == "ExternalTable")
                        {
                            CreateExternalTableBasedQuery(entity, definition);
                        }
                        else
                        {
                            CreateTableBasedQuery(entity, definition);
                        }

                        this.ConnectionName = ConnectionStringTextBox.Text;
                        // The names are stored only after the create step, because
                        // GetOrCreateDataSource needs the old, possibly empty QueryName to choose
                        // between creating and reusing.
                        this.TableName = SelectedTableTextBox.Text.Trim();
                        this.QueryName = AliasTextBox.Text.Trim();
                    }
                }
                else
                {
                    // UpdateDataModel looks up the definition and the builders by the old
                    // QueryName, so the new alias is stored only after it returns.
                    UpdateDataModel();

                    this.ConnectionName = ConnectionStringTextBox.Text;
                    this.TableName = SelectedTableTextBox.Text.Trim();
                    this.QueryName = AliasTextBox.Text.Trim();
                }
            }
            return true;
        }

        /// <summary>
        /// Left empty; the form reaches the model only through DoUpdate.
        /// </summary>
        public override void SaveTo(EntityDataModel component)
        {
        }

        /// <summary>
        /// Design-time model builder supplied by the page. Its Container holds the queries, query
        /// references, data sources and entities that alias numbering, validation and updates all
        /// work on.
        /// </summary>
        internal DesigntimeEntityModelFactory EntityModelFactory
        {
            get
            {
                return ((IDataModel)Page).EntityModelFactory;
            }
        }

        protected virtual string EntityModelClientName
        {
            get
            {
                return "__EntityModelBuilder";
            }
        }

        /// <summary>
        /// On the first request only, fills the form: a new query gets generated names, and an
        /// existing query is loaded from its definition with the type choice locked. The wizard
        /// buttons, blur handlers and connection button state are set on every load, postbacks
        /// included.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!IsPostBack && DataModel != null)
            {
                if (IsNew)
                {
                    // Picks the next free "UACT<n>" alias, one above the highest numeric suffix
                    // found among queries and query references. For example, with UACT1 and UACT4
                    // present, aliasNumber ends at 5. A name whose suffix is not numeric (such as a
                    // GUID-based table name) parses as 0 and leaves aliasNumber unchanged.
                    int aliasNumber = 1;
                    foreach (var entityModelBuilder in EntityModelFactory.Builder.Container.Queries)
                    {
                        if (entityModelBuilder.Name.StartsWith("UACT"))
                        {
                            int existingNumber;
                            int.TryParse(entityModelBuilder.Name.Replace("UACT", string.Empty), out existingNumber);
                            aliasNumber = (existingNumber < aliasNumber) ? aliasNumber : (existingNumber + 1);
                        }
                    }
                    foreach (var entityModelBuilder in EntityModelFactory.Builder.Container.QueryReferences)
                    {
                        if (entityModelBuilder.Name.StartsWith("UACT"))
                        {
                            int existingNumber;
                            int.TryParse(entityModelBuilder.Name.Replace("UACT", string.Empty), out existingNumber);
                            aliasNumber = (existingNumber < aliasNumber) ? aliasNumber : (existingNumber + 1);
                        }
                    }
                    // A fresh Guid in "N" format (32 hex digits, no dashes) makes the physical
                    // table name unique, while the alias keeps the short numbered form.
                    dataSourceId = Guid.NewGuid();
                    string tableName = "UACT" + dataSourceId.ToString("N");
                    this.SelectedTableTextBox.Text = tableName;
                    this.TableName = tableName;
                    AliasTextBox.Text = "UACT" + aliasNumber;
                    // New tables start keyed on fldIActId, one of the system columns that
                    // CreateTableBasedQuery defines.
                    this.FieldNameTextBox.Text = "fldIActId";
                    this.TableTypeRadioButtonList.SelectedValue = "New";
                    IsExternal = false;
                }
                else
                {
                    var builder = this.EntityModelFactory.Builder;
                    // If QueryName matches no query, loading is skipped, but the type choice below
                    // is still locked.
                    var queryBuilderQ = builder.Container.GetQuery(QueryName);
                    if (queryBuilderQ != null)
                    {
                        var linqDefinition = (LinqDataSourceDefinition)DataModel.GetDataSource(queryBuilderQ.Name);
                        // Only a definition with a non-null SecondaryKeyFields is editable here.
                        // Otherwise a startup script shows an alert and calls top.closeDialog
                        // after a 100 ms timeout. The early return also skips wizard wiring and
                        // the prerender style hook.
                        if (linqDefinition != null && linqDefinition.SecondaryKeyFields != null)
                        {
                            builder.Container.GetDataSource(queryBuilderQ.DataSource);
                            builder.Container.GetEntity(queryBuilderQ.ElementType);
                            this.SelectedTableTextBox.Text = linqDefinition.TableName;
                            this.TableName = linqDefinition.TableName;
                            this.AliasTextBox.Text = queryBuilderQ.Name;
                            this.FieldNameTextBox.Text = linqDefinition.KeyFields[0];
                            this.SecondaryFieldNameTextBox.Text = (linqDefinition.SecondaryKeyFields != null && linqDefinition.SecondaryKeyFields.Length > 0) ? linqDefinition.SecondaryKeyFields[0] : string.Empty;
                            this.ConnectionStringTextBox.Text = linqDefinition.ConnectionName;

                            // An external table keeps its table box disabled and hides the
                            // activity list. Any other table type, a plain table included, is
                            // shown under "CurrentWorkflow" with the list filled, this query
                            // selected and the list disabled.
                            if (linqDefinition.TableType == LinqDataSourceDefinitionType.ExternalTable)
                            {
                                TableTypeRadioButtonList.SelectedValue = "ExternalTable";
                                this.SelectedTableTextBox.ReadOnly = false;
                                this.SelectedTableTextBox.Enabled = false;
                                this.CurrentWorkflowListBox.Visible = false;
                                IsExternal = true;
                            }
                            else
                            {
                                this.TableTypeRadioButtonList.SelectedValue = "CurrentWorkflow";
                                // Passing the definition's name makes the list select this query's
                                // own entry, which also reloads the key values into the form.
                                FillWorkflowActivitiesList(linqDefinition.Name);
                                this.CurrentWorkflowListBox.Visible = true;
                                this.CurrentWorkflowListBox.Enabled = false;
                                IsExternal = false;
                            }
                        }
                        else
                        {
                            var message = string.Format(@"The table '{0}' cannot be modified in this context.", queryBuilderQ.Name);
                            ScriptManager.RegisterStartupScript(this, GetType(), "close window", string.Format("window.setTimeout(function() {{ alert(\"{0}\"); top.closeDialog(window); }}, 100);", message), true);
                            return;
                        }
                    }
                    this.TableTypeRadioButtonList.Enabled = false;
                }
            }
            // The connection wizard writes its result into ConnectionStringTextBox through that
            // box's client id. The button is enabled only while "ExternalTable" is selected.
            ConnectionStringsWizardOptions connectionStringsWizardShowModalDialogOptions = new ConnectionStringsWizardOptions(this);
            connectionStringsWizardShowModalDialogOptions.ClientValueControl = this.ConnectionStringTextBox.ClientID;
            this.ConnectionStringButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(connectionStringsWizardShowModalDialogOptions);
            FieldNameTextBox.Attributes.Add("onblur", "return OnFieldNameTextBoxBlur()");
            SecondaryFieldNameTextBox.Attributes.Add("onblur", "return OnSecondaryFieldNameTextBoxBlur()");

            this.ConnectionStringButton.Enabled = TableTypeRadioButtonList.SelectedValue == "ExternalTable";

            // If the root component is not an Activity, both key-value wizards get a null workflow
            // and activity.
            var activity = base.Host.RootComponent as Activity;
            var workflow = activity != null ? activity.Workflow : null;

            // Both key-value wizards put an expression in object format into their text box.
            // UpdateDataModel and GetOrCreateDataSource later read that text as a single
            // SqExpression.
            var keyValueWizardShowModalDialogOptions = new WorkflowExpressionWizardOptions(this, workflow, activity);
            keyValueWizardShowModalDialogOptions.PageTitle = "Activity";
            keyValueWizardShowModalDialogOptions.WizardTitle = "Key Value Expression";
            keyValueWizardShowModalDialogOptions.ClientValueControl = this.FieldValueTextBox.ClientID;
            keyValueWizardShowModalDialogOptions.ExpressionFormat = new SqExpressionFormat?(SqExpressionFormat.Object);
            this.KeyValueButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(keyValueWizardShowModalDialogOptions);

            var secondaryKeyValueWizardShowModalDialogOptions = new WorkflowExpressionWizardOptions(this, workflow, activity);
            secondaryKeyValueWizardShowModalDialogOptions.PageTitle = "Activity";
            secondaryKeyValueWizardShowModalDialogOptions.WizardTitle = "Secondary Key Value Expression";
            secondaryKeyValueWizardShowModalDialogOptions.ClientValueControl = this.SecondaryFieldValueTextBox.ClientID;
            secondaryKeyValueWizardShowModalDialogOptions.ExpressionFormat = new SqExpressionFormat?(SqExpressionFormat.Object);
            this.SecondaryKeyValueButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(secondaryKeyValueWizardShowModalDialogOptions);
            // The list box style is attached to the page head only on full requests, not during
            // asynchronous postbacks.
            if (Page != null && !ScriptManager.GetCurrent(Page).IsInAsyncPostBack)
            {
                Page.PreRenderComplete += OnPagePreRenderComplete;
            }
        }

        /// <summary>
        /// Makes the hidden field and the refresh button reachable from client script before the
        /// base prerender runs.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            this.RegisterControlOnClient(CurrentSelectedActivityQueryHiddenField);
            this.RegisterControlOnClient(RefreshCurrentSelectedActivityQueryButton);
            base.OnPreRender(e);
        }

        /// <summary>
        /// Clears every field and the external flag, then refills the form for the chosen type. The
        /// alias box stays read-only unless a case below reopens it; under "CurrentWorkflow" it
        /// stays read-only until an item is picked in the list.
        /// </summary>
        protected void OnRadioButtonListSelectedIndexChanged(object sender, EventArgs e)
        {
            SelectedTableTextBox.Text = string.Empty;
            AliasTextBox.Text = string.Empty;
            AliasTextBox.ReadOnly = true;
            FieldNameTextBox.Text = string.Empty;
            FieldValueTextBox.Text = string.Empty;
            SecondaryFieldNameTextBox.Text = string.Empty;
            SecondaryFieldValueTextBox.Text = string.Empty;
            ConnectionStringTextBox.Text = string.Empty;
            IsExternal = false;
            switch (((ListControl)sender).SelectedValue)
            {
                case "CurrentWorkflow":
                    FillWorkflowActivitiesList(QueryName);
                    break;
                case "ExternalTable":
                    AliasTextBox.ReadOnly = false;
                    IsExternal = true;
                    break;
                case "New":
                    // For a new query, restores the table name generated in OnLoad, which the
                    // clearing above discarded.
                    if (IsNew)
                        this.SelectedTableTextBox.Text = TableName;
                    else
                    {
                        this.SelectedTableTextBox.Text = "UACT" + Guid.NewGuid().ToString("N");
                    }
                    AliasTextBox.ReadOnly = false;
                    // Same numbering as in OnLoad. It runs again here because the alias box was
                    // cleared above.
                    int aliasNumber = 1;
                    foreach (var entityModelBuilder in EntityModelFactory.Builder.Container.Queries)
                    {
                        if (entityModelBuilder.Name.StartsWith("UACT"))
                        {
                            int existingNumber;
                            int.TryParse(entityModelBuilder.Name.Replace("UACT", string.Empty), out existingNumber);
                            aliasNumber = (existingNumber < aliasNumber) ? aliasNumber : (existingNumber + 1);
                        }
                    }
                    foreach (var entityModelBuilder in EntityModelFactory.Builder.Container.QueryReferences)
                    {
                        if (entityModelBuilder.Name.StartsWith("UACT"))
                        {
                            int existingNumber;
                            int.TryParse(entityModelBuilder.Name.Replace("UACT", string.Empty), out existingNumber);
                            aliasNumber = (existingNumber < aliasNumber) ? aliasNumber : (existingNumber + 1);
                        }
                    }
                    AliasTextBox.Text = "UACT" + aliasNumber;
                    this.FieldNameTextBox.Text = "fldIActId";
                    break;
                default:
                    break;
            }
            // Only an external table lets the user type a table name and pick a connection, and
            // only "CurrentWorkflow" shows the activity list.
            this.SelectedTableTextBox.ReadOnly = ((ListControl)sender).SelectedValue != "ExternalTable";
            this.CurrentWorkflowListBox.Visible = ((ListControl)sender).SelectedValue == "CurrentWorkflow";
            this.ConnectionStringButton.Enabled = ((ListControl)sender).SelectedValue == "ExternalTable";
        }

        /// <summary>
        /// Copies another activity's query into the form. If that activity, its query or its LINQ
        /// definition can no longer be found, an error is shown and the form is left as it was.
        /// </summary>
        protected void OnCurrentWorkflowListBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            var changesWereMade = "Changes where made while you were working. Please reopen the window to load current workflow tables.";
            // Split treats "##" as two separate '#' separators. For example, "Orders##<id>"
            // becomes ["Orders", "", "<id>"], which is why the id is read at index 2.
            var activityQueryRefArray = this.CurrentSelectedActivityQueryHiddenField.Value.Split("##".ToCharArray());
            var activity = ((Activity)Host.RootComponent).Workflow.Activities.OfType<IEntityBoundActivity>().FirstOrDefault(fa => fa.Id == new Guid(activityQueryRefArray[2]));
            if (activity == null)
            {
                GetService<IUIService>().ShowError(changesWereMade);
                return;
            }
            // The query comes from that activity's own model, built through the workspace service,
            // not from this control's builder.
            var queryBuilderQ = activity.DataModel.EntityModelFactory.GetModel(GetService<IEntityModelWorkspace>()).DefaultContainer.GetQuery(activityQueryRefArray[0]);
            if (queryBuilderQ == null)
            {
                GetService<IUIService>().ShowError(changesWereMade);
                return;
            }
            var protoDefinition = queryBuilderQ.DataSource.UnderlinedDataSource as LinqDataSourceDefinition;
            if (protoDefinition == null)
            {
                GetService<IUIService>().ShowError(changesWereMade);
                return;
            }
            // Only table, alias, key field names and connection are copied; key values are not.
            this.SelectedTableTextBox.Text = protoDefinition.TableName;
            AliasTextBox.ReadOnly = false;
            this.AliasTextBox.Text = queryBuilderQ.Name.LocalName;
            this.FieldNameTextBox.Text = protoDefinition.KeyFields[0];
            // A null or empty SecondaryKeyFields array leaves the secondary field name empty.
            this.SecondaryFieldNameTextBox.Text = (protoDefinition.SecondaryKeyFields != null && protoDefinition.SecondaryKeyFields.Length > 0) ? protoDefinition.SecondaryKeyFields[0] : string.Empty;
            // The default connection name is shown as an empty box, and the save paths read an
            // empty box back as "use the default connection".
            this.ConnectionStringTextBox.Text = (protoDefinition.ConnectionName != DbConnectionDefinition.DefaultConnectionName) ? protoDefinition.ConnectionName : string.Empty;
            IsExternal = protoDefinition.TableType == LinqDataSourceDefinitionType.ExternalTable;
        }

        /// <summary>
        /// Rejects an alias already used by another query or query reference. Keeping the current
        /// QueryName passes, since that name would otherwise match the query being edited. The
        /// value is trimmed first, so " UACT3 " is checked as "UACT3".
        /// </summary>
        protected void CheckQueryName(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;
            var queryName = args.Value.Trim();
            if (QueryName == queryName) return;
            var modelBuilder = EntityModelFactory.Builder;
            var queryBuilder = modelBuilder.Container.GetQuery(queryName);
            if (queryBuilder != null) args.IsValid = false;
            var queryReferenceBuilder = modelBuilder.Container.GetQueryReference(queryName);
            if (queryReferenceBuilder != null) args.IsValid = false;
        }

        /// <summary>
        /// Which characters are allowed is decided entirely by
        /// DesigntimeEntityModelHelper.IsValidEntityQueryName.
        /// </summary>
        protected void CheckCharacters(object source, ServerValidateEventArgs args)
        {
            args.IsValid = DesigntimeEntityModelHelper.IsValidEntityQueryName(args.Value);
        }

        /// <summary>
        /// Lists source queries of the other entity-bound activities in the same workflow. When an
        /// existing non-external query is being edited, it also lists this activity's own source
        /// queries. Does nothing, not even clearing the list, if the root component is not an
        /// IEntityBoundActivity.
        /// </summary>
        private void FillWorkflowActivitiesList(string selectedValue)
        {
            var activity = base.Host.RootComponent as IEntityBoundActivity;
            if (activity == null) return;
            CurrentWorkflowListBox.Items.Clear();
            var items = new List<SelleZo.Rad.Web.UI.RadListBoxItem>();
            // The current activity is excluded here; its own queries are added further down from
            // this control's builder.
            var activities = ((Activity)activity).Workflow.Activities.OfType<IEntityBoundActivity>().Where(fa => fa.Id != activity.Id);
            var service = GetService<IEntityModelWorkspace>();
            foreach (var faActivity in activities)
            {
                if (faActivity.DataModel != null)
                {
                    // An activity whose model throws while it is being built is left out of the
                    // list, and no error is shown.
                    try
                    {
                        foreach (var query in faActivity.DataModel.EntityModelFactory.GetModel(service).DefaultContainer.Queries)
                        {
                            // Offers only source queries defined in that activity, not references
                            // to queries elsewhere.
                            if (query.TypeKind == EntityQueryTypeKind.Source && !query.IsReference)
                            {
                                var text = faActivity.Name + " - " + query.Name.LocalName;
                                var value = query.Name.LocalName + "##" + faActivity.Id.ToString();
                                items.Add(new SelleZo.Rad.Web.UI.RadListBoxItem(text, value));
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }
            if (!IsNew && !IsExternal)
            {
                var activityName = activity.Name;
                var activityId = activity.Id.ToString();
                foreach (var query in EntityModelFactory.Builder.Container.Queries)
                {
                    if (query.TypeKind == EntityQueryTypeKind.Source)
                    {
                        var faText = activityName + " - " + query.Name;
                        var faValue = query.Name.ToString() + "##" + activityId;
                        var faItem = new SelleZo.Rad.Web.UI.RadListBoxItem(faText, faValue);
                        items.Add(faItem);
                        // The entry matching selectedValue is selected, and its definition fills
                        // the form, key values included.
                        if (selectedValue == query.Name.ToString())
                        {
                            faItem.Selected = true;
                            var linqDefinition = (LinqDataSourceDefinition)DataModel.GetDataSource(query.DataSource);
                            this.SelectedTableTextBox.Text = linqDefinition.TableName;
                            this.AliasTextBox.Text = QueryName;
                            this.FieldNameTextBox.Text = linqDefinition.KeyFields[0];
                            this.FieldValueTextBox.Text = (linqDefinition.KeyValues != null && linqDefinition.KeyValues.Length > 0) ? linqDefinition.KeyValues[0].ToString() : string.Empty;
                            this.SecondaryFieldNameTextBox.Text = (linqDefinition.SecondaryKeyFields != null && linqDefinition.SecondaryKeyFields.Length > 0) ? linqDefinition.SecondaryKeyFields[0] : string.Empty;
                            this.SecondaryFieldValueTextBox.Text = (linqDefinition.SecondaryKeyValues != null && linqDefinition.SecondaryKeyValues.Length > 0) ? linqDefinition.SecondaryKeyValues[0].ToString() : string.Empty;
                            this.ConnectionStringTextBox.Text = (linqDefinition.ConnectionName != DbConnectionDefinition.DefaultConnectionName) ? linqDefinition.ConnectionName : string.Empty;
                        }
                    }
                }
            }
            // Sorting by display text mixes this activity's entries in with the others. For
            // example, "Approve - Orders" comes before "Review - Items".
            foreach (var faItem in items.OrderBy(it => it.Text))
            {
                CurrentWorkflowListBox.Items.Add(faItem);
            }
        }

        /// <summary>
        /// Adds list box styling to the page head so long item text stays on one line inside a
        /// scrolling group. Nothing is added when the page has no server-side head.
        /// </summary>
        private void OnPagePreRenderComplete(object sender, EventArgs e)
        {
            if (Page.Header != null)
            {
                Page.Header.Controls.Add(new LiteralControl(@"
    <style type=""text/css"">
       div.RadListBox .rlbText
       {
           white-space: nowrap;
           display: inline-block;
           font-family: Verdana;
           font-size: 11px;
       }
       div.RadListBox .rlbGroup
       {
           overflow: auto;
       }
       div.RadListBox .rlbList
       {
           display: inline-block;
           min-width: 100%;
       }
       *+html div.RadListBox .rlbList
       {
           display: inline;
       }
       * html div.RadListBox .rlbList
       {
           display: inline;
       }
    </style>
"));
            }
        }

        /// <summary>
        /// Merges the chosen activity's query into this model under the alias, then stores the
        /// names and calls UpdateDataModel. UpdateDataModel looks the definition up by the alias
        /// now held in QueryName and applies the key fields and connection. The merged definition
        /// keeps its table type.
        /// </summary>
        private void CreateTableBasedQueryFromExisting()
        {
            // Split the same way as in the selection handler, so index 2 holds the activity id.
            var selectedValue = CurrentWorkflowListBox.SelectedValue.Split("##".ToCharArray());
            var queryName = selectedValue[0];
            var faActivityId = new Guid(selectedValue[2]);
            var aliasName = AliasTextBox.Text.Trim();
            var activity = ((Activity)Host.RootComponent).Workflow.Activities.OfType<IEntityBoundActivity>().FirstOrDefault(fa => fa.Id == faActivityId);

            var faEntityModelFactory = new DesigntimeEntityModelFactory(activity.DataModel, Host);

            EntityModelFactory.MergeQuery(activity.DataModel, queryName, aliasName);

            this.ConnectionName = ConnectionStringTextBox.Text;
            this.TableName = SelectedTableTextBox.Text.Trim();
            this.QueryName = AliasTextBox.Text.Trim();

            UpdateDataModel();
        }

        /// <summary>
        /// Copies the form onto the existing definition, then renames the data source, entity and
        /// query builders to the alias. Every lookup uses QueryName, which callers update only
        /// after this returns.
        /// </summary>
        private void UpdateDataModel()
        {
            var linqDefinition = DataModel.DataSources.OfType<LinqDataSourceDefinition>().FirstOrDefault(d => d.Name == QueryName);
            linqDefinition.TableName = SelectedTableTextBox.Text;
            linqDefinition.Name = AliasTextBox.Text.Trim();
            // Each key list is replaced by a single-element array, so only one key and one
            // secondary key are kept, and an empty secondary field name is still stored as one
            // element.
            linqDefinition.KeyFields = new string[] { FieldNameTextBox.Text };
            linqDefinition.KeyValues = new SqExpression[] { FieldValueTextBox.Text };
            linqDefinition.SecondaryKeyFields = new string[] { SecondaryFieldNameTextBox.Text };
            linqDefinition.SecondaryKeyValues = new SqExpression[] { SecondaryFieldValueTextBox.Text };
            linqDefinition.UseDefaultConnection = string.IsNullOrEmpty(ConnectionStringTextBox.Text);
            // An empty box or the default connection name selects the default connection; any
            // other name is stored. Example: "" gives UseDefaultConnection true, while "Reports"
            // gives false with ConnectionName "Reports".
            if (!string.IsNullOrEmpty(ConnectionStringTextBox.Text) && ConnectionStringTextBox.Text != DbConnectionDefinition.DefaultConnectionName)
            {
                linqDefinition.UseDefaultConnection = false;
                linqDefinition.ConnectionName = ConnectionStringTextBox.Text;
            }
            else
                linqDefinition.UseDefaultConnection = true;

            // A "CurrentWorkflow" query keeps the table type of the definition it came from.
            if (TableTypeRadioButtonList.SelectedValue != "CurrentWorkflow")
            {
                linqDefinition.TableType = TableTypeRadioButtonList.SelectedValue == "ExternalTable" ? LinqDataSourceDefinitionType.ExternalTable : LinqDataSourceDefinitionType.Table;
            }

            var entityModelBuilder = EntityModelFactory.Builder;
            var dataSourceBuilder = entityModelBuilder.Container.GetDataSource(QueryName);
            dataSourceBuilder.Name = AliasTextBox.Text.Trim();
            var entityTypeBuilder = entityModelBuilder.Container.GetEntity(QueryName);
            entityTypeBuilder.Name = AliasTextBox.Text.Trim();
            entityTypeBuilder.DataSource = AliasTextBox.Text.Trim();
            var queryBuilder = entityModelBuilder.Container.GetQuery(QueryName);
            queryBuilder.Name = AliasTextBox.Text.Trim();
            queryBuilder.ElementType = AliasTextBox.Text.Trim();
            queryBuilder.DataSource = AliasTextBox.Text.Trim();
        }

        /// <summary>
        /// Defines one entity property for each column in the external table's schema. A temporary
        /// context is attached only if the definition has none, and the using block disposes it
        /// after the columns are read.
        /// </summary>
        private void CreateExternalTableBasedQuery(EntityTypeBuilder entity, LinqDataSourceDefinition definition)
        {
            var service = WorkflowRuntime.Engine.GetService<IEntityModelWorkspace>();
            definition.TableType = LinqDataSourceDefinitionType.ExternalTable;

            using (var a = new DummyWorkflowContext(base.Component.Context))
            {
                if (definition.Context == null)
                {
                    definition.SetAsOwner();
                    definition.AttachContext(a);
                }
                // Columns whose DbType EntityTypeKindConverter rejects with NotSupportedException
                // get no property.
                foreach (DbTableColumn column in definition.TableSchema.Columns)
                {
                    EntityTypeKind kind;
                    try
                    {
                        kind = EntityTypeKindConverter.GetTypeKind(column.DbType);
                    }
                    catch (NotSupportedException)
                    {
                        continue;
                    }
                    // A string column whose Size is -1 becomes Text rather than String. MaxLength
                    // below still receives the -1.
                    if ((kind == EntityTypeKind.String) && (column.Size == -1))
                    {
                        kind = EntityTypeKind.Text;
                    }
                    bool isSystem = false;
                    // System columns are flagged only on the default connection. On a named
                    // connection the same column names become ordinary properties.
                    if (definition.UseDefaultConnection)
                    {
                        if (IsSystemColumn(column.ColumnName))
                        {
                            isSystem = true;
                        }
                    }
                    // No property is ever generated or synced. Each takes the column name as both
                    // display and source name, and copies key, nullability, identity and size from
                    // the schema.
                    entity.DefineProperty(column.ColumnName, new SelleZo.Sequence.DataAnnotations.EntityPropertyAttribute { TypeKind = kind, IsGenerated = false, IsPrimaryKey = column.IsKey, Nullable = column.AllowDbNull, IsSystem = isSystem, DefaultValue = null, DisplayName = column.ColumnName, DataSourceExpression = null, DataSourceName = column.ColumnName, DataSourceType = null, IsIdentity = column.IsAutoIncrement, IsPersistent = true, MaxLength = column.Size, SyncMode = EntityPropertySyncMode.Never });
                }
            }
        }

        /// <summary>
        /// With no QueryName yet, builds a LINQ definition from the form, adds it to DataModel, and
        /// defines a database data source, an entity and a source query. With a QueryName, it
        /// reuses the existing query's entity, clears its members and updates the definition
        /// through UpdateDataModel.
        /// </summary>
        private void GetOrCreateDataSource(out SelleZo.Sequence.Data.Modeling.Emit.EntityTypeBuilder entity, out SelleZo.Sequence.Linq.LinqDataSourceDefinition definition)
        {
            var modelBuilder = EntityModelFactory.Builder;
            entity = null;
            definition = null;
            if (string.IsNullOrEmpty(QueryName))
            {
                var dataSourceName = AliasTextBox.Text.Trim();
                definition = new SelleZo.Sequence.Linq.LinqDataSourceDefinition(dataSourceId);
                definition.Name = AliasTextBox.Text.Trim();
                definition.TableName = SelectedTableTextBox.Text;
                definition.KeyFields = new string[] { FieldNameTextBox.Text };
                definition.KeyValues = new SqExpression[] { FieldValueTextBox.Text };
                definition.SecondaryKeyFields = new string[] { SecondaryFieldNameTextBox.Text };
                definition.SecondaryKeyValues = new SqExpression[] { SecondaryFieldValueTextBox.Text };
                var connectionName = ConnectionStringTextBox.Text;
                // The default connection also sets the schema to "dbo"; a named connection leaves
                // SchemaName as the constructor set it.
                definition.UseDefaultConnection = string.IsNullOrEmpty(connectionName) || connectionName == DbConnectionDefinition.DefaultConnectionName;
                if (!definition.UseDefaultConnection)
                {
                    definition.ConnectionName = connectionName;
                }
                else
                    definition.SchemaName = "dbo";
                // The data source, entity and query all share the alias. For example, alias
                // "UACT3" names all three "UACT3", while TableName holds the "UACT<guid>" name.
                DataModel.DataSources.Add(definition);

                modelBuilder.Container.DefineDataSource(dataSourceName).TypeKind = EntityDataSourceTypeKind.Database;
                entity = modelBuilder.Container.DefineEntity(dataSourceName);
                entity.DataSource = dataSourceName;
                var queryBuilder = modelBuilder.Container.DefineQuery(dataSourceName);
                queryBuilder.DataSource = dataSourceName;
                queryBuilder.TypeKind = EntityQueryTypeKind.Source;
                queryBuilder.ElementType = dataSourceName;
            }
            else
            {
                var queryBuilder = modelBuilder.Container.GetQuery(QueryName);
                entity = modelBuilder.Container.GetEntity(queryBuilder.ElementType);
                definition = (LinqDataSourceDefinition)DataModel.GetDataSource(QueryName);
                // Members are cleared before UpdateDataModel renames the builders, so the caller
                // defines columns on an empty entity.
                entity.ClearMembers();
                UpdateDataModel();
            }
        }

        /// <summary>
        /// Matches the four system column names regardless of case, so "FLDIWFID" counts as a
        /// system column. Null or empty input returns false.
        /// </summary>
        private static bool IsSystemColumn(string dataSourceName)
        {
            if (string.IsNullOrEmpty(dataSourceName)) return false;
            if (String.Equals(dataSourceName, "fldIActId", StringComparison.OrdinalIgnoreCase)) return true;
            if (String.Equals(dataSourceName, "fldIWfId", StringComparison.OrdinalIgnoreCase)) return true;
            if (String.Equals(dataSourceName, "fldAIId", StringComparison.OrdinalIgnoreCase)) return true;
            if (String.Equals(dataSourceName, "fldMasterIWfId", StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        /// <summary>
        /// Defines the fixed columns of a new table: the identity primary key fldId plus the four
        /// names IsSystemColumn recognises. Of those four, fldAIId and fldMasterIWfId allow nulls.
        /// </summary>
        private static void CreateTableBasedQuery(EntityTypeBuilder entity, LinqDataSourceDefinition definition)
        {
            definition.TableType = LinqDataSourceDefinitionType.Table;
            entity.DefineProperty("fldId", new SelleZo.Sequence.DataAnnotations.EntityPropertyAttribute { TypeKind = EntityTypeKind.Int32, IsIdentity = true, IsPrimaryKey = true, Nullable = false });
            entity.DefineProperty("fldIWfId", new SelleZo.Sequence.DataAnnotations.EntityPropertyAttribute { TypeKind = EntityTypeKind.Int32, Nullable = false, IsSystem = true });
            entity.DefineProperty("fldIActId", new SelleZo.Sequence.DataAnnotations.EntityPropertyAttribute { TypeKind = EntityTypeKind.Int32, Nullable = false, IsSystem = true });
            entity.DefineProperty("fldAIId", new SelleZo.Sequence.DataAnnotations.EntityPropertyAttribute { TypeKind = EntityTypeKind.Int32, Nullable = true, IsSystem = true });
            entity.DefineProperty("fldMasterIWfId", new SelleZo.Sequence.DataAnnotations.EntityPropertyAttribute { TypeKind = EntityTypeKind.Int32, Nullable = true, IsSystem = true });
        }
    }
}
