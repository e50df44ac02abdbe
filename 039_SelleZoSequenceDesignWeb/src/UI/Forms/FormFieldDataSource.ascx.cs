/*
 * Lets a user pick or create the table that supplies values to a form field, edit its columns, and
 * choose which columns give the displayed text, the value and the sort order. The working entity
 * data model lives between postbacks as a LosFormatter string in view state. Each request rebuilds
 * it from that string, from the data model service, or as a fresh user table. The add and remove
 * click handlers change the entity through a design-time builder before OnPreRender runs, so
 * OnPreRender rebinds the lists to the edited entity and writes it back into view state. Save
 * copies the selections and, for user tables only, adds or updates the model through the service.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.XPath;
using System.Web.Services.Description;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.DataAnnotations;
using SelleZo.Sequence.Processes;
using SelleZo.Sequence.Linq;

using D = SelleZo.Sequence.Design;

namespace SelleZo.Sequence.Design.Web.UI.Forms
{
    public partial class FormFieldDataSource : SequenceUserControl
    {
        /// <summary>
        /// Name of the identity key column that every new table gets; LoadControls hides it from
        /// the fields list unless the table is external.
        /// </summary>
        const string defaultValueFieldName = "fldId";
        /// <summary>
        /// Suffix that turns a reference field's name into its association name; for example, field
        /// "Customer" gets association "CustomerList".
        /// </summary>
        const string defaultAssociationExt = "List";

        /// <summary>
        /// Holds the model for the current request only; it is not in view state, so it starts null
        /// on every request until it is restored from DataModelState or loaded.
        /// </summary>
        EntityDataModel dataModel;

        /// <summary>
        /// Created lazily from DataModel and reused for the rest of the request, so every edit made
        /// through its builder collects on one builder that is later written out.
        /// </summary>
        DesigntimeEntityModelFactory entityModelFactory;

        /// <summary>
        /// Kind of table being edited, taken from the container namespace by GetTableType; only
        /// User tables allow fields to be added or removed.
        /// </summary>
        enum TableType
        {
            User = 1,
            System = 2,
            External = 3,
        }

        #region Properties

        /// <summary>
        /// Local name of the table's entity; CreateNewDataModel generates it for a new table.
        /// LoadControls binds nothing while it is null or empty.
        /// </summary>
        public string TableName
        {
            get
            {
                return (string)ViewState["TableName"];
            }
            set
            {
                ViewState["TableName"] = value;
            }
        }

        /// <summary>
        /// Generated in CreateNewDataModel and used by Save as the id of the data source definition
        /// it registers.
        /// </summary>
        public Guid TableId
        {
            get
            {
                return ViewState.Get<Guid>("TableId");
            }
            set
            {
                ViewState["TableId"] = value;
            }
        }

        /// <summary>
        /// Read from TableAliasTextBox by Save for a new table; an empty alias makes Save throw.
        /// </summary>
        public string TableAlias
        {
            get
            {
                return (string)ViewState["TableAlias"];
            }
            set
            {
                ViewState["TableAlias"] = value;
            }
        }

        /// <summary>
        /// DataSourceName of the column chosen in FieldsListBox, kept so the selection can be
        /// restored after the list is rebound.
        /// </summary>
        public string TableFieldName
        {
            get
            {
                return (string)ViewState["TableFieldName"];
            }
            set
            {
                ViewState["TableFieldName"] = value;
            }
        } 
 
        public string TableValueFieldName
        {
            get
            {
                return (string)ViewState["TableValueFieldName"];
            }
            set
            {
                ViewState["TableValueFieldName"] = value;
            }
        }

        public string TableSortFieldName
        {
            get
            {
                return (string)ViewState["TableSortFieldName"];
            }
            set
            {
                ViewState["TableSortFieldName"] = value;
            }
        }

        /// <summary>
        /// True while a table is being created rather than edited: it makes the first render build
        /// a fresh model, shows the alias input, and makes Save add the model instead of updating
        /// it.
        /// </summary>
        public bool IsNewTable
        {
            get
            {
                return ViewState.Get<bool>("IsNewTable");
            }
            set
            {
                ViewState["IsNewTable"] = value;
            }
        }

        /// <summary>
        /// Its Namespace selects the data model to load, and its LocalName selects the query in the
        /// container. Save replaces it for a new table with a name built from TableName and the
        /// alias.
        /// </summary>
        public EntityName EntityName
        {
            get
            {
                return (EntityName)ViewState["EntityName"]; ;
            }
            set
            {
                ViewState["EntityName"] = value;
            }
        }

        public bool LoadNewDataModel
        {
            get
            {
                return ViewState.Get<bool>("LoadNewDataModel");
            }
            set
            {
                ViewState["LoadNewDataModel"] = value;
            }
        }

        /// <summary>
        /// Resolved from the workflow engine on every access rather than cached.
        /// </summary>
        IEntityModelWorkspace EntityModelWorkspace
        {
            get { return WorkflowRuntime.Engine.GetService<IEntityModelWorkspace>(); }
        }

        IEntityDataModelService EntityDataModelService
        {
            get { return WorkflowRuntime.Engine.GetService<IEntityDataModelService>(); }
        }

        EntityDataModel DataModel
        {
            get { return dataModel; }
            set
            {
                dataModel = value;
            }
        }

        /// <summary>
        /// Looks up the query named by EntityName's LocalName and returns the entity that the
        /// query's ElementType names, so the two names must stay in step; it is resolved again on
        /// every access.
        /// </summary>
        EntityTypeBuilder EntityType
        {
            get
            {
                EntityQueryBuilder entityQuery = EntityBuilder.Container.GetQuery(EntityName.LocalName);
                return EntityBuilder.Container.GetEntity(entityQuery.ElementType);
            }
        }

        /// <summary>
        /// Stays null until DataModel is set, so EntityBuilder and EntityType can only be used once
        /// a model is loaded.
        /// </summary>
        DesigntimeEntityModelFactory EntityModelFactory
        {
            get
            {
                if (DataModel != null && entityModelFactory == null)
                {
                    entityModelFactory = new DesigntimeEntityModelFactory(DataModel, this);
                }
                return entityModelFactory;
            }
        }

        EntityModelBuilder EntityBuilder
        {
            get { return EntityModelFactory.Builder; }
        }

        /// <summary>
        /// Serialized form of the whole data model, written at the end of OnPreRender; an empty
        /// value marks the control's first render.
        /// </summary>
        string DataModelState
        {
            get { return (string)ViewState["DataModelState"]; }
            set { ViewState["DataModelState"] = value; }
        }

        bool Initialized
        {
            get { return ViewState.Get<bool>("Initialized"); }
            set { ViewState["Initialized"] = value; }
        }

        #endregion Properties


        /// <summary>
        /// Handlers are attached on every load because event wiring is not kept across postbacks.
        /// The attributes call the client functions LockEdit and OnFieldsListBoxChange, which the
        /// page's script must provide.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.AddNewFieldButton.Click += OnAddFieldButtonClick;
            this.RemoveFieldButton.Click += OnRemoveFieldButtonClick;
            NewFieldNameTextBox.Attributes.Add("onkeyup", "return LockEdit()");
            FieldsListBox.Attributes.Add("onchange", "return OnFieldsListBoxChange()");
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The script built below refers to these controls by their server names, such as
            // ComboTableNameHiddenField.value, so each is registered on the client.
            this.RegisterControlOnClient(SelectedFieldNameTextBox);
            this.RegisterControlOnClient(FieldsListBox);
            this.RegisterControlOnClient(AddNewFieldButton);
            this.RegisterControlOnClient(NewFieldNameTextBox);
            this.RegisterControlOnClient(NewFieldTypeDropDownList);
            this.RegisterControlOnClient(RemoveFieldButton);
            this.RegisterControlOnClient(TableAliasTextBox);
            this.RegisterControlOnClient(SelectedValueFieldNameDropDownList);
            this.RegisterControlOnClient(SelectedSortFieldNameDropDownList);
            this.RegisterControlOnClient(ComboTableNameHiddenField);
            this.RegisterControlOnClient(CombKeyFieldHiddenField);
            this.RegisterControlOnClient(ComboDisplayNameHiddenField);

            // Becomes true when the model restored from view state belongs to a namespace other
            // than EntityName's, meaning another table was chosen.
            bool newDataSource = false;

            // First render: no state exists yet, so a new table gets a generated model, and an
            // existing one is loaded from the service by EntityName's namespace.
            if (string.IsNullOrEmpty(DataModelState))
            {
                if (IsNewTable)
                {
                    CreateNewDataModel();
                }
                else if (DataModel == null && EntityName != null)
                {
                    LoadExistsDataModel();
                }

                Initialized = true;
            }
            else
            {
                // On later postbacks a click handler may already have restored the model;
                // otherwise it is restored here, then reloaded from the service if EntityName now
                // names another namespace.
                LoadStateDataModel();
                newDataSource = IsNewDataSource();

                if ((DataModel == null && EntityName != null) || newDataSource)
                {
                    LoadExistsDataModel();
                }
            }

            // After a table change, the stored selections name columns of the old table, so they
            // are cleared. Otherwise the posted selections are copied, and empty ones are skipped
            // so an earlier choice is kept.
            if (newDataSource || this.IsNewDataSource())
            {
                TableFieldName = string.Empty;

                TableSortFieldName = string.Empty;
                TableValueFieldName = string.Empty;
            }
            else
            {
                if (SelectedSortFieldNameDropDownList.SelectedValue != string.Empty)
                {
                    TableSortFieldName = SelectedSortFieldNameDropDownList.SelectedValue;
                }

                if (SelectedValueFieldNameDropDownList.SelectedValue != string.Empty)
                {
                    TableValueFieldName = SelectedValueFieldNameDropDownList.SelectedValue;
                }

                if (FieldsListBox.SelectedValue != string.Empty)
                {
                    TableFieldName = FieldsListBox.SelectedValue;
                }

            }

            //Update the list after fields are added/removed
            if (DataModel != null)
            {
                LoadControls();
            }

            // The alias input appears only for a table being created.
            this.AliasTable.Visible = this.IsNewTable;

            // Field editing is enabled only for user tables; for system and external tables the
            // type list also gets the disabled style class.
            AddNewFieldButton.Enabled = NewFieldNameTextBox.Enabled = this.NewFieldTypeDropDownList.Enabled = RemoveFieldButton.Enabled = GetTableType() == TableType.User;
            NewFieldTypeDropDownList.Attributes.Add("class", GetTableType() == TableType.User ? "" : "clsHalfSizeDisabled");

            // Cleared on every render so that a field name that was just added is not posted
            // again.
            this.NewFieldNameTextBox.Text = string.Empty;
            var sm = ScriptManager.GetCurrent(Page);
            // Options for a modal wizard that picks a related table. Its callback receives the
            // table name, key field and display field, stores them in the hidden fields and, if
            // the client check OnAddNewFieldButtonClick passes, posts back as AddNewFieldButton so
            // that OnAddFieldButtonClick reads them.
            var wizardOptions = new FormFieldComboDataSourceWizardOptions(this);

            wizardOptions.IsNew = true;
            wizardOptions.TableName = string.Empty;

            wizardOptions.ClientCallback = @"function(val) 
                   { 
                        if (val != undefined) 
                        { 
                            ComboTableNameHiddenField.value = val[0]; 
                            CombKeyFieldHiddenField.value = val[1]; 
                            ComboDisplayNameHiddenField.value = val[2];                             

                            if (OnAddNewFieldButtonClick())
                            {
                                " + Page.ClientScript.GetPostBackEventReference(AddNewFieldButton, string.Empty) + @"

                                return true;
                            }

                            return false;
                        } 
                        else 
                        { 
                            return false; 
                        } 
                }";

            // When the type list's selected index is 4, the wizard opens first; any other choice
            // only runs the client check before the normal postback.
            AddNewFieldButton.OnClientClick = " if(NewFieldTypeDropDownList.selectedIndex == 4) { " + sm.GetShowModalDialogReference(wizardOptions) + " } else {return OnAddNewFieldButtonClick();} ";

            // Serialized last, after every change made during this request, so the next postback
            // starts from this state.
            DataModelState = GetDataModelString();
        }

        /// <summary>
        /// The list value is a DataSourceName, matched here against property Name while ignoring
        /// case; fields added by this control use the same string for both.
        /// </summary>
        protected void OnRemoveFieldButtonClick(object sender, EventArgs e)
        {
            // Click handlers run before OnPreRender, so they restore the model from view state
            // themselves.
            LoadStateDataModel();

            if (DataModel != null)
            {
                string propertyName = FieldsListBox.SelectedValue;
                var property = EntityType.Properties.FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));

                if (property != null)
                {
                    // A reference field also loses the association it depends on and that
                    // association's query reference; if no property matches, nothing is removed.
                    if (!string.IsNullOrEmpty(property.DependsOn))
                    {
                        var association = EntityType.Associations.FirstOrDefault(a => a.Name == property.DependsOn);

                        if (association != null)
                        {
                            EntityModelFactory.Builder.Container.RemoveQueryReference(association.RelatedEntityQuery);
                            EntityType.RemoveAssociation(property.DependsOn);
                        }
                    }

                    EntityType.RemoveProperty(propertyName);
                }
            }
        }

        protected void OnAddFieldButtonClick(object sender, EventArgs e)
        {
            LoadStateDataModel();

            if (DataModel != null)
            {
                string newFieldName = NewFieldNameTextBox.Text;
                // Enum.Parse ignores case and throws if the selected value names no
                // EntityTypeKind.
                EntityTypeKind fieldKind = (EntityTypeKind)Enum.Parse(typeof(EntityTypeKind), NewFieldTypeDropDownList.SelectedValue, true);

                // For example, field "Customer" yields association "CustomerList", a query
                // reference "Customer" pointing to the related entity's full name, and a nullable
                // property "Customer" that depends on "CustomerList" and copies the type of the
                // related key column.
                if (fieldKind == EntityTypeKind.EntityReference)
                {
                    //Define reference entity
                    string propertyName = newFieldName + defaultAssociationExt;

                    string tableName = ComboTableNameHiddenField.Value;
                    string keyField = CombKeyFieldHiddenField.Value;
                    string displayField = ComboDisplayNameHiddenField.Value;

                    // The hidden field string becomes an EntityName, and a separate builder over
                    // the related model is used only to find the key column.
                    EntityName relatedEntityName = tableName;

                    var container = this.EntityDataModelService.GetDataModel(relatedEntityName.Namespace).EntityModelFactory.CreateBuilder().Container;
                    var relatedEntityQuery = container.GetQuery(relatedEntityName.LocalName);

                    var keyProperty = container.GetEntity(relatedEntityQuery.ElementType).Properties.FirstOrDefault(p => string.Equals(p.Name, keyField, StringComparison.OrdinalIgnoreCase));

                    // If the key column is not found, no field is added and no error is raised.
                    if (keyProperty != null)
                    {
                        // Imports the related namespace so that the query reference path can be
                        // resolved within this model.
                        EntityModelFactory.Builder.DefineImport(relatedEntityName.Namespace);

                        var query = EntityModelFactory.Builder.Container.DefineQueryReference(newFieldName);
                        query.ReferencePath = relatedEntityName.ToString();
                        query.TypeKind = EntityQueryTypeKind.Entity;

                        var relationship = EntityType.DefineAssociation(propertyName, true);
                        relationship.TypeKind = EntityTypeKind.EntityReference;
                        relationship.DisplayName = newFieldName;

                        relationship.RelatedEntityQuery = query.Name;
                        relationship.RelatedKeyMembers = keyField;
                        relationship.RelatedDisplayMember = displayField;
                        // KeyMembers names the new local property holding the foreign key;
                        // RelatedKeyMembers names the matching column on the related entity.
                        relationship.KeyMembers = newFieldName;
                        relationship.IsForeignKey = true;

                        EntityType.DefineProperty(newFieldName, new EntityPropertyAttribute
                        {
                            Nullable = true,
                            IsPersistent = true,
                            DataSourceName = newFieldName,
                            DisplayName = newFieldName,
                            TypeKind = keyProperty.TypeKind,
                            DependsOn = relationship.Name
                        });
                    }
                }
                else
                {
                    // A plain field uses the entered text as its name, column name and display
                    // name, and is nullable and persistent.
                    EntityType.DefineProperty(newFieldName, new EntityPropertyAttribute
                    {
                        Nullable = true,
                        IsPersistent = true,
                        DataSourceName = newFieldName,
                        DisplayName = newFieldName,
                        TypeKind = fieldKind
                    });
                }
            }
        }

        /// <summary>
        /// Meant to be called by the host page. It captures the posted selections first, so they
        /// are stored even for system and external tables, which are not written back to the
        /// service.
        /// </summary>
        public void Save()
        {
            //make sure the user finish the binding progress

            if (SelectedSortFieldNameDropDownList.SelectedValue != string.Empty)
            {
                TableSortFieldName = SelectedSortFieldNameDropDownList.SelectedValue;
            }

            if (SelectedValueFieldNameDropDownList.SelectedValue != string.Empty)
            {
                TableValueFieldName = SelectedValueFieldNameDropDownList.SelectedValue;
            }

            if (FieldsListBox.SelectedValue != string.Empty)
            {
                TableFieldName = FieldsListBox.SelectedValue;
            }

            LoadStateDataModel();

            if (GetTableType() == TableType.User)
            {
                LoadStateDataModel();

                if (this.IsNewTable)
                {
                    TableAlias = TableAliasTextBox.Text;

                    if (TableAlias == string.Empty)
                    {
                        throw new Exception("Set the Table alias");
                    }

                    // For a new table, the data source, entity and query are renamed together to
                    // EntityName's local name, which keeps them linked to each other and keeps
                    // EntityType's lookup working.
                    var container = EntityModelFactory.Builder.Container;
                    var query = container.GetQuery(TableName);
                    var dataSource = container.GetDataSource(query.DataSource);
                    var entity = container.GetEntity(query.ElementType);

                    EntityName = "user:" + TableName + "/" + TableAlias;

                    dataSource.Name = EntityName.LocalName;
                    dataSource.TypeKind = EntityDataSourceTypeKind.Database;

                    entity.DataSource = EntityName.LocalName;
                    entity.Name = EntityName.LocalName;

                    query.DataSource = EntityName.LocalName;
                    query.ElementType = EntityName.LocalName;
                    query.Name = EntityName.LocalName;

                    var primaryProperty = entity.Properties.FirstOrDefault(p => p.IsPrimaryKey);
                    var dataSources = DataModel.DataSources;

                    // Registers a database table definition under TableId. The renamed query name
                    // is its name, the generated TableName is the physical table, and the primary
                    // key column is the key, or an empty string if there is none.
                    var dataSourceDefinition = new LinqDataSourceDefinition(TableId)
                    {
                        Name = query.Name,
                        SchemaName = "dbo",
                        TableName = TableName,
                        KeyFields = new[] { primaryProperty != null ? primaryProperty.Name : "" },
                        TableType = LinqDataSourceDefinitionType.Table,
                        UseDefaultConnection = true,
                    };

                    dataSources.Add(dataSourceDefinition);

                    // The builder's XML is written into EntityModelFragment before the service
                    // call, so the stored model includes the field edits.
                    var output = new StringBuilder();

                    using (var writer = XmlWriter.Create(output))
                    {
                        EntityModelFactory.WriteTo(writer);
                    }

                    DataModel.EntityModelFragment = output.ToString();

                    EntityDataModelService.AddUserDataModel(DataModel);
                }
                else
                {
                    var output = new StringBuilder();

                    using (var writer = XmlWriter.Create(output))
                    {
                        EntityModelFactory.WriteTo(writer);
                    }

                    DataModel.EntityModelFragment = output.ToString();
                    EntityDataModelService.UpdateUserDataModel(DataModel);
                }
            }
        }

        #region Helpers

        /// <summary>
        /// Returns an empty string for a null model, which DataModelDeserializer reads back as no
        /// model.
        /// </summary>
        string DataModelSerializer(EntityDataModel dataModel)
        {
            string output = String.Empty;

            if (dataModel != null)
            {
                System.Web.UI.LosFormatter serializer = new System.Web.UI.LosFormatter();
                var sw = new System.IO.StringWriter();

                serializer.Serialize(sw, dataModel);

                output = sw.ToString();
            }

            return output;
        }

        EntityDataModel DataModelDeserializer(string state)
        {
            if ((state != null) && state.Length > 0)
            {
                System.Web.UI.LosFormatter serializer = new System.Web.UI.LosFormatter();

                return (EntityDataModel)serializer.Deserialize(state);
            }
            return null;
        }

        /// <summary>
        /// Gives the type label shown beside each field name. Any property with DependsOn shows
        /// "Combo Box" whatever its own kind; for example, Int64 gives "Int", and kinds that are
        /// not listed give "Text Box".
        /// </summary>
        string GetEtityType(EntityTypeKind TypeKind, string DependsOn)
        {
            if (!string.IsNullOrEmpty(DependsOn))
                return "Combo Box";

            switch (TypeKind)
            {
                case EntityTypeKind.Boolean:
                    return "CheckBox";
                case EntityTypeKind.DateTime:
                case EntityTypeKind.DateTimeOffset:
                    return "Date";
                case EntityTypeKind.Text:
                    return "TextArea";
                case EntityTypeKind.EntityReference:
                    return "Combo Box";
                case EntityTypeKind.Int32:
                case EntityTypeKind.Int16:
                case EntityTypeKind.Int64:
                    return "Int";

                default:
                    return "Text Box";
            }
        }

        /// <summary>
        /// Rebinds all three lists from the current entity. External tables show bare names and
        /// keep the key column, while other tables show entries such as "Price (Int)" and hide
        /// fldId. Afterwards the stored selections are restored.
        /// </summary>
        void LoadControls()
        {
            this.FieldsListBox.Items.Clear();
            this.SelectedValueFieldNameDropDownList.Items.Clear();
            this.SelectedSortFieldNameDropDownList.Items.Clear();

            if (TableName != null && TableName != string.Empty)
            {
                TableType tableType = GetTableType();

                // The query is lazy, so the properties are enumerated again by each DataBind.
                var items = EntityType.Properties.Select(delegate(EntityPropertyBuilder s)
                {
                    var Key = tableType == TableType.External ? s.Name : string.Format("{0} ({1})", s.Name, GetEtityType(s.TypeKind, s.DependsOn));
                    return new { Key = Key, Value = s.DataSourceName };
                });

                FieldsListBox.DataSource = tableType == TableType.External ? items : items.Where(f => !String.Equals(f.Value, defaultValueFieldName, StringComparison.OrdinalIgnoreCase));
                FieldsListBox.DataTextField = "Key";
                FieldsListBox.DataValueField = "Value";
                FieldsListBox.DataBind();

                SelectedSortFieldNameDropDownList.DataSource = items;
                SelectedSortFieldNameDropDownList.DataTextField = "Key";
                SelectedSortFieldNameDropDownList.DataValueField = "Value";
                SelectedSortFieldNameDropDownList.DataBind();

                SelectedValueFieldNameDropDownList.DataSource = items;
                SelectedValueFieldNameDropDownList.DataTextField = "Key";
                SelectedValueFieldNameDropDownList.DataValueField = "Value";
                SelectedValueFieldNameDropDownList.DataBind();

                if (GetTableType() != TableType.External)
                {
                    // The blank first entry lets the user choose no sort column; the value list
                    // gets no blank entry.
                    SelectedSortFieldNameDropDownList.Items.Insert(0, new ListItem(string.Empty, string.Empty));
                }

                FieldsListBox.TrySetSelectedValue(TableFieldName);
                SelectedValueFieldNameDropDownList.TrySetSelectedValue(TableValueFieldName);
                SelectedSortFieldNameDropDownList.TrySetSelectedValue(TableSortFieldName);

                if (FieldsListBox.SelectedItem != null)
                {
                    SelectedFieldNameTextBox.Text = FieldsListBox.SelectedItem.Text;
                }
                else
                {
                    SelectedFieldNameTextBox.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// With no model the table counts as User; the "ext" and "sys" prefix checks on the
        /// container namespace are case-sensitive.
        /// </summary>
        TableType GetTableType()
        {
            if (DataModel == null || EntityType == null)
            {
                return TableType.User;
            }

            if (EntityType.Container.Namespace.StartsWith("ext"))
            {
                return TableType.External;
            }
            else if (EntityType.Container.Namespace.StartsWith("sys"))
            {
                return TableType.System;
            }
            else
            {
                return TableType.User;
            }
        }

        /// <summary>
        /// Writes the builder's current entity XML into EntityModelFragment before serializing, so
        /// the string carries this request's edits.
        /// </summary>
        string GetDataModelString()
        {
            if (DataModel != null)
            {
                if (EntityModelFactory != null)
                {
                    var output = new StringBuilder();

                    using (var writer = XmlWriter.Create(output))
                    {
                        EntityModelFactory.WriteTo(writer);
                    }

                    DataModel.EntityModelFragment = output.ToString();
                }
                return DataModelSerializer(DataModel);
            }

            return string.Empty;
        }

        /// <summary>
        /// Runs only while no model is loaded, so a call from a click handler followed by one from
        /// OnPreRender keeps the handler's edits instead of overwriting them.
        /// </summary>
        void LoadStateDataModel()
        {
            if (!string.IsNullOrEmpty(DataModelState) && DataModel == null)
            {
                DataModel = DataModelDeserializer(DataModelState);
            }
        }

        void LoadExistsDataModel()
        {
            DataModel = EntityDataModelService.GetDataModel(EntityName.Namespace);
        }

        /// <summary>
        /// Generates a random TableId and builds a name from a fixed prefix plus the id's 32 hex
        /// digits, used as both namespace container and local name. The container gets a query,
        /// data source and entity that share that name, plus an Int32 identity primary key fldId,
        /// and it is stored as indented UTF-8 XML.
        /// </summary>
        void CreateNewDataModel()
        {
            TableId = Guid.NewGuid();

            string entityName = "UTCMB" + TableId.ToString("N");
            TableName = entityName;

            var name = (EntityName)("user:" + entityName + "/" + entityName);
            EntityName = name;

            var ns = name.Namespace;

            DataModel = EntityDataModelService.CreateUserDataModel(ns);
            var builder = EntityModelBuilder.Create();
            var container = builder.DefineContainer();
            var query = container.DefineQuery(name.Namespace.Container);
            query.Name = ns.Container;
            query.ElementType = ns.Container;
            query.DataSource = ns.Container;
            container.DefineDataSource(ns.Container);

            var entity = container.DefineEntity(ns.Container);
            entity.DataSource = ns.Container;

            var key = entity.DefineProperty(defaultValueFieldName);
            key.Nullable = false;
            key.IsIdentity = true;
            key.DataSourceName = defaultValueFieldName;
            key.DisplayName = defaultValueFieldName;
            key.IsPrimaryKey = true;
            key.TypeKind = EntityTypeKind.Int32;

            var model = XmlEntityModelFactory.FromBuilder(builder);

            // CloseOutput is false so the stream stays open after the writer is disposed and can
            // be rewound and read back as text.
            using (var source = new System.IO.MemoryStream())
            {
                using (var writer = XmlWriter.Create(source, new XmlWriterSettings { CloseOutput = false, Encoding = Encoding.UTF8, Indent = true }))
                {
                    model.WriteTo(writer);
                }
                source.Seek(0, System.IO.SeekOrigin.Begin);
                using (var reader = new System.IO.StreamReader(source))
                {
                    DataModel.EntityModelFragment = reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// True when the loaded model's namespace differs from EntityName's, which happens when the
        /// host points EntityName at another table between postbacks.
        /// </summary>
        bool IsNewDataSource()
        {
            return this.DataModel != null && (EntityNamespace)this.DataModel.EntityModelNamespace != this.EntityName.Namespace;
        }

        #endregion Helpers
    }
}
