/*
 * Base designer for job listener activities that also acts as a job definition designer. It seeds
 * new job definitions from the first listed command type, and chooses the wizard control from the
 * request query string. It also ties workflow saves to the enclosing job definition: each edit
 * context it hands out gets save and dispose handlers. Saving the workflow then submits the owning
 * job definition's edit context, and disposing the context detaches both handlers.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Permissions;
using System.Web;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Jobs.Design.Web
{
	/// <summary>
    /// Represents a job listener activity designer.
    /// </summary>
    public abstract class JobListenerActivityDesigner : ActivityDesigner, IJobDefinitionDesigner
    {
        /// <summary>
        /// Gets an array of source <see cref="Command"/> types.
        /// </summary>
        public abstract Type[] Commands { get; }

        /// <summary>
        /// Creates a <see cref="JobDefinition"/> and sets the default values for it.
        /// </summary>
        /// <returns></returns>
        public virtual JobDefinition CreateJobDefinition()
        {
            JobDefinition jobDefinition = new JobDefinition();

			// Commands[0] becomes the default command and is created through its parameterless
			// constructor; with an empty array the definition starts without a command.
			if (Commands.Length > 0)
			{
				jobDefinition.Command = (Command)Activator.CreateInstance(Commands[0]);
			}

			jobDefinition.HostGroupName = "Default";
			jobDefinition.Enabled = false;

            return jobDefinition;
        }

        /// <summary>
        /// Gets the ascx control to manage job listener activity settings.
        /// </summary>
        /// <returns></returns>
        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            IControlLoaderService controlLoader = Host.GetService<IControlLoaderService>();
            HttpContext httpContext = HttpContext.Current;

            // The jobdetails key only has to be present in the query string, and its value is
            // ignored; without a current HTTP context the standard wizard is loaded.
            if (httpContext != null && httpContext.Request.QueryString.AllKeys.Contains("jobdetails"))
            {
                return (ActivityWizardView)controlLoader.LoadControl("~/Web/UI/Jobs/JobListenerActivityDetailsWizard.ascx");
            }

			return (ActivityWizardView)controlLoader.LoadControl("~/Web/UI/Jobs/JobListenerActivityWizard.ascx");
        }

        /// <summary>
		/// Retrieves the default save options and timeout.
		/// </summary>
		/// <param name="options">The default options value used when calling <see cref="WorkflowEditContext.SubmitChanges(WorkflowEditContextSubmitOptions, int)" />.</param>
		/// <param name="timeout">The default timeout value used when calling <see cref="WorkflowEditContext.SubmitChanges(WorkflowEditContextSubmitOptions, int)" />.</param>
        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
			options = DefaultSaveOptions;
			timeout = 0;
        }

        /// <summary>
        /// Requests an edit context for the the job listener activity.
        /// </summary>
        /// <param name="workflowElement"></param>
        /// <returns></returns>
		public override WorkflowEditContext RequestEditContext(out Activity workflowElement)
        {
			WorkflowEditContext context = base.RequestEditContext(out workflowElement);

			// Both handlers are attached per context and removed in OnEditContextDisposed, so the
			// designer does not stay subscribed after the context goes away.
			context.ChangesSaved += OnEditContextChangesSaved;
			context.ContextDisposing += OnEditContextDisposed;

            return context;
        }

		private void OnEditContextChangesSaved(object sender, WorkflowEditContextChangesSavedEventArgs e)
		{
			WorkflowEditContext context = (WorkflowEditContext)sender;
			ActivityBasedJobDefinitionDesignerHost host = Host.GetService<ActivityBasedJobDefinitionDesignerHost>();

			// The outer job definition is saved too only when this designer sits inside an
			// activity-based job definition host. The returned definition object is not used: the
			// edit context is opened only to submit changes, then disposed.
			if (host != null)
			{
				object jobDefinition;
				using (IComponentEditContext designerContext = ((JobDefinitionDesigner)host.Designer).RequestEditContext(out jobDefinition))
				{
					designerContext.SubmitChanges();
				}
			}
		}

		private void OnEditContextDisposed(object sender, EventArgs e)
		{
			WorkflowEditContext context = (WorkflowEditContext)sender;

			context.ChangesSaved -= OnEditContextChangesSaved;
			context.ContextDisposing -= OnEditContextDisposed;
		}
    }
}
