/*
 * Builds a dialog command whose URL and size come from the view it opens. OpenViewDialogCommand
 * names OpenViewDialogCommandBuilderAdapter as its builder adapter, and that adapter carries View
 * and Source. The adapter finds the named view on the workflow explorer's active or root
 * controller. Only when the view's command can execute does it read window options from the
 * provider named by the view type's WebDialogWindowOptionsAttribute. Those options then overwrite
 * Url, Width and Height on the command the base adapter built.
 */
namespace SelleZo.Sequence.Client.Web.UI.Commands
{
    using System;
    using SelleZo.Sequence.Client.Controllers;
    using SelleZo.Sequence.Client.UI.Commands;
    using SelleZo.Sequence.UI.Commands;
    using SelleZo.Sequence.Utility;

    [ObjectBuilderAdapter(typeof(OpenViewDialogCommandBuilderAdapter))]
    class OpenViewDialogCommand : OpenDialogCommand
    {
    }


    class OpenViewDialogCommandBuilderAdapter : ObjectBuilderAdapter
    {
        string viewName;
        ControllerSource source;

        
        internal string View
        {
            get
            {
                return viewName;
            }
            set
            {
                viewName = value;
            }
        }

        internal ControllerSource Source
        {
            get
            {
                return source;
            }
            set
            {
                source = value;
            }
        }
        
        protected override object CreateObject(ObjectBuilder builder, CommandContext context)
        {
            OpenDialogCommand command = null;

            // With no view name, no controller, no view, or a view whose command cannot execute,
            // null is returned instead of a command.
            if (!string.IsNullOrEmpty(viewName))
            {
                ClientCommandContextState state = ((ClientCommandContextState)context.State);

                IWorkflowExplorer explorer = state.Explorer;

                // Deault picks the active controller; every other Source value picks the root
                // controller.
                SelleZo.Sequence.Client.Controllers.Controller controller = this.source == ControllerSource.Deault ?
                    explorer.ActiveController : explorer.RootController;

                if (controller != null)
                {
                    SelleZo.Sequence.Client.Views.UIViewDescriptor viewDescriptor = controller.GetView(viewName);

                    if (viewDescriptor != null && viewDescriptor.ViewCommand != null && viewDescriptor.ViewCommand.CanExecute(false))
                    {
                        WebDialogWindowOptionsAttribute attribute = explorer.GetService<SelleZo.Sequence.Client.Views.IUIViewFactory>().GetViewType(this.viewName).
                            GetAttribute<WebDialogWindowOptionsAttribute>();

                        // The attribute names the provider type as a string, and a new instance is
                        // created through its parameterless constructor on every call; the options
                        // it returns depend on the state's container.
                        IWebDialogWindowOptionsProvider optionsProvider = (IWebDialogWindowOptionsProvider)Activator.CreateInstance(Type.GetType(attribute.OptionsProviderTypeName));

                        WebDialogWindowOptions options = optionsProvider.GetWindowOptions(state.Container);

                        // Base construction runs first, so the view's options replace whatever
                        // Url, Width and Height it produced.
                        command = (OpenDialogCommand)base.CreateObject(builder, context);

                        if (command != null)
                        {
                            command.Url = options.NavigateUrl;
                            command.Width = options.Width.ToString();
                            command.Height = options.Height.ToString();
                        }
                    }
                }
            }

            return command;
        }
    }
}
