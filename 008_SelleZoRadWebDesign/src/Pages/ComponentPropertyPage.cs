using System.ComponentModel;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// A wizard page that edits a part of the control in a property grid: the control itself, or
    /// the settings object its property <see cref="PropertyName"/> holds (e.g. ClientSettings).
    /// The grid edits the object in place, so Save has nothing left to write.
    /// </summary>
    public class ComponentPropertyPage : WizardPage, IWizardPage
    {
        private readonly PropertyGrid propertyGrid;

        public ComponentPropertyPage()
        {
            propertyGrid = new PropertyGrid();
            propertyGrid.Dock = DockStyle.Fill;
            propertyGrid.ToolbarVisible = false;
            Controls.Add(propertyGrid);
        }

        /// <summary>The control's property that holds the edited settings; null for the control itself.</summary>
        protected virtual string PropertyName
        {
            get { return null; }
        }

        /// <summary>The object the grid edits.</summary>
        protected virtual object EditedObject
        {
            get
            {
                IComponent component = Component;
                if (component == null || string.IsNullOrEmpty(PropertyName))
                {
                    return component;
                }
                PropertyDescriptor property = TypeDescriptor.GetProperties(component)[PropertyName];
                return property != null ? property.GetValue(component) : null;
            }
        }

        public virtual void Initialize()
        {
            propertyGrid.SelectedObject = EditedObject;
        }

        public virtual void Save()
        {
        }
    }
}
