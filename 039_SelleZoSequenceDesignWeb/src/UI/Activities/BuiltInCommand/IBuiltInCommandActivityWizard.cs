/*
 * Declares the internal wizard for a built-in command activity, combining service lookup with the
 * workflow element wizard and designer views. It exposes the activity being edited, the command
 * definition chosen for it, a method binding editor and the command selector view.
 */
namespace SelleZo.Sequence.Design.Web.UI.Activities.BuiltInCommand
{
    using SelleZo.Sequence;
    using SelleZo.Sequence.BuiltInCommands;
    using SelleZo.Sequence.BuiltInCommands.Activities;
    using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence.Design.Web.UI.BuiltInCommand;
    using SelleZo.Sequence.Design.Web.UI.Dynamic;
    using SelleZo.Sequence.Runtime;
    using System;
    using System.Web.UI;

    internal interface IBuiltInCommandActivityWizard : IServiceProviderEx, System.IServiceProvider, IWorkflowElementWizardView<Activity>, IWorkflowElementDesignerView<Activity>
	{
        BuiltInCommandActivity Activity { get; }
        /// <summary>
        /// Settable, so the chosen command definition can be replaced while the wizard is open.
        /// </summary>
        BuiltInCommandDefinition SelectedDefinition { get; set; }
        MethodBindingEditor MethodBinding { get; }
        IBuiltInCommandSelectorView SelectorView { get; }
	}
}
