/*
 * Dialog page that edits the method data source of a dynamic combo field on a workflow form.
 * Workflow, activity, form and field ids come from the query string, and each object is resolved
 * lazily and cached: Workflow first, then Activity or the form, then the field within the form.
 * The first GET loads the field's settings into the editor. Finish writes them back through a
 * design edit context and closes the dialog, and Cancel only closes it.
 */
namespace SelleZo.Sequence.Design.Web.UI.Forms
{
	using System;
	using Expressions;
	using SelleZo.Sequence.Design.Expressions;
	using SelleZo.Sequence.Forms;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Utility;
	using Runtime;

	public class MethodComboDataSourceWizard: SequencePage, IWorkflowPage, IActivityPage, IFormPage, IWorkflowExpressionWizardOptionsController
	{
		private Workflow workflow;
		private Activity activity;
		private Form form;
		private DynamicMethodComboField field;

		protected Dynamic.MethodDataSourceEditor DsEditor;

		public Guid WorkflowId
		{
			// An id that is missing or fails to parse becomes Guid.Empty, which the lookups below
			// treat as "no object".
			get
			{
				var workflowId = Guid.Empty;
				if (!GuidUtil.TryParse(Request.QueryString["workflowId"], out workflowId))
					workflowId = Guid.Empty;
				return workflowId;
			}
		}

		public Guid ActivityId
		{
			get
			{
				var activityId = Guid.Empty;
				if (!GuidUtil.TryParse(Request.QueryString["activityId"], out activityId))
					activityId = Guid.Empty;
				return activityId;
			}
		}

		public Guid FormId
		{
			get
			{
				var formId = Guid.Empty;
				if (!GuidUtil.TryParse(Request.QueryString["formId"], out formId))
					formId = Guid.Empty;
				return formId;
			}
		}

		public Guid FieldId
		{
			get
			{
				var fieldId = Guid.Empty;
				if (!GuidUtil.TryParse(Request.QueryString["fieldId"], out fieldId))
					fieldId = Guid.Empty;
				return fieldId;
			}
		}

		public Workflow Workflow
		{
			get
			{
				// A failed TryGetWorkflow leaves the field null, so the lookup is tried again on
				// the next read.
				if (workflow == null)
				{
					var workflowDefinitionService = GetService<IWorkflowDefinitionService>();
					workflowDefinitionService.TryGetWorkflow(WorkflowId, out workflow);
				}
				return workflow;
			}
		}

		public Activity Activity
		{
			get
			{
				if (activity == null)
				{
					var activityId = ActivityId;
					if (activityId != Guid.Empty && Workflow != null)
					{
						activity = Workflow.GetActivity(activityId);
					}
				}
				return activity;
			}
		}

		private Form SqForm
		{
			get
			{
				if (form == null)
				{
					var formID = FormId;
					if (formID != Guid.Empty && Workflow != null)
					{
						form = Workflow.GetForm(formID);
					}
				}
				return form;
			}
		}

		public DynamicMethodComboField Field
		{
			get
			{
				if (field == null)
				{
					var fieldId = FieldId;
					if (fieldId != Guid.Empty && SqForm != null)
					{
						// The "as" cast gives null when the id names a field of another type, and
						// the page then does nothing with it.
						field = SqForm.GetField(fieldId) as DynamicMethodComboField;
					}
				}
				return field;
			}
		}

		void IWorkflowExpressionWizardOptionsController.OnCreated(WorkflowExpressionWizardOptions options)
		{
			// Uses the same input provider type that OnDsEditorRetrieveRuntime instantiates, so
			// design-time options and runtime arguments agree.
			options.InputProvider = typeof(HtmlFormInputRuntimeExpressionInputProvider).AssemblyQualifiedName;
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// Handlers are attached after the base creates the child controls, because DsEditor
			// must exist by then.
			DsEditor.RetrieveRuntime += OnDsEditorRetrieveRuntime;
			DsEditor.FinishButtonClick += OnDsEditorFinishButtonClick;
			DsEditor.CancelButtonClick += OnDsEditorCancelButtonClick;
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Only the first request seeds the editor; on postbacks the editor keeps the user's
			// edits.
			if (!Page.IsPostBack)
			{
				var field = Field;
				if (field != null)
				{
					var dsEditor = DsEditor;
					dsEditor.InitFrom((SelleZo.Sequence.Dynamic.Data.MethodDataSourceDefinition) field.DataSource);
					dsEditor.TextField = field.DataTextField;
					dsEditor.ValueField = field.DataValueField;
				}
			}

			base.OnPreRender(e);
		}

		private void OnDsEditorRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
		{
			var provider = Activator.CreateInstance(typeof(HtmlFormInputRuntimeExpressionInputProvider)) as IRuntimeExpressionInputProvider;
			var variables = provider.GetInput();
			// Argument order is Workflow, Activity, form, then input variables; Activity or form
			// may be null when their ids are absent.
			e.RuntimeArguments = new object[] { Workflow, Activity, SqForm, variables };
		}

		private void OnDsEditorCancelButtonClick(object sender, EventArgs e)
		{
			Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			Response.Write("top.closeDialog(window)\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
			// Response.End stops the page here, so only this closing script reaches the browser.
			Response.End();
		}

		private void OnDsEditorFinishButtonClick(object sender, EventArgs e)
		{
			if (!Page.IsValid)
			{
				return;
			}

			var field = Field;
			if (field != null)
			{
				var designContext = GetService<IWorkflowDesignService>();

				using (var context = designContext.RequestEditContext(field))
				{
					try
					{
						// Edits are made on the context's root element rather than the field read
						// earlier, so that SubmitChanges applies them.
						field = (DynamicMethodComboField)context.RootWorkflowElement;
						var dsEditor = DsEditor;
						dsEditor.SaveTo((SelleZo.Sequence.Dynamic.Data.MethodDataSourceDefinition) field.DataSource);
						field.DataValueField = dsEditor.ValueField;
						field.DataTextField = dsEditor.TextField;

						context.Validate();
						context.SubmitChanges();
					}
					catch (Exception ex)
					{
						// On failure the error is shown and the method returns before writing the
						// closing script, so the dialog stays open.
						GetService<IUIService>().ShowError(ex.Message);
						return;
					}
				}
			}

			Response.Write("<html><head><script type=\"text/javascript\">\n<!--//\n");
			// Reloads the opener's "FlowBottom" frame to show the change; any script error there
			// is ignored so the dialog still closes.
			Response.Write("try{var doc = window.opener.top.frames[\"FlowBottom\"]; doc.location.href = doc.location.href;}catch(err){}\n");
			Response.Write("top.closeDialog(window)\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
			Response.End();
		}

		SelleZo.Sequence.Forms.Form IFormPage.Form
		{
			get { return SqForm; }
		}
	}
}
