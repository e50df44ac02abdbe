/*
 * Edits the method data source of one dynamic-method attachment inside a two-page wizard. The
 * first page picks a provider and loads that provider's factory list control; the second binds a
 * method whose return type yields attachment info. The definition comes from the modal dialog's
 * object on the first request and is kept in ViewState after that. On the first render InitEditor
 * pushes the stored definition into the controls. On finish, GetSerializeObject copies the
 * controls back, binary-serializes the definition, protects it with the machine key and returns
 * Base64. Finish, cancel and runtime-argument requests are forwarded to the hosting page through
 * events.
 */
namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Design.Web.UI.Dynamic;
    using SelleZo.Sequence.Design.Web.UI.Expressions;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Dynamic;
    using SelleZo.Sequence.Messaging;
    using SelleZo.Sequence.Dynamic.Data;

    public class DynamicMethodMessageAttachmentEditor : SequenceUserControl
    {
        /// <summary>
        /// Purpose string passed to MachineKey.Protect here and to MachineKey.Unprotect in
        /// MessageAttachments; both sides must use the same value or the payload is rejected.
        /// </summary>
        internal const string DataSourceProtectionPurpose = "MessageAttachmentDataSource";

        /// <summary>
        /// Positions of the factory page and the method binding page in WizardForm.WizardPages; the
        /// control lookups below depend on them.
        /// </summary>
        private int FactoryPageIndex = 0;
        private int MethodBindingPageIndex = 1;

        protected WizardForm WizardForm;
        protected WizardTemplatedPage SelectFactoryPage;
        protected WizardTemplatedPage BindingsPage;

        /// <summary>
        /// Makes sure the definition was loaded once, then reads it from ViewState, so every
        /// postback works on the same stored definition that GetSerializeObject later updates.
        /// </summary>
        private MethodDataSourceDefinition MethodDataSourceDefinition
        {
            get
            {
                EnsureMethodDataSourceDefinition();
                return ViewState.Get<MethodDataSourceDefinition>("dataSourceDefinition");
            }
        }

        // Factory
        private DropDownList ProvidersDropDownList
        {
            get
            {
                return this.WizardForm.WizardPages[FactoryPageIndex].FindControl<DropDownList>("ProvidersDropDownList");
            }
        }

        private PlaceHolder ProvidersPlaceHolder
        {
            get
            {
                return this.WizardForm.WizardPages[FactoryPageIndex].FindControl<PlaceHolder>("ProvidersPh");
            }
        }

        private MethodBindingEditor MethodBinding
        {
            get { return this.WizardForm.WizardPages[MethodBindingPageIndex].FindControl<MethodBindingEditor>("MethodBinding"); }
        }

        // Controls properties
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

        /// <summary>
        /// Goes through FactoryList, so the provider's list control must already be loaded into the
        /// placeholder; InitEditor sets the provider first for that reason.
        /// </summary>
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
        /// Hash of the factory last used for the method binding, kept across postbacks so that a
        /// change of factory can be detected.
        /// </summary>
        private string SelectedFactoryHash
        {
            get { return ViewState.Get<string>("SelectedFactoryHash"); }
            set { ViewState.Set<string>("SelectedFactoryHash", value); }
        }

        /// <summary>
        /// The factory list is the first child that OnProvidersSelectedIndexChanged put into the
        /// placeholder; this returns null while nothing has been loaded.
        /// </summary>
        private IDynamicProxyFactoryListEditor FactoryList
        {
            get
            {
                PlaceHolder factoryPlaceHolder = this.ProvidersPlaceHolder;

                if (factoryPlaceHolder.Controls.Count > 0)
                {
                    return factoryPlaceHolder.Controls[0] as IDynamicProxyFactoryListEditor;
                }
                return null;
            }
        }

        /// <summary>
        /// Raised when the method binding editor asks for runtime arguments; the host fills
        /// e.RuntimeArguments.
        /// </summary>
        public event EventHandler<RetrieveExpressionArgumentsEventArgs> RetrieveRuntime;
        public event EventHandler FinishButtonClick;
        public event EventHandler CancelButtonClick;

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            WizardForm wizardForm = this.WizardForm;

            wizardForm.FinishButtonClick += OnFinishButtonClick;
            wizardForm.CancelButtonClick += OnCancelButtonClick;
            
            DropDownList providers = this.ProvidersDropDownList;
            providers.SelectedIndexChanged += OnProvidersSelectedIndexChanged;
            
            providers.AutoPostBack = true;
            // Dynamically loaded controls must be recreated on every request. Reloading the list
            // for the posted provider here restores it under the same ID, so its state and
            // postback data can be applied to it.
            if (Page.IsPostBack && !string.IsNullOrEmpty(providers.SelectedValue))
            {
                OnProvidersSelectedIndexChanged(providers);
            }

            MethodBindingEditor methodBinding = this.MethodBinding;
            methodBinding.RetrieveFactory += OnMethodBindingRetrieveFactory;
            methodBinding.RetrieveRuntime += OnMethodBindingRetrieveRuntime;
            methodBinding.PopulateMethodsList += OnPopulateMethodsList;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!IsPostBack)
            {
                // Init Editor
                InitEditor();
            }
        }

        private void OnPopulateMethodsList(object sender, MethodPopulatingEventArgs e)
        {
            // Keeps only methods whose return type yields IMessageAttachmentInfo, either directly
            // or as a collection, so only attachment-producing methods can be bound.
            e.Methods.RemoveAll(t => !this.ImplementType<IMessageAttachmentInfo>(t.ReturnType));
        }

        private void OnProvidersSelectedIndexChanged(object sender, EventArgs e)
        {
            OnProvidersSelectedIndexChanged(this.ProvidersDropDownList);
        }

        /// <summary>
        /// Replaces the placeholder's content with the list control for the selected provider. The
        /// control's ID is the provider value, so the same provider gets the same ID on each
        /// request.
        /// </summary>
        private void OnProvidersSelectedIndexChanged(DropDownList providers)
        {
            string factoryNamesListaControlPath = string.Empty;

            switch (providers.SelectedValue)
            {
                case "WebServiceConsumerProvider":
                    factoryNamesListaControlPath = "~/Web/UI/Web/Services/WsConsumersList.ascx";
                    break;
                case "WcfServiceConsumerProvider":
                    factoryNamesListaControlPath = "~/Web/UI/ServiceModel/WcfConsumersList.ascx";
                    break;
                case "ExternalServiceConsumerProvider":
                    factoryNamesListaControlPath = "~/Web/UI/Externals/ExternalAssembliesList.ascx";
                    break;
            }

            PlaceHolder providerPanel = this.ProvidersPlaceHolder;
            providerPanel.Controls.Clear();
            Control targetControl = LoadControl(factoryNamesListaControlPath);
            targetControl.ID = providers.SelectedValue;
            providerPanel.Controls.Add(targetControl);
        }

        private void OnMethodBindingRetrieveFactory(object sender, EventArgs e)
        {
            IDynamicProxyFactoryListEditor list = this.FactoryList;
            // Nothing happens until a factory is chosen in the list.
            if (list != null && !string.IsNullOrEmpty(list.SelectedFactoryHash))
            {
                // A hash that differs from the stored one means the user switched factories, so
                // bindings made against the old factory are invalidated; the first selection, when
                // no hash is stored yet, keeps them.
                if (SelectedFactoryHash != null && list.SelectedFactoryHash != SelectedFactoryHash)
                {
                    this.MethodBinding.Invalidate();
                }

                SelectedFactoryHash = list.SelectedFactoryHash;

                // Failures to create the factory are shown to the user through IUIService instead
                // of escaping the event handler; in that case the binding's factory is left
                // unchanged.
                try
                {
                    this.MethodBinding.Factory = this.GetService<IDynamicProxyRuntime>()
                                                    .CreateFactory(this.SelectedProviderName, list.SelectedFactoryName);
                }
                catch (Exception ex)
                {
                    this.GetService<IUIService>().ShowError(ex.Message);
                }
            }
        }

        private void OnMethodBindingRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            if (this.RetrieveRuntime != null)
            {
                this.RetrieveRuntime(this, e);
            }
        }

        private void OnFinishButtonClick(object sender, EventArgs e)
        {
            if (this.FinishButtonClick != null)
            {
                this.FinishButtonClick(this, EventArgs.Empty);
            }
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            if (this.CancelButtonClick != null)
            {
                this.CancelButtonClick(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs only while ViewState holds no definition. It takes the attachment passed as the
        /// dialog object, read through the request query string, and stores its MethodDataSource,
        /// so later requests reuse the ViewState copy.
        /// </summary>
        private void EnsureMethodDataSourceDefinition()
        {
            if (ViewState["dataSourceDefinition"] == null)
            {
                var options = new ShowModalDialogOptions(this, Request.Url.Query);
                if (options.Object != null)
                {
                    DynamicMethodMessageAttachment currentFormAttachment = options.Object as DynamicMethodMessageAttachment;
                    ViewState.Set<MethodDataSourceDefinition>("dataSourceDefinition", currentFormAttachment.MethodDataSource);
                }
            }
        }

        /// <summary>
        /// Tells whether a type produces T. It accepts T itself or a subtype, anything assignable
        /// to IEnumerable&lt;T&gt;, an array of T, or a type with a generic interface derived from
        /// IEnumerable&lt;&gt; whose first type argument implements T. For example,
        /// IMessageAttachmentInfo[] passes the array check, and a List of an implementing class
        /// passes the IEnumerable&lt;T&gt; check.
        /// </summary>
        private bool ImplementType<T>(Type t)
        {

            if (typeof(T).IsAssignableFrom(t)
                || typeof(IEnumerable<T>).IsAssignableFrom(t))
            {
                return true;
            }

            if (t.IsArray && typeof(T).IsAssignableFrom(t.GetElementType()))
            {
                // Gets IEnumerable<T> implementations
                return true;
            }

            return t.GetInterfaces().Any(i =>
                i.IsGenericType
                && i.GetGenericTypeDefinition().GetInterface(typeof(IEnumerable<>).FullName) != null
                && i.GetGenericArguments()[0].GetInterface(typeof(T).FullName) != null);
        }

        /// <summary>
        /// Sets the provider, then calls the change handler directly, because setting SelectedValue
        /// from code raises no event. The factory list control that the handler loads must exist
        /// before SelectedFactoryName can be set. The remaining fields go straight to the binding
        /// editor.
        /// </summary>
        private void InitEditor()
        {
            MethodBindingEditor methodBinding = this.MethodBinding;
            MethodDefinition details = MethodDataSourceDefinition.Method;

            SelectedProviderName = details.ProviderName;
            OnProvidersSelectedIndexChanged(this.ProvidersDropDownList, EventArgs.Empty);

            SelectedFactoryName = details.FactoryName;

            methodBinding.ServiceName = details.TypeName;
            methodBinding.Signature = details.Signature;
            methodBinding.BindingsXml = details.Bindings;
            methodBinding.CredentialType = details.CredentialType;
            methodBinding.CredentialName = details.CredentialName;
            methodBinding.AuthenticationType = details.AuthenticationType;
            methodBinding.IsOneWay = details.IsOneWay;
        }

        /// <summary>
        /// Copies the controls back into the stored definition, the reverse of InitEditor. It then
        /// binary-serializes the definition, protects the bytes under DataSourceProtectionPurpose
        /// and returns Base64. Base64 contains no commas, so the caller can place it after an index
        /// and a comma.
        /// </summary>
        internal string GetSerializeObject()
        {
            MethodBindingEditor methodBinding = this.MethodBinding;
            MethodDefinition details = MethodDataSourceDefinition.Method;

            details.ProviderName = SelectedProviderName;
            details.FactoryName = SelectedFactoryName;
            details.TypeName = methodBinding.ServiceName;
            details.Signature = methodBinding.Signature;
            details.Bindings = methodBinding.BindingsXml;
            details.CredentialType = methodBinding.CredentialType;
            details.CredentialName = methodBinding.CredentialName;
            details.AuthenticationType = methodBinding.AuthenticationType;
            details.IsOneWay = methodBinding.IsOneWay;

            using (var stream = new System.IO.MemoryStream())
            {
                var bf = new BinaryFormatter();
                bf.Serialize(stream, MethodDataSourceDefinition);

                stream.Flush();
                stream.Position = 0;

                return Convert.ToBase64String(MachineKey.Protect(stream.ToArray(), DataSourceProtectionPurpose));
            }
        }
    }
}
