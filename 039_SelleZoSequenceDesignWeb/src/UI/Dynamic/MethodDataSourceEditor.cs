/*
 * Runs a three-page wizard that defines a method-backed data source: choose a provider and
 * factory, edit a method binding, then pick result fields. Choosing a provider loads a matching
 * list control into a placeholder. The method binding editor pulls its factory from that list
 * through RetrieveFactory, and is invalidated when the factory hash changes. Leaving the binding
 * page, or the ShowInternalDataSource command, reflects over the method's result, optionally
 * narrowed by the DataSource path or expression, to fill the members list. InitFrom and SaveTo
 * copy values between a MethodDataSourceDefinition and these controls, and the last factory hash
 * is kept in ViewState.
 */
namespace SelleZo.Sequence.Design.Web.UI.Dynamic
{
    using SelleZo.Sequence.Design.Web.UI.Expressions;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Dynamic;
    using SelleZo.Sequence.Dynamic.Data;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Expressions.Compilation;
    using SelleZo.Sequence.Security.Authorization;
    using SelleZo.Sequence.ServiceModel;
    using SelleZo.Sequence.Web.Services;
    using SelleZo.Sequence.Forms.Web.UI;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Utility;

    public class MethodDataSourceEditor : SequenceUserControl
    {
        #region Fields

        /// <summary>
        /// Indexes into WizardForm.WizardPages; the private accessors below locate each child
        /// control by ID on these pages.
        /// </summary>
        private int FactoryPageIndex = 0;
        private int MethodBindingPageIndex = 1;
        private int FieldsPageIndex = 2;

        protected WizardForm WizardForm;
        protected WizardTemplatedPage SelectFactoryPage;
        protected WizardTemplatedPage BindingsPage;
        protected WizardTemplatedPage FieldSelectionPage;

        #endregion Fields

        #region Properties

        /// <summary>
        /// The public field properties call EnsureChildControls before touching the text boxes, so
        /// they work before the control tree is built.
        /// </summary>
        public string TextField
        {
            get
            {
                EnsureChildControls();
                return TextFieldTextBox.Text;
            }
            set
            {
                EnsureChildControls();
                TextFieldTextBox.Text = value;
            }
        }

        public string ValueField
        {
            get
            {
                EnsureChildControls();
                return ValueFieldTextBox.Text;
            }
            set
            {
                EnsureChildControls();
                ValueFieldTextBox.Text = value;
            }
        }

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

        private DropDownList ProvidersDropDownList
        {
            get { return WizardForm.WizardPages[FactoryPageIndex].FindControl<DropDownList>("ProvidersDropDownList"); }
        }

        private ListBox ResultMembersListBox
        {
            get { return WizardForm.WizardPages[FieldsPageIndex].FindControl<ListBox>("ResultMembersListBox"); }
        }

        private TextBox TextFieldTextBox
        {
            get { return WizardForm.WizardPages[FieldsPageIndex].FindControl<TextBox>("TextFieldTextBox"); }
        }

        private TextBox ValueFieldTextBox
        {
            get { return WizardForm.WizardPages[FieldsPageIndex].FindControl<TextBox>("ValueFieldTextBox"); }
        }

        private TextBox DataSourceTextBox
        {
            get { return WizardForm.WizardPages[FieldsPageIndex].FindControl<TextBox>("DataSourceTextBox"); }
        }

        private PlaceHolder ProvidersPlaceHolder
        {
            get { return WizardForm.WizardPages[FactoryPageIndex].FindControl<PlaceHolder>("ProvidersPh"); }
        }

        private MethodBindingEditor MethodBinding
        {
            get { return WizardForm.WizardPages[MethodBindingPageIndex].FindControl<MethodBindingEditor>("MethodBinding"); }
        }

        private string SelectedProviderName
        {
            get
            {
                EnsureChildControls();
                return ProvidersDropDownList.SelectedValue;
            }
            set
            {
                EnsureChildControls();
                ProvidersDropDownList.TrySetSelectedValue(value);
            }
        }

        private string SelectedFactoryName
        {
            get
            {
                EnsureChildControls();
                return FactoryList.SelectedFactoryName;
            }
            set
            {
                EnsureChildControls();
                FactoryList.SelectedFactoryName = value;
            }
        }

        /// <summary>
        /// The first control in the providers placeholder, or null when it is empty or that control
        /// does not implement IDynamicProxyFactoryListEditor.
        /// </summary>
        private IDynamicProxyFactoryListEditor FactoryList
        {
            get
            {
                PlaceHolder providersPh = ProvidersPlaceHolder;
                if (providersPh.Controls.Count > 0)
                {
                    return providersPh.Controls[0] as IDynamicProxyFactoryListEditor;
                }
                return null;
            }
        }

        /// <summary>
        /// Hash of the factory last handed to the method binding editor; comparing against it
        /// detects a switch of factory.
        /// </summary>
        private string SelectedFactoryHash
        {
            get { return ViewState.Get<string>("SelectedFactoryHash"); }
            set { ViewState.Set("SelectedFactoryHash", value); }
        }

        #endregion Properties

        #region Events

        /// <summary>
        /// Relayed from the method binding editor; PopulateMembers also raises it when parsing a
        /// braced data source expression.
        /// </summary>
        public event EventHandler<RetrieveExpressionArgumentsEventArgs> RetrieveRuntime;
        public event EventHandler FinishButtonClick;
        public event EventHandler CancelButtonClick;

        #endregion Events

        #region Methods

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // WizardForm related
            WizardForm wizard = this.WizardForm;
            wizard.NextButtonClick += OnWizardFormNextButtonClick;
            wizard.FinishButtonClick += OnFinishButtonClick;
            wizard.CancelButtonClick += OnCancelButtonClick;
            wizard.Command += OnFormWizardCommand;

            // SelectFactoryPage related
            DropDownList list = ProvidersDropDownList;
            // AutoPostBack makes a provider change post back at once, so the matching list control
            // is loaded on that request.
            list.SelectedIndexChanged += OnProvidersSelectedIndexChanged;
            list.AutoPostBack = true;

            // Dynamically added controls must be re-added on every request. This reloads the
            // provider's list control during CreateChildControls so it is present again before its
            // state is restored and its events fire.
            if (this.Page.IsPostBack && !string.IsNullOrEmpty(list.SelectedValue))
            {
                OnProvidersSelectedIndexChanged(list);
            }

            // MethodBindingPage related
            MethodBindingEditor editor = MethodBinding;
            editor.RetrieveFactory += OnMethodBindingRetrieveFactory;
            editor.RetrieveRuntime += OnMethodBindingRetrieveRuntime;
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (WizardForm.ActivePageIndex == FieldsPageIndex)
            {
                UIExtensions.RegisterControlOnClient(Page, ResultMembersListBox);
                UIExtensions.RegisterControlOnClient(Page, DataSourceTextBox);
                UIExtensions.RegisterControlOnClient(Page, TextFieldTextBox);
                UIExtensions.RegisterControlOnClient(Page, ValueFieldTextBox);
            }
            base.OnPreRender(e);
        }

        private void OnProvidersSelectedIndexChanged(object sender, EventArgs e)
        {
            OnProvidersSelectedIndexChanged(ProvidersDropDownList);
        }

        /// <summary>
        /// Maps the selected provider to a list control path, then clears the placeholder so only
        /// one list control is present. The new control's ID is the provider value, which keeps its
        /// ID the same across postbacks.
        /// </summary>
        private void OnProvidersSelectedIndexChanged(DropDownList providers)
        {
            string controlPath = String.Empty;
            switch (providers.SelectedValue)
            {
                case "WebServiceConsumerProvider":
                    controlPath = "~/Web/UI/Web/Services/WsConsumersList.ascx";
                    break;
                case "WcfServiceConsumerProvider":
                    controlPath = "~/Web/UI/ServiceModel/WcfConsumersList.ascx";
                    break;
                case "ExternalServiceConsumerProvider":
                    controlPath = "~/Web/UI/Externals/ExternalAssembliesList.ascx";
                    break;
            }

            PlaceHolder providersPh = ProvidersPlaceHolder;
            Control control;

            providersPh.Controls.Clear();
            control = LoadControl(controlPath);
            control.ID = providers.SelectedValue;
            providersPh.Controls.Add(control);
        }

        /// <summary>
        /// Runs only when the list has a selected factory hash. The editor is invalidated only when
        /// an earlier hash exists and differs, so the first pick never invalidates. A factory
        /// creation failure is shown as an error, and Factory keeps its previous value.
        /// </summary>
        void OnMethodBindingRetrieveFactory(object sender, EventArgs e)
        {
            IDynamicProxyFactoryListEditor factoryList = FactoryList;
            if (factoryList != null && !String.IsNullOrEmpty(factoryList.SelectedFactoryHash))
            {
                if (SelectedFactoryHash != null && factoryList.SelectedFactoryHash != SelectedFactoryHash)
                {
                    this.MethodBinding.Invalidate();
                }

                SelectedFactoryHash = factoryList.SelectedFactoryHash;

                try
                {
                    MethodBinding.Factory = GetService<IDynamicProxyRuntime>().CreateFactory(SelectedProviderName, factoryList.SelectedFactoryName);
                }
                catch (Exception ex)
                {
                    GetService<IUIService>().ShowError(ex.Message);
                }
            }
        }

        void OnMethodBindingRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            if (RetrieveRuntime != null)
            {
                RetrieveRuntime(this, e);
            }
        }

        /// <summary>
        /// Leaving the method binding page fills the fields page from the chosen method's result.
        /// </summary>
        void OnWizardFormNextButtonClick(object sender, WizardFormNavigationEventArgs e)
        {
            if (e.CurrentPageIndex == MethodBindingPageIndex)
            {
                PopulateMembers();
            }
        }

        /// <summary>
        /// Builds MethodDataReader&lt;TReturn, TElement&gt; from the method's return type, where
        /// TElement is the enumerable element type or the return type itself. For example,
        /// List&lt;Order&gt; gives MethodDataReader&lt;List&lt;Order&gt;, Order&gt;. It then
        /// narrows that type by DataSource and lists its public properties and fields by name.
        /// </summary>
        private void PopulateMembers()
        {
            ListBox listBox = ResultMembersListBox;
            Type type;
            Type dataSourceType;
            string path;

            // The list is cleared up front, so every early return below leaves it empty.
            listBox.Items.Clear();

            MethodBinding methodBinding = MethodBinding.MethodBinding;
            if (methodBinding != null)
            {
                // Try to obtain element type if is enumerable
                type = methodBinding.MethodInfo.ReturnParameter.ParameterType;
                dataSourceType = null;
                path = DataSource;

                if (typeof(IEnumerable).IsAssignableFrom(type))
                {
                    dataSourceType = typeof(MethodDataReader<,>).MakeGenericType(type, type.GetEnumerableElementType());
                }
                else
                {
                    dataSourceType = typeof(MethodDataReader<,>).MakeGenericType(type, type);
                }

                // A DataSource wrapped in braces is parsed as an expression; any other value is a
                // property or field path on the element type; an empty one means the element type
                // itself.
                if (!string.IsNullOrEmpty(path))
                {
                    try
                    {
                        // Check if path is a binding
                        if (path[0] == '{' && path[path.Length - 1] == '}')
                        {
                            // Strips the braces. The second Remove uses the original length: for
                            // "{Items}" (length 7), Remove(0, 1) gives "Items}" and Remove(5)
                            // gives "Items".
                            path = path.Remove(0, 1).Remove(path.Length - 2);

                            RetrieveExpressionArgumentsEventArgs args = new RetrieveExpressionArgumentsEventArgs();
                            OnMethodBindingRetrieveRuntime(this, args);

                            // The parse context knows every type from the factory's reflector plus
                            // the reader type, which is also the runtime expression's
                            // DataSourceType. The resolved type is the type of the parsed
                            // expression body.
                            RuntimeExpression runtimeExpression = RuntimeExpression.Create(args.RuntimeArguments);
                            ExpressionParseContext ctx = ExpressionParseContext.Create(runtimeExpression);

                            foreach (Type t in MethodBinding.Factory.Reflector.GetTypes())
                            {
                                ctx.WellKnownTypes.Add(t);
                            }
                            ctx.WellKnownTypes.Add(dataSourceType);

                            runtimeExpression.DataSourceType = dataSourceType;
                            dataSourceType = SqExpression.Object(path).Parse(ctx).Body.Type;
                        }
                        else
                        {
                            // Generic argument 1 is the element type; a path not found on it
                            // throws, which the catch below turns into an error message.
                            dataSourceType = dataSourceType.GetGenericArguments()[1].GetPropertyOrFieldType(path);
                            if (dataSourceType == null)
                            {
                                throw Utility.ThrowUtil.UnknownPropertyOrField(path);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.GetService<IUIService>().ShowError(ex);
                        return;
                    }
                }
                else
                {
                    dataSourceType = dataSourceType.GetGenericArguments()[1];
                }

                // Usually for Enumerable<T>
                if (dataSourceType.IsEnumerable())
                {
                    dataSourceType = dataSourceType.GetEnumerableElementType();
                }

                // Return and does not process if is primitive type
                if (dataSourceType.IsPrimitiveType())
                {
                    return;
                }

                // The set removes duplicate members, and the sort orders entries by name; indexed
                // properties are left out, while fields and plain properties are listed.
                HashSet<MemberInfo> members = new HashSet<MemberInfo>();
                members.UnionWith(dataSourceType.GetProperties());
                members.UnionWith(dataSourceType.GetFields());

                foreach (MemberInfo member in members.OrderBy(m => m.Name))
                {
                    if ((member is PropertyInfo) == false || ((PropertyInfo)member).GetIndexParameters().Length == 0) // Does not include index properties
                    {
                        listBox.Items.Add(member.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Finish and Cancel are re-raised with this control as sender and empty arguments.
        /// </summary>
        private void OnFinishButtonClick(object sender, EventArgs e)
        {
            if (FinishButtonClick != null)
            {
                FinishButtonClick(this, EventArgs.Empty);
            }
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            if (CancelButtonClick != null)
            {
                CancelButtonClick(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The ShowInternalDataSource command repopulates the fields, for example after DataSource
        /// was edited.
        /// </summary>
        private void OnFormWizardCommand(object sender, WizardFormCommandEventArgs e)
        {
            if (e.CommandName == "ShowInternalDataSource")
            {
                PopulateMembers();
            }
        }

        /// <summary>
        /// Order matters here. The provider is selected and its list control loaded before
        /// SelectedFactoryName is set, because that name is written into the loaded list control.
        /// DataSource is only overwritten when the definition has one.
        /// </summary>
        internal void InitFrom(MethodDataSourceDefinition ds)
        {
            // MethodBindingEditors
            MethodBindingEditor editor = MethodBinding;

            MethodDefinition methodDefinition = ds.Method;
            this.SelectedProviderName = methodDefinition.ProviderName;
            // Calls the sender/EventArgs overload, which reloads from ProvidersDropDownList
            // regardless of the arguments.
            OnProvidersSelectedIndexChanged(ProvidersDropDownList, EventArgs.Empty);

            this.SelectedFactoryName = methodDefinition.FactoryName;

            if (ds.InternalDataSource != null)
            {
                this.DataSource = ds.InternalDataSource;
            }

            editor.ServiceName = methodDefinition.TypeName;
            editor.Signature = methodDefinition.Signature;
            editor.BindingsXml = methodDefinition.Bindings;
            editor.CredentialType = methodDefinition.CredentialType;
            editor.CredentialName = methodDefinition.CredentialName;
            editor.AuthenticationType = methodDefinition.AuthenticationType;
            editor.IsOneWay = methodDefinition.IsOneWay;
        }

        /// <summary>
        /// Mirrors InitFrom; an empty DataSource is stored as null.
        /// </summary>
        internal void SaveTo(MethodDataSourceDefinition ds)
        {
            ds.InternalDataSource = (string.IsNullOrEmpty(DataSource) ? null : DataSource);

            MethodBindingEditor editor = MethodBinding;
            MethodDefinition methodDefinition = ds.Method;
            methodDefinition.ProviderName = this.SelectedProviderName;
            methodDefinition.FactoryName = this.SelectedFactoryName;
            methodDefinition.TypeName = editor.ServiceName;
            methodDefinition.Signature = editor.Signature;
            methodDefinition.Bindings = editor.BindingsXml;
            methodDefinition.CredentialType = editor.CredentialType;
            methodDefinition.CredentialName = editor.CredentialName;
            methodDefinition.AuthenticationType = editor.AuthenticationType;
            methodDefinition.IsOneWay = editor.IsOneWay;
        }

        #endregion Methods
    }

    /// <summary>
    /// Holds the list instance exactly as passed, so handlers that change Methods change the
    /// caller's list.
    /// </summary>
    public sealed class MethodPopulatingEventArgs : EventArgs
    {
        private readonly List<MethodInfo> methods;

        public MethodPopulatingEventArgs(List<MethodInfo> methods)
        {
            this.methods = methods;
        }

        public List<MethodInfo> Methods { get { return methods; } }
    }
}
