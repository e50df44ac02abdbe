/*
 * Extends the form view model with a task instance, task close options, fetch and return commands,
 * and localized button texts. Permission access comes from the task instance rather than from the
 * activity instance. The resource provider is taken from the controller's container at
 * construction, so the text properties can look up their strings whenever they are read.
 */
using SelleZo.Sequence.Client;
using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Forms.Client.Views;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Forms.Client.ViewModels
{
    /// <summary>
    /// Represents a UI view model for a <see cref="WorkItem"/> containing the StartProcessForm or TaskForm WorkItemType.
    /// </summary>
    public class TaskViewModel : FormViewModel
    {
        private IGlobalResourceProvider resourceProvider;
        private TaskInstance taskInstance;

        /// <summary>
        /// The ASP.NET task view sets this before Submit runs. Its OnSubmit first resets this flag
        /// and forceCloseAllTasks to false, then sets at most one of them from the command
        /// argument.
        /// </summary>
        private bool forceCloseTask;        
        private bool forceCloseAllTasks;
        private IDelegateCommand fetch;
        private IDelegateCommand returnCmd;

        public TaskViewModel(ITaskUIView view, Controller controller)
            : base(view)
        {
            this.resourceProvider = controller.Container.GetService<IGlobalResourceProvider>();
        }

        public TaskInstance TaskInstance
        {
            get { return this.taskInstance; }
            set
            {
                this.taskInstance = value;
                this.RaisePropertyChanged("TaskInstance");
            }
        }

        public bool ForceCloseTask
        {
            get { return this.forceCloseTask; }
            set
            {
                this.forceCloseTask = value;
                this.RaisePropertyChanged("ForceCloseTask");
            }
        }

        public bool ForceCloseAllTasks
        {
            get { return this.forceCloseAllTasks; }
            set
            {
                this.forceCloseAllTasks = value;
                this.RaisePropertyChanged("ForceCloseAllTasks");
            }
        }

        public override ActivityPermissionAccess PermissionAccess
        {
            get
            {
                // Unlike the base property, there is no fallback when no task instance is set, so
                // TaskInstance must be assigned before this is read.
                return this.TaskInstance.GetPermissionAccess();
            }
        }

        public IDelegateCommand Fetch   
        {
            get { return this.fetch; }
            set
            {
                this.fetch = value;
                this.RaisePropertyChanged("Fetch");
            }
        }

        public IDelegateCommand Return
        {
            get { return this.returnCmd; }
            set
            {
                this.returnCmd = value;
                this.RaisePropertyChanged("Return");
            }
        }

        /// <summary>
        /// The string is looked up from the resource provider on every read and is not cached.
        /// </summary>
        public string FetchTaskText => this.resourceProvider.GetResourceString("FetchTask");

        public string ReturnTaskText => this.resourceProvider.GetResourceString("ReturnTask");
    }
}
