/*
 * Edits one service consumer definition on a wizard page. The user enters a discovery URL,
 * optional credentials and optional custom client configuration, then runs discovery and sees the
 * service's proxy types and methods in a tree. The working ServiceConsumerDefinition and the
 * IsNew, IsValid and Initialized flags are kept in view state, so they survive the postbacks
 * between discovery, validation and saving. The first PreRender copies an existing definition into
 * the controls; on later requests the posted control values stand. OnDiscoveryUrlButtonClick
 * creates or updates the definition from the discovery result and rebuilds the tree, and the
 * hosting page then calls Save or Delete to write the definition back through the base class's
 * system definition object methods.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities.Design.SourceControlProviders;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Definitions;
using SelleZo.Sequence.Design.Resources;
using SelleZo.Sequence.Design.Web.UI.Activities;
using SelleZo.Sequence.Design.Web.UI.Security;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.ServiceConsumers;
using SelleZo.Sequence.ServiceModel;
using SelleZo.Sequence.ServiceProcessModel;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
	/// <summary>
	/// SystemTableId points the generic base at the service consumer table, which is where Add,
	/// Update and DeleteSystemDefinitionObject in Save and Delete write.
	/// </summary>
	public class WcfConsumerDisco : SystemDefinitionObjectEditorUserControl<ISystemDefinitionObject>
	{
		protected TextBox DiscoveryUrlTextBox;
		protected CheckBox UseCredentialsCheckBox;
		protected DropDownList CredentialTypeDropDownList;
		protected TextBox CredentialNameTextBox;
		protected Button CredentialNameButton;
		protected CheckBox ApplyCustomConfigCheckBox;
		protected TextBox CustomConfigContentHiddenField;
		protected Button ApplyCustomConfigButton;
		protected Button DiscoveryUrlButton;
		protected TextBox NameTextBox;
		protected TreeView ServicesTreeView;
		protected CheckBox EnableRuntimeConfigCheckBox;
		protected RadioButtonList RuntimeConfigOptionsRadioButtonList;

		/// <summary>
		/// Gets the system table id for the web service consumer table.
		/// </summary>
		public override Guid SystemTableId
		{
			get
			{
				return ServiceConsumerSystemDefinitionObjectProvider.ServiceConsumerTableDataSourceGuid;
			}
		}

		/// <summary>
		/// Gets or sets the web service consumer definition.
		/// </summary>
		public ServiceConsumerDefinition Definition
		{
			get
			{
				// A null definition means no discovery has produced one yet for a new consumer;
				// Save rejects that case and the first PreRender then skips filling the controls.
				return ViewState.Get<ServiceConsumerDefinition>("Definition");
			}
			set
			{
				ViewState.Set("Definition", value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the definition has a valid service url.
		/// </summary>
		public bool IsValid
		{
			get
			{
				// With nothing stored, this defaults to the opposite of IsNew. An existing
				// consumer starts valid, while a new one becomes valid only after a successful
				// discovery. The wizard reads this flag to enable its Ok button.
				return ViewState.Get<bool>("IsValid", !IsNew);
			}
			set
			{
				ViewState.Set("IsValid", value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the web service consumer is new.
		/// </summary>
		public bool IsNew
		{
			get
			{
				return ViewState.Get<bool>("IsNew");
			}
			set
			{
				ViewState.Set("IsNew", value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the web service consumer has changes to be saved.
		/// </summary>
		public bool HasChanges
		{
			get
			{
				return ViewState.Get<bool>("HasChanges", true);
			}
			private set
			{
				ViewState.Set("HasChanges", value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the discovery doc client protocol (cs) can be used in the source control provider.
		/// </summary>
		public bool AllowDiscoveryClientProtocol
		{
			get
			{
				return ViewState.Get<bool>("AllowDiscoveryClientProtocol", true);
			}
			private set
			{
				ViewState.Set("AllowDiscoveryClientProtocol", value);
			}
		}

		/// <summary>
		/// Set after the first PreRender so the controls are filled from Definition only once;
		/// after that, the posted values are not overwritten.
		/// </summary>
		private bool Initialized
		{
			get
			{
				return ViewState.Get<bool>("Initialized");
			}
			set
			{
				ViewState.Set("Initialized", value);
			}
		}

		/// <summary>
		/// Overridden to use the name textbox for validation.
		/// </summary>
		protected override ITextControl ControlToValidateForSpecialCharacters
		{
			get { return NameTextBox; }
		}
			
		/// <summary>
		/// Saves the current web service consumer changes to the definition database.
		/// </summary>
		public void Save()
		{
			// Returns without saving when page validation failed, so the name, credential and
			// configuration validators must already have run when Save is called.
			if(!Page.IsValid)
				return;
			try
			{
				var definition = Definition;
				if (definition == null)
				{
					throw new InvalidOperationException(DesignRs.ExDiscoDocumentRequired);
				}
				// Custom configuration XML is stored only while its checkbox is ticked; unticking
				// clears any earlier XML from the definition.
				if (ApplyCustomConfigCheckBox.Checked)
				{
					definition.ConfigurationXml = CustomConfigContentHiddenField.Text;
				}
				else
				{
					definition.ConfigurationXml = null;
				}

				if (EnableRuntimeConfigCheckBox.Checked)
				{
					definition.ConfigurationEnabled = true;
					// The radio list uses "1" for using the configuration file and "0" otherwise,
					// and any other value counts as false.
					definition.UseConfigurationFile = RuntimeConfigOptionsRadioButtonList.SelectedValue == "1";
				}
				else
				{
					definition.ConfigurationEnabled = false;
					definition.UseConfigurationFile = false;
				}
				
				// After the first add, IsNew is cleared, so a second Save on the same control
				// updates the row instead of inserting another one.
				if(IsNew)
				{
					AddSystemDefinitionObject(((ISystemDefinitionObjectConverter)definition).ToSystemDefinitionObject());
					IsNew = false;
				}
				else
				{
					UpdateSystemDefinitionObject(((ISystemDefinitionObjectConverter)definition).ToSystemDefinitionObject());
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Removes the current web service consumer from the definition database.
		/// </summary>
		public void Delete()
		{
			if (!Page.IsValid)
				return;

			try
			{
				ISystemDefinitionObjectConverter definition = Definition;
				// A consumer that was never saved has no stored row, so only existing consumers
				// are deleted.
				if (!IsNew)
				{
					DeleteSystemDefinitionObject(definition.ToSystemDefinitionObject().Id);
				}
			}
			catch
			{
				throw;
			}
		}

		#region Event Handling Members

		/// <summary>
		/// Raises the Load event.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Server-side event subscriptions do not persist across requests, so they are attached
			// on every load; Load runs before postback events are raised, so the clicks still
			// reach these handlers.
			DiscoveryUrlButton.Click += OnDiscoveryUrlButtonClick;
			NameTextBox.TextChanged += OnNameTextBoxTextChanged;
		}

		/// <summary>
		/// Raises the PreRender event.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			this.RegisterControlOnClient(UseCredentialsCheckBox);
			this.RegisterControlOnClient(CredentialTypeDropDownList);
			this.RegisterControlOnClient(CredentialNameTextBox);
			this.RegisterControlOnClient(CredentialNameButton);

			this.RegisterControlOnClient(ApplyCustomConfigCheckBox);
			this.RegisterControlOnClient(ApplyCustomConfigButton);
			this.RegisterControlOnClient(CustomConfigContentHiddenField);

			this.RegisterControlOnClient(EnableRuntimeConfigCheckBox);

			// Both buttons open modal dialogs. The options name the text box meant to receive the
			// dialog's value, and CancelPostBack is set on each.
			CredentialNameButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(new SelleZo.Sequence.Design.Web.UI.Security.RunAsListWizardOptions(this) { ClientValueControl = "CredentialNameTextBox", CancelPostBack = true });
			ApplyCustomConfigButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(new WcfConfigEditorOptions(this) { ClientValueControl = "CustomConfigContentHiddenField", CancelPostBack = true });

			ServiceConsumerDefinition definition = Definition;
			// Runs only on the first render of this control, as tracked by the Initialized flag in
			// view state.
			if (!Initialized)
			{
				try
				{
					// None is left out of the list because the UseCredentials checkbox, not a list
					// entry, stands for using no credentials.
					CredentialTypeDropDownList.DataSource = ((CredentialType[])Enum.GetValues(typeof(CredentialType)))
						.Where(ct => ct != CredentialType.None);
					CredentialTypeDropDownList.DataBind();

					if (definition != null)
					{
						// An existing definition counts as valid without running a new discovery.
						IsValid = true;

						DiscoveryUrlTextBox.Text = definition.DiscoveryUrl;
						NameTextBox.Text = definition.Name;

						if (definition.CredentialType != CredentialType.None)
						{
							UseCredentialsCheckBox.Checked = true;
							CredentialTypeDropDownList.TrySetSelectedValue(definition.CredentialType.ToString());
							CredentialNameTextBox.Text = definition.CredentialName;
						}

						if (!string.IsNullOrEmpty(definition.ConfigurationXml))
						{
							ApplyCustomConfigCheckBox.Checked = true;
							CustomConfigContentHiddenField.Text = definition.ConfigurationXml;
						}

						if (definition.ConfigurationEnabled)
						{
							EnableRuntimeConfigCheckBox.Checked = true;
							
							if (definition.UseConfigurationFile)
							{
								RuntimeConfigOptionsRadioButtonList.SelectedValue = "1";
							}
						}

						// Compiles the proxy from the stored definition so the tree shows the
						// service before any new discovery.
						PopulateConsumers();
					}
				}
				finally
				{
					// Set in finally so that a failure while filling the controls is not retried
					// on every later render.
					Initialized = true;
				}
			}

			// Defaults to "0" when nothing is selected, so OnUseCustomConfigServerValidate and
			// Save always see a definite value.
			if (RuntimeConfigOptionsRadioButtonList.SelectedValue == string.Empty)
			{
				RuntimeConfigOptionsRadioButtonList.SelectedValue = "0";
			}

			// For each unticked checkbox, the page calls that checkbox's client click handler at
			// startup. This gives the client the same state it would have after the user unticked
			// the box.
			if (!UseCredentialsCheckBox.Checked)
			{
				this.Page.ClientScript.RegisterStartupScript(typeof(Page), "OnUseCredentialsCheckBoxClicked", "OnUseCredentialsCheckBoxClicked();", true);
			}

			if (!ApplyCustomConfigCheckBox.Checked)
			{
				this.Page.ClientScript.RegisterStartupScript(typeof(Page), "OnApplyCustomConfigCheckBoxClicked", "OnApplyCustomConfigCheckBoxClicked();", true);
			}

			if (!EnableRuntimeConfigCheckBox.Checked)
			{
				this.Page.ClientScript.RegisterStartupScript(typeof(Page), "OnEnableRuntimeConfigCheckBoxClicked", "OnEnableRuntimeConfigCheckBoxClicked();", true);
			}

			// The return value of wcfConsumerOnSubmit decides whether the form is submitted.
			Page.ClientScript.RegisterOnSubmitStatement(typeof(Page), "disableUI", "return wcfConsumerOnSubmit();");

			SpecialCharactersErrorMessage = RsAlerts.NameSpecialCharacter2;

			base.OnPreRender(e);
		}

		/// <summary>
		/// ASP.NET ignores posted values of read-only text boxes. If ReadOnly were set before
		/// postback processing, the credential name written by the dialog into
		/// CredentialNameTextBox would be lost.
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			/*
			 * ReadOnly attribute must be only added on rendering. Otherwise it will never be enabled when postback.
			 */
			CredentialNameTextBox.ReadOnly = true;

			base.Render(writer);
		}

		/// <summary>
		/// Validates if the definition name is already defined.
		/// </summary>
		protected void OnNameServerValidate(object source, ServerValidateEventArgs args)
		{
			// Names are compared case-insensitively, so a new consumer named "Orders" clashes with
			// an existing "orders".
			if (IsNew)
			{
				args.IsValid = !ServiceConsumerDefinition.GetServiceConsumers(this)
					.Any(d => string.Compare(d.Name, args.Value, true) == 0);
			}
			else
			{
				// An existing consumer skips its own row by id, so keeping its current name stays
				// valid.
				var id = Definition.Id;
				args.IsValid = !ServiceConsumerDefinition.GetServiceConsumers(this)
					.Any(d => d.Id != id && string.Compare(d.Name, args.Value, true) == 0);
			}
		}

		/// <summary>
		/// Validates credentials information.
		/// </summary>
		protected void OnCredentialNameServerValidate(object source, ServerValidateEventArgs args)
		{
			bool valid = true;

			if(UseCredentialsCheckBox.Checked)
			{
				// Only the Store credential type requires a name; other types pass with an empty
				// name.
				if(CredentialTypeDropDownList.SelectedValue == CredentialType.Store.ToString())
				{
					valid = CredentialNameTextBox.Text.Length > 0;
				}
			}

			args.IsValid = valid;
		}

		/// <summary>
		/// Validates the config params if using the runtime config.
		/// </summary>
		protected void OnUseCustomConfigServerValidate(object source, ServerValidateEventArgs args)
		{
			bool valid = true;

			// args.Value is the radio selection. When runtime configuration is on and "0" (no
			// configuration file) is chosen, custom configuration must be ticked and have content.
			if (EnableRuntimeConfigCheckBox.Checked && args.Value == "0")
			{
				valid = ApplyCustomConfigCheckBox.Checked && CustomConfigContentHiddenField.Text.Length > 0;
			}

			args.IsValid = valid;
		}

		/// <summary>
		/// When ticked, the configuration is generated only if the field is empty, so XML the user
		/// already edited is kept. With no definition yet, the else branch runs, so ticking clears
		/// the field as unticking does.
		/// </summary>
		protected void OnApplyCustomConfigCheckBoxChanged(object sender, EventArgs e)
		{
			if (ApplyCustomConfigCheckBox.Checked && Definition != null)
			{
				if(String.IsNullOrEmpty(CustomConfigContentHiddenField.Text))
				{
					//Get Configuration.
					ServiceConsumerProxyFactoryBuilder sp = new ServiceConsumerProxyFactoryBuilder(Definition, Host);
					CustomConfigContentHiddenField.Text = sp.GenerateConfigurationXml();
				}
			}
			else
			{
				CustomConfigContentHiddenField.Text = String.Empty;
			}

		}

		private void OnDiscoveryUrlButtonClick(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;

			try
			{
				// Clears the tree first, so a failed discovery leaves it empty rather than still
				// showing the previous service.
				PrepareControlsForDiscovery();

				//Discovery url.
				string discoveryUrl = DiscoveryUrlTextBox.Text;

				ServiceDiscoverySession discoveryService = new ServiceDiscoverySession(this);

				ServiceDiscoveryOptions options = new ServiceDiscoveryOptions();
				
				if (UseCredentialsCheckBox.Checked)
				{
					options.CredentialName = CredentialNameTextBox.Text;
					// Enum.Parse throws on an unknown value; the catch below then shows the error.
					options.CredentialType = (CredentialType)Enum.Parse(typeof(CredentialType), CredentialTypeDropDownList.SelectedValue);
				}

				if (ApplyCustomConfigCheckBox.Checked)
				{
					options.ClientConfigurationXml = CustomConfigContentHiddenField.Text;
				}

				ServiceDiscoveryResult result = discoveryService.DiscoverUrl(discoveryUrl, options);
				
				if (result.HasErrors)
				{
					// A failed discovery marks the control invalid, which disables the wizard's Ok
					// button, but leaves the current definition as it was.
					IsValid = false;
					ShowDiscoveryError(discoveryUrl, result.Error);
					return;
				}

				var definition = Definition;

				// A new consumer gets a fresh definition built from the result, while an existing
				// definition object is updated in place.
				if (IsNew)
				{
					definition = result.CreateServiceConsumer();
					Definition = definition;
				}
				else
				{
					result.UpdateServiceConsumer(definition);
				}

				IsValid = true;

				// If the result has no name, the typed name is used, or else the file name of the
				// URL path without its extension. That name is then made unique, so a path
				// /svc/Orders.svc gives "Orders", or "Orders2" if "Orders" is taken.
				if (String.IsNullOrEmpty(definition.Name))
				{
					if (!String.IsNullOrEmpty(NameTextBox.Text))
					{
						definition.Name = GetNewServiceConsumerName(NameTextBox.Text);
					}
					else
					{
						//Set it to the discovery url.
						definition.Name = GetNewServiceConsumerName(System.IO.Path.GetFileNameWithoutExtension(new Uri(discoveryUrl).AbsolutePath));
					}
				}

				NameTextBox.Text = definition.Name;

				// Generated only when the field is still empty, so user-edited configuration is
				// not replaced by a rediscovery.
				if (ApplyCustomConfigCheckBox.Checked && String.IsNullOrEmpty(CustomConfigContentHiddenField.Text))
				{
					//Get Configuration.
					ServiceConsumerProxyFactoryBuilder sp = new ServiceConsumerProxyFactoryBuilder(definition, Host);
					CustomConfigContentHiddenField.Text = sp.GenerateConfigurationXml();
				}
				PopulateConsumers();
			}
			catch (Exception ex)
			{
				// Any failure drops a new definition so a half-discovered consumer cannot be saved.
				if (IsNew)
				{
					Definition = null;
				}
				DiagnosticUtility.Designtime.TraceErrorData(ex);
				// An exception whose message is exactly "uri" is shown as a plain invalid-URL
				// text; any other error goes through GetExceptionMessage.
				string error = (ex.Message == "uri") ? "URL is not valid" : ex.GetExceptionMessage();
				this.Host.GetService<IUIService>().ShowError(error);
			}
		}

		private void OnNameTextBoxTextChanged(object sender, EventArgs e)
		{
			ServiceConsumerDefinition definition = Definition;
			// An empty name is ignored, so clearing the box keeps the definition's previous name.
			if (definition != null && !String.IsNullOrEmpty(NameTextBox.Text))
			{
				definition.Name = NameTextBox.Text;
			}
		}
        #endregion

        private void PrepareControlsForDiscovery()
		{
			ServicesTreeView.Nodes.Clear();
		}

		/// <summary>
		/// Compiles a proxy for the current Definition through the "WcfServiceConsumerProvider" and
		/// lists each proxy type with its methods below it, expanding only the first type node.
		/// Errors are shown rather than thrown, which can leave the tree partly filled.
		/// </summary>
		private void PopulateConsumers()
		{
			if (ServicesTreeView.Nodes.Count > 0)
			{
				ServicesTreeView.Nodes.Clear();
			}

			try
			{
				IDynamicProxyReflector reflector = PreCompiledServiceFactory.Compile(this, "WcfServiceConsumerProvider", Definition).Reflector;
				IList<Type> types = reflector.GetProxyTypes().ToList();

				if (types.Count > 0)
				{
					foreach (Type t in types)
					{
						TreeNode typeNode = new TreeNode(t.Name, t.FullName);
						// Type nodes expand when clicked, while method nodes are given no select
						// action.
						typeNode.SelectAction = TreeNodeSelectAction.Expand;
						ServicesTreeView.Nodes.Add(typeNode);
						PopulateMethods(typeNode, reflector, t);
						//Expand initial
						if (ServicesTreeView.Nodes.Count == 1)
						{
							typeNode.Expand();
						}
					}
				}
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

		private void PopulateMethods(TreeNode parent, IDynamicProxyReflector reflector, Type type)
		{
			IEnumerable<MethodInfo> methods = reflector.GetMethods(type);
			foreach (MethodInfo method in methods)
			{
				//Create Method Nodes.
				TreeNode methodNode = new TreeNode(method.ToString());
				methodNode.SelectAction = TreeNodeSelectAction.None;

				parent.ChildNodes.Add(methodNode);
			}
		}

		/// <summary>
		/// Appends 2, 3 and so on until no existing consumer has the name, compared
		/// case-insensitively. For example, with "Orders" and "Orders2" taken, the result is
		/// "Orders3"; the suffix starts at 2 because count is pre-incremented from 1.
		/// </summary>
		private string GetNewServiceConsumerName(string name)
		{
			//Get Consumers.
			var consumers = ServiceConsumerDefinition.GetServiceConsumers(this);
			
			int count = 1;
			string candidate = name;

			while (consumers.FirstOrDefault(d => string.Compare(d.Name, candidate, true) == 0) != null)
			{
				candidate = name + (++count).ToString(CultureInfo.InvariantCulture);
			}

			return candidate;
		}
		
		private void ShowDiscoveryError(string discoveryUrl, ServiceDiscoveryException error)
		{
			ShowError(error);
		}

		private void ShowError(string error)
		{
			this.GetService<IUIService>().ShowError(error);
		}

		private void ShowError(Exception error)
		{
			this.GetService<IUIService>().ShowError(error);
		}
	}
}
