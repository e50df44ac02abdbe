/*
 * Form designer for a form attached to a workflow activity, with workflow and activity ids read
 * from the query string. Workflow and Activity are loaded lazily and cached, and culture settings,
 * data-source columns and expression parameters are derived from them. Edit contexts come from the
 * designer host when it is typed for Form or FormField, otherwise from IWorkflowDesignService, and
 * are wrapped so callers see form and field edit interfaces. CreateFormCore adds a new form to the
 * workflow and then clears both caches so later reads reload them.
 */
namespace SelleZo.Sequence.Design.Web.UI.Forms
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Globalization;
	using System.Linq;
	using System.Text;
	using SelleZo.Sequence.Activities;
	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.Forms;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Utility;

	public class WorkflowFormDesigner: FormDesigner
	{
		private Guid worfklowId;
		private Guid activityId;
		private Workflow workflow;
		private IFormActivity activity;

		#region Public properties

		public Workflow Workflow
		{
			get
			{
				if (workflow == null)
				{
					workflow = GetService<IWorkflowDesignService>().GetWorkflow(worfklowId);
				}
				return workflow;
			}
		}

		public IFormActivity Activity
		{
			get
			{
				if (activity == null)
				{
					// The direct cast requires the activity to be a FormActivity.
					activity = (FormActivity)Workflow.GetActivity(activityId);
				}
				return activity;
			}
		}

		public override CultureInfo Culture
		{
			// The workflow's DefaultCulture wins; the base culture is used only when there is no
			// workflow or it sets no culture.
			get
			{
				CultureInfo culture = null;
				if (Workflow != null)
				{
					culture = Workflow.DefaultCulture;
				}

				if (culture == null)
				{
					culture = base.Culture;
				}

				return culture;
			}
		}

		public override CultureInfo UICulture
		{
			get
			{
				CultureInfo culture = null;
				if (Workflow != null)
				{
					culture = Workflow.DefaultUICulture;
				}

				if (culture == null)
				{
					culture = base.UICulture;
				}

				return culture;
			}
		}

		#endregion Public properties

		#region Public methods

		public WorkflowFormDesigner(FormPage page)
			: base(page)
		{
			GuidUtil.TryParse(page.Request.QueryString["workflowId"], out worfklowId);
			GuidUtil.TryParse(page.Request.QueryString["activityId"], out activityId);
		}

		public WorkflowFormDesigner(FormFieldPage page)
			: base(page)
		{
			GuidUtil.TryParse(page.Request.QueryString["workflowId"], out worfklowId);
			GuidUtil.TryParse(page.Request.QueryString["activityId"], out activityId);
		}

		public override void RegisterClientVariables(StringBuilder scriptBuilder)
		{
			base.RegisterClientVariables(scriptBuilder);
			scriptBuilder.AppendFormat("var workflowId = '{0}';\n", worfklowId);
			if (activityId != Guid.Empty)
			{
				// activityId is emitted only when set, so client script must handle it being
				// undefined.
				scriptBuilder.AppendFormat("var activityId = '{0}';\n	", activityId);
			}
		}

		public override string[] GetDataSourceColumnsList()
		{
			var activity = Activity as FormActivity;
			if (activity != null)
			{
				var ds = activity.DataSource as DbTableDataSourceDefinition;
				// Column names are returned, sorted, only for a FormActivity with a database table
				// source whose table name is set and whose table exists; any other case gives
				// null.
				if ((ds != null) && !String.IsNullOrEmpty(ds.TableName))
				{
					using (var manager = ds.CreateTableManager())
					{
						if (manager.Exists())
						{
							return ds.TableSchema.Columns.Select(c => c.ColumnName).OrderBy(s => s).ToArray();
						}
					}
				}
			}
			return null;
		}

		#endregion Public methods

		#region Private methods

		public override IFormEditContext RequestEditContext()
		{
			return new WorkflowFormEditContext(CreateEditContext(Form));
		}

		public override IFormFieldEditContext RequestFieldEditContext(FormField field)
		{
			return new WorkflowFormEditContext(CreateEditContext(field));
		}

		protected override void SetBaseQueryString(NameValueCollection query)
		{
			// Added before the base values so every URL built by the designer keeps the workflow
			// and activity ids.
			query.Add("workflowId", worfklowId.ToString());
			query.Add("activityId", activityId.ToString());
			base.SetBaseQueryString(query);
		}

		protected override Form LoadFormCore()
		{
			Form form = null;
			// An explicit FormId takes precedence over the form linked to the activity.
			if (FormId != Guid.Empty && Workflow != null)
			{
				form = Workflow.GetForm(FormId);
			}
			else if (Activity != null)
			{
				form = Activity.Form;
			}
			return form;
		}

		protected override Form CreateFormCore()
		{
			Form form = null;
			using (var context = CreateEditContext(Workflow))
			{
				var workflow = (Workflow)context.RootWorkflowElement;
				form = new Form();
				// The form is added to the context's root workflow, so SubmitChanges saves it.
				workflow.Forms.Add(form);

				var actForm = Activity as FormActivity;
				if (actForm != null)
				{
					form.Title = actForm.Name;
					// Links the activity to the new form by id and titles the form after the
					// activity.
					actForm.FormRef = new FormReference(form.Id);
				}

				context.Validate();
				context.SubmitChanges();
			}
			// Clearing the caches makes the next Workflow and Activity reads return the state
			// saved with the new form.
			activity = null;
			workflow = null;
			return form;
		}

		protected override void SetExpressionParameters(ArrayList parameters)
		{
			base.SetExpressionParameters(parameters);

			if (Activity != null)
			{
				// Only one context object is added: the activity when there is one, else the
				// workflow.
				parameters.Add(Activity);
			}
			else if (Workflow != null)
			{
				parameters.Add(Workflow);
			}
		}

		private WorkflowEditContext CreateEditContext(WorkflowElement workflowElement)
		{
			// A host typed for Form is tried first, then one typed for FormField, and the design
			// service is used last.
			var headerHost = Host as WorkflowElementDesignerHost<Form>;
			if (headerHost != null)
			{
				return headerHost.RequestEditContext(workflowElement);
			}

			var fieldHost = Host as WorkflowElementDesignerHost<FormField>;
			if (fieldHost != null)
			{
				return fieldHost.RequestEditContext(workflowElement);
			}

			return GetService<IWorkflowDesignService>().RequestEditContext(workflowElement);
		}

		private class WorkflowFormEditContext : IFormEditContext, IFormFieldEditContext
		{
			private WorkflowEditContext ctx;

			internal WorkflowFormEditContext(WorkflowEditContext ctx)
			{
				this.ctx = ctx;
			}

			SelleZo.Sequence.Forms.Form IFormEditContext.Form
			{
				// Each view uses an "as" cast, so the one that does not match the root element
				// gives null.
				get { return ctx.RootWorkflowElement as SelleZo.Sequence.Forms.Form; }
			}

			SelleZo.Sequence.Forms.FormField IFormFieldEditContext.Field
			{
				get { return ctx.RootWorkflowElement as SelleZo.Sequence.Forms.FormField; }
			}

			public void Validate()
			{
				ctx.Validate();
			}

			public void SubmitChanges()
			{
				ctx.SubmitChanges();
			}

			public void Dispose()
			{
				ctx.Dispose();
			}
		}
		#endregion Private methods
	}
}
