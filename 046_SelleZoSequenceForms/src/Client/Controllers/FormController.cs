/*
 * Drives navigation between the web views of a form. It takes its form definition and extra
 * commands from a FormControllerAdapter and registers itself with the adapter, which uses it for
 * notifications and the default view. On activation it picks a default template and wraps it in a
 * view descriptor. Each descriptor's command asks the adapter for a fresh view model and navigates
 * to its view. Views are resolved by name, and the reserved name sysDefaultFormView maps to the
 * default.
 */
namespace SelleZo.Sequence.Forms.Client.Controllers
{
    using Core;
    using SelleZo.Sequence.Client;
    using SelleZo.Sequence.Client.Controllers;
    using SelleZo.Sequence.Client.UI;
    using SelleZo.Sequence.Client.Views;
    using SelleZo.Sequence.Forms.Client.ViewModels;
    using System;
    using System.Linq;

    public class FormController : Controller
    {
        private IServiceProvider container;
        private FormControllerAdapter formControllerAdapter;
        private UIViewDescriptor defaultView;

        public FormController(FormControllerAdapter formControllerAdapter, IServiceProvider container)
            : base(container)
        {
            this.container = container;
            this.formControllerAdapter = formControllerAdapter;
            // The adapter's Controller property stays null until this call, so it must happen
            // before any adapter method uses it.
            this.formControllerAdapter.SetControllerInternal(this);
        }

        public override IDelegateCommand<bool> DefaultViewCommand
        {
            get
            {
                EnsureActivated();
                // Falls back to the base command when no default view could be chosen.
                if (defaultView != null)
                {
                    return defaultView.ViewCommand;
                }
                return base.DefaultViewCommand;
            }
        }

        public override void Activate()
        {
            base.Activate();
            defaultView = GetDefaultView();
        }

        public override UIViewDescriptor GetView(string viewName)
        {
            EnsureActivated();
            // sysDefaultFormView is checked first. Any other name is looked up among the web
            // templates, and names that match none go to the base controller.
            if (viewName == "sysDefaultFormView" && defaultView != null)
            {
                return defaultView;
            }

            IFormViewTemplate template = GetFormViewTemplate(viewName);
            if (template != null)
            {
                return CreateView(template);
            }

            return base.GetView(viewName);
        }

        public override IDelegateCommand GetCommand(string commandName)
        {
            // Adapter commands take priority over base commands of the same name.
            IDelegateCommand cmd = formControllerAdapter.GetCommand(commandName);
            if (cmd != null)
            {
                return cmd;
            }

            return base.GetCommand(commandName);
        }

        private void NavigateToFormView(bool isPostBack, IFormViewTemplate template)
        {
            // A new view model is requested on every navigation, with the postback flag passed
            // through.
            FormViewModel viewModel = formControllerAdapter.GetViewModel(isPostBack, template);
            container.GetService<INavigationService>().Navigate(new UIViewContext(template.Name, viewModel.View, this));
        }

        private UIViewDescriptor GetDefaultView()
        {
            // Under the Mobile explorer configuration, DefaultMobileView is tried before
            // DefaultView; otherwise only DefaultView is tried. If neither matches, the first
            // supported web template is used. With no templates at all, there is no default view.
            bool isMobile = container.GetService<IWorkflowExplorerConfiguration>().Name == "Mobile";
            IFormViewTemplate[] templates = formControllerAdapter.Form.Template.GetSupportedViews(FormViewTechnology.Web);
            IFormViewTemplate selectedTemplate = null;

            if (isMobile)
            {
                selectedTemplate = GetFormViewTemplate(templates, "DefaultMobileView");
                if (selectedTemplate == null)
                {
                    selectedTemplate = GetFormViewTemplate(templates, "DefaultView");
                }
            }
            else
            {
                selectedTemplate = GetFormViewTemplate(templates, "DefaultView");
            }
            
            if (selectedTemplate == null &&
                templates.Length > 0)
            {
                selectedTemplate = templates[0];
            }

            if (selectedTemplate == null)
            {
                return null;
            }

            return CreateView(selectedTemplate);
        }

        private UIViewDescriptor CreateView(IFormViewTemplate template)
        {
            string name = template.Name;

            // The command name is the template name plus Command, e.g. DefaultView gives
            // DefaultViewCommand; the delegate captures the template for navigation.
            IDelegateCommand<bool> cmd = container.CreateCommand<bool>(name + "Command",
                    delegate(bool isPostback) { NavigateToFormView(isPostback, template); });

            return new UIViewDescriptor(name, cmd);
        }

        private IFormViewTemplate GetFormViewTemplate(string name)
        {
            return GetFormViewTemplate(formControllerAdapter.Form.Template.GetSupportedViews(FormViewTechnology.Web), name);
        }

        private static IFormViewTemplate GetFormViewTemplate(IFormViewTemplate[] templates, string name)
        {
            // Names are compared exactly and case-sensitively; with duplicate names the first
            // template wins, and null is returned when none matches.
            return templates.FirstOrDefault(t => t.Name == name);
        }
    }
}
