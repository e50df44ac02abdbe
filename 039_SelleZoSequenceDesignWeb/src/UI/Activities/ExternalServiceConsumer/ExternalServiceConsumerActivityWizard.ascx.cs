/*
 * Drives the external service consumer wizard: the user picks an external assembly on page 1 and
 * binds a service method on page 2, which is also the default details page. On the first GET,
 * OnPreRender copies the activity's method definition into both controls, and SaveTo copies the
 * binding back when an assembly is selected. The method binding editor pulls its proxy factory and
 * its runtime arguments through events, which are attached lazily the first time Wizard is read. A
 * view-state hash of the chosen assembly lets a later factory request notice that the assembly
 * changed and invalidate the stale binding.
 */
using System;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Displet;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.Externals;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Externals;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Activities.ExternalServiceConsumer
{
	public class ExternalServiceConsumerActivityWizard : ActivityWizardView
	{
		private const int UseExistingExternalServicePageIndex = 1;
		private const int MethodBindingPageIndex = 2;

		/// <summary>
		/// Plain field, not view state, so the editor's handlers are attached once per request on
		/// each new page instance and never twice within one.
		/// </summary>
		private bool eventsAttached = false;

		protected WizardForm WizardForm;
		protected WizardTemplatedPage ActivityDetailsPage;
		protected WizardTemplatedPage UseExternalAssemblyPage;
		protected WizardTemplatedPage MethodBindingPage;

		public override WizardForm Wizard
		{
			get
			{
				if (!eventsAttached)
				{
					this.AttachEvents();
				}
				return this.WizardForm;
			}
		}

		protected override int DefaultDetailsPageIndex
		{
			get { return MethodBindingPageIndex; }
		}

		private ExternalServiceConsumerActivity Activity
		{
			get { return (ExternalServiceConsumerActivity)Host.WorkflowElement; }
		}

		private ExternalAssembliesList ExternalAssembliesList
		{
			// Both lookups go by fixed page index and control ID on every read, so reordering the
			// wizard pages means updating the index constants.
			get { return this.WizardForm.WizardPages[UseExistingExternalServicePageIndex].FindControl<ExternalAssembliesList>("ExternalAssembliesList"); }
		}

		private Dynamic.MethodBindingEditor MethodBinding
		{
			get { return this.WizardForm.WizardPages[MethodBindingPageIndex].FindControl<Dynamic.MethodBindingEditor>("MethodBinding"); }
		}

		private ExternalAssemblyDefinition SelectedDefinition
		{
			get { return this.ExternalAssembliesList.SelectedDefinition; }
		}

		private string DefinitionHash
		{
			get { return this.ViewState.Get<string>("DefinitionHash"); }
			set { this.ViewState.Set("DefinitionHash", value); }
		}

		public override void SaveTo(Activity workflowElement)
		{
			base.SaveTo(workflowElement);
			// With no assembly selected, the method definition is left exactly as base.SaveTo left
			// it.
			var definition = this.SelectedDefinition;
			if (definition != null)
			{
				var methodBinding = this.MethodBinding;
				var methodDefinition = ((ExternalServiceConsumerActivity)workflowElement).Method;

				methodDefinition.FactoryName = definition.Name;
				methodDefinition.TypeName = methodBinding.ServiceName;
				methodDefinition.Signature = methodBinding.Signature;
				methodDefinition.Bindings = methodBinding.BindingsXml;
                methodDefinition.CredentialType = methodBinding.CredentialType;
                methodDefinition.CredentialName = methodBinding.CredentialName;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Only the first GET seeds the controls; on postbacks they keep their posted state.
			if (!this.Page.IsPostBack)
			{
				var methodDefinition = Activity.Method;
				this.ExternalAssembliesList.SelectedDefinitionName = methodDefinition.FactoryName;
				this.MethodBinding.ServiceName = methodDefinition.TypeName;
				this.MethodBinding.Signature = methodDefinition.Signature;
				this.MethodBinding.BindingsXml = methodDefinition.Bindings;
                this.MethodBinding.CredentialType = methodDefinition.CredentialType;
                this.MethodBinding.CredentialName = methodDefinition.CredentialName;
		    }
			base.OnPreRender(e);
		}

		protected override void Render(System.Web.UI.HtmlTextWriter writer)
		{
			if (this.Wizard.ActivePageIndex == MethodBindingPageIndex)
			{
				var definition = this.SelectedDefinition;
				if (definition != null)
				{
					this.Wizard.ActivePage.Title = String.Format("External Service Consumer \"{0}\" Request Bindings", definition.Name);
				}
			}
			base.Render(writer);
		}

		private void AttachEvents()
		{
			this.MethodBinding.RetrieveFactory += new EventHandler(OnMethodBindingRetrieveFactory);
			this.MethodBinding.RetrieveRuntime += new EventHandler<SelleZo.Sequence.Design.Web.UI.Expressions.RetrieveExpressionArgumentsEventArgs>(OnMethodBindingRetrieveRuntime);

			this.eventsAttached = true;
		}

		private void OnMethodBindingRetrieveFactory(object sender, EventArgs e)
		{
			var definition = this.SelectedDefinition;
			if (definition != null)
			{
				// The hash is empty before the first factory request, so nothing is invalidated
				// then. After that, a different hash, as when the user picks another assembly,
				// clears the editor's bindings before the new factory is set.
				string definitionHash = this.DefinitionHash;
				if (!String.IsNullOrEmpty(definitionHash))
				{
					if (definition.HashString != definitionHash)
					{
						MethodBinding.Invalidate();
					}
				}
				// Stored before the factory is created, so a failing CreateFactory still records
				// this assembly as the one last seen.
				this.DefinitionHash = definition.HashString;
				try
				{
					ExternalServiceProxyFactoryProvider provider = (ExternalServiceProxyFactoryProvider)GetService<SelleZo.Sequence.Dynamic.IDynamicProxyRuntime>().GetProvider("ExternalServiceConsumerProvider");
					this.MethodBinding.Factory = provider.CreateFactory(definition);
				}
				catch (Exception ex)
				{ 
					// Failures are traced and shown through IUIService instead of rethrown, and
					// the editor's Factory stays unchanged.
					SelleZo.Sequence.Diagnostics.DiagnosticUtility.Designtime.TraceErrorData(ex);
					this.Host.GetService<IUIService>().ShowError(ex.Message);
				}
			}
		}

		private void OnMethodBindingRetrieveRuntime(object sender, SelleZo.Sequence.Design.Web.UI.Expressions.RetrieveExpressionArgumentsEventArgs e)
		{
			// The workflow element being edited is passed as the only runtime argument.
			e.RuntimeArguments = new object[] { this.Host.WorkflowElement };
		}
	}
}
