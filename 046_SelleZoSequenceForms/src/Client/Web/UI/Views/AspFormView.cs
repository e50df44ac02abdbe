using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Client.Web.UI;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Forms.Client.ViewModels;
using SelleZo.Sequence.Forms.Client.Views;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Web;
using SelleZo.Sequence.Forms.Web.Hosting;
using SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.Utility;
using System;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Forms.Client.Web.UI.Views
{
    /// <summary>
    /// Represents an ASP.NET reusable view implementation for Sequence process forms.
    /// </summary>
    public class AspFormView : Control, IFormUIView
    {
        private FormViewModel model;

        private DataManagerControl dataManager;
        private FormLoaderControl loaderControl;

        private object currentSaveCommandSource;
        private CommandEventArgs currentSaveCommandEventArgs;

        /// <summary>
        /// Initializes a new instance of the <see cref="AspFormView"/> class.
        /// </summary>
        public AspFormView()
        {
        }

        /// <summary>
        /// Gets or sets the form UI view model.
        /// </summary>
        protected FormViewModel FormUIViewModel
        {   
            get { return this.model; }
            set { this.model = value; }
        }

        private string[] StyleSheets
        {
            get
            {
                var page = this.Page;
                return page != null ? page.GetFormControlThemeCssReferences() : new string[0];
            }
        }

        /// <summary>
        /// Submits the form with the specified option provided
        /// </summary>
        /// <param name="forceCloseActivity">flag indicating whether to force close activity or not</param>
        public virtual void Submit(bool forceCloseActivity)
        {
            // This is called on server event processing, so we run the submit action.
            this.model.ForceCloseActivity = forceCloseActivity;
            this.model.Submit.Execute(null);
            if (this.model.IsSubmitFaulted)
                throw this.model.SubmitError;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            // Clear the form hierarchy and recreate it from scratch.
            this.Controls.Clear();
            this.CreateControlHierarchy();
        }

        protected override bool OnBubbleEvent(object source, EventArgs e)
        {
            Control sourceControl = source as Control;
            CommandEventArgs commandEventArgs = e as CommandEventArgs;

            if (sourceControl != null && commandEventArgs != null)
            {
                // Save or SaveAll enables the whole process form data save mechanism.
                if (string.Compare(commandEventArgs.CommandName, "Save", true) == 0 ||
                    string.Compare(commandEventArgs.CommandName, "SaveAll", true) == 0)
                {
                    // The command is kept in fields until the finally block because the data
                    // manager's Updating handler reads it during Update. The Submit there needs
                    // the command argument.
                    this.currentSaveCommandSource = source;
                    this.currentSaveCommandEventArgs = commandEventArgs;
                    try
                    {
                        TemplateControl templateControl = sourceControl as TemplateControl;
                        if (templateControl == null)
                            templateControl = sourceControl.TemplateControl;

                        bool causesValidation = false;
                        string validationGroup = string.Empty;

                        IButtonControl buttonControl = sourceControl as IButtonControl;
                        if (buttonControl == null)
                            buttonControl = this.GetCommandFromCommandEventArgs(commandEventArgs);

                        if (buttonControl != null)
                        {
                            causesValidation = buttonControl.CausesValidation;
                            validationGroup = buttonControl.ValidationGroup;
                        }

                        bool isValid = true;
                        // Validation runs only when the originating button asks for it. The group
                        // comes from the button, or from the CommandSource found by reflection.
                        if (causesValidation && this.Page != null)
                        {
                            try
                            {
                                isValid = this.Page.IsValid;
                            }
                            catch (HttpException)
                            {
                                // The Page.IsValid call throws because the Form Manager hasn't yet fired the Validate() method
                                // (which happens after the OnBubbleEvent()). Here we call Page.Validate() explicitly, and re-evaluate.
                                this.Page.Validate(validationGroup);
                                isValid = this.Page.IsValid;
                            }
                        }

                        if (isValid)
                        {
                            // "SaveAll" submits every data source. "Save" processes only those
                            // under the originating template control.
                            bool submitAll = string.Compare(commandEventArgs.CommandName, "SaveAll", true) == 0;
                            this.dataManager.ProcessChanges(templateControl, false, submitAll);
                            this.dataManager.Update();
                        }
                    }
                    catch
                    {
                        // The exception is intercepted by the workflow, so we cannot re-throw it.
                        // ASP.NET AJAX doesn't play well with it. Trying to return false here does not
                        // rollback transactions or flow, so we use a client error instead.
                        this.RegisterError(this.model.DefaultSubmitErrorMessage);
                    }
                    finally
                    {
                        this.currentSaveCommandSource = null;
                        this.currentSaveCommandEventArgs = null;
                    }

                    // Returns true so that save commands do not bubble further, even after a
                    // failure.
                    return true;
                }
            }

            return base.OnBubbleEvent(source, e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Register theme CSS for the whole page, if process form is rendered on a full WorkflowExplorer page.
            var stylesheetProvider = this.Page as IWorkflowExplorerPage;
            if (stylesheetProvider != null)
            {
                foreach (string styleSheet in this.StyleSheets)
                {
                    stylesheetProvider.StyleSheets.Add(styleSheet);
                }
            }

            // If the form is not editable, we switch all inputs to read only mode.
            if (!this.dataManager.CanUpdate)
            {
                this.MakeReadOnly(this.loaderControl);
            }
        }

        /// <summary>
        /// Creates the control hierarchy for hosting process form data and input controls.
        /// </summary>
        protected virtual void CreateControlHierarchy()
        {
            this.CreateFormControlHierarchy();
        }

        protected virtual void OnSubmit(object source, CommandEventArgs e)
        {
        }
        
        protected override void Render(HtmlTextWriter writer)
        {
            // On pages with no head element and outside the explorer page, the theme stylesheets
            // are written as link tags inline before the form.
            if (!(this.Page is IWorkflowExplorerPage) && this.Page.Header == null)
            {
                // fixes bug in stylesheet rendering in headerless pages
                foreach (string stylesheet in this.StyleSheets)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, "text/css");
                    writer.AddAttribute(HtmlTextWriterAttribute.Rel, "stylesheet");
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, stylesheet);
                    writer.RenderBeginTag(HtmlTextWriterTag.Link);
                    writer.RenderEndTag();
                }
            }

            base.Render(writer);
        }

        private void CreateFormControlHierarchy()
        {
            // init the data manager control
            this.dataManager = new DataManagerControl();
            // Whether the form can be saved is decided once, when the controls are built, from the
            // submit command's CanExecute. A missing command means read-only.
            this.dataManager.CanUpdate = this.model.Submit != null ? this.model.Submit.CanExecute(null) : false;
            this.dataManager.AttachmentUrlFormatString = this.model.AttachmentUrlFormatString;
            this.dataManager.ODataServiceUrlFormatString = this.model.ODataServiceUrlFormatString;

            // Process forms are associated with an existing DM workflow instance for external actions (Submit).
            // We are using the workflow data context manager in order to communicate the same persistence layer state.
            this.dataManager.DataContextManagerCreating += this.OnDataContextManagerCreating;
            this.dataManager.DataContextManagerUpdating += this.OnDataContextManagerUpdating;
            this.Controls.Add(this.dataManager);

            // Init the form template loader. Process form applications always contain a single view for 'Default' form.
            this.loaderControl = new FormLoaderControl();
            // The fixed ID keeps the loader's client IDs stable across postbacks.
            this.loaderControl.ID = "lc";
            this.loaderControl.VirtualPath = this.GetViewControlAppRelativeVirtualPath();
            this.Controls.Add(this.loaderControl);
        }

        /// <summary>
        /// Handles the start of the submit action during save or save all/task submit process form control event.
        /// </summary>
        private void Submit(object source, CommandEventArgs c, DataManagerControlUpdateEventArgs e)
        {
            // Controls the force close activity option
            if (c.CommandArgument is string closeParam)
            {
                // The first item of the command argument controls closing the activity, for
                // example "1" or "1,2". This flag is only set to true here and never cleared.
                if (closeParam == "1" || closeParam.StartsWith("1,"))
                {
                    // close all tasks
                    this.model.ForceCloseActivity = true;
                }
            }

            // Subclasses set their task-close flags here, before the submit command runs.
            this.OnSubmit(source, c);

            // This is called on server event processing, so we run the submit action.
            this.model.Submit.Execute(null);
            if (this.model.IsSubmitFaulted)
            {
                // With no page to show the message on, the submit error is thrown instead.
                if (this.RegisterError(this.model.SubmitError.Message) == false)
                    throw this.model.SubmitError;
            }
        }

        /// <summary>
        /// Handles the creation of the <see cref="DataContextManager"/> instance during form data sync submit process.
        /// </summary>
        /// <param name="sender">The event sender object.</param>
        /// <param name="e">The data passed to the method in an instance of <see cref="DataManagerControlEventArgs"/>.</param>
        private void OnDataContextManagerCreating(object sender, DataManagerControlEventArgs e)
        {
            // Process forms are associated with an existing DM workflow instance for external actions (Submit).
            // We are using the workflow data context manager in order to communicate the same persistence layer state.
            e.DataContextManager = this.model.DataContextManager;
        }

        /// <summary>
        /// Handles the submit action event of the data manager control.
        /// </summary>
        /// <param name="sender">The event sender object.</param>
        /// <param name="e">The data passed to the method in an instance of <see cref="DataManagerControlEventArgs"/>.</param>
        private void OnDataContextManagerUpdating(object sender, DataManagerControlUpdateEventArgs e)
        {
            // The data manager's own update is cancelled, and the view model's submit command does
            // the save instead. When no command is in progress, an empty command argument is used,
            // so no close flags are set.
            e.Cancel = true;
            // Attempt to read the command event args for current command source
            this.Submit(this.currentSaveCommandSource,
                this.currentSaveCommandEventArgs ?? new CommandEventArgs(string.Empty, string.Empty), e);            
        }

        private void MakeReadOnly(Control control)
        {
            // The control argument is not used. The filter works from this view.
            var filter = new ReadOnlyControlFilter(this);
            filter.FilterControl();
        }

        private bool RegisterError(string error)
        {
            var page = this.Page;
            if (page != null)
            {
                // Ensure the message is displayed to the client. 
                if (ScriptManager.GetCurrent(page) != null)
                {
                    // The 100 ms delay lets the page finish loading before the alert blocks it.
                    // The message is encoded as a JavaScript string.
                    ScriptManager.RegisterStartupScript(
                        this, typeof(Control), "FormViewError", $"window.setTimeout(function() {{ alert({JsUtil.EncloseJsValueString(error)}); }}, 100);", true);
                }
                else
                {
                    // Use page script for semi-full postbacks
                    page.ClientScript.RegisterStartupScript(
                        typeof(Page), "FormViewError", $"window.setTimeout(function() {{ alert({JsUtil.EncloseJsValueString(error)}); }}, 100);", true);
                }

                // Returns false only when the control has no page, so callers can fall back to
                // throwing.
                return true;
            }

            return false;
        }

        private string GetViewControlAppRelativeVirtualPath()
        {
            var viewTemplate = this.model.ViewTemplate;
            var virtualPathProvider = AspFormsRuntime.VirtualPathProvider;
            if (virtualPathProvider != null)
            {
                return virtualPathProvider.GetFileVirtualPath(viewTemplate);
            }

            return null;
        }

        private IButtonControl GetCommandFromCommandEventArgs(CommandEventArgs commandEventArgs)
        {
            // in .NET4 it is called CommandSource
            // in .NET3 there is no CommandSource property
            const string CommandSourcePropertyName = "CommandSource";
            // The property is looked up by reflection so the code also runs where CommandEventArgs
            // has no CommandSource.
            var commandSourceProperty = commandEventArgs.GetType().GetProperty(CommandSourcePropertyName);
            if (commandSourceProperty != default(PropertyInfo))
            {
                return commandSourceProperty.GetValue(commandEventArgs, null) as IButtonControl;
            }

            return null;
        }

        /// <summary>
        /// Gets or sets the UI view model data context.
        /// </summary>
        object IUIView.DataContext
        {
            get { return this.model; }
            set { this.model = (FormViewModel)value; }
        }

        /// <summary>
        /// Gets the view technologies which are supported by current view implementation.
        /// </summary>
        FormViewTechnology[] IFormUIView.SupportedTechnologies => new FormViewTechnology[1];
    }
}
