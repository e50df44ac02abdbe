/*
 * Controls a task instance as a message. Its default view command comes from the view named
 * sysDefaultFormView. When that view is not resolved it returns null and does not fall back to a
 * base command.
 */
namespace SelleZo.Sequence.Forms.Client.Controllers
{
    using SelleZo.Sequence.Client;
    using SelleZo.Sequence.Client.Controllers;
    using SelleZo.Sequence.Client.UI;
    using SelleZo.Sequence.Client.Views;
    using SelleZo.Sequence.Messaging;
    using System;

    public class TaskController : MessageController
    {
        private IServiceProvider container;
        private TaskInstance taskInstance;

        public TaskController(TaskInstance taskInstance, IServiceProvider container)
            :
            base(taskInstance, container)
        {
            this.container = container;
            this.taskInstance = taskInstance;
        }

        public TaskInstance TaskInstance
        {
            get { return this.taskInstance; }
        }


        public override IDelegateCommand<bool> DefaultViewCommand
        {
            get
            {
                // Resolving by the reserved name lets a form controller registered for the task
                // supply the view, if there is one.
                UIViewDescriptor view = GetView("sysDefaultFormView");
                if (view != null)
                {
                    return view.ViewCommand;
                }

                return null;
            }
        }
    }
}
