/*
 * Lets a user project a service method's return value onto the properties of an entity type, which
 * is looked up in the entity model through the query named by QueryName.
 * EnsureDataSourceElementType builds a design-time runtime from the bound method's return
 * parameter and the wizard's binding editor. It then narrows the result by DataSource, which is a
 * member name or a braced expression, and unwraps enumerables. PopulateMembers lists that element
 * type's members, and DefineProjectedField resolves each chosen value's type by reflection or by
 * parsing before storing it on a property. Model lookups, workflow, activity and element type are
 * cached in fields for one request, while QueryName and InvalidateEntity persist in view state.
 * The host page must be a ServiceDataSourceEditorWizard, and RetrieveRuntime subscribers supply
 * the runtime arguments used for every design-time parse.
 */
namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Reflection;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Linq.Expressions;
    using System.Linq;

    using SelleZo.Sequence;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Expressions.Compilation;
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Data.Modeling.Design;
    using SelleZo.Sequence.Data.Modeling.Emit;
    using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence.Dynamic;
    using SelleZo.Sequence.Dynamic.Data;
    using SelleZo.Sequence.Design.Web.UI.Dynamic;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web.UI.Expressions;
    using SelleZo.Sequence.Design.Web.Extensions;

    /// <summary>
    /// Passes itself as the controller of every expression dialog it configures, in OnPreRender and
    /// in each grid row.
    /// </summary>
    public class ServiceDataSourceEditor : ComponentDesignerView<object>, IWorkflowExpressionWizardOptionsController
    {
        #region Fields
        /// <summary>
        /// Base name for fields added from free-form expressions; GetValidName appends 1, 2 and so
        /// on while the name is taken.
        /// </summary>
        private const string newFieldName = "Field";
        /// <summary>
        /// Filled lazily by EntityQuery and kept only for the current request, so it is looked up
        /// again on each postback.
        /// </summary>
        private EntityQueryBuilder entityQuery;
        /// <summary>
        /// Filled lazily by EntityType from the query's ElementType, and kept only for the current
        /// request.
        /// </summary>
        private EntityTypeBuilder entityType;
        private Workflow workflow;
        private Activity activity;
        private RuntimeExpression runtime;
        /// <summary>
        /// Cached result of EnsureDataSourceElementType; OnShowInternalMembersButtonClick sets it
        /// to null to force a recomputation.
        /// </summary>
        private Type dataSourceElementType;

        protected TextBox DataSourceTextBox;
        protected CustomValidator InternalDataSourceValidator;
        protected Button ShowInternalDataSourceMembersButton;
        protected ListBox ResultMembersListBox;
        protected TextBox expressionTextBox;
        protected Button expressionButton;
        protected Button addExpressionButton;
        protected Button addFieldButton;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.GridView serviceProjectionGrid;
        #endregion

        #region Events

        /// <summary>
        /// Raised each time a design-time runtime context is built, so subscribers can fill in the
        /// runtime arguments for expression parsing.
        /// </summary>
        public event EventHandler<RetrieveExpressionArgumentsEventArgs> RetrieveRuntime;

        #endregion

        #region Props

        /// <summary>
        /// Its Reflector supplies the type names shown in the dialogs and the well-known types used
        /// when parsing expressions, so it must be set before PreRender.
        /// </summary>
        public IDynamicProxyFactory Factory
        {
            get;
            set;
        }

        /// <summary>
        /// With no binding, PopulateMembers lists nothing; EnsureDataSourceElementType reads its
        /// MethodInfo and so requires it.
        /// </summary>
        public MethodBinding MethodBinding
        {
            get;
            set;
        }

        public DesigntimeEntityModelFactory EntityModelFactory
        {
            get;
            set;
        }

        /// <summary>
        /// Kept in view state so the same query, and through it the same entity type, is edited
        /// across postbacks.
        /// </summary>
        public string QueryName
        {
            get { return ViewState.Get<string>("QueryName"); }
            set { ViewState.Set<string>("QueryName", value); }
        }

        /// <summary>
        /// Backed by DataSourceTextBox; EnsureChildControls lets callers read or set it before the
        /// child controls exist. A braced value is parsed as an expression, and anything else is
        /// treated as a member name.
        /// </summary>
        public string DataSource
        {
            get
            {
                EnsureChildControls();
                return DataSourceTextBox.Text;
            }
            set
            {
                EnsureChildControls();
                DataSourceTextBox.Text = value;
            }
        }

        private EntityModelBuilder EntityModel
        {
            get
            {
                if (this.EntityModelFactory == null)
                    return null;
                return this.EntityModelFactory.Builder;
            }
        }

        /// <summary>
        /// Resolved once per request from the model container by QueryName; stays null while no
        /// model factory is set.
        /// </summary>
        private EntityQueryBuilder EntityQuery
        {
            get
            {
                if (this.entityQuery == null && this.EntityModel != null)
                    this.entityQuery = this.EntityModel.Container.GetQuery(this.QueryName);
                return this.entityQuery;
            }
        }

        /// <summary>
        /// Needs both the query and the model; the entity is found by the query's ElementType.
        /// </summary>
        private EntityTypeBuilder EntityType
        {
            get
            {
                if (this.entityType == null && this.EntityQuery != null && this.EntityModel != null)
                    this.entityType = this.EntityModel.Container.GetEntity(this.EntityQuery.ElementType);
                return this.entityType;
            }
        }

        /// <summary>
        /// May stay null when neither the activity nor the page yields a workflow, in which case
        /// the lookup is retried on each access.
        /// </summary>
        private Workflow Workflow
        {
            get
            {
                this.EnsureWorkflow();
                return this.workflow;
            }
        }

        private Activity Activity
        {
            get
            {
                this.EnsureActivity();
                return this.activity;
            }
        }

        /// <summary>
        /// Set by Invalidate and consumed once by PopulateProjectionFields, which clears the
        /// entity's members on the next render.
        /// </summary>
        private bool InvalidateEntity
        {
            get { return this.ViewState.Get<bool>("InvalidateEntity", false); }
            set { this.ViewState.Set<bool>("InvalidateEntity", value); }
        }

        private RuntimeExpression Runtime
        {
            get
            {
                this.EnsureRuntimeExpression();
                return this.runtime;
            }
            set { runtime = value; }
        }

        private Type DataSourceElementType
        {
            get
            {
                this.EnsureDataSourceElementType();
                return this.dataSourceElementType;
            }
        }

        /// <summary>
        /// The cast throws unless the host page is a ServiceDataSourceEditorWizard, whose factory
        /// selector holds the chosen provider and factory.
        /// </summary>
        private String ProviderName
        {
            get
            {
                var page = (ServiceDataSourceEditorWizard)Page;
                return page.FactorySelector.SelectedProviderName;
            }
        }

        private String FactoryName
        {
            get
            {
                var page = (ServiceDataSourceEditorWizard)Page;
                return page.FactorySelector.SelectedFactoryName;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Handlers are attached on every request after the base creates the controls, so postback
        /// events from these controls are raised against them.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            this.ShowInternalDataSourceMembersButton.Click += OnShowInternalMembersButtonClick;
            this.serviceProjectionGrid.RowDataBound += OnServiceProjectionRowDataBound;
            this.addFieldButton.Click += OnAddFieldButtonClick;
            this.addExpressionButton.Click += OnAddExpressionButtonClick;
            this.serviceProjectionGrid.RowDeleting += OnProjectedFieldDeleting;
        }

        /// <summary>
        /// The grid is bound first, and its RowDataBound configures the per-row dialogs; the main
        /// expression dialog is configured afterwards.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.PopulateProjectionFields();

            // Computing DataSourceType evaluates DataSourceElementType, which can build the whole
            // design-time runtime if it is not yet cached.
            var options = new WorkflowExpressionWizardOptions(this, this.Workflow, this.Activity)
            {
                CancelPostBack = true,
                PageTitle = "Edit Expression Field",
                WizardTitle = "Edit Expression Field",
                ExpressionFormat = SqExpressionFormat.Object,
                SurroundWithBraces = true,
                ValidateOnClose = true,
                ValidateEmptyExpression = true,
                ClientValueControl = this.expressionTextBox.ClientID,
                ExpressionType = TypeCode.Object,
                DataSourceType = Factory.Reflector.GetTypeName(this.DataSourceElementType),
                DynamicProviderName = ProviderName,
                DynamicFactoryName = FactoryName,
            };
            // The modal dialog writes its result into expressionTextBox on the client;
            // OnAddExpressionButtonClick then reads that text on postback.
            this.expressionButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(options);

            // Add handler to automatically send arguments when the listbox selection is double clicked
            this.ResultMembersListBox.Attributes.Add("ondblclick", "addFieldButton.click();");
            // The double-click script refers to addFieldButton by name, so the button is
            // registered on the client here.
            this.RegisterControlOnClient(this.addFieldButton);
        }

        /// <summary>
        /// Empty text is ignored. Otherwise a unique name is derived from "Field": if "Field" and
        /// "Field1" exist, the new property is named "Field2".
        /// </summary>
        protected void OnAddExpressionButtonClick(Object sender, EventArgs e)
        {
            if (this.expressionTextBox.Text != string.Empty)
            {
                String name = this.GetValidName(this.EntityType, newFieldName);
                this.OnProjectedFieldAdded(name, this.expressionTextBox.Text);
            }
        }

        /// <summary>
        /// The selected member's value serves as both the field name and its source member. A
        /// member "Total" yields a property "Total" with DataSourceName "Total", or "Total1" if
        /// "Total" is already taken.
        /// </summary>
        protected void OnAddFieldButtonClick(Object sender, EventArgs e)
        {
            var item = this.ResultMembersListBox.SelectedItem;
            if (item != null)
            {
                String name = this.GetValidName(this.EntityType, item.Value);
                this.OnProjectedFieldAdded(name, item.Value);
            }
        }

        protected void OnProjectedFieldDeleting(Object sender, GridViewDeleteEventArgs e)
        {
            // The property key is read from the grid's DataKeys; the grid itself is rebound during
            // the next PreRender.
            this.EntityType.RemoveProperty(serviceProjectionGrid.DataKeys[e.RowIndex].Value.ToString());
        }

        /// <summary>
        /// Always defines a new property; edits to existing ones go through DefineProjectedField
        /// with isNew false.
        /// </summary>
        protected void OnProjectedFieldAdded(String name, String value)
        {
            this.DefineProjectedField(name, value, true);
        }

        /// <summary>
        /// Only data rows are filled in; header, footer and pager rows carry no
        /// EntityPropertyBuilder.
        /// </summary>
        protected void OnServiceProjectionRowDataBound(Object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                var nameTextBox = e.Row.FindControl<TextBox>("nameTextBox");
                var fieldTextBox = e.Row.FindControl<TextBox>("fieldTextBox");
                var isKeyCheckBox = e.Row.FindControl<CheckBox>("IsKeyCheckBox");
                var valueExpressionButton = e.Row.FindControl<Button>("fieldExpressionButton");

                // set current values
                var property = e.Row.DataItem as EntityPropertyBuilder;
                if (property != null)
                {
                    nameTextBox.Text = property.Name;
                    isKeyCheckBox.Checked = property.IsPrimaryKey;

                    // The source shown falls back from DataSourceExpression to DataSourceName to
                    // the property name. A property "Id" with neither source set shows "Id".
                    String expr = property.DataSourceExpression;
                    if (String.IsNullOrEmpty(expr))
                    {
                        expr = property.DataSourceName;
                    }

                    if (String.IsNullOrEmpty(expr))
                    {
                        expr = property.Name;
                    }

                    fieldTextBox.Text = expr;

                    // set up dialog options
                    var options = new WorkflowExpressionWizardOptions(this, this.Workflow, this.Activity)
                    {
                        CancelPostBack = true,
                        PageTitle = "Edit Projected Field",
                        WizardTitle = "Edit Projected Field",
                        ExpressionFormat = SqExpressionFormat.Object,
                        SurroundWithBraces = true,
                        ValidateOnClose = true,
                        ValidateEmptyExpression = true,
                        ClientValueControl = fieldTextBox.ClientID,
                        ExpressionType = TypeCode.Object,
                        DataSourceType = Factory.Reflector.GetTypeName(this.DataSourceElementType),
                        DynamicProviderName = ProviderName,
                        DynamicFactoryName = FactoryName,
                    };
                    // Each row's dialog writes into that row's fieldTextBox, so the edited text
                    // comes back through OnFieldValueChanged.
                    valueExpressionButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(options);
                }
            }
        }

        /// <summary>
        /// Runs three row validators in order: required, name characters, then type resolution. The
        /// first failure is shown and stops the update.
        /// </summary>
        protected void OnFieldValueChanged(Object sender, EventArgs e)
        {
            TextBox valueTextBox = (TextBox)sender;
            var row = valueTextBox.NamingContainer as GridViewRow;
            var requiredValidator = row.FindControl<RequiredFieldValidator>("ValueRequiredValidator");
            var valueValidator = row.FindControl<CustomValidator>("ValueValidValidator");
            var specialCharacterValidator = row.FindControl<CustomValidator>("NameSpecialCharacterValidator");

            // validate current value
            requiredValidator.Validate();
            if (!requiredValidator.IsValid)
            {
                this.GetService<IUIService>().ShowError(requiredValidator.ErrorMessage);
                return;
            }
            specialCharacterValidator.Validate();
            if (!specialCharacterValidator.IsValid)
            {
                this.GetService<IUIService>().ShowError(specialCharacterValidator.ErrorMessage);
                return;
            }
            valueValidator.Validate();
            if (!valueValidator.IsValid)
            {
                this.GetService<IUIService>().ShowError(valueValidator.ErrorMessage);
                return;
            }

            // update value
            String name = this.serviceProjectionGrid.DataKeys[row.DataItemIndex].Value.ToString();
            // The property is found by the row's data key, not by the text, so changing the text
            // updates the same property.
            String value = valueTextBox.Text;
            // isNew is false, so a key that no longer matches a property leaves the entity
            // unchanged.
            this.DefineProjectedField(name, value, false);
        }

        protected void OnFieldNameChanged(Object sender, EventArgs e)
        {
            // Validates the whole page, including the uniqueness and character checks on the new
            // name, before any rename is attempted.
            Page.Validate();
            if (!Page.IsValid)
            {
                return;
            }

            TextBox nameTextBox = (TextBox)sender;
            var row = nameTextBox.NamingContainer as GridViewRow;
            String name = this.serviceProjectionGrid.DataKeys[row.DataItemIndex].Value.ToString();
            String value = nameTextBox.Text;

            var property = this.EntityType.GetProperty(name);
            if (property != null)
            {
                // A rename removes and redefines the property. Restoring the saved Position keeps
                // the field at its place in the grid.
                Int32 position = property.Position;
                this.EntityType.RemoveProperty(name);
                // The new property is defined from the old one's Attribute, so only the name
                // changes.
                property = this.EntityType.DefineProperty(value, property.Attribute);
                property.Position = position;
            }
        }

        protected void OnIsKeyChangedCheckedChanged(Object sender, EventArgs e)
        {
            CheckBox isKeyCheckBox = (CheckBox)sender;
            var row = isKeyCheckBox.NamingContainer as GridViewRow;
            String name = this.serviceProjectionGrid.DataKeys[row.DataItemIndex].Value.ToString();

            var property = this.EntityType.GetProperty(name);
            if (property != null)
            {
                // A missing property is skipped, so a stale row key changes nothing.
                property.IsPrimaryKey = isKeyCheckBox.Checked;
            }
        }

        protected void OnShowInternalMembersButtonClick(Object sender, EventArgs e)
        {
            // The member list is only rebuilt when the page validated, which includes
            // OnInternalDataSourceServerValidate.
            if (this.Page.IsValid)
            {
                // Clearing the cache makes the next read recompute the element type from the
                // current DataSource text.
                this.dataSourceElementType = null;
                this.PopulateMembers();
            }
        }

        /// <summary>
        /// Fails only when the name differs from the row's old name, ignoring case, and a property
        /// with that name already exists. Renaming "Name" to "NAME" therefore passes the
        /// comparison.
        /// </summary>
        protected void OnUniqueFieldNameServerValidate(Object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;

            var value = args.Value;
            var validator = source as CustomValidator;
            var row = validator.NamingContainer as GridViewRow;
            String oldValue = this.serviceProjectionGrid.DataKeys[row.DataItemIndex].Values[0].ToString();

            var prop = this.EntityType.GetProperty(value);

            if (string.Compare(value, oldValue, true) != 0 && prop != null)
            {
                args.IsValid = false;
            }
        }

        /// <summary>
        /// Validates special characters (allows only alpha numeric values)
        /// </summary>
        protected void OnSpecialCharacterValidator(Object source, ServerValidateEventArgs args)
        {
            // The pattern requires one or more word characters, which include letters, digits and
            // underscore. "Order_1" passes, while "Order-1" and an empty value fail.
            args.IsValid = true;

            var value = args.Value;
            System.Text.RegularExpressions.Regex alphaNumericCheck = new System.Text.RegularExpressions.Regex(@"^[\d\w]+$");
            if (!alphaNumericCheck.IsMatch(value))
            {
                args.IsValid = false;
                return;
            }
        }

        /// <summary>
        /// Validity comes from resolving the value's type; on failure, the validator's message is
        /// replaced with the resolution error.
        /// </summary>
        protected void OnValueValidServerValidate(Object source, ServerValidateEventArgs args)
        {
            Type type;
            EntityTypeKind typeKind;
            string err;

            args.IsValid = this.TryGetEntityPropertyType(args.Value, out type, out typeKind, out err);
            if (!args.IsValid)
            {
                ((CustomValidator)source).ErrorMessage = err;
            }
        }

        /// <summary>
        /// Public properties and fields are merged in a set, so each appears once, and sorted by
        /// name. Indexed properties are skipped because they cannot be read by name alone.
        /// </summary>
        public void PopulateMembers()
        {
            EnsureChildControls();
            ListBox memberList = this.ResultMembersListBox;

            memberList.Items.Clear();
            try
            {
                if (MethodBinding != null)
                {
                    Type dsType = this.DataSourceElementType;

                    // Primitive element types are listed with no members.
                    if (!dsType.IsPrimitiveType())
                    {
                        var members = new HashSet<MemberInfo>();
                        members.UnionWith(dsType.GetProperties());
                        members.UnionWith(dsType.GetFields());

                        foreach (MemberInfo info in members.OrderBy(m => m.Name))
                        {
                            var propertyInfo = info as PropertyInfo;
                            if (propertyInfo == null || propertyInfo.GetIndexParameters().Length == 0)
                            {
                                memberList.Items.Add(info.Name);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure, including a missing binding, is shown to the user and leaves the
                // list with whatever was added before it.
                this.GetService<IUIService>().ShowError(exc);
            }
        }

        /// <summary>
        /// The entity members are cleared on the next render, and emptying DataSource makes the
        /// element type fall back to the method's return element.
        /// </summary>
        public void Invalidate()
        {
            this.InvalidateEntity = true;
            this.DataSource = String.Empty;
        }

        /// <summary>
        /// A new field is defined under the given name; an existing one is looked up and skipped if
        /// absent. A braced value sets DataSourceExpression and clears DataSourceName, and any
        /// other value does the reverse, so only one source is set.
        /// </summary>
        private void DefineProjectedField(String name, String value, Boolean isNew)
        {
            // The value is trimmed, so "  {a}  " is still recognized as an expression by
            // IsExpression.
            value = value.Trim();

            String errorMessage;
            Type fieldType;
            EntityTypeKind fieldTypeKind;

            if (this.TryGetEntityPropertyType(value, out fieldType, out fieldTypeKind, out errorMessage))
            {
                EntityPropertyBuilder projectedProperty = null;
                if (isNew)
                {
                    projectedProperty = this.EntityType.DefineProperty(name);
                    projectedProperty.Name = name;
                    projectedProperty.DisplayName = name;
                }
                else
                {
                    projectedProperty = this.EntityType.GetProperty(name);
                }

                if (projectedProperty != null)
                {
                    projectedProperty.TypeKind = fieldTypeKind;
                    // Nullability follows the resolved type, e.g. a member of type int? marks the
                    // property nullable.
                    projectedProperty.Nullable = fieldType.IsNullableType();

                    if (IsExpression(value))
                    {

                        projectedProperty.DataSourceName = null;
                        projectedProperty.DataSourceExpression = value;

                    }
                    else
                    {
                        projectedProperty.DataSourceExpression = null;
                        projectedProperty.DataSourceName = value;

                    }
                }
            }
            else
            {
                if (isNew)
                {
                    this.GetService<IUIService>().ShowError("Unable to create a field:\n" + errorMessage);
                }
                else
                {
                    this.GetService<IUIService>().ShowError("Unable to update a field '" + name + "':\n" + errorMessage);

                }
            }
        }

        /// <summary>
        /// Any exception from type resolution or kind conversion becomes a false result carrying
        /// the exception's message, with type null and kind None.
        /// </summary>
        private bool TryGetEntityPropertyType(String value, out Type type, out EntityTypeKind typeKind, out String errorMessage)
        {
            errorMessage = String.Empty;

            value = value.Trim();
            type = null;
            typeKind = EntityTypeKind.None;

            try
            {
                type = this.GetEntityPropertyType(value);
                typeKind = EntityTypeKindConverter.GetEntityTypeKind(type);
                return true;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }
        }

        /// <summary>
        /// A candidate must clash with neither a property nor an association. For "Total", the
        /// names tried are "Total", "Total1", "Total2" and so on until one is free.
        /// </summary>
        private string GetValidName(EntityTypeBuilder entityType, string name)
        {
            int index = 1;
            string baseName = name;
            while (entityType.GetProperty(name) != null || entityType.GetAssociation(name) != null)
            {
                name = baseName + index.ToString(CultureInfo.InvariantCulture);
                index++;
            }
            return name;
        }

        /// <summary>
        /// Forwards to RetrieveRuntime with this control as sender; with no subscribers, the args
        /// keep their initial state.
        /// </summary>
        private void OnMethodBindingRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            if (this.RetrieveRuntime != null)
            {
                this.RetrieveRuntime(this, e);
            }
        }

        /// <summary>
        /// The entity's members are cleared at most once per Invalidate. The grid is bound to the
        /// entity's properties only when a query name is set.
        /// </summary>
        private void PopulateProjectionFields()
        {
            if (this.InvalidateEntity)
            {
               
                    if (this.EntityType != null)
                        this.EntityType.ClearMembers();
                this.InvalidateEntity = false;
            }
            
            if (!String.IsNullOrEmpty(QueryName))
            {
                serviceProjectionGrid.DataSource = EntityType.Properties;
                serviceProjectionGrid.DataBind();
            }
        }

        /// <summary>
        /// Braced values are parsed as expressions; any other value is looked up as a member of the
        /// element type.
        /// </summary>
        private Type GetEntityPropertyType(String value)
        {
            Type type;

            if (this.IsExpression(value))
            {
                type = this.GetExpressionType(value);
            }
            else
            {
                type = this.GetMemberType(value);
            }

            return type;
        }

        /// <summary>
        /// "{a}" is an expression, while "a" and "{a" are not. An empty string throws here, which
        /// TryGetEntityPropertyType turns into an error message.
        /// </summary>
        private bool IsExpression(string value)
        {
            return value[0] == '{' && value[value.Length - 1] == '}';
        }

        /// <summary>
        /// Builds a design-time runtime whose data source wraps the bound method's return value. It
        /// parses "ds.ReturnValue" as the current item, then resolves the element type from
        /// DataSource.
        /// </summary>
        private void EnsureDataSourceElementType()
        {
            if (this.dataSourceElementType == null)
            {
                // create designtime data source type
                Type designtimeDSType = this.MethodBinding.MethodInfo.ReturnType;

                // retrieve design time runtime expression context
                RetrieveExpressionArgumentsEventArgs designtimeRuntimeArgsEventArgs = new RetrieveExpressionArgumentsEventArgs();
                // Subscribers supply the arguments for the design-time runtime context.
                this.OnMethodBindingRetrieveRuntime(this, designtimeRuntimeArgsEventArgs);

                // initialize runtime context
                var designtimeRuntime = RuntimeExpression.Create(designtimeRuntimeArgsEventArgs.RuntimeArguments);

                // initialize parse context
                var designtimeParseContext = ExpressionParseContext.Create(designtimeRuntime);
                // Adds a filter built from the factory's reflector to the well-known types of this
                // parse context.
                designtimeParseContext.WellKnownTypeFilters.Add(new MethodDefinitionWellKnownTypeFilter(this.Factory.Reflector));

                // set data source
                var wizard = (ServiceDataSourceEditorWizard)this.Page;
                // The method definition copies the provider, factory and service settings from the
                // wizard's binding editor, so the wrapper describes the same call.
                MethodDataSourceDefinition dsDefinition = new MethodDataSourceDefinition();
                var definition = new MethodDefinition();
                var editor = wizard.BindingEditor;
                definition.ProviderName = ProviderName;
                definition.FactoryName = FactoryName;
                definition.TypeName = editor.ServiceName;
                definition.Signature = editor.Signature;
                definition.Bindings = editor.BindingsXml;
                definition.CredentialType = editor.CredentialType;
                definition.CredentialName = editor.CredentialName;
                definition.AuthenticationType = editor.AuthenticationType;
                definition.IsOneWay = editor.IsOneWay;
                var dsWrapper = new MethodDataReturnValueWrapper(definition, this.MethodBinding.MethodInfo.ReturnParameter, null);
                // The runtime's DataSourceType, read below, is taken after this wrapper is set.
                designtimeRuntime.SetDataSource(dsWrapper);

                //set current control
                Expression current = SqExpression.Object("ds.ReturnValue").Parse(designtimeParseContext).Body;
                // Pushing the parsed return value makes it the current data source for the
                // DataSource expression parsed below.
                designtimeParseContext.PushDataSource(current);

                // update method reader data source type
                Type dsElementType = designtimeRuntime.DataSourceType;

                // With no DataSource, the element is the second generic argument of the runtime's
                // data source type. A braced value is parsed and pushed, and a name is looked up
                // as a property or field.
                var dataSource = this.DataSource;
                if (!String.IsNullOrEmpty(dataSource))
                {
                    if (this.IsExpression(dataSource))
                    {
                        // Strips the braces: "{abc}" becomes "abc}" and then "abc", since the
                        // second Remove uses the original length of 5.
                        dataSource = dataSource.Remove(0, 1).Remove(dataSource.Length - 2);
                        Expression dataSourceExpression = SqExpression.Object(dataSource).Parse(designtimeParseContext).Body;
                        designtimeParseContext.PushDataSource(dataSourceExpression);
                        // After the push, the element type is read again from the second generic
                        // argument of the runtime's data source type.
                        dsElementType = designtimeRuntime.DataSourceType.GetGenericArguments()[1];
                    }
                    else
                    {
                        // An unknown member name shows a message and falls back to the second
                        // generic argument instead of failing.
                        Type member = dsElementType.GetGenericArguments()[1].GetPropertyOrFieldType(dataSource);

                        if (member == null)
                        {
                            dsElementType = dsElementType.GetGenericArguments()[1];

                            this.GetService<IUIService>().ShowMessage(RsUtil.Format(Rs.ExUnknownPropertyOrField, new object[]
                            {
                                dataSource,
                            }));
                        }
                        else
                            dsElementType = member;
                    }
                }
                else
                    dsElementType = dsElementType.GetGenericArguments()[1];

                // A collection such as a list of orders is unwrapped to its element type, so
                // members and expressions refer to a single item.
                if (dsElementType.IsEnumerable())
                    dsElementType = dsElementType.GetEnumerableElementType();

                this.dataSourceElementType = dsElementType;
            }
        }

        /// <summary>
        /// Gets member type.
        /// </summary>
        /// <param name="name">The name of the member.</param>
        /// <returns>
        /// Member type.
        /// </returns>
        private Type GetMemberType(String name)
        {
            // A property takes precedence over a field of the same name.
            Type elementType = this.DataSourceElementType;

            var property = elementType.GetProperty(name);
            if (property != null)
            {
                return property.PropertyType;
            }

            var field = elementType.GetField(name);
            if (field != null)
            {
                return field.FieldType;
            }

            // Unknown names throw, and TryGetEntityPropertyType reports the message to the caller.
            throw ThrowUtil.UnknownPropertyOrField(name);
        }

        /// <summary>
        /// Gets expression type.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns>
        /// Expression type.
        /// </returns>
        private Type GetExpressionType(String expression)
        {
            // Expressions are parsed against a reader type built from the element type, not
            // against the element type itself.
            return this.GetExpressionType(expression, this.CreateMethodDataReaderType(this.DataSourceElementType));
        }

        /// <summary>
        /// Gets expression type.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="readerType">The data reader type.</param>
        /// <returns>
        /// Expression type.
        /// </returns>
        private Type GetExpressionType(String expression, Type readerType)
        {
            // Strips the braces using the original length: "{ds.Total}" becomes "ds.Total".
            expression = expression.Remove(0, 1).Remove(expression.Length - 2);

            RetrieveExpressionArgumentsEventArgs eventArgs = new RetrieveExpressionArgumentsEventArgs();
            this.OnMethodBindingRetrieveRuntime(this, eventArgs);
            var runtime = RuntimeExpression.Create(eventArgs.RuntimeArguments);

            var parseContext = ExpressionParseContext.Create(runtime);
            // Every type known to the reflector, plus the reader type, is registered so the
            // expression can name them. The runtime's data source type is then set to the reader
            // type.
            foreach (var type in this.Factory.Reflector.GetTypes())
            {
                parseContext.WellKnownTypes.Add(type);
            }
            parseContext.WellKnownTypes.Add(readerType);
            runtime.DataSourceType = readerType;

            // Only the static type of the parsed body is used; the expression is never evaluated.
            return SqExpression.Object(expression).Parse(parseContext).Body.Type;
        }

        /// <summary>
        /// An enumerable type such as a list of orders gives a reader over that list and Order. Any
        /// other type, such as Order alone, is used for both generic arguments.
        /// </summary>
        private Type CreateMethodDataReaderType(Type dsType)
        {
            Type type = null;
            if (typeof(IEnumerable).IsAssignableFrom(dsType))
                type = typeof(MethodDataReader<,>).MakeGenericType(new Type[]
                {
                    dsType,
                    dsType.GetEnumerableElementType(),
                });
            else
                type = typeof(MethodDataReader<,>).MakeGenericType(new Type[]
                {
                    dsType,
                    dsType,
                });
            return type;
        }

        /// <summary>
        /// Tries the activity's workflow first, then a workflow page, then the designer host's root
        /// component. If none applies, the field stays null.
        /// </summary>
        private void EnsureWorkflow()
        {
            if (this.workflow == null)
            {
                if (this.Activity != null)
                {
                    this.workflow = this.Activity.Workflow;
                    return;
                }

                var workflowPage = this.Page as IWorkflowPage;
                if (workflowPage != null)
                {
                    this.workflow = workflowPage.Workflow;
                    return;
                }

                var componentPage = this.Page as IComponentPage;
                if (componentPage != null && componentPage.Host != null)
                {
                    this.workflow = componentPage.Host.RootComponent as Workflow;
                    return;
                }
            }
        }

        /// <summary>
        /// Tries an activity page first, then the designer host's root component, which yields null
        /// when the root is not an Activity.
        /// </summary>
        private void EnsureActivity()
        {
            if (this.activity == null)
            {
                var activityPage = this.Page as IActivityPage;
                if (activityPage != null)
                {
                    this.activity = activityPage.Activity;
                    return;
                }

                var componentPage = this.Page as IComponentPage;
                if (componentPage != null && componentPage.Host != null)
                {
                    this.activity = componentPage.Host.RootComponent as Activity;
                    return;
                }
            }
        }
        #endregion

        public override void SaveTo(object component)
        {

        }

        /// <summary>
        /// Builds the runtime once per request from the arguments supplied by RetrieveRuntime
        /// subscribers.
        /// </summary>
        private void EnsureRuntimeExpression()
        {
            if (this.runtime == null)
            {
                RetrieveExpressionArgumentsEventArgs e = new RetrieveExpressionArgumentsEventArgs();
                this.OnRetrieveRuntimeExpression(e);
                this.runtime = RuntimeExpression.Create(e.RuntimeArguments);
            }
        }

        private void OnRetrieveRuntimeExpression(RetrieveExpressionArgumentsEventArgs e)
        {
            if (this.RetrieveRuntime != null)
                this.RetrieveRuntime(this, e);
        }

        /// <summary>
        /// Fails when the element type cannot be computed, for example when a braced DataSource
        /// does not parse; the error is shown and the page becomes invalid.
        /// </summary>
        protected void OnInternalDataSourceServerValidate(object source, ServerValidateEventArgs args)
        {
            try
            {
                this.EnsureDataSourceElementType();
            }
            catch (Exception ex)
            {
                this.GetService<IUIService>().ShowError(ex);
                args.IsValid = false;
            }
        }

        void IWorkflowExpressionWizardOptionsController.OnCreated(WorkflowExpressionWizardOptions options)
        {
        }
    }
}
