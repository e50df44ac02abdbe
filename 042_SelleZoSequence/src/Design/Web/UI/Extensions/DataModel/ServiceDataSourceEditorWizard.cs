/*
 * Runs a three-step designer wizard that defines a data model query backed by a service method
 * call: pick a provider, factory and query name, bind the method's parameters and results, then
 * edit the data source built from that binding. The data model travels between requests as a
 * serialized string inside view state and is deserialized again on each postback. The query name,
 * the new-item flags and a temporary definition name are kept as separate view state entries.
 * Child controls are found on the wizard pages by ID, and their events are rewired on every
 * request in CreateChildControls. Leaving the first page creates or renames the matching data
 * source, entity and query in the entity model. Finish copies the editors' state into the method
 * definition and hands the serialized model back to the opening dialog through client script.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.ComponentModel;
using SelleZo.Sequence.Design.Expressions;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Dynamic;
using SelleZo.Sequence.Design.Web.UI.Editors;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Dynamic.Data;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Core;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    public partial class ServiceDataSourceEditorWizard : DataModelBasePage, IComponentWizardView, IComponentDesignerView, IWorkflowExpressionWizardOptionsController
    {
        /// <summary>
        /// Positions of the three wizard pages, compared against WizardForm.ActivePageIndex and the
        /// navigation event's CurrentPageIndex; they must follow the order in which the wizard
        /// holds its pages.
        /// </summary>
        private const int SelectFactoryPageIndex = 0;
        private const int BindingsPageIndex = 1;
        private const int ServiceDataSourceEditorPageIndex = 2;

        /// <summary>
        /// Per-request caches filled lazily by DataSourceDefinition, EntityQuery and EntityType;
        /// they are not kept in view state, so each postback looks them up again.
        /// </summary>
        private MethodDataSourceDefinition dataSourceDefinition;
        private EntityQueryBuilder entityQuery;
        private EntityTypeBuilder entityType;

        #region Controls

        protected WizardForm WizardForm;
        protected WizardTemplatedPage SelectFactoryPage;
        protected WizardTemplatedPage BindingsPage;
        protected WizardTemplatedPage ServiceDataSourceEditorPage;
        protected UpdateProgress UpdateProgress1;

        /// <summary>
        /// Each editor property searches its wizard page by control ID on every access rather than
        /// holding the control in a field.
        /// </summary>
        internal ServiceTypeSelector FactorySelector
        {
            get { return SelectFactoryPage.FindControl<ServiceTypeSelector>("TypeSelector"); }
        }

        internal MethodBindingEditor BindingEditor
        {
            get { return BindingsPage.FindControl<MethodBindingEditor>("MethodBinding"); }
        }

        internal ServiceDataSourceEditor DataSourceEditor
        {
            get { return ServiceDataSourceEditorPage.FindControl<ServiceDataSourceEditor>("ServiceDataSourceEditor"); }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The method data source being edited, resolved on first use;
        /// EnsureMethodDataSourceDefinition decides whether a new, still unnamed query gets a
        /// temporary definition.
        /// </summary>
        internal MethodDataSourceDefinition DataSourceDefinition
        {
            get
            {
                EnsureMethodDataSourceDefinition();
                return dataSourceDefinition;
            }
        }

        /// <summary>
        /// Empty until a name is chosen for a new query; the setter mirrors the value into session
        /// state under SelectedQueryName as well as into view state.
        /// </summary>
        protected string QueryName
        {
            get { return ViewState.Get<string>("QueryName", string.Empty); }
            set
            {
                Session["SelectedQueryName"] = value;
                ViewState.Set<string>("QueryName", value);
            }
        }

        /// <summary>
        /// Name given to a new definition before the user has picked a query name; generated once
        /// on the first request and kept in view state so later postbacks find the same definition.
        /// </summary>
        private string tempQueryName
        {
            get { return ViewState.Get<string>("tempQueryName"); }
            set { ViewState.Set<string>("tempQueryName", value); }
        }

        protected bool IsNew
        {
            get { return ViewState.Get<bool>("IsNew"); }
            set { ViewState.Set<bool>("IsNew", value); }
        }

        protected bool IsNewQueryOnly
        {
            get { return ViewState.Get<bool>("IsNewQueryOnly"); }
            set { ViewState.Set<bool>("IsNewQueryOnly", value); }
        }

        protected EntityModelBuilder EntityModel
        {
            get { return EntityModelFactory.Builder; }
        }

        /// <summary>
        /// Null while QueryName is empty; otherwise the container's query of that name, cached for
        /// the rest of the request.
        /// </summary>
        protected EntityQueryBuilder EntityQuery
        {
            get
            {
                if (entityQuery == null)
                {
                    if (QueryName == string.Empty)
                    {
                        return null;
                    }
                    entityQuery = EntityModel.Container.GetQuery(QueryName); ;
                }
                return entityQuery;
            }
        }

        protected EntityTypeBuilder EntityType
        {
            get
            {
                if (entityType == null)
                {
                    entityType = EntityModel.Container.GetEntity(QueryName);
                }
                return entityType;
            }
        }

        #endregion

        #region Methods

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Options come from the URL query string only on the first request; postbacks restore
            // these values and the model from view state instead.
            if (!IsPostBack)
            {
                DataSourcesOptions options = new DataSourcesOptions(this, Request.Url.Query);

                this.IsNew = options.IsNew;
                this.IsNewQueryOnly = options.IsNewQueryOnly;
                this.QueryName = options.QueryName;
                // The GUID's N format gives 32 hex digits without hyphens, so the temporary name
                // is a single run of letters and digits.
                this.tempQueryName = "MethodDataSource" + Guid.NewGuid().ToString("N");

                this.DataModel = Utils.DataModelDeserializer(options.Object);
            }
        }

        /// <summary>
        /// Handlers are attached on every request because event subscriptions are not persisted
        /// across postbacks; handlers tied to one page are attached only while that page is active.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            this.Wizard.NextButtonClick += OnNextButtonClick;
            this.Wizard.CancelButtonClick += OnCancelButtonClick;
            this.Wizard.FinishButtonClick += OnFinishButtonClick;

            this.BindingEditor.ParameterDirection = ParameterDirection.Out;
            this.BindingEditor.RetrieveFactory += OnMethodBindingRetrieveFactory;
            this.BindingEditor.RetrieveRuntime += OnRetrieveRuntime;
            this.BindingEditor.FilterProperties += OnBindingEditorFilterProperties;
            this.BindingEditor.PropertyValueChanged += OnBindingEditorPropertyValueChanged;

            // Factory evaluation takes place in the RetrieveFactory event
            // but DataSourceDefinition's factory must be set before this.           
            this.FactorySelector.DataSourceDefinition = this.DataSourceDefinition;
            this.FactorySelector.IsNew = this.IsNew;

            // Only the first page raises provider changes, and they gate that page's Next button.
            if (this.WizardForm.ActivePageIndex == SelectFactoryPageIndex)
            {
                this.FactorySelector.SelectedProviderChanged += OnFactorySelectorSelectedProviderChanged;
            }

            // The data source editor needs the binding editor's factory and method binding before
            // it is used on its own page.
            if (this.WizardForm.ActivePageIndex == ServiceDataSourceEditorPageIndex)
            {
                LoadDataSourceEditorData();
            }

            if (this.WizardForm.ActivePageIndex == BindingsPageIndex)
            {
                Button queryParametersButton = BindingsPage.FindControl<Button>("QueryParametersButton");
                queryParametersButton.Click += QueryWizardButtonClick;
            }

            this.DataSourceEditor.RetrieveRuntime += OnRetrieveRuntime;
        }

        /// <summary>
        /// Enables the active page's Next button only while the factory selection is reported
        /// valid; does nothing if that page has no control with ID Next.
        /// </summary>
        private void OnFactorySelectorSelectedProviderChanged(bool isValid)
        {
            var next = this.WizardForm.ActivePage.FindControl<WizardButton>("Next");
            
            if (next != null)
            {
                next.Enabled = isValid;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Controls are filled from the stored method definition only on the first render;
            // afterwards they hold their own posted state.
            if (!IsPostBack)
            {
                MethodDefinition method = this.DataSourceDefinition.Method;

                this.BindingEditor.ServiceName = method.TypeName;
                this.BindingEditor.Signature = method.Signature;
                this.BindingEditor.BindingsXml = method.Bindings;
                this.BindingEditor.CredentialType = method.CredentialType;
                this.BindingEditor.CredentialName = method.CredentialName;
                this.BindingEditor.AuthenticationType = method.AuthenticationType;
                this.BindingEditor.IsOneWay = method.IsOneWay;

                this.FactorySelector.Name = this.QueryName;
                this.DataSourceEditor.DataSource = this.DataSourceDefinition.InternalDataSource;
            }

            // The parameters dialog script is rebuilt on each render while the bindings page is
            // shown, so it carries the current query name and IsNew flag. EntityModelClientName is
            // passed as the client value control, the same form field that QueryWizardButtonClick
            // reads back.
            if (this.BindingsPage.Visible)
            {
                var queryParametersButton = BindingsPage.FindControl<Button>("QueryParametersButton");
                var dialogOptions = new ServiceDataSourceParametersWizardModalDialogOptions(Page, base.Host.ComponentQuery)
                {
                    QueryName = this.QueryName,
                    IsNew = this.IsNew,
                    ClientValueControl = this.EntityModelClientName
                };
                queryParametersButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(dialogOptions);
            }
        }

        /// <summary>
        /// Collects the messages of all failed validators into one error dialog. Each message
        /// starts with a dash, and a newline follows it unless its validator is the last in the
        /// collection; with two validators that both fail, the text is "- A", a newline, then "-
        /// B".
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            if (Page.IsValid == false)
            {
                StringBuilder builder = new StringBuilder();

                for (int i = 0; i < Page.Validators.Count; i++)
                {
                    IValidator validator = Page.Validators[i];
                    if (!validator.IsValid)
                    {
                        builder.Append("- " + validator.ErrorMessage);
                        if (i < Page.Validators.Count - 1)
                        {
                            builder.Append(Environment.NewLine);
                        }
                    }
                }
                GetService<IUIService>().ShowError(builder.ToString());
            }
        }

        protected virtual void OnCancelButtonClick(object sender, EventArgs e)
        {
            // Closes the dialog from the top frame without setting a return value, so nothing is
            // handed back to the opener.
            Page.ClientScript.RegisterClientScriptBlock(
                typeof(Page),
                "close",
                string.Format("top.closeDialog(window);"),
                true
            );
        }

        protected virtual void OnFinishButtonClick(object sender, EventArgs e)
        {
            // Finish does nothing while the page is invalid.
            if (Page.IsValid == false)
            {
                return;
            }

            // The edited internal data source and every method setting are written into the
            // definition, which lives in DataModel.DataSources, so the serialized model returned
            // below includes them.
            this.DataSourceDefinition.InternalDataSource = this.DataSourceEditor.DataSource;

            MethodDefinition method = this.DataSourceDefinition.Method;
            MethodBindingEditor editor = this.BindingEditor;

            // Force data source definition's factory to be set even if wizard's previous page is visited or temp dictionary is no longer available
            method.ProviderName = this.FactorySelector.SelectedProviderName;
            method.FactoryName = this.FactorySelector.SelectedFactoryName;
            method.TypeName = editor.ServiceName;
            method.Signature = editor.Signature;
            method.Bindings = editor.BindingsXml;
            method.CredentialType = editor.CredentialType;
            method.CredentialName = editor.CredentialName;
            method.AuthenticationType = editor.AuthenticationType;
            method.IsOneWay = editor.IsOneWay;

            // A caller that asked only for a new query receives a two-element array of the query
            // name and the serialized model; otherwise it gets the serialized model alone. Each
            // value goes through EncloseJsValueString before being placed in the script, and the
            // dialog closes after returnValue is set.
            if (IsNewQueryOnly)
            {
                Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "close"
                    , "window.returnValue = [{0}, {1}]; top.closeDialog(window);"
                        .FormatInvariant(
                            DataSourceEditor.QueryName.EncloseJsValueString(),
                            this.DataModelString.EncloseJsValueString()
                        ), true);
            }
            else
            {
                Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "close"
                    , "window.returnValue = {0}; top.closeDialog(window);"
                        .FormatInvariant(this.DataModelString.EncloseJsValueString()), true);
            }
        }

        protected virtual void OnNextButtonClick(object sender, WizardFormNavigationEventArgs e)
        {
            if (e.CurrentPageIndex == SelectFactoryPageIndex)
            {
                // Query name validation
                string newQueryName = this.FactorySelector.Name;

                // A null name keeps the wizard on the first page.
                if (newQueryName == null)
                {
                    e.Cancel = true;
                    return;
                }

                // Only validate for unique name if the name has been changed
                if (this.QueryName == string.Empty || !this.QueryName.Equals(newQueryName, StringComparison.OrdinalIgnoreCase))
                {
                    if (this.EntityModel.Container.Queries.Any(q => string.Equals(q.Name, newQueryName, StringComparison.OrdinalIgnoreCase)))
                    {
                        GetService<IUIService>().ShowError("A query with this name already exists");
                        e.Cancel = true;
                        return;
                    }
                }

                // The definition is renamed before QueryName changes; for a new query it still
                // carries tempQueryName, and from the next request on
                // EnsureMethodDataSourceDefinition looks it up by QueryName instead.
                this.DataSourceDefinition.Name = newQueryName;
                this.DataSourceEditor.QueryName = newQueryName;  //This is a bit weird, but is there to support renaming after wizard is completed, since the DataSourceEditor didn't reside in an updatepanel before   

                // A new query that has not been named yet gets a data source, an entity and a
                // query that all share its name; the query is a parameterizable stored-procedure
                // kind whose elements are that entity. Once QueryName is set, returning to this
                // page takes the rename branch instead.
                if (this.IsNew && string.IsNullOrEmpty(QueryName))
                {
                    this.QueryName = newQueryName;
                    this.EntityModel.Container.DefineDataSource(this.QueryName).TypeKind = EntityDataSourceTypeKind.ConnectionString;
                    var entity = this.EntityModel.Container.DefineEntity(this.QueryName);
                    entity.DataSource = this.QueryName;
                    var query = this.EntityModel.Container.DefineQuery(this.QueryName);
                    query.DataSource = this.QueryName;
                    query.TypeKind = EntityQueryTypeKind.StoredProcedure;
                    query.ElementType = entity.Name;
                    query.IsParameterizable = true;
                }
                else
                {
                    // These lookups use the old QueryName, so QueryName is updated last; setting
                    // it first would make them search for the new name.
                    this.EntityModel.Container.GetDataSource(this.QueryName).Name = newQueryName;
                    var entity = this.EntityModel.Container.GetEntity(this.QueryName);
                    entity.Name = newQueryName;
                    entity.DataSource = newQueryName;
                    var query = this.EntityModel.Container.GetQuery(this.QueryName);
                    query.Name = newQueryName;
                    query.DataSource = newQueryName;
                    query.ElementType = entity.Name;
                    this.QueryName = newQueryName;
                }
            }

            // Leaving the bindings page hands the chosen factory and method binding to the data
            // source editor and has it populate its members from them.
            if (e.CurrentPageIndex == BindingsPageIndex)
            {
                LoadDataSourceEditorData();
                this.DataSourceEditor.PopulateMembers();
            }
        }

        /// <summary>
        /// Runs when the binding editor needs its factory. A factory hash that differs from the one
        /// stored on the selector invalidates both editors, since their state came from the old
        /// factory; with no stored hash yet nothing is invalidated.
        /// </summary>
        protected virtual void OnMethodBindingRetrieveFactory(object sender, EventArgs e)
        {
            IDynamicProxyFactoryListEditor editor = this.FactorySelector.FactoryListEditor;

            if (editor != null && !string.IsNullOrEmpty(editor.SelectedFactoryHash))
            {
                if (this.FactorySelector.SelectedFactoryHash != null && editor.SelectedFactoryHash != this.FactorySelector.SelectedFactoryHash)
                {
                    this.BindingEditor.Invalidate();
                    this.DataSourceEditor.Invalidate();
                }
                // Stored after the comparison, so the next call compares against this selection.
                this.FactorySelector.SelectedFactoryHash = editor.SelectedFactoryHash;

                try
                {
                    this.BindingEditor.Factory = this.GetService<IDynamicProxyRuntime>().CreateFactory(this.FactorySelector.SelectedProviderName, editor.SelectedFactoryName);
                }
                catch (Exception ex)
                {
                    this.GetService<IUIService>().ShowError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Supplies the expression runtime with the workflow, the activity and the query's
        /// parameters, in that order. When the designed root is an activity, its workflow is used;
        /// when it is a workflow, the activity slot is null.
        /// </summary>
        protected virtual void OnRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            Workflow workflow = this.Host.RootComponent as Workflow;
            Activity activity = this.Host.RootComponent as Activity;
            IDictionary<string, object> queryParameters = new EntityParameterBuilderDictionary(EntityQuery.Parameters, QueryName);

            if (activity != null)
            {
                workflow = activity.Workflow;
            }

            e.RuntimeArguments = new object[] { workflow, activity, queryParameters };
        }

        protected virtual void OnBindingEditorPropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.Property.Name == "Value")
            {
                string name = Convert.ToString(e.Property.GetValue(BindingEditor.SelectedBinding));

                if (this.EntityQuery != null && IsQueryParameter(name))
                {
                    if (IsValidName(name))
                    {
                        string parameterName = GetValidParameterName(name);
                        EntityParameterBuilder parameterBuilder = this.EntityQuery.GetParameter(parameterName);
                        // An existing parameter is reused as it is. Only a primitive binding can
                        // create a new one, so a non-primitive binding with no matching parameter
                        // gets the alert and stops here.
                        if (!SelectedBindingIsPrimitiveType() && parameterBuilder == null)
                        {
                            ScriptManager.RegisterClientScriptBlock(Page, typeof(Page), "queryParameterTypeMismatch", "alert({0});".FormatInvariant(
                                "Warning:\nThe query parameter was not created, because the binding type is not supported. Please use \"Edit Parameters\" wizard to create the parameter.".EncloseJsValueString()), true);
                            return;
                        }

                        if (parameterBuilder == null)
                        {
                            parameterBuilder = this.EntityQuery.DefineParameter(parameterName);
                            // The cast holds because only a primitive binding reaches this point,
                            // and BindingIsPrimitiveType accepts only named bindings.
                            NamedTypeBinding bindingS = (NamedTypeBinding)BindingEditor.SelectedBinding;
                            Type type = bindingS.Type;
                            parameterBuilder.DataSourceName = bindingS.Name;
                            // Type kind and nullability are derived from the binding's CLR type,
                            // and the source name and braced path come from the binding itself.
                            parameterBuilder.TypeKind = EntityTypeKindConverter.GetEntityTypeKind(type);
                            parameterBuilder.Nullable = TypeUtil.IsNullableType(type);
                            parameterBuilder.DataSourceExpression = GetDataSourceExpression(bindingS);
                            BindingEditor.ExpressionTreeViewInternal.Invalidate();
                        }
                    }
                    else
                    {
                        ScriptManager.RegisterClientScriptBlock(Page, typeof(Page), "queryParameterInvalidCharacters", "alert({0});".FormatInvariant(
                                "Warning:\nThe query parameter was not created, because you entered special characters for the parameter value.\nTo create a parameter, you must use alphanumeric characters only, without spaces.".EncloseJsValueString()), true);
                    }
                }
            }
        }

        protected override void LoadViewState(object savedState)
        {
            // View state is a two-element array: base state first, then the serialized data model
            // written by SaveViewState. An empty model string leaves DataModel as it is.
            object[] states = (object[])savedState;
            base.LoadViewState(states[0]);
            string modelString = states[1].ToString();
            LoadStateFromString(modelString);
        }

        protected override object SaveViewState()
        {
            // The model goes out as a string alongside the base state, so each postback
            // deserializes the edits made in earlier requests.
            return new object[] { base.SaveViewState(), DataModelString };
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Wraps the binding's dotted path in braces; for example, a binding Id under a named
        /// binding Customer at the top gives {Customer.Id}. Parameter bindings and bindings without
        /// a path give null.
        /// </summary>
        private string GetDataSourceExpression(NamedTypeBinding selectedBinding)
        {
            if (selectedBinding is ParameterBinding)
            {
                return null;
            }

            var dataSourceExpression = GetDataSourceExpressionRecursive(selectedBinding);
            if (dataSourceExpression != null)
            {
                dataSourceExpression = @"{"+dataSourceExpression+"}";
            }
            return dataSourceExpression;
        }

        /// <summary>
        /// The binding's path from the method's result: the names of the named bindings above it and its own,
        /// joined with dots; null for a binding under no named one, or under a parameter.
        /// </summary>
        private string GetDataSourceExpressionRecursive(Binding binding)
        {
            NamedTypeBinding namedBinding = binding as NamedTypeBinding;
            if (namedBinding == null || namedBinding is ParameterBinding)
            {
                return null;
            }

            string parentExpression = GetDataSourceExpressionRecursive(binding.Parent);
            return parentExpression == null ? namedBinding.Name : parentExpression + "." + namedBinding.Name;
        }

        /// <summary>
        /// Primitive bindings get an extra mask property tied to the current query, edited through
        /// the parameter mask editor and repainting the grid when it changes.
        /// </summary>
        protected virtual void OnBindingEditorFilterProperties(object sender, PropertyGridFilterEventArgs e)
        {
            if (SelectedBindingIsPrimitiveType())
            {
                var pd = new ParameterMaskPropertyDescriptor(EntityQuery,
                    new EditorAttribute(typeof(ParameterMaskWebUITypeEditor), typeof(IWebUITypeEditor)),
                    RefreshPropertiesAttribute.Repaint);

                e.Properties.Add(pd);
            }
        }

        /// <summary>
        /// A new, unnamed query first looks for the temporary definition, so repeated requests
        /// reuse the one added earlier instead of adding another to DataModel.DataSources. An
        /// existing query is looked up by QueryName, and the result stays null if no method data
        /// source has that name.
        /// </summary>
        private void EnsureMethodDataSourceDefinition()
        {
            if (dataSourceDefinition == null)
            {
                if (this.IsNew && string.IsNullOrEmpty(this.QueryName))
                {
                    dataSourceDefinition = GetDataSource(tempQueryName);

                    if (dataSourceDefinition == null)
                    {
                        // New method data source
                        this.dataSourceDefinition = new MethodDataSourceDefinition();
                        this.dataSourceDefinition.Name = tempQueryName;
                        this.DataModel.DataSources.Add(dataSourceDefinition);
                    }
                }
                else
                {
                    // Existing method data source
                    this.dataSourceDefinition = GetDataSource(QueryName);
                }
            }
        }

        /// <summary>
        /// Case-insensitive and first match only, searching method data sources alone.
        /// </summary>
        private MethodDataSourceDefinition GetDataSource(string name)
        {
            return DataModel.DataSources.OfType<MethodDataSourceDefinition>().FirstOrDefault(ds => ds.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Shared by CreateChildControls on the editor page and by leaving the bindings page, so
        /// both paths give the editor the same factory and method binding.
        /// </summary>
        private void LoadDataSourceEditorData()
        {
            DataSourceEditor.Factory = this.BindingEditor.Factory;
            DataSourceEditor.MethodBinding = this.BindingEditor.MethodBinding;
            DataSourceEditor.EntityModelFactory = this.EntityModelFactory;
        }

        private bool SelectedBindingIsPrimitiveType()
        {
            return BindingIsPrimitiveType(BindingEditor.SelectedBinding);
        }

        /// <summary>
        /// True only for a named binding whose type binding is primitive; null and every other
        /// binding give false.
        /// </summary>
        private bool BindingIsPrimitiveType(Binding binding)
        {
            if (binding is NamedTypeBinding && ((NamedTypeBinding)binding).TypeBinding is PrimitiveTypeBinding)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Drops the first character, so it expects a name that begins with @, as its caller has
        /// already checked through IsQueryParameter.
        /// </summary>
        private string GetValidParameterName(string name)
        {
            if (!IsValidName(name))
            {
                return String.Empty;
            }

            return name.Substring(1);
        }

        private bool IsQueryParameter(string name)
        {
            // Only the leading @ decides; null or empty is not a parameter.
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            return name.Substring(0, 1) == "@";
        }

        private bool IsValidName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            // remove '@' (parameter symbol)
            if (name.Substring(0, 1) == "@")
            {
                name = name.Substring(1);
            }

            return System.CodeDom.Compiler.CodeGenerator.IsValidLanguageIndependentIdentifier(name);
        }

        private void LoadStateFromString(string state)
        {
            if (state != null && state.Length > 0)
            {
                this.DataModel = Utils.DataModelDeserializer(state);
            }
        }

        /// <summary>
        /// Refreshes the current query's parameters from the model posted in the form field named
        /// by EntityModelClientName, taking the query of the same name from it. Existing parameters
        /// are cleared first, then each one is redefined with its name, nullability, mask and type
        /// kind; no other parameter settings are copied.
        /// </summary>
        private void QueryWizardButtonClick(object sender, EventArgs e)
        {          
            EntityModelBuilder model = (new DesigntimeEntityModelFactory(Utils.DataModelDeserializer(Page.Request.Form[EntityModelClientName]), Host)).Builder; 
            EntityQueryBuilder originalQuery = model.Container.GetQuery(QueryName);

            EntityQuery.ClearParameters();
            foreach (EntityParameterBuilder parameter in originalQuery.Parameters)
            {
                EntityParameterBuilder newParameter = EntityQuery.DefineParameter(parameter.Name);
                newParameter.Nullable = parameter.Nullable;
                newParameter.Mask = parameter.Mask;
                newParameter.TypeKind = parameter.TypeKind;
            }
            
            this.BindingEditor.ExpressionTreeViewInternal.Invalidate();
        }
        #endregion

        #region IComponentWizardView Members

        /// <summary>
        /// Both report false; saving and cancelling go through this page's own Finish and Cancel
        /// handlers, which are wired in CreateChildControls.
        /// </summary>
        public bool AutoAttachSaveEvents
        {
            get { return false; }
        }

        public bool AutoAttachCancelEvents
        {
            get { return false; }
        }

        public WizardForm Wizard
        {
            get { return WizardForm; }
        }

        public void SaveTo(object component)
        {
        }

        #endregion

        /// <summary>
        /// Points the expression wizard at the data model page and passes it the serialized model
        /// and the query name as q. It forwards the request's property value unless the options
        /// already carry one.
        /// </summary>
        void IWorkflowExpressionWizardOptionsController.OnCreated(WorkflowExpressionWizardOptions options)
        {
            options.Url = "~/Web/UI/Extensions/DataModel/DataModelWorkflowExpressionWizard.aspx";
            options.ExtraData["DataModel"] = this.DataModelString;
            options.QueryString.Add("q", this.QueryName);
            string property = Request["property"];
            if (!string.IsNullOrEmpty(property))
            {
                if (!options.QueryString.AllKeys.Contains("property"))
                {
                    options.QueryString.Add("property", property);
                }
            }
        }
    }
}
