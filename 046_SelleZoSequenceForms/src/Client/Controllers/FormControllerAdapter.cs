/*
 * Base for adapters that give a FormController its form definition, view models and extra
 * commands. The controller is attached by FormController's constructor through
 * SetControllerInternal, and Controller is null before that. GetCommand returns null unless
 * overridden, which sends command lookups to the controller's own commands.
 */
namespace SelleZo.Sequence.Forms.Client.Controllers
{
    using Core;
    using SelleZo.Sequence.Client;
    using SelleZo.Sequence.Client.Controllers;
    using SelleZo.Sequence.Forms.Client.ViewModels;

    public abstract class FormControllerAdapter
    {
        private Controller controller;

        public abstract IFormDefinition Form { get; }

        protected Controller Controller
        {
            get { return this.controller; }
        }

        public virtual IDelegateCommand GetCommand(string commandName)
        {
            return null;
        }

        internal void SetControllerInternal(Controller controller)
        {
            this.controller = controller;
        }

        public abstract FormViewModel GetViewModel(bool isPostBack, IFormViewTemplate template);
    }
}
