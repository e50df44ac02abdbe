/*
 * Holds the bindable state for a hosted form: the activity instance, the shared data context
 * manager, the view template, the submit command and its outcome, and the URL and message strings
 * the view needs. Each setter stores its value and then raises a change notification named after
 * the property, so bound views refresh. The ASP.NET view sets ForceCloseActivity before it
 * executes Submit, and afterwards reads IsSubmitFaulted and SubmitError to learn how the command
 * ended.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Client;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms.Client.Views;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Security;
using System;

namespace SelleZo.Sequence.Forms.Client.ViewModels
{
    /// <summary>
    /// Represents a UI view model for a <see cref="ActivityInstance"/> containing the StartProcessForm or TaskForm FormActivity Activity.
    /// </summary>
    public class FormViewModel : ViewModel<IFormUIView>
    {
        private ActivityInstance activityInstance;
        private DataContextManager dataContextManager;
        private IFormViewTemplate viewTemplate;

        /// <summary>
        /// The ASP.NET view sets this just before it executes Submit, so the command sees the
        /// chosen close option.
        /// </summary>
        private bool forceCloseActivity;

        /// <summary>
        /// This may be null; the ASP.NET view then makes the form read-only, because its data
        /// manager gets CanUpdate set to false.
        /// </summary>
        private IDelegateCommand submit;
        /// <summary>
        /// This is paired with submitError. After Submit runs, a true flag makes the view either
        /// show the stored exception's message or rethrow it.
        /// </summary>
        private bool isSubmitFaulted;
        private Exception submitError;

        /// <summary>
        /// The ASP.NET view copies this value, and the OData format string below, into its data
        /// manager control when it builds its controls.
        /// </summary>
        private string attachmentUrlFormatString;
        private string odataServiceUrlFormatString;
        /// <summary>
        /// The ASP.NET view shows this message to the user when a Save or SaveAll command throws.
        /// </summary>
        private string defaultSubmitErrorMessage;

        public FormViewModel(IFormUIView view)
            : base(view)
        {
        }

        public ActivityInstance ActivityInstance
        {
            get { return this.activityInstance; }
            set
            {
                this.activityInstance = value;
                this.RaisePropertyChanged("ActivityInstance");
            }
        }

        /// <summary>
        /// The ASP.NET view hands this same manager to its data manager control, so form saves
        /// share the workflow's persistence state.
        /// </summary>
        public DataContextManager DataContextManager
        {
            get { return this.dataContextManager; }
            set
            {
                this.dataContextManager = value;
                this.RaisePropertyChanged("DataContextManager");
            }
        }

        /// <summary>
        /// This is virtual so a subclass can take access from a different instance; the task view
        /// model reads it from its task instance.
        /// </summary>
        public virtual ActivityPermissionAccess PermissionAccess
        {
            get
            {
                // Without an activity instance, full FullControl access is returned.
                return this.activityInstance != null ? this.activityInstance.GetPermissionAccess() : ActivityPermissionAccess.FullControl;
            }
        }

        /// <summary>
        /// The ASP.NET view resolves this template to the virtual path of the form control that it
        /// loads.
        /// </summary>
        public IFormViewTemplate ViewTemplate
        {
            get { return this.viewTemplate; }
            set
            {
                this.viewTemplate = value;
                this.RaisePropertyChanged("ViewTemplate");
            }
        }

        public bool ForceCloseActivity
        {
            get { return this.forceCloseActivity; }
            set
            {
                this.forceCloseActivity = value;
                this.RaisePropertyChanged("ForceCloseActivity");
            }
        }

        public IDelegateCommand Submit
        {
            get { return this.submit; }
            set
            {
                this.submit = value;
                this.RaisePropertyChanged("Submit");
            }
        }

        public bool IsSubmitFaulted
        {
            get { return this.isSubmitFaulted; }
            set
            {
                this.isSubmitFaulted = value;
                this.RaisePropertyChanged("IsSubmitFaulted");
            }
        }

        public Exception SubmitError
        {
            get { return this.submitError; }
            set
            {
                this.submitError = value;
                this.RaisePropertyChanged("SubmitError");
            }
        }

        public string AttachmentUrlFormatString
        {
            get { return this.attachmentUrlFormatString; }
            set
            {
                this.attachmentUrlFormatString = value;
                this.RaisePropertyChanged("AttachmentUrlFormatString");
            }
        }

        public string ODataServiceUrlFormatString
        {
            get { return this.odataServiceUrlFormatString; }
            set
            {
                this.odataServiceUrlFormatString = value;
                this.RaisePropertyChanged("ODataServiceUrlFormatString");
            }
        }

        public string DefaultSubmitErrorMessage
        {
            get { return this.defaultSubmitErrorMessage; }
            set
            {
                this.defaultSubmitErrorMessage = value;
                this.RaisePropertyChanged("DefaultSubmitErrorMessage");
            }
        }

    }
}
