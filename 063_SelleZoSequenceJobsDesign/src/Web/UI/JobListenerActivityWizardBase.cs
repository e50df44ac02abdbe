/*
 * Base for the job listener activity wizard. It lazily builds a designer host for the job
 * definition behind the current activity and puts that host's designer view into a placeholder
 * supplied by the derived page. On first render it fixes the editor's command while leaving the
 * job host changeable. CreateChildControls must run before OnPreRender, because the Editor
 * property reads the placeholder's first control.
 */
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Jobs.Design.Web.UI
{
	/// <summary>
	/// Represents the wizard that allows the user to create and modify job commands.
	/// </summary>
	public abstract class JobListenerActivityWizardBase : ActivityWizardView
	{
		protected abstract PlaceHolder JobDefinitionEditorPlaceHolder { get; }

		protected override int DetailsPageIndex
		{
			get { return 1; }
		}

		private IJobDefinitionEditor Editor
		{
			get
			{
				// The result is null when the first child does not implement IJobDefinitionEditor.
				return this.JobDefinitionEditorPlaceHolder.Controls[0] as IJobDefinitionEditor;
			}
		}

		private ComponentDesignerHost jobDefinitionHost;
		public ComponentDesignerHost JobDefinitionHost
		{
			get
			{
				if (jobDefinitionHost == null)
				{
					// The host is created once and cached. One resolver serves both resolution
					// services; it is built from the activity's designer and the request's
					// query-string parameters.
					this.jobDefinitionHost = new ActivityBasedJobDefinitionDesignerHost(Context, this.Host);
					var jobResolver = new ActivityBasedJobDefinitionResolutionService((JobListenerActivityDesigner)this.Host.GetDesigner(), System.Web.HttpUtility.ParseQueryString(this.Request.Url.Query));
					jobDefinitionHost.AddService(typeof(IComponentResolutionService), jobResolver);
					jobDefinitionHost.AddService(typeof(IRootComponentResolutionService), jobResolver);

					// The host is registered on the activity host so other code can look it up by
					// this type.
					this.Host.AddService(typeof(ActivityBasedJobDefinitionDesignerHost), jobDefinitionHost);
					var jobDefinition = (JobDefinition)jobDefinitionHost.Designer.Component;

				}


				return this.jobDefinitionHost;
			}
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			SelleZo.Sequence.ComponentModel.IWebDesigner designer = this.JobDefinitionHost.Designer;

			if (designer != null)
			{
				System.Web.UI.Control view = designer.GetView(SelleZo.Sequence.ComponentModel.WebDesignerWindowType.DesignerWindow) as System.Web.UI.Control;

				if (view != null)
				{
					var jobDefinitionEditor = view as IJobDefinitionEditor;

					if (jobDefinitionEditor != null)
					{
						IJobDefinitionDesigner designer2 = this.Host.GetDesigner() as IJobDefinitionDesigner;

						if (designer2 != null)
						{
							// Allowed commands come from the activity's designer only when that
							// designer implements IJobDefinitionDesigner; otherwise the editor's
							// setting is left untouched.
							jobDefinitionEditor.AllowedCommandTypes = designer2.Commands;
						}

						jobDefinitionEditor.Host = this.JobDefinitionHost;
					}

					this.JobDefinitionEditorPlaceHolder.Controls.Add(view);
				}
			}
		}

		protected override void OnPreRender(System.EventArgs e)
		{
			if (!Initialized)
			{
				Activities.JobListenerActivity activity = (Activities.JobListenerActivity)this.Host.WorkflowElement;

				Editor.CanChangeCommand = false;
				Editor.CanChangeJobHost = true;
			}

			base.OnPreRender(e);
		}
	}
}
