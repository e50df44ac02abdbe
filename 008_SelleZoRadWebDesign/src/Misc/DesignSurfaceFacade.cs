using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using Control = System.Web.UI.Control;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// The design surface as the designers and editors reach it through a service provider (an
    /// editor's context, a control's site): the selected control, the controls on the page found by
    /// ID, their designers, and the creation of a data source.
    /// </summary>
    internal class DesignSurfaceFacade
    {
        private readonly IServiceProvider provider;

        public DesignSurfaceFacade(IServiceProvider provider)
        {
            this.provider = provider;
        }

        private T GetService<T>() where T : class
        {
            return provider == null ? null : provider.GetService(typeof(T)) as T;
        }

        /// <summary>The control selected on the surface (the one being edited), or the edited object of a context.</summary>
        public IComponent CurrentComponent
        {
            get
            {
                ISelectionService selection = GetService<ISelectionService>();
                IComponent selected = selection != null ? selection.PrimarySelection as IComponent : null;
                if (selected != null)
                {
                    return selected;
                }
                ITypeDescriptorContext context = provider as ITypeDescriptorContext;
                return context != null ? context.Instance as IComponent : null;
            }
        }

        /// <summary>The control with that ID in the naming container of the given control (or anywhere on the page), or null.</summary>
        public IComponent FindControl(IComponent from, string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            Control control = from as Control;
            if (control != null && control.NamingContainer != null)
            {
                Control found = control.NamingContainer.FindControl(id);
                if (found != null)
                {
                    return found;
                }
            }
            IContainer container = from != null && from.Site != null ? from.Site.Container : GetService<IContainer>();
            if (container == null)
            {
                IDesignerHost host = GetService<IDesignerHost>();
                container = host != null ? host.Container : null;
            }
            return container != null ? container.Components[id] : null;
        }

        /// <summary>The designer of the given control, or null.</summary>
        public IDesigner GetDesigner(IComponent component)
        {
            IDesignerHost host = GetService<IDesignerHost>();
            if (host == null && component != null && component.Site != null)
            {
                host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            }
            return host != null && component != null ? host.GetDesigner(component) : null;
        }

        /// <summary>
        /// Offers to create a data source for the control. The design host's data source
        /// configuration dialog is not available to designers, so the user is told to add a data
        /// source control to the page; no ID is returned.
        /// </summary>
        public void ShowCreateDataSourceDialog(IComponent component, out string dataSourceID)
        {
            dataSourceID = null;
            IUIService ui = GetService<IUIService>();
            const string message = "Add a data source control to the page, then choose it as the data source.";
            if (ui != null)
            {
                ui.ShowMessage(message);
            }
            else
            {
                MessageBox.Show(message);
            }
        }
    }
}
