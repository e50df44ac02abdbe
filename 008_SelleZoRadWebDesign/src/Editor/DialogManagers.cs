/*
 * Lists which of six known manager property names the edited component actually has, and shows the
 * selected one's value in a property grid. The grid edits the object the property returns, so Save
 * has nothing to write back.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design.Editor
{
    /// <summary>
    /// The editor wizard's page of the dialog managers (image, document, flash, media, silverlight
    /// and template managers): a list picks a manager and a property grid edits its settings (the
    /// editor's property of that name) in place.
    /// </summary>
    public class DialogManagers : WizardPage, IWizardPage
    {
        private static readonly string[] managerNames =
        {
            "ImageManager", "DocumentManager", "FlashManager", "MediaManager", "SilverlightManager", "TemplateManager"
        };

        private readonly ListBox managersList;
        private readonly PropertyGrid settingsGrid;

        public DialogManagers()
        {
            managersList = new ListBox();
            settingsGrid = new PropertyGrid();
            managersList.Dock = DockStyle.Left;
            managersList.Width = 150;
            managersList.SelectedIndexChanged += ManagerSelected;
            settingsGrid.Dock = DockStyle.Fill;
            settingsGrid.ToolbarVisible = false;
            // The grid is added before the list. Docking handles the later-added list first, so it
            // takes the left edge and the grid fills the rest.
            Controls.Add(settingsGrid);
            Controls.Add(managersList);
        }

        public void Initialize()
        {
            managersList.Items.Clear();
            // Without a component the list stays empty.
            if (Component == null)
            {
                return;
            }
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(Component);
            foreach (string name in managerNames)
            {
                if (properties[name] != null)
                {
                    managersList.Items.Add(name);
                }
            }
            // Selecting the first manager raises ManagerSelected, which loads its settings into
            // the grid.
            if (managersList.Items.Count > 0)
            {
                managersList.SelectedIndex = 0;
            }
        }

        public void Save()
        {
        }

        private void ManagerSelected(object sender, EventArgs e)
        {
            string name = managersList.SelectedItem as string;
            // A null selection, or a name the component lacks, clears the grid.
            PropertyDescriptor property = name == null ? null : TypeDescriptor.GetProperties(Component)[name];
            // The grid is given the object the property returns, so its edits act on that object.
            settingsGrid.SelectedObject = property != null ? property.GetValue(Component) : null;
        }
    }
}
