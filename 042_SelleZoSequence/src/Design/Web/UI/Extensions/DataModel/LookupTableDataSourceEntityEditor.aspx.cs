/*
 * Edits the fields of one lookup table's entity model in an ASP.NET designer page and saves the
 * result through IEntityDataModelService. The model comes from one of three sources: a skeleton
 * built for a new user table, an existing user data model, or an external table chosen in a
 * client-side wizard. Members of the entity type are shown in a ListView with name boxes and type
 * drop-downs, and a PropertyGrid shows the selected member or the query itself. Between requests,
 * the serialized EntityDataModel travels in a hidden form field named by EntityModelClientName:
 * SaveViewState writes it and EditableDataModel reads it back. Keys such as TableName,
 * ReferencePath and LastSelectedKey live in ViewState, and QueryName lives in Session. Per
 * request, OnInit builds or loads the model on the first request only, CreateChildControls wires
 * the handlers, the event handlers change the builders, and OnPreRender rebinds the list and the
 * grid so both show the final state.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Design;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.DataAnnotations;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.ComponentModel;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls.Administration;
using SelleZo.Sequence.Design.Web.UI.WebControls.DataModel;
using SelleZo.Sequence.Extensions.Design.DataModel;
using SelleZo.Sequence.Extensions.Design.DataModel.DesignerOption;
using SelleZo.Sequence.Extensions.Design.DataModel.Web.UI.WebControls;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Rules;
using SelleZo.Sequence.WorkflowModel;
using SelleZo.Sequence.WorkflowModel.Design;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Ria.Versioning;
using SelleZo.Sequence.Design.Web.UI.Extensions;
using SelleZo.Sequence.Design.Web.UI.Extensions.DataModel;
using SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.Exceptions;


namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    /// <summary>
    /// Designer view for a lookup table's entity model. Through IEntityModelClient it exposes the
    /// name of the hidden field that carries the model, so other dialogs such as the association
    /// wizard can read and write the same model.
    /// </summary>
    public class LookupTableDataSourceEntityEditor : ComponentDesignerView<object>, IEntityModelClient {
        /// <summary>
        /// Holds the DataSourceName captured just before a property grid edit of that property on
        /// an external table. OnPropertyGridControlPropertyValueChanged uses it to restore the old
        /// value when the new one is not a column, then resets it to empty.
        /// </summary>
        string externalFieldName = string.Empty;

        #region Private Class PropertyGridValidator

        /// <summary>
        /// Feeds PropertyGrid validation errors into the page's validator list. CreateChildControls
        /// adds one instance to Page.Validators and OnUnload removes it again.
        /// </summary>
        private class PropertyGridValidator : IValidator {
            private bool validated;
            private PropertyGrid propertyGrid;
            private Exception propertyGridValidationException;

            public PropertyGridValidator(PropertyGrid propertyGrid) {
                this.propertyGrid = propertyGrid;
                // Subscribing in the constructor means errors are captured from the moment the
                // validator exists, which is within the same request it is added to the page.
                this.propertyGrid.ValidationError += new EventHandler<PropertyGrigValidationErrorEventArgs>(OnPropertyGrigValidationError);
            }

            /// <summary>
            /// Marking the error as handled keeps the grid from treating it as unhandled. Only the
            /// latest exception is kept; an earlier one is overwritten.
            /// </summary>
            private void OnPropertyGrigValidationError(object sender, PropertyGrigValidationErrorEventArgs e) {
                this.propertyGridValidationException = e.Exception;
                e.ExceptionHandled = true;
            }

            #region IValidator Members

            /// <summary>
            /// A message is reported only after Validate has run, so an error recorded before
            /// validation stays hidden. The setter discards any value.
            /// </summary>
            public string ErrorMessage {
                get {
                    if (this.validated && this.propertyGridValidationException != null) {
                        return this.propertyGridValidationException.Message;
                    }

                    return String.Empty;
                }
                set {
                }
            }

            /// <summary>
            /// Before Validate runs this always reads true. Afterwards it is false only if the grid
            /// raised a validation error during this request. Assignments are ignored.
            /// </summary>
            public bool IsValid {
                get {
                    return !this.validated || this.propertyGridValidationException == null;
                }
                set {
                }
            }

            /// <summary>
            /// Does not inspect the grid. It only makes an already captured error count toward
            /// IsValid and ErrorMessage.
            /// </summary>
            public void Validate() {
                this.validated = true;
            }

            #endregion
        }

        #endregion


        #region Constants 

        /// <summary>
        /// Prefix for generated field names. Combined with CurrentIndexNewField it gives Field1,
        /// Field2 and so on, and the list binding reads it back to keep the counter ahead of
        /// existing names.
        /// </summary>
        private const string newFielsName = "Field";
        #endregion Constants 

        #region Fields

        #region Control Fields
		
		protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary ControlValidationSummary;
			
		protected HiddenField BindingTreeViewX;
		
		protected HiddenField BindingTreeViewY;
		
		protected HiddenField NewDataSourceHiddenField;
		
		protected HiddenField AutoGenerateHiddenField;
		
		protected Button NewDataSourceButton;
		
		protected LinkButton DataSourceNameLabel;
		
		protected HtmlGenericControl DataSourceFieldsListContainer;
		
		protected ListView DataSourceFieldsListView;
		
		protected LinkButton AddNewFieldLinkButton;
		
		protected PropertyGrid PropertyGridControl;
		
		protected LinkButton SwitchModeLinkButton;
		
		#endregion Control Fields
        
        /// <summary>
        /// Set by OnAddNewFieldLinkButtonClick so OnPreRender selects the last row after rebinding.
        /// It is a per-request field and is not kept between postbacks.
        /// </summary>
        private bool selectNewField = false;
        private PropertyGridValidator propertyGridValidator;
        #endregion Fields

        #region ViewStateFields
        /// <summary>
        /// Stored 0 and missing both read as 1, so numbering for new fields starts at 1.
        /// </summary>
        private int CurrentIndexNewField {
            get {
                if(this.ViewState.Get<int>("CurrentIndexNewField") != 0)
                    return this.ViewState.Get<int>("CurrentIndexNewField");
                return 1;
            }
            set {
                this.ViewState.Set<int>("CurrentIndexNewField", value);
            }
        }

        /// <summary>
        /// Name of the member selected in the list. An empty value means the query itself is
        /// selected: the name label turns bold and the grid shows the query.
        /// </summary>
        private string LastSelectedKey {
            get {
                return this.ViewState.Get<string>("LastSelectedKey", String.Empty);
            }
            set {
                this.ViewState.Set<string>("LastSelectedKey", value);
            }
        }
        #endregion

        #region Properties 

        #region Additional Properties 

        /// <summary>
        /// Reads the builder of EntityModelFactory, so it needs the factory to exist, which holds
        /// only once the editable model has a non-empty fragment.
        /// </summary>
        private EntityModelBuilder EntityModel {
            get {
                return this.EntityModelFactory.Builder;
            }
        }

        EntityQueryBuilder entityQuery;
        /// <summary>
        /// Looks the query up by the local name part of TableName and caches it for the rest of the
        /// request. A later change to TableName in the same request does not refresh the cached
        /// builder.
        /// </summary>
        private EntityQueryBuilder EntityQuery {
            get {
                if (this.entityQuery == null) {
                    EntityName name = (EntityName)this.TableName;
                    this.entityQuery = this.EntityModel.Container.GetQuery(name.LocalName);
                }

                return this.entityQuery;
            }
        }

        EntityTypeBuilder entityType;
        /// <summary>
        /// The entity type named by the query's ElementType, cached in the entityType field.
        /// Several handlers read that field directly; they call this property first in the same
        /// method so the field is filled.
        /// </summary>
        private EntityTypeBuilder EntityType {
            get {
                if (this.entityType == null) {
                    this.entityType = this.EntityModel.Container.GetEntity(this.EntityQuery.ElementType); 
                }

                return this.entityType;
            }
        }

        private IComponentPage ComponentPage {
            get {
                return this.Page as IComponentPage;
            }
        }

        /// <summary>
        /// Gets the editable data model. 
        /// </summary>
        /// <value>The editable data model.</value>
        EntityDataModel editableDataModel;
        /// <summary>
        /// Deserializes lazily from the posted hidden field through LoadDataModel. If the field is
        /// absent or empty the value stays null, and every access tries to load it again.
        /// </summary>
        private EntityDataModel EditableDataModel
        {
            get {
                if (this.editableDataModel == null) {
                    this.LoadDataModel();
                }
                return this.editableDataModel;
            }
            set {
                this.editableDataModel = value;
            }
        }

        IEntityDataModelService entityDataModelService;
        /// <summary>
        /// Resolved from the workflow runtime engine and cached. FillExternalFields uses it to read
        /// the stored model, separately from the editable copy.
        /// </summary>
        private IEntityDataModelService EntityDataModelService {
            get {
                if (this.entityDataModelService == null) {
                    this.entityDataModelService = WorkflowRuntime.Engine.GetService<IEntityDataModelService>();
                }
                return this.entityDataModelService;
            }
        }


        /// <summary>
        /// Maps column name to DbTableColumn for the external table, filled by FillExternalFields
        /// with a case-insensitive comparer. It is kept in ViewState so later postbacks can check
        /// and copy column schemas. It is null until filled.
        /// </summary>
        private Dictionary<string, DbTableColumn> ExternalFields {
            get {
                return this.ViewState.Get<Dictionary<string, DbTableColumn>>("ExternalFields");
            }
            set {
                this.ViewState.Set<Dictionary<string, DbTableColumn>>("ExternalFields", value);
            }
        }
		
		
        DataModelDesignerOptions designerOptions;
        /// <summary>
        /// Obtained from the data model designer's options. It is null when those options are not
        /// DataModelDesignerOptions; then UseAdvancedMode reads false and assignments to it are
        /// dropped.
        /// </summary>
        private DataModelDesignerOptions DesignerOptions {
            get {
                if (this.designerOptions == null) {
                    IDesignerOptionServiceWrapper designerOptionServiceWrapper = base.GetService<IDesignerOptionServiceWrapper>();
                    this.designerOptions = designerOptionServiceWrapper.GetDataModelDesigner().DesignerOptions as DataModelDesignerOptions;
                }

                return this.designerOptions;
            }
        }

        Dictionary<string, string> entityTypeKindValues;
        /// <summary>
        /// Built once per request, using the UseAdvancedMode value at first access, and shared by
        /// every type drop-down bound in that request.
        /// </summary>
        private Dictionary<string, string> EntityTypeKindValues {
            get {
                if (entityTypeKindValues == null) {
                    this.entityTypeKindValues = GetEntityTypeKindValues();
                }
                return entityTypeKindValues;
            }
        }

        private bool UseAdvancedMode
        {
            get
            {
                if (this.DesignerOptions == null)
                {
                    return false;
                }

                return this.DesignerOptions.UseAdvancedMode;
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
        /// Gets the Data Model String
        /// </summary>
        /// <value>The Data Model String.</value>
        public string DataModelString
        {
            // Re-serializes the factory's current builder into EntityModelFragment before
            // serializing the whole model, so the string includes unsaved edits. Reading this
            // property therefore also updates EditableDataModel.
            get
            {
                if (this.EntityModelFactory != null)
                {
                    // Update the Data Model Property
                    StringBuilder sb = new StringBuilder();
                    using (XmlWriter writer = XmlWriter.Create(sb))
                    {
                        this.EntityModelFactory.WriteTo(writer);
                    }

                    this.EditableDataModel.EntityModelFragment = sb.ToString();
                }


                return Utils.DataModelSerializer(this.EditableDataModel);
            }
        }


        /// <summary>
        /// Gets or sets the data source path.
        /// </summary>
        /// <value>The data source path.</value>
        public string ReferencePath
        {
            // When ViewState has no value, the path is taken from the query string through
            // DataSourcesOptions and stored, so later reads come from ViewState.
            get
            {
                if (this.ViewState.Get<string>("ReferencePath") == null)
                {
                    DataSourcesOptions dataSourcesOptions = new DataSourcesOptions(this, Request.Url.Query);
                    this.ViewState.Set<string>("ReferencePath", dataSourcesOptions.ReferencePath);
                }
                return this.ViewState.Get<string>("ReferencePath");
            }
            set
            {
                this.ViewState.Set<string>("ReferencePath", value);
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
        /// <summary>
        /// Stored in Session under a fixed key rather than in ViewState, so it is shared by every
        /// page in the same session. A missing value reads as empty.
        /// </summary>
        public string QueryName
        {
            get
            {
                if (this.Session["SelectedQueryName"] == null)
                    return string.Empty;
                return this.Session["SelectedQueryName"].ToString();
            }
            set
            {
                this.Session["SelectedQueryName"] = value;
            }
        }

        /// <summary>
        /// The Session slot is named by the request value newQueryReferencePathVar. Whenever a
        /// query is created, loaded or renamed, the table path is written there.
        /// </summary>
        private string NewQueryReferencePath
        {
            get
            {
                if (this.Session[this.Request["newQueryReferencePathVar"]] == null)
                    return string.Empty;
                return this.Session[this.Request["newQueryReferencePathVar"]].ToString();
            }
            set
            {
                this.Session[this.Request["newQueryReferencePathVar"]] = value;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the data source is new.
        /// </summary>
        /// <value>The IsNew property.</value>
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
        /// Gets or sets a value that indicates whether the data source is read-only.
        /// </summary>
        /// <value>The IsReadOnly property.</value>
        public bool IsReadOnly
        {
            get
            {
                return this.ViewState.Get<bool>("IsReadOnly");
            }
            set
            {
                this.ViewState.Set<bool>("IsReadOnly", value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the data source is an external table.
        /// </summary>
        /// <value>The IsExternal property.</value>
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


        /// <summary>
        /// Name and id of the hidden form field that carries the serialized data model. It is also
        /// handed to the association wizard so the wizard works on the same field.
        /// </summary>
        protected virtual string EntityModelClientName {
            get {
                return "__EditableDataModelBuilder";
            }
        }

        /// <summary>
        /// Gets the entity model factory.
        /// </summary>
        /// <value>The entity model factory.</value>
        DesigntimeEntityModelFactory entityModelFactory;
        /// <summary>
        /// Created on first access once EditableDataModel has a non-empty EntityModelFragment, and
        /// null before that; BindData skips binding while it is null. It uses ComponentPage.Host,
        /// so the hosting page must implement IComponentPage.
        /// </summary>
        protected DesigntimeEntityModelFactory EntityModelFactory {
            get {
                if (this.EditableDataModel != null && !String.IsNullOrEmpty(this.EditableDataModel.EntityModelFragment) && this.entityModelFactory == null) {
                    this.entityModelFactory = new DesigntimeEntityModelFactory(this.EditableDataModel, this.ComponentPage.Host);
                }
                return this.entityModelFactory;
            }
        }

        #endregion

        #endregion

        #region Methods

        #region Event Handlers

        #region OnPageInit

        /// <summary>
        /// Sets up the model only on the first request. On postbacks everything comes from
        /// ViewState and the hidden model field.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            if (!this.IsPostBack) {

                // Reading ReferencePath here fills it from the query string on the first request.
                // This parsed name is used by the existing-table branch below.
                EntityName tableName = (EntityName)this.ReferencePath;

                DataSourcesOptions dataSourcesOptions = new DataSourcesOptions(this, Request.Url.Query);
                this.ReferencePath = dataSourcesOptions.ReferencePath;
                this.IsNew = dataSourcesOptions.IsNew;
                this.IsReadOnly = dataSourcesOptions.IsReadOnly;
                this.IsExternal = dataSourcesOptions.IsExternal;
                IEntityDataModelService esm = Host.GetService<IEntityDataModelService>();

                if (this.IsNew) {
                    // For a new external table no model is built here. A client script opens the
                    // external wizard after a 50 ms delay, and the early return skips setting the
                    // name label. The wizard's choice comes back through NewDataSourceHiddenField
                    // and OnNewDataSourceButtonClick.
                    if (this.IsExternal) {
                        string jsScript = "setTimeout(function(){ShowExternalWizard();},50);";
                        ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "openExternalTable", jsScript, true);
                        return;
                    }

                    // Generated name: a fixed prefix plus a GUID in "N" format (32 hex digits, no
                    // hyphens). The same name appears on both sides of the slash in TableName,
                    // which also becomes ReferencePath and the Session path.
                    string newQName = "UTCMB" + System.Guid.NewGuid().ToString("N");
                    this.QueryName = newQName;
                    this.TableName = "user:" + newQName + "/" + newQName;

                    this.ReferencePath = this.TableName;
                    this.NewQueryReferencePath = this.TableName;

                    tableName = (EntityName)this.TableName;
                    EntityNamespace ns = tableName.Namespace;
                    // Starts from an empty user model for the namespace, then builds a skeleton in
                    // memory: one container with a query, a data source, and an entity type named
                    // container + "Item". That type holds the single Int32 identity primary key
                    // fldId.
                    this.EditableDataModel = esm.CreateUserDataModel(ns);
                    XmlEntityModelFactory xmlEMF;
                    EntityModelBuilder modelBuilder = EntityModelBuilder.Create();
                    EntityContainerBuilder containerBuilder = modelBuilder.DefineContainer();

                    EntityQueryBuilder queryBuilder = containerBuilder.DefineQuery(ns.Container);
                    queryBuilder.Name = ns.Container;
                    queryBuilder.ElementType = ns.Container + "Item";
                    queryBuilder.DataSource = ns.Container;
                    containerBuilder.DefineDataSource(ns.Container);

                    EntityTypeBuilder entbuilder = containerBuilder.DefineEntity(ns.Container + "Item");
                    entbuilder.DataSource = ns.Container;

                    entbuilder.DefineProperty("fldId", new EntityPropertyAttribute {
                        IsIdentity = true,
                        IsPrimaryKey = true,
                        Nullable = false,
                        TypeKind = EntityTypeKind.Int32
                    });

                    // The skeleton is serialized to UTF-8 XML. CloseOutput is false so disposing
                    // the writer leaves the MemoryStream open. The Seek back to 0 is needed
                    // because writing leaves the position at the end, and reading from there would
                    // return an empty fragment.
                    xmlEMF = XmlEntityModelFactory.FromBuilder(modelBuilder);

                    using (MemoryStream ms = new MemoryStream()) {
                        XmlWriterSettings writerSettings = new XmlWriterSettings();
                        writerSettings.CloseOutput = false;
                        writerSettings.Encoding = Encoding.UTF8;
                        writerSettings.Indent = true;
                        using (XmlWriter writer = XmlWriter.Create(ms, writerSettings)) {
                            xmlEMF.WriteTo(writer);
                        }

                        ms.Seek(0, SeekOrigin.Begin);
                        using (StreamReader sr = new StreamReader(ms)) {
                            this.EditableDataModel.EntityModelFragment = sr.ReadToEnd();
                        }
                    }
                }
                else {
                    // For an existing table, the reference path is the table name, QueryName is
                    // its local part, and the model is loaded by namespace from the service.
                    this.TableName = this.ReferencePath;
                    this.QueryName = tableName.LocalName;

                    this.EditableDataModel = esm.GetDataModel(tableName.Namespace);
                }

                DataSourceNameLabel.Text = QueryName;
            }

        }

        #endregion OnPageInit

        #region OnPageLoad

        /// <summary>
        /// Runs on every request, so the handlers are attached again before postback events are
        /// raised. Read-only mode hides the link for adding fields.
        /// </summary>
        protected override void CreateChildControls() {
            base.CreateChildControls();
            this.AddNewFieldLinkButton.Visible = !this.IsReadOnly;
            this.NewDataSourceButton.Click += new EventHandler(this.OnNewDataSourceButtonClick);
            PropertyGridControl.PropertyValueChanging += new EventHandler<PropertyValueChangingEventArgs>(OnPropertyGridControlPropertyValueChanging);
            PropertyGridControl.PropertyValueChanged += new EventHandler<PropertyValueChangedEventArgs>(OnPropertyGridControlPropertyValueChanged);
            PropertyGridControl.FilterProperties += new EventHandler<PropertyGridFilterEventArgs>(OnPropertyGridControlFilterProperties);
            DataSourceFieldsListView.ItemDeleting += new EventHandler<ListViewDeleteEventArgs>(OnDataSourceFieldsListViewItemDeleting);

            // External columns are read only on the first request. Later postbacks use the
            // ViewState copy unless OnNewDataSourceButtonClick reloads them.
            if (!this.IsPostBack && this.IsExternal) {
                this.FillExternalFields();
            }
            // The validator is added only outside asynchronous postbacks. propertyGridValidator
            // stays null otherwise, and OnUnload removes it only when it was added.
            if(!ScriptManager.GetCurrent(this.Page).IsInAsyncPostBack) {
                this.propertyGridValidator = new PropertyGridValidator(this.PropertyGridControl);
                this.Page.Validators.Add(this.propertyGridValidator);
            }
        }

        #endregion OnPageLoad

        /// <summary>
        /// Runs after all event handlers, so the list and the grid are rebound from the builder in
        /// its final state for this request. The listed controls get client ids that the page
        /// scripts can use.
        /// </summary>
        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
            this.RegisterControlOnClient(this.BindingTreeViewX);
            this.RegisterControlOnClient(this.BindingTreeViewY);
            this.RegisterControlOnClient(this.DataSourceFieldsListContainer);
            this.RegisterControlOnClient(this.NewDataSourceButton);
            this.RegisterControlOnClient(this.NewDataSourceHiddenField);
            this.RegisterControlOnClient(this.AutoGenerateHiddenField);

            this.BindData();
            // After a field is added, selects the last row of the rebound list. SelectListItem
            // also copies that row's key into LastSelectedKey.
            if (this.selectNewField)
                this.SelectListItem(DataSourceFieldsListView, DataSourceFieldsListView.Items.Count - 1);

            // Refreshes the grid for the current LastSelectedKey, falling back to the query when
            // no member matches.
            OnRetrieveSelectedObject(null, EventArgs.Empty);
            SwitchModeLinkButton.Text = this.UseAdvancedMode ? "Switch to Basic Mode" : "Switch to Advanced Mode";
            // The query label is bold only when no member is selected.
            DataSourceNameLabel.Font.Bold = (LastSelectedKey == String.Empty);

            // Saves the list's scroll position on submit and restores it on load. The selected key
            // is written into a client variable, placed inside double quotes as it stands.
            ScriptManager.RegisterOnSubmitStatement(this, GetType(), "saveScroll", "SaveListViewScrollPosition();");
            ScriptManager.RegisterStartupScript(this, GetType(), "tableDataSourceEntityEditorStartupScript", "RestoreListViewScrollPosition();WrapDisabledDropDowns();", true);
            ScriptManager.RegisterClientScriptBlock(this, GetType(),"setSelectedKey","selectedKey = \""+this.LastSelectedKey+"\"",true);
        }
        /// <summary>
        /// Removes the validator added in CreateChildControls so it does not remain in
        /// Page.Validators.
        /// </summary>
        protected override void OnUnload(EventArgs e) {
            if(this.propertyGridValidator != null)
                this.Page.Validators.Remove(this.propertyGridValidator);
            base.OnUnload(e);
        }

        /// <summary>
        /// Loads the selected data source
        /// </summary>
        protected void OnNewDataSourceButtonClick(object sender, EventArgs e) {
            // Acts only when the client put a reference path into the hidden field; an empty value
            // is ignored. It points TableName, QueryName, the Session path and the label at the
            // chosen table and reloads its model from the service.
            if (!String.IsNullOrEmpty(NewDataSourceHiddenField.Value)) {

                IEntityDataModelService esm = this.Host.GetService<IEntityDataModelService>();
                this.ReferencePath = NewDataSourceHiddenField.Value;
                this.TableName = this.ReferencePath;
                EntityName tableName = (EntityName)this.ReferencePath;
                this.QueryName = tableName.LocalName;
                this.NewQueryReferencePath = this.TableName;
                this.DataSourceNameLabel.Text = this.QueryName;

                this.EditableDataModel = esm.GetDataModel(tableName.Namespace);
                // Unless the auto-generate flag is "1", all members of the entity type are cleared
                // so the field list starts empty. FillExternalFields then loads the chosen table's
                // columns.
                if (AutoGenerateHiddenField.Value != "1") {
                    this.EntityType.ClearMembers();
                }
                this.FillExternalFields();
            }
        }

        /// <summary>
        /// Resolves the member by the row's data key, trying properties first and then
        /// associations. Before removal the selection moves to the previous row; deleting row 0
        /// keeps row 0's own key, so no member matches afterwards and the grid falls back to the
        /// query.
        /// </summary>
        protected void OnDataSourceFieldsListViewItemDeleting(object sender, ListViewDeleteEventArgs e) {
            string memberName = (string)DataSourceFieldsListView.DataKeys[e.ItemIndex].Value;
            EntityMemberBuilder member = this.EntityType.GetProperty(memberName);
            if (member == null)
                member = this.entityType.GetAssociation(memberName);

            int index = e.ItemIndex - 1;
            if (index < 0) index = 0;
            LastSelectedKey = (string)DataSourceFieldsListView.DataKeys[index].Value;

            // Deleting an association also removes the properties whose DependsOn names it, such
            // as the Text and Value pair created for attachments. ToList takes a snapshot so
            // removal does not change the sequence being iterated.
            if (member is EntityAssociationBuilder) {
                foreach (EntityPropertyBuilder dependProp in entityType.Properties.Where(p => p.DependsOn == member.Name).ToList()) {
                    entityType.RemoveProperty(dependProp.Name);
                }
                entityType.RemoveAssociation(member.Name);
            }
            else {
                entityType.RemoveProperty(member.Name);
            }

            // Clears the list's selected index; the selection shown to the user now depends only
            // on LastSelectedKey.
            DataSourceFieldsListView.SelectedIndex = -1;
        }

        /// <summary>
        /// Keeps the selected member's name so the selection survives rebinding and later
        /// postbacks.
        /// </summary>
        protected void OnDataSourceFieldsListViewSelectedIndexChanged(object sender, EventArgs e) {
            this.LastSelectedKey = (string)((ListView)sender).SelectedValue;
        }

        /// <summary>
        /// Also records the data key of the newly selected row through SelectListItem.
        /// </summary>
        protected void OnDataSourceFieldsListViewSelectedIndexChanging(object sender, ListViewSelectEventArgs e) {
            ListView list = sender as ListView;
            if (list != null) {
                this.SelectListItem(list, e.NewSelectedIndex);
            }
        }

        /// <summary>
        /// Captures the current column name before an external property's DataSourceName changes,
        /// so the change handler can restore it.
        /// </summary>
        protected void OnPropertyGridControlPropertyValueChanging(object sender, PropertyValueChangingEventArgs e) {

            if (this.IsExternal && e.Property.Name == "DataSourceName") {
                EntityPropertyBuilder item = ((EntityPropertyBuilderDescriptor)this.PropertyGridControl.SelectedObject).Property;
                externalFieldName = item.DataSourceName;
            }

        }

        /// <summary>
        /// Renaming the query rebuilds TableName from the existing namespace and the new query
        /// name, then mirrors it into ReferencePath, the Session path and the label.
        /// </summary>
        protected void OnPropertyGridControlPropertyValueChanged(object sender, PropertyValueChangedEventArgs e) {

            if (e.Property.ComponentType == typeof(EntityQueryBuilder) && e.Property.Name == "Name") {
                EntityQueryBuilder query = (EntityQueryBuilder)this.PropertyGridControl.SelectedObject;
                EntityName name = (EntityName)this.TableName;
                this.ReferencePath = TableName = (string)name.Namespace + "/" + query.Name;
                this.NewQueryReferencePath = this.TableName;

                DataSourceNameLabel.Text = query.Name;
            }

            // For external tables the new DataSourceName must be one of the table's columns.
            // Otherwise an error is shown and the captured name is restored; on success the
            // column's schema is copied into the property.
            if (this.IsExternal && e.Property.Name == "DataSourceName") {
                EntityPropertyBuilder item = ((EntityPropertyBuilderDescriptor)this.PropertyGridControl.SelectedObject).Property;

                if (!ExternalFields.ContainsKey(item.DataSourceName.ToLower())) {

                    Host.GetService<IUIService>().ShowError("The field '" + item.DataSourceName + "' does not exist!");
                    item.DataSourceName = externalFieldName;
                }
                else {
                    this.UpdateExternalTableProperty(item);
                }

                externalFieldName = string.Empty;
            }

        }

        /// <summary>
        /// Binds rows of the nested list of properties that depend on an association. A key icon
        /// shows for primary keys, and for names listed in the association's comma-separated
        /// KeyMembers, matched exactly. For example, KeyMembers "DocValue" marks DocValue with the
        /// gray key and a primary key gets the yellow key.
        /// </summary>
        protected void OnItemsListViewItemDataBound(object sender, ListViewItemEventArgs e) {
            if (e.Item.ItemType == ListViewItemType.DataItem) {
                using (ListViewDataItem dataItem = e.Item as ListViewDataItem) {
                    EntityPropertyBuilder property = (EntityPropertyBuilder)dataItem.DataItem;
                    EntityAssociationBuilder association = Utils.GetAssociationProperty(property);
                    TextBox nameTextBox = e.Item.FindControl("ItemNameTextBox") as TextBox;
                    Image keyIcon = e.Item.FindControl("keyIcon") as Image;
                    DropDownList typeDropDownList = e.Item.FindControl("ItemTypeDropDownList") as DropDownList;
                    ImageButton selectImageButton = (ImageButton)e.Item.FindControl("ItemSelectImageButton");

                    nameTextBox.Text = property.Name;
                    nameTextBox.Attributes["onfocus"] = "SetSelectedRow(\"" + nameTextBox.Text + "\",\"" + selectImageButton.ClientID + "\")";

                    string[] combination = association.KeyMembers.Split(new char[] { ',' });
                    keyIcon.Style.Add("visibility", property.IsPrimaryKey || combination.Contains(property.Name) ? "visible" : "hidden");
                    string keyImage = "key_gray.png";
                    if (property.IsPrimaryKey)
                        keyImage = "key_yellow.png";
                    keyIcon.ImageUrl = "~/Web/UI/Extensions/Resources/Images/DataModel/" + keyImage;

                    typeDropDownList.DataSource = this.EntityTypeKindValues;
                    typeDropDownList.DataTextField = "Value";
                    typeDropDownList.DataValueField = "Key";
                    typeDropDownList.DataBind();

                    SelectTypeKind(typeDropDownList, property.TypeKind);

                    // Rows other than the selected one are read-only. Clicking their disabled
                    // drop-down selects that row on the client instead.
                    if (String.IsNullOrEmpty(LastSelectedKey) || !LastSelectedKey.Equals(property.Name, StringComparison.OrdinalIgnoreCase)) {
                        typeDropDownList.Enabled = false;
                        typeDropDownList.Attributes["onclick"] = "SetSelectedRow(\"" + nameTextBox.Text + "\",\"" + selectImageButton.ClientID + "\")";
                        nameTextBox.ReadOnly = true;
                    }
                    if (this.LastSelectedKey == nameTextBox.Text) {
                        ScriptManager.GetCurrent(this.Page).SetFocus(nameTextBox.ClientID);
                        ((HtmlTableRow)e.Item.FindControl("ListItemRow")).Attributes.Add("class", "lwSelectedRow");
                        selectImageButton.ImageUrl = selectImageButton.ImageUrl.Replace("arrowEmpty.png", "arrowBlack.png");
                    }
                }

            }
        }

        /// <summary>
        /// Binds one top-level row. In basic mode, system properties are hidden. Properties use
        /// RegularRow; associations use ListRow plus ListItemsRow, which holds their dependent
        /// properties.
        /// </summary>
        protected void OnDataSourceFieldsListViewItemDataBound(object sender, ListViewItemEventArgs e) {
            if (e.Item.ItemType == ListViewItemType.DataItem) {
                using (ListViewDataItem dataItem = e.Item as ListViewDataItem) {
                    if (!this.UseAdvancedMode) {
                        if ((dataItem.DataItem is EntityPropertyBuilder) && ((EntityPropertyBuilder)dataItem.DataItem).IsSystem) {
                            dataItem.Visible = false;
                            return;
                        }
                    }

                    TextBox nameTextBox = e.Item.FindControl<TextBox>("NameTextBox");
                    DropDownList typeDropDownList = e.Item.FindControl<DropDownList>("TypeDropDownList");
                    Button addButton = e.Item.FindControl<Button>("AddDataSourceButton");
                    Image keyIcon = e.Item.FindControl<Image>("keyIcon");
                    ImageButton selectImageButton = null;

                    typeDropDownList.DataSource = this.EntityTypeKindValues;
                    typeDropDownList.DataTextField = "Value";
                    typeDropDownList.DataValueField = "Key";
                    typeDropDownList.DataBind();

                    HtmlTableRow regularRow = (HtmlTableRow)e.Item.FindControl("RegularRow");
                    HtmlTableRow listRow = (HtmlTableRow)e.Item.FindControl("ListRow");
                    HtmlTableRow listItemsRow = (HtmlTableRow)e.Item.FindControl("ListItemsRow");
                    regularRow.Visible = (EntityMemberBuilder)dataItem.DataItem is EntityPropertyBuilder;
                    listRow.Visible = listItemsRow.Visible = !regularRow.Visible;

                    EntityMemberBuilder rowView = (EntityMemberBuilder)dataItem.DataItem;

                    if (dataItem.DataItem is EntityPropertyBuilder) {
                        selectImageButton = (ImageButton)e.Item.FindControl("SelectImageButton");
                        keyIcon.Style.Add("visibility", ((EntityPropertyBuilder)rowView).IsPrimaryKey ? "visible" : "hidden");
                    }
                    else if (dataItem.DataItem is EntityAssociationBuilder) {
                        selectImageButton = (ImageButton)e.Item.FindControl("ListSelectImageButton");
                        nameTextBox = e.Item.FindControl<TextBox>("ListNameTextBox");

                        typeDropDownList.Enabled = false;
                        TextBox typeTextBox = e.Item.FindControl("TypeTextBox") as TextBox;
                        typeTextBox.Text = String.IsNullOrEmpty(((EntityAssociationBuilder)rowView).RelatedEntityQuery) ? Utils.GetEnumValueDescription(rowView.TypeKind) : ((EntityAssociationBuilder)rowView).RelatedEntityQuery;

                        // Attachment associations cannot open the wizard. Other associations get a
                        // client click that opens AssociationDataSourceWizard in an 800 by 610
                        // modal. The click passes the query, the member name and the hidden model
                        // field name so the wizard edits the same model.
                        if (rowView.TypeKind == EntityTypeKind.Attachment) {
                            addButton.Enabled = false;
                        }
                        else {
                            DataSourcesOptions dataSourcesOptions = new DataSourcesOptions(this, Request.Url.Query);
                            dataSourcesOptions.QueryName = this.EntityQuery.Name;
                            dataSourcesOptions.PropertyName = rowView.Name;
                            dataSourcesOptions.IsNew = false;
                            dataSourcesOptions.ClientValueControl = this.EntityModelClientName;
                            dataSourcesOptions.Width = new Unit(800);
                            dataSourcesOptions.Height = new Unit(610);
                            dataSourcesOptions.EntityModelClientName = this.EntityModelClientName;

                            dataSourcesOptions.Url = "~/Web/UI/Extensions/DataModel/AssociationDataSourceWizard.aspx";
                            dataSourcesOptions.CancelPostBack = false;
                            addButton.OnClientClick = ScriptManager.GetCurrent(this.Page).GetShowModalDialogReference(dataSourcesOptions);
                        }

                        // The nested list shows the properties that name this association in
                        // DependsOn.
                        ListView itemsListView = listItemsRow.FindControl("ItemsListView") as ListView;
                        itemsListView.DataSource = rowView.DeclaringType.Properties.Where(p => p.DependsOn == rowView.Name);
                        itemsListView.DataBind();
                    }

                    // The new name is compared with the row's data key in OnNameTextBoxTextChanged
                    // to decide what was renamed.
                    nameTextBox.TextChanged += new EventHandler(OnNameTextBoxTextChanged);
                    nameTextBox.Text = rowView.Name;
                    nameTextBox.Attributes["onfocus"] = "SetSelectedRow(\"" + nameTextBox.Text + "\",\"" + selectImageButton.ClientID + "\")";
                    SelectTypeKind(typeDropDownList, rowView.TypeKind);
                    // Keeps the new-field counter ahead of existing generated names. For example,
                    // with "Field7" present and a counter of 3, the counter becomes 8. A suffix
                    // that does not parse gives 0 and leaves the counter unchanged; Replace is
                    // case-sensitive, so "field7" also gives 0.
                    if (nameTextBox.Text.StartsWith(newFielsName, StringComparison.OrdinalIgnoreCase)) {
                        int n;
                        Int32.TryParse(nameTextBox.Text.Replace(newFielsName, ""), out n);
                        CurrentIndexNewField = n >= CurrentIndexNewField ? n + 1 : CurrentIndexNewField;
                    }
                    // Only the selected row is editable, is focused, and gets the highlighted
                    // style and arrow image.
                    if (LastSelectedKey.Equals(rowView.Name, StringComparison.OrdinalIgnoreCase)) {
                        ScriptManager.GetCurrent(this.Page).SetFocus(nameTextBox.ClientID);
                        typeDropDownList.Enabled = true;
                        nameTextBox.ReadOnly = false;
                        addButton.Enabled = true;
                        (regularRow.Visible ? regularRow : listRow).Attributes.Add("class", "lwSelectedRow");
                        selectImageButton.ImageUrl = selectImageButton.ImageUrl.Replace("arrowEmpty.png", "arrowBlack.png");
                    }
                    else {
                        typeDropDownList.Enabled = false;
                        typeDropDownList.Attributes["onclick"] = "SetSelectedRow(\"" + nameTextBox.Text + "\",\"" + selectImageButton.ClientID + "\")";
                        nameTextBox.ReadOnly = true;
                        addButton.Enabled = false;
                    }
                    // These member names and read-only mode lock the row and hide both delete
                    // buttons, overriding the selection state set above.
                    if (rowView.Name == "fldId" || rowView.Name == "fldIWfId" || rowView.Name == "fldIActId" || rowView.Name == "fldAIId" || this.IsReadOnly) {
                        typeDropDownList.Enabled = false;
                        nameTextBox.ReadOnly = true;
                        addButton.Enabled = false;
                        ((ImageButton)e.Item.FindControl("DeleteImageButton")).Visible = false;
                        ((ImageButton)e.Item.FindControl("ListDeleteImageButton")).Visible = false;
                    }
                    // On external tables the type always comes from the column schema, so it is
                    // never editable here.
                    if (this.IsExternal) {
                        typeDropDownList.Enabled = false;
                    }
                }

            }
        }

        /// <summary>
        /// Copies an external column's schema into the property and marks it persistent,
        /// non-generated and never synchronized. A String column with Size -1 becomes Text; for
        /// example, a String column of size 50 stays String with MaxLength 50. The property's
        /// DataSourceName must be a key of ExternalFields.
        /// </summary>
        private void UpdateExternalTableProperty(EntityPropertyBuilder property) {
            DbTableColumn newProp = this.ExternalFields[property.DataSourceName];
            EntityTypeKind kind = EntityTypeKindConverter.GetTypeKind(newProp.DbType);
            if (kind == EntityTypeKind.String && newProp.Size == -1)
                kind = EntityTypeKind.Text;

            property.IsGenerated = false;
            property.IsPrimaryKey = newProp.IsKey;
            property.Nullable = newProp.AllowDbNull;
            property.TypeKind = kind;
            property.IsSystem = false;
            property.DefaultValue = null;
            property.DisplayName = newProp.ColumnName;
            property.DataSourceExpression = null;
            property.DataSourceName = newProp.ColumnName;
            property.DataSourceType = null;
            property.IsPersistent = true;
            property.IsIdentity = newProp.IsAutoIncrement;
            property.MaxLength = newProp.Size;
            property.SyncMode = EntityPropertySyncMode.Never;
        }

        /// <summary>
        /// Renames a property or an association. The old name comes from the row's data key and the
        /// new one from the text box. Each of the three checks registers its own alert and stops
        /// the rename.
        /// </summary>
        protected void OnNameTextBoxTextChanged(object sender, EventArgs e) {
            EntityName tableName = (EntityName)this.TableName;
            TextBox nameTextBox = sender as TextBox;
            ListViewDataItem item = nameTextBox.NamingContainer as ListViewDataItem;
            ListView items = item.NamingContainer as ListView;
            string oldName = items.DataKeys[item.DataItemIndex].Values[0].ToString();
            string newName = nameTextBox.Text;


            // Keeps the selection on the renamed member when it was the selected one.
            if (NameIsNotNullOrEmpty(newName) && NameIsValidSymbol(newName) && NameIsNotExists(newName, oldName)) {
                if (LastSelectedKey == oldName)
                    LastSelectedKey = newName;
                EntityPropertyBuilder property = this.EntityType.GetProperty(oldName);
                if (property != null) {
                    // References from the owning association are updated case-insensitively. For
                    // example, KeyMembers "DocValue,B" with DocValue renamed to X becomes "X,B".
                    if (!String.IsNullOrEmpty(property.DependsOn)) {
                        EntityAssociationBuilder assoc = this.entityType.GetAssociation(property.DependsOn);
                        if (assoc != null) {
                            if (!String.IsNullOrEmpty(assoc.DisplayMember) && assoc.DisplayMember.Equals(oldName,StringComparison.OrdinalIgnoreCase))
                                assoc.DisplayMember = newName;
                            if (!String.IsNullOrEmpty(assoc.KeyMembers)) {
                                
                                var combination=assoc.KeyMembers.Split(new char[] { ',' }).ToList();
                                assoc.KeyMembers = String.Join(",", combination.Select(k => k.Equals(oldName, StringComparison.OrdinalIgnoreCase) ? newName : k).ToArray());
                                
                            }
                        }
                    }

                    // The property is removed and defined again under the new name with the same
                    // attribute so it is found by the new name, and its position is kept. On
                    // external tables, if the redefined property's DataSourceName differs from the
                    // one captured before the rename, its schema is refreshed from that column.
                    string oldDsName = property.DataSourceName;
                    property.Name = newName;
                    int position = property.Position;

                    this.EntityType.RemoveProperty(oldName);
                    EntityPropertyBuilder newProperty = this.EntityType.DefineProperty(newName, property.Attribute);
                    newProperty.Position = position;
                    if (this.IsExternal && !oldDsName.Equals(newProperty.DataSourceName, StringComparison.OrdinalIgnoreCase)) {
                        UpdateExternalTableProperty(newProperty);
                    }

                }
                else {
                    // Renaming an association first points its dependent properties at the new
                    // name, then defines it again at the same position.
                    EntityAssociationBuilder association = this.entityType.GetAssociation(oldName);
                    if (association != null) {
                        foreach (EntityPropertyBuilder depends in Utils.GetDependsProperties(association)) {
                            depends.DependsOn = newName;
                        }
                        association.Name = newName;
                        int position = association.Position;
                        this.EntityType.RemoveAssociation(oldName);
                        EntityAssociationBuilder newAssociation = this.EntityType.DefineAssociation(newName, association.IsMany, association.Attribute);
                        newAssociation.Position = position;
                    }
                }

            }

        }

        /// <summary>
        /// Generates the next field name with a post-increment: a counter of 3 produces "Field3"
        /// and stores 4. The field is a nullable, persistent string.
        /// </summary>
        protected void OnAddNewFieldLinkButtonClick(object sender, EventArgs e) {
            EntityTypeBuilder entityType = this.EntityType;

            EntityPropertyBuilder property = entityType.DefineProperty(newFielsName + this.CurrentIndexNewField++, new EntityPropertyAttribute {
                Nullable = true,
                IsPersistent = true,
                TypeKind = EntityTypeKind.String
            });
            // On external tables the column starts empty, and the user picks it through
            // DataSourceName in the grid.
            if (this.IsExternal) {
                property.DataSourceName = String.Empty;
            }
            this.LastSelectedKey = property.Name;
            this.selectNewField = true;
        }

        /// <summary>
        /// Chooses what the grid shows. LastSelectedKey is used first, then the list's selected
        /// key. A member found by that key is shown through
        /// EntityMemberBuilderTypeDescriptionProvider with the component's WorkflowElement context.
        /// Otherwise the query is shown through LookupQueryPropertyDescriptor. With no TableName
        /// the grid is left as it was.
        /// </summary>
        protected void OnRetrieveSelectedObject(object sender, EventArgs e) {
            object selected = null;
            if (!String.IsNullOrEmpty(this.TableName)) {
                string key = this.LastSelectedKey;
                if (String.IsNullOrEmpty(key) && this.DataSourceFieldsListView.SelectedDataKey != null)
                    key =  this.DataSourceFieldsListView.SelectedDataKey.Value.ToString();

                if (!String.IsNullOrEmpty(key)) {
                    selected = this.EntityType.GetProperty(key);
                    if (selected == null)
                        selected = this.EntityType.GetAssociation(key);
                }

                if (selected != null) {
                    this.PropertyGridControl.CustomTypeDescriptor = null;
                    WorkflowElement element = (WorkflowElement)base.Component;
                    this.PropertyGridControl.SelectedObject = new EntityMemberBuilderTypeDescriptionProvider(this.EditableDataModel, this.EntityQuery, element.Context).GetTypeDescriptor(selected);
                    this.PropertyGridControl.PropertySort = PropertyGridSort.CategorizedAlphabetical;
                }
                else {
                    selected = this.EntityQuery;
                    this.PropertyGridControl.SelectedObject = selected;
                    TypeDescriptionProvider provider = TypeDescriptor.GetProvider(selected);
                    this.PropertyGridControl.CustomTypeDescriptor = new LookupQueryPropertyDescriptor(typeof(EntityQueryBuilder), provider.GetTypeDescriptor(selected));
                    this.PropertyGridControl.PropertySort = PropertyGridSort.Categorized;
                }
            }
        }

        /// <summary>
        /// Clicking the table name selects the query itself in the grid.
        /// </summary>
        protected void OnDataSourceNameLabelClick(object sender, EventArgs e) {
            DataSourceFieldsListView.SelectedIndex = -1;
            LastSelectedKey = string.Empty;
        }

        /// <summary>
        /// Handles a type change for the row's property, parsing the drop-down value
        /// case-insensitively.
        /// </summary>
        protected void OnTypeDropDownListSelectedIndexChanged(object sender, EventArgs e) {
            DropDownList tkdropdown = sender as DropDownList;
            ListViewDataItem item = tkdropdown.NamingContainer as ListViewDataItem;
            string oldName = DataSourceFieldsListView.DataKeys[item.DataItemIndex].Values[0].ToString();
            EntityPropertyBuilder property = this.EntityType.GetProperty(oldName);
            EntityTypeKind newTypeKind = (EntityTypeKind)Enum.Parse(typeof(EntityTypeKind), tkdropdown.SelectedValue, true);

            // An attachment turns the property into an association of the same name and position.
            // The import is added only once. The association gets two dependent properties, a
            // String Text and a Guid Value; for example, "Doc" becomes association Doc with
            // DocText and DocValue.
            if (newTypeKind == EntityTypeKind.Attachment) {
                int pos = property.Position;
                this.entityType.RemoveProperty(oldName);
                if (this.EntityModel.GetImport("sys.internal:Attachments") == null) {
                    this.EntityModel.DefineImport("sys.internal:Attachments");
                }
                var attachmentAssociation = this.EntityType.DefineAssociation(oldName, false);
                attachmentAssociation.TypeKind = EntityTypeKind.Attachment;
                attachmentAssociation.DisplayMember = oldName + "Text";
                attachmentAssociation.KeyMembers = oldName + "Value";
                attachmentAssociation.RelatedEntityQuery = "sys.internal:Attachments/Attachments";
                attachmentAssociation.RelatedKeyMembers = "Id";
                attachmentAssociation.RelatedDisplayMember = "FileName";
                attachmentAssociation.IsForeignKey = true;
                attachmentAssociation.Position = pos;

                var textProperty = this.entityType.DefineProperty(oldName + "Text");
                textProperty.TypeKind = EntityTypeKind.String;
                textProperty.Nullable = true;
                textProperty.DependsOn = oldName;

                var valueProperty = this.entityType.DefineProperty(oldName + "Value");
                valueProperty.TypeKind = EntityTypeKind.Guid;
                valueProperty.Nullable = true;
                valueProperty.DependsOn = oldName;

            }
            else if (newTypeKind == EntityTypeKind.Url) {
                int pos = property.Position;
                this.entityType.RemoveProperty(oldName);
                var ass = this.EntityType.DefineAssociation(oldName, false);
                ass.TypeKind = EntityTypeKind.Url;
                ass.IsForeignKey = true;
                ass.Position = pos;
            }
            else
                property.TypeKind = newTypeKind;
            
        }

        /// <summary>
        /// In basic mode, only properties whose BasicUIBrowsable attribute allows them stay in the
        /// grid. The loop runs backwards so RemoveAt does not shift indices still to be visited.
        /// </summary>
        protected void OnPropertyGridControlFilterProperties(object sender, PropertyGridFilterEventArgs e) {
            if (!this.UseAdvancedMode) {
                for (int i = e.Properties.Count - 1; i >= 0; i--) {
                    if (!((BasicUIBrowsableAttribute)e.Properties[i].Attributes[typeof(BasicUIBrowsableAttribute)]).Browsable) {
                        e.Properties.RemoveAt(i);
                    }
                }

            }
        }

        protected void OnAddDataSourceButtonClick(object sender, EventArgs e) {

        }

        /// <summary>
        /// The mode is stored in the designer options, not in ViewState, so it is read from there
        /// on the following requests.
        /// </summary>
        protected void OnSwitchModeLinkButtonClick(object sender, EventArgs e) {
            this.UseAdvancedMode = !this.UseAdvancedMode;
        }

        #endregion Event Handlers

        #region State Management

        /// <summary>
        /// Reads the model posted back in the hidden field; a missing or empty value leaves the
        /// model unset.
        /// </summary>
        protected void LoadDataModel() {
            string dataModelState = this.Page.Request.Form[this.EntityModelClientName];

            this.LoadStateFromString(dataModelState);
        }

        /// <summary>
        /// Registers a startup script that creates the hidden input if it is absent and sets it to
        /// the JS-escaped serialized model, so the next postback carries the model back to
        /// LoadDataModel. ScriptManager is used when present so partial postbacks also receive the
        /// script.
        /// </summary>
        protected void SaveDataModel() {
            string dataModelState = this.DataModelString;
            string script = @"if ($(""#" + this.EntityModelClientName + @""").length == 0) {
    $(""form"").append(""<input type='hidden' name='" + this.EntityModelClientName + @"' id='" + this.EntityModelClientName + @"' />"");
}
$(""#" + this.EntityModelClientName + @""").val(" + SelleZo.Sequence.Web.Utility.JsUtil.EncloseJsValueString(dataModelState) + @");
";

            if (ScriptManager.GetCurrent(this.Page) != null)
                ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "EditableDataModelStateScript", script, true);
            else
                this.Page.ClientScript.RegisterStartupScript(typeof(Page), "EditableDataModelStateScript", script, true);
        }

		/// <summary>
		/// Expects the eight-element array built by SaveViewState, in the same order. Restoring
		/// QueryName also writes it back into Session.
		/// </summary>
		protected override void LoadViewState(object savedState)
		{
			object[] viewState = (object[])savedState;
			
			base.LoadViewState(viewState[0]);
			this.CurrentIndexNewField = (int)viewState[1];
			this.ReferencePath = (string)viewState[2];
			this.TableName = (string)viewState[3];
			this.QueryName = (string)viewState[4];
			this.IsNew = (bool)viewState[5];
			this.IsReadOnly = (bool)viewState[6];
			this.IsExternal = (bool)viewState[7];
		}

		/// <summary>
		/// SaveDataModel runs first, so every response carries the model as it stands after
		/// PreRender. The array order here must match LoadViewState.
		/// </summary>
		protected override object SaveViewState()
		{
			SaveDataModel();
			return new object[]
			{ 
				base.SaveViewState(), 
				this.CurrentIndexNewField,
				this.ReferencePath,
				this.TableName,
				this.QueryName,
				this.IsNew,
				this.IsReadOnly,
				this.IsExternal
			};
		}
        #endregion State Management

        #region Helper methods

        /// <summary>
        /// A null or empty state leaves the current model unchanged.
        /// </summary>
        private void LoadStateFromString(string state) {
            if (state != null && state.Length > 0) {
                this.editableDataModel = Utils.DataModelDeserializer(state);
            }
        }

        /// <summary>
        /// Yields the top-level members: every association and each property that does not depend
        /// on one. Dependent properties appear only in their association's nested list.
        /// </summary>
        private IEnumerable<EntityMemberBuilder> GetMembers(EntityTypeBuilder entityType) {
            foreach (EntityMemberBuilder item in entityType.Members) {
                if (item is EntityAssociationBuilder) {
                    yield return item;
                }
                else if (item is EntityPropertyBuilder && string.IsNullOrEmpty(((EntityPropertyBuilder)item).DependsOn)) {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Check that name of property doesnt existing
        /// </summary>
        protected void CheckPropertyName(object source, ServerValidateEventArgs args) {
            args.IsValid = true;
            string newName = args.Value;
            CustomValidator cv = (CustomValidator)source;
            ListViewDataItem item = cv.NamingContainer as ListViewDataItem;
            ListView items = item.NamingContainer as ListView;
            string oldName = items.DataKeys[item.DataItemIndex].Values[0].ToString();
            EntityType.GetProperty(newName);
            if (String.Compare(newName, oldName, true) != 0 && (this.EntityType.GetProperty(newName) != null)) {
                args.IsValid = false;
                ScriptManager.RegisterStartupScript(this, GetType(), "CheckPropertyNameFailed", "alert(\"- " + cv.ErrorMessage + "\")", true);
            }
        }

        /// <summary>
        /// Check that name of property doesnt have wrong symblols
        /// </summary>
        protected void CheckPropertyNameSymbols(object source, ServerValidateEventArgs args) {
            args.IsValid = true;
            string newName = args.Value;
            CustomValidator cv = (CustomValidator)source;
            Regex regEx = new Regex("^[\\d|\\w]+$");
            if (!regEx.IsMatch(newName)) {
                args.IsValid = false;
                ScriptManager.RegisterStartupScript(this, GetType(), "CheckPropertyNameSymbolsFailed", "alert(\"- " + cv.ErrorMessage + "\")", true);
            }
        }
        /// <summary>
        /// Each check below registers its alert under a fixed key and returns false to stop the
        /// rename.
        /// </summary>
        protected bool NameIsNotNullOrEmpty(string newName) {
            if (String.IsNullOrEmpty(newName)) {
                ScriptManager.RegisterStartupScript(this, GetType(), "CheckPropertyNameFailed", "alert(\"- Name is a required field.\")", true);
                return false;
            }
            return true;
        }
        protected bool NameIsValidSymbol(string propertyName) {
            Regex regEx = new Regex("^[\\d|\\w]+$");
            if (!regEx.IsMatch(propertyName)) {
                ScriptManager.RegisterStartupScript(this, GetType(), "CheckPropertyNameSymbolsFailed", "alert(\"- A name of a property can contain only letters and digits.\")", true);
                return false;
            }
            return true;
        }
        /// <summary>
        /// A name that differs from the old one only by letter case is allowed. Any other collision
        /// with a property or an association is rejected.
        /// </summary>
        protected bool NameIsNotExists(string newName, string oldName) {
            if (String.Compare(newName, oldName, true) != 0) {
                if (this.EntityType.GetProperty(newName) != null || this.EntityType.GetAssociation(newName) != null) {
                    ScriptManager.RegisterStartupScript(this, GetType(), "CheckPropertyNameFailed", "alert(\"- A property with this name already exists.\")", true);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// When nothing is selected, LastSelectedKey keeps its previous value.
        /// </summary>
        private void SelectListItem(ListView list, int index) {
            list.SelectedIndex = index;
            if (list.SelectedDataKey != null)
                this.LastSelectedKey = list.SelectedDataKey.Value.ToString();
        }

        /// <summary>
        /// If the kind is missing from the list, it is added and selected, provided it is a defined
        /// enum value and Utils.GetBrowsableValue allows it. This happens, for example, for kinds
        /// filtered out of EntityTypeKindValues. Otherwise the drop-down keeps its default
        /// selection.
        /// </summary>
        private void SelectTypeKind(DropDownList typeDropDownList, EntityTypeKind typeKind) {
            if (!typeDropDownList.TrySetSelectedValue(typeKind.ToString())) {
                if (Enum.IsDefined(typeof(EntityTypeKind), typeKind)) {
                    if (Utils.GetBrowsableValue(typeKind)) {
                        ListItem item = new ListItem(Utils.GetEnumValueDescription(typeKind), typeKind.ToString());
                        item.Selected = true;
                        typeDropDownList.Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Maps each kind name to its description for the current mode, leaving out Object and
        /// Attachment.
        /// </summary>
        private Dictionary<string, string> GetEntityTypeKindValues() {
            return Enum.GetValues(typeof(EntityTypeKind)).OfType<EntityTypeKind>()
                                              .Where(f => Utils.GetBrowsableValue(f, this.UseAdvancedMode) && f != EntityTypeKind.Object && f != EntityTypeKind.Attachment)
                                              .ToDictionary(f => f.ToString(), t => Utils.GetEnumValueDescription(t));
        }

        /// <summary>
        /// Binds the list only once the factory exists, with members ordered by Position.
        /// </summary>
        private void BindData() {
            if (this.EntityModelFactory != null) {
                this.DataSourceFieldsListView.DataSource = this.GetMembers(this.EntityType).OrderBy(m => m.Position);
                this.DataSourceFieldsListView.DataBind();
            }
        }

        /// <summary>
        /// Reads columns from the stored model for the table's namespace, not from the editable
        /// copy. Only a DbTableDataSourceDefinition yields columns; any other source leaves an
        /// empty dictionary. Any exception, including a duplicate column name under the
        /// case-insensitive comparer, is shown through IUIService and leaves what was filled so
        /// far.
        /// </summary>
        private void FillExternalFields() {
            try {
                if (!String.IsNullOrEmpty(this.TableName)) {
                    EntityName tableName = new EntityName(this.TableName);
                    EntityDataModel edm = this.EntityDataModelService.GetDataModel(tableName.Namespace);
                    EntityQueryBuilder query = edm.EntityModelFactory.CreateBuilder().Container.GetQuery(tableName.LocalName);
                    this.ExternalFields = new Dictionary<string, DbTableColumn>(StringComparer.OrdinalIgnoreCase);
                    DbTableDataSourceDefinition ds = edm.GetDataSource(query.DataSource) as DbTableDataSourceDefinition;
                    if (ds != null) {
                        foreach (DbTableColumn item in ds.TableSchema.Columns) {
                            this.ExternalFields.Add(item.ColumnName, item);
                        }
                    }
                }

            }
            catch (Exception ex) {
                Host.GetService<IUIService>().ShowError(ex.Message);
            }
        }
		
		/// <summary>
		/// Does nothing when read-only. External and existing user tables are re-serialized and
		/// sent to the matching update call. A new table first renames the skeleton's data source,
		/// entity and element type to the table's local name.
		/// </summary>
		public void Save() {
            IEntityDataModelService esm = WorkflowRuntime.Engine.GetService<IEntityDataModelService>();

            if (!this.IsReadOnly) {

                EntityName tableName = (EntityName)this.TableName;
                EntityNamespace ns = tableName.Namespace;
                if (!this.IsExternal) {
                    if (this.IsNew) {
                        EntityContainerBuilder container = this.EntityModelFactory.Builder.Container;
                        EntityQueryBuilder query = container.GetQuery(tableName.LocalName);
                        EntityDataSourceBuilder ds = container.GetDataSource(query.DataSource);
                        EntityTypeBuilder entityBuilder = container.GetEntity(query.ElementType);

                        ds.Name = tableName.LocalName;
                        ds.TypeKind = EntityDataSourceTypeKind.Table;

                        entityBuilder.DataSource = tableName.LocalName;
                        entityBuilder.Name = tableName.LocalName;

                        query.DataSource = tableName.LocalName;
                        query.ElementType = tableName.LocalName;

                        // The new definition uses the first primary key property as its key field,
                        // or "" when there is none, together with a new Guid and the default
                        // connection.
                        var primaryKey = entityBuilder.Properties.FirstOrDefault(p => p.IsPrimaryKey);

                        LinqDataSourceDefinition newDs = new LinqDataSourceDefinition(Guid.NewGuid());
                        newDs.Name = query.Name;
                        newDs.TableName = ns.Container;
                        newDs.SchemaName = "dbo";
                        newDs.KeyFields = new[] { primaryKey != null ? primaryKey.Name : "" };
                        newDs.UseDefaultConnection = true; ;
                        newDs.TableType = LinqDataSourceDefinitionType.Table;

                        this.EditableDataModel.DataSources.Add(newDs);

                        StringBuilder sb = new StringBuilder();
                        using (XmlWriter writer = XmlWriter.Create(sb)) {
                            this.EntityModelFactory.WriteTo(writer);
                        }

                        this.EditableDataModel.EntityModelFragment = sb.ToString();

                        esm.AddUserDataModel(this.EditableDataModel);
                    }
                    else {
                        StringBuilder sb = new StringBuilder();
                        using (XmlWriter writer = XmlWriter.Create(sb)) {
                            this.EntityModelFactory.WriteTo(writer);
                        }

                        this.EditableDataModel.EntityModelFragment = sb.ToString();

                        esm.UpdateUserDataModel(this.EditableDataModel);
                    }
                }
                else {

                    StringBuilder sb = new StringBuilder();
                    using (XmlWriter writer = XmlWriter.Create(sb)) {
                        this.EntityModelFactory.WriteTo(writer);
                    }

                    this.EditableDataModel.EntityModelFragment = sb.ToString();

                    esm.UpdateExternalDataModel(this.EditableDataModel);
                }
            }
		}

        public override void SaveTo(object component) {
        }

        #endregion

        #region IEntityModelClient Members

        /// <summary>
        /// Forwards to the virtual property, so an override changes both the field name used here
        /// and the one seen by clients.
        /// </summary>
        string IEntityModelClient.EntityModelClientName {
            get {
                return this.EntityModelClientName;
            }
        }

        #endregion IEntityModelClient Members

        #endregion Methods

    }

}
