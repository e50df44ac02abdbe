using SelleZo.Sequence.Client;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Forms.Activities;
using SelleZo.Sequence.Forms.Client.ViewModels;
using SelleZo.Sequence.Forms.Client.Views;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Forms.Client.Web.UI.Views
{
	/// <summary>
	/// Represents an ASP.NET reusable view implementation for <see cref="TaskActivity"/> forms.
	/// </summary>
	public class AspTaskView : AspFormView, ITaskUIView
	{
        /// <summary>
        /// Submits the task form with the specified option provided
        /// </summary>
        /// <param name="forceCloseTask">set to true to close task</param>
        /// <param name="forceCloseActivity">set to true to close the whole activity and all its depended tasks</param>
        public virtual void Submit(bool forceCloseTask, bool forceCloseActivity)
        {
            // The cast uses "as", so it yields null when the view model is not a TaskViewModel,
            // and the next line then throws.
            var viewModel = this.FormUIViewModel as TaskViewModel;
            viewModel.ForceCloseTask = forceCloseTask;
            viewModel.ForceCloseActivity = forceCloseActivity;
            viewModel.Submit.Execute(null);
            // Submit failures are reported through the view model's flags rather than by the
            // command, so they are rethrown here for the caller.
            if (viewModel.IsSubmitFaulted)
                throw viewModel.SubmitError;
        }

        /// <summary>
        /// Submits the task form with the specified option provided
        /// </summary>
        /// <param name="submitOptions">task submition options</param>
        public virtual void Submit(TaskExecutor.SubmitTaskOptions submitOptions)
        {
            var viewModel = this.FormUIViewModel as TaskViewModel;
            viewModel.ForceCloseTask = submitOptions.ForceCloseTask;
            viewModel.ForceCloseActivity = submitOptions.ForceCloseActivity;
            viewModel.ForceCloseAllTasks = submitOptions.ForceCloseAllTasks;
            viewModel.Submit.Execute(null);
            if (viewModel.IsSubmitFaulted)
                throw viewModel.SubmitError;
        }

        /// <summary>
        /// Sumbits the task form
        /// </summary>
        /// <param name="forceCloseActivity">flag indicating whether to force close activity or not</param>
        public override void Submit(bool forceCloseActivity)
        {
            // A single flag drives both options, so closing the activity also closes the current
            // task.
            this.Submit(forceCloseActivity, forceCloseActivity);
        }

        protected override void OnSubmit(object source, CommandEventArgs e)
        {
            var viewModel = (TaskViewModel)this.FormUIViewModel;
            // Both flags are reset first so that a value from an earlier submit on the same view
            // model does not carry over.
            viewModel.ForceCloseTask = false;
            viewModel.ForceCloseAllTasks = false;
            if (e.CommandArgument is string closeParam)
            {
                // The argument is a comma list whose last item picks the close mode. For example
                // "1" or "0,1" closes this task only, and "0,2" closes all tasks. Anything else
                // leaves both flags false.
                if (closeParam == "1" || closeParam.EndsWith(",1"))
                {
                    // close the current task only
                    viewModel.ForceCloseTask = true;
                }
                else if (closeParam.EndsWith(",2"))
                {
                    viewModel.ForceCloseAllTasks = true;
                }
            }
            base.OnSubmit(source, e);
        }
    }
}
