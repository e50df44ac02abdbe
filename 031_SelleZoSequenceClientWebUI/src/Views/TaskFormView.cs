/*
 * Extends the form view with a fetch/return link for tasks and with task-completion flags taken
 * from the posted close action. CreateControlHierarchy adds the link panel only to a top-level
 * form. OnPreRender configures the panel once, from the view model's CanFetch and CanReturn, and
 * records that in view state. The link's command then runs the model's Fetch or Return command.
 * Before saving, CreateArgumentsAndSave sets SetTaskCompleted or SetAllTasksCompleted on the
 * model, and Render applies direction styles just before output.
 */
using System;
using SelleZo.Sequence.Client.Messaging.Headers;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Client.Web.Diagrams;
using SelleZo.Sequence.Client.Web.UI.Controls;
using SelleZo.Sequence.Client.Web.UI.Controls.Options;
using SelleZo.Sequence.Client.Web.UI.Views.Options;
using SelleZo.Sequence.Forms;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Messaging.Headers;
using SelleZo.Sequence.Forms.Fields;
using SelleZo.Sequence.Client.ViewModels;
using System.Web;
using SelleZo.Sequence.Client.Web.Messaging;
using SelleZo.Sequence.Client.Resources;
using SelleZo.Sequence.Diagrams.Activities;
using SelleZo.Sequence.Client.Web.Compatibility;
using SelleZo.Sequence.Client.Views.Options;
using SelleZo.Sequence.Globalization;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Web.Utility;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Events;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Instrumentation;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.Web.Social;
using SelleZo.Sequence.Client.Query;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
    public class TaskFormView : FormView, ITaskFormUIView
    {
        private Panel fetchReturnPanel;
        private LinkButton actionButton;

        public TaskFormView()
        {
        }


        #region Initialisation properties

        /// <summary>
        /// Kept in view state so the panel is configured only on the first render and not again on
        /// postbacks, which relies on the controls keeping these settings themselves.
        /// </summary>
        private bool IsTaskInitialized
        {
            get
            {
                return UIExtensions.Get<bool>(ViewState, "IsTaskInitialized");
            }
            set
            {
                UIExtensions.Set<bool>(ViewState, "IsTaskInitialized", value);
            }
        }
        #endregion

        protected override void CreateControlHierarchy()
        {
            // Sub-forms get no panel, so fetchReturnPanel stays null there and the later null
            // checks skip all fetch/return work.
            if (!IsSubForm) //Should only be added in the parent form
            {
                CreateFetchReturnControls();
            }

            base.CreateControlHierarchy();
        }

        protected override void OnPreRender(EventArgs e)
        {
            EnsureChildControls();

            if (!IsTaskInitialized)
            {
                // Show Fetch/Return controls only in Tasks
                if (fetchReturnPanel != null)
                {
                    // Direct cast: DataContext must be a TaskFormViewModel here, or
                    // InvalidCastException is thrown.
                    TaskFormViewModel myViewModel = (TaskFormViewModel)DataContext;
                    if (myViewModel.CanFetch || myViewModel.CanReturn)
                    {
                        fetchReturnPanel.Visible = true;

                        // Fetch takes priority when both are allowed; the command name stored here
                        // is what OnActionButtonCommand dispatches on.
                        if (myViewModel.CanFetch)
                        {
                            actionButton.Text = myViewModel.FetchTaskText;
                            actionButton.CommandName = "Fetch";
                            fetchReturnPanel.CssClass = "FetchDiv";
                        }
                        else
                        {
                            actionButton.Text = myViewModel.ReturnTaskText;
                            actionButton.CommandName = "Return";
                            fetchReturnPanel.CssClass = "ReturnDiv";
                        }
                    }
                    else
                    {
                        // With neither action allowed, the panel stays hidden.
                        fetchReturnPanel.Visible = false;
                    }
                }

                IsTaskInitialized = true;
            }

            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            PrepareControlForRendering();
            base.Render(writer);
        }

        /// <summary>
        /// Creates the arguments and saves.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="update">if set to <c>true</c> [update].</param>
        /// <param name="addNewRow">if set to <c>true</c> [add new row].</param>
        protected override void CreateArgumentsAndSave(FormInstance data, bool update, bool addNewRow)
        {
            // The close-action value is read straight from the posted form by the control's unique
            // id: 1 marks this task completed, 2 marks all tasks completed, and any other value,
            // or a sub-form, sets neither. Flags are set before the base save runs.
            TaskFormViewModel ViewModel = (TaskFormViewModel)DataContext;

            // Mark the task, or all tasks, as completed according to the selected close action
            if (HttpContext.Current.Request.Form[closeActionItem.UniqueID] == "1" && !IsSubForm)
            {
                ViewModel.SetTaskCompleted = true;
            }
            else if (HttpContext.Current.Request.Form[closeActionItem.UniqueID] == "2" && !IsSubForm)
            {
                ViewModel.SetAllTasksCompleted = true;
            }

            base.CreateArgumentsAndSave(data, update, addNewRow);
        }

        void CreateFetchReturnControls()
        {
            fetchReturnPanel = new Panel();
            Controls.Add(fetchReturnPanel);

            actionButton = new LinkButton();
            actionButton.ID = "actionButton";
            fetchReturnPanel.Controls.Add(actionButton);
            // Validation is off so that fetch or return works even when form fields are invalid.
            actionButton.CausesValidation = false;
            actionButton.Command += new CommandEventHandler(OnActionButtonCommand);
        }

        private void OnActionButtonCommand(object sender, CommandEventArgs e)
        {
            TaskFormViewModel viewModel = DataContext as TaskFormViewModel;
            // Any command name other than Fetch runs Return; DataContext is read with as, so a
            // different type gives null and fails here.
            if (e.CommandName == "Fetch")
            {
                viewModel.Fetch.Execute(null);
            }
            else
            {
                viewModel.Return.Execute(null);
            }
        }

        private void PrepareControlForRendering()
        {
            // Set Fetch/Return controls style
            if (fetchReturnPanel != null)
            {
                // Direction styles are applied at render time so they match the current culture on
                // every response.
                bool r2l = GlobalizationInfo.Current.IsRightToLeft;
                fetchReturnPanel.Style.Add("dir", r2l ? "rtl" : "ltr");
                fetchReturnPanel.Style.Add("text-align", r2l ? "rtl" : "ltr");
                actionButton.CssClass = "FetchReturnLink";
            }
        }

        /// <summary>
        /// Handlers added through IFormUIView are attached to and removed from the control's own
        /// DataBinding event.
        /// </summary>
        event EventHandler IFormUIView.DataBinding
        {
            add { DataBinding += value; }
            remove { DataBinding -= value; }
        }
    }
}
