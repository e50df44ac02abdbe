/*
 * Connects an in-process service consumer activity to its web designer wizard. The designer loads
 * the wizard control and reports that changes are submitted as DefinitionOnly with a timeout of 0.
 * On the first request, the wizard reads the activity's Method settings into a method binding
 * editor. SaveTo writes them back when a consumer definition is selected in the list, and Render
 * titles the binding page after that definition. The binding editor calls back for a proxy factory
 * built from the selected definition and for runtime arguments; these handlers are hooked the
 * first time an instance's Wizard property is read.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Activities;
using SelleZo.Sequence.Design.Web.UI.Dynamic;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.InProcessServiceConsumers;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.InProcessServiceConsumers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Services;

namespace SelleZo.Sequence.Design.Web.UI.Activities.InProcessServiceConsumer
{
	public class InProcessServiceConsumerActivityDesigner : ActivityDesigner
	{
		public override IWorkflowElementWizardView<Activity> GetWizardView()
		{
			return (ActivityWizardView)Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/InProcessServiceConsumer/InProcessServiceConsumerActivityWizard.ascx");
		}

		/// <summary>
		/// Tells the caller to submit only the definition for this activity, with a timeout of 0.
		/// </summary>
		public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
		{
			options = WorkflowEditContextSubmitOptions.DefinitionOnly;
			timeout = 0;
		}
	}

	public class InProcessServiceConsumerActivityWizard : ActivityWizardView
	{
		/// <summary>
		/// Indexes into WizardForm.WizardPages, which must match the page order in the wizard
		/// markup, because the list and the binding editor are found by page index and then by
		/// control id.
		/// </summary>
		private const int UseExistingWebServicePageIndex = 1;
		private const int MethodBindingPageIndex = 2;

		/// <summary>
		/// Set by AttachEvents so that one control instance hooks the binding editor's events only
		/// once, however often Wizard is read.
		/// </summary>
		private bool eventsAttached;

		protected WizardForm WizardForm;

		protected WizardTemplatedPage ActivityDetailsPage;
		protected WizardTemplatedPage UseExistingInProcessServicePage;

		protected WizardTemplatedPage MethodBindingPage;

		protected UpdateProgress UpdateProgress1;

		/// <summary>
		/// Attaches the binding editor handlers on first access, so any code reading Wizard gets a
		/// form whose editor can already ask for its factory and runtime arguments.
		/// </summary>
		public override WizardForm Wizard
		{
			get
			{
				if (!eventsAttached)
				{
					AttachEvents();
				}

				return WizardForm;
			}
		}

		/// <summary>
		/// Makes the method binding page (index 2) the default details page.
		/// </summary>
		protected override int DefaultDetailsPageIndex
		{
			get { return MethodBindingPageIndex; }
		}

		private InProcessServiceConsumerActivity Activity
		{
			get { return (InProcessServiceConsumerActivity)Host.WorkflowElement; }
		}

		private InProcessConsumersList InProcessConsumersList
		{
			get { return WizardForm.WizardPages[UseExistingWebServicePageIndex].FindControl<InProcessConsumersList>("InProcessConsumersList"); }
		}

		private MethodBindingEditor MethodBinding
		{
			get
			{
				return WizardForm.WizardPages[MethodBindingPageIndex].FindControl<MethodBindingEditor>("MethodBinding");
			}
		}

		private InProcessServiceConsumerDefinition SelectedDefinition
		{
			get { return InProcessConsumersList.SelectedDefinition; }
		}

		/// <summary>
		/// Hash of the web service listener last seen, kept in ViewState across postbacks so
		/// OnMethodBindingRetrieveFactory can tell when the listener behind the selected definition
		/// has changed.
		/// </summary>
		private string DefinitionHash
		{
			get { return this.ViewState.Get<string>("DefinitionHash"); }
			set { this.ViewState.Set<string>("DefinitionHash", value); }
		}

		/// <summary>
		/// The base save always runs, but the activity's Method is only overwritten when a
		/// definition is selected; with no selection, Method keeps its earlier values.
		/// </summary>
		public override void SaveTo(Activity workflowElement)
		{
			base.SaveTo(workflowElement);

			var definition = SelectedDefinition;
			if (definition != null)
			{
				var dynamicMethodBinding = MethodBinding;
				var method = ((InProcessServiceConsumerActivity)workflowElement).Method;
				// FactoryName holds the definition name, which OnPreRender uses on a later first
				// request to reselect the definition in the list.
				method.FactoryName = definition.Name;
				method.TypeName = dynamicMethodBinding.ServiceName;
				method.Signature = dynamicMethodBinding.Signature;
				method.Bindings = dynamicMethodBinding.BindingsXml;
				method.CredentialType = dynamicMethodBinding.CredentialType;
				method.CredentialName = dynamicMethodBinding.CredentialName;
				method.AuthenticationType = dynamicMethodBinding.AuthenticationType;
				method.IsOneWay = dynamicMethodBinding.IsOneWay;
			}
		}

		/// <summary>
		/// Only on a first request, and only when the activity already has a FactoryName, the saved
		/// method settings are pushed into the list and the binding editor; on postbacks the
		/// controls keep their posted state.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				var method = Activity.Method;
				if (!String.IsNullOrEmpty(method.FactoryName))
				{
					InProcessConsumersList.SelectedDefinitionName = method.FactoryName;
					var dynamicMethodBinding = MethodBinding;
					dynamicMethodBinding.ServiceName = method.TypeName;
					dynamicMethodBinding.Signature = method.Signature;
					dynamicMethodBinding.BindingsXml = method.Bindings;
					dynamicMethodBinding.CredentialType = method.CredentialType;
					dynamicMethodBinding.CredentialName = method.CredentialName;
					dynamicMethodBinding.AuthenticationType = method.AuthenticationType;
					dynamicMethodBinding.IsOneWay = method.IsOneWay;
				}
			}

			base.OnPreRender(e);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// The title is set just before rendering, so it reflects a definition selected during
			// this request.
			if (Wizard.ActivePageIndex == MethodBindingPageIndex)
			{
				var definition = SelectedDefinition;
				if (definition != null)
				{
					Wizard.ActivePage.Title = String.Format("In-Process Service Consumer \"{0}\" Request Bindings", definition.Name);
				}
			}

			base.Render(writer);
		}

		private void AttachEvents()
		{
			MethodBinding.RetrieveFactory += OnMethodBindingRetrieveFactory;
			MethodBinding.RetrieveRuntime += OnMethodBindingRetrieveRuntime;
			eventsAttached = true;
		}

		/// <summary>
		/// The binding editor is invalidated when no listener exists for the definition's
		/// FactoryName, or when its hash differs from the stored one; an empty stored hash, as on
		/// the first call, never triggers this. E.g. stored "A" and listener now "B": the editor is
		/// invalidated, then "B" is stored.
		/// </summary>
		private void OnMethodBindingRetrieveFactory(object sender, EventArgs e)
		{
			var definition = SelectedDefinition;
			if (definition != null)
			{
				var hash = DefinitionHash;
				var listener = WebServiceListenerDefinition.GetWebServiceListener(this, definition.FactoryName);
				if (listener == null || (!String.IsNullOrEmpty(hash) && listener.HashString != hash))
				{
					MethodBinding.Invalidate();
				}

				// The hash is only updated when a listener exists, so a missing listener leaves
				// the previous hash in place.
				if(listener != null)
					DefinitionHash = listener.HashString;

				// A failure to create the factory is traced and shown through the UI service
				// instead of being rethrown, and the editor's Factory is left unchanged.
				try
				{
					MethodBinding.Factory = this.GetService<IDynamicProxyRuntime>().CreateFactory("InProcessServiceConsumerProvider", definition.Name);
				}
				catch (Exception ex)
				{
					DiagnosticUtility.Designtime.TraceErrorData(ex);
					Host.GetService<IUIService>().ShowError(ex.Message);
				}
			}
		}

		private void OnMethodBindingRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
		{
			// Expressions in the binding editor receive the workflow element being edited as their
			// only runtime argument.
			e.RuntimeArguments = new object[] {Host.WorkflowElement};
		}
	}

}
