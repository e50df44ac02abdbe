/*
 * Builds the grid wizard on the shared tab wizard. The form adds the columns and client settings
 * pages, plus a drop-down list placed on the form itself, outside the tabs. OnLoad walks the
 * grid's table view hierarchy to fill the list and tableViews in step. ActiveTableView maps the
 * current list entry back to a view, and changing the entry makes every grid page load its
 * settings again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// The grid's configuration wizard: a list that picks what is edited (the grid or one of its
    /// table views, the master and its detail tables in depth order) and the pages for the columns
    /// and the client settings. Picking another entry reloads the pages.
    /// </summary>
    internal class GridWizardForm : WizardTabControl
    {
        private readonly RadGridDesigner designer;
        private readonly List<GridTableView> tableViews = new List<GridTableView>();
        private ComboBox tableViewComboBox;
        private RadTabPage columnsTab;
        private RadTabPage clientSettingsTab;
        private GridColumnsControl columnsControl;
        private GridClientSettingsControl clientSettingsControl;

        /// <summary>The grouping page's drag-to-group check box; null where the wizard has no grouping page.</summary>
        internal CheckBox groupingSettingsDragToGroupCheckBox = null;

        public GridWizardForm(string selectedPage, RadGridDesigner designer)
            : base(selectedPage, designer)
        {
            this.designer = designer;
            InitializeComponent();
        }

        public override string Title
        {
            get { return "RadGrid"; }
        }

        /// <summary>The table view being edited; null while the grid itself is.</summary>
        public GridTableView ActiveTableView
        {
            get
            {
                // Entry 0 is the grid itself, so list entry i holds tableViews[i - 1]; for example
                // the master table view at entry 1 is tableViews[0]. Having no selection (-1)
                // gives null, as entry 0 does.
                int index = tableViewComboBox.SelectedIndex;
                return index > 0 ? tableViews[index - 1] : null;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            RadGrid grid = (RadGrid)Component;
            // Both lists are cleared and refilled together. This keeps the rule that the list has
            // exactly one more entry than tableViews, in the same order.
            tableViews.Clear();
            tableViewComboBox.Items.Clear();
            tableViewComboBox.Items.Add("RadGrid");
            AddTableView(grid.MasterTableView, 0);
            // The first entry is selected before the handler is attached, so this initial choice
            // does not reload the pages.
            tableViewComboBox.SelectedIndex = 0;
            tableViewComboBox.SelectedIndexChanged += TableViewSelected;
            base.OnLoad(e);
        }

        private void AddTableView(GridTableView tableView, int depth)
        {
            tableViews.Add(tableView);
            // Views are added depth-first, each parent before its detail tables, indented two
            // spaces per level. An unnamed detail table is labelled with its 1-based position in
            // tableViews, counting the master, so the first detail table of the master becomes
            // DetailTable2.
            tableViewComboBox.Items.Add(new string(' ', depth * 2) + (depth == 0 ? "MasterTableView" : (string.IsNullOrEmpty(tableView.Name) ? "DetailTable" + tableViews.Count : tableView.Name)));
            foreach (GridTableView detail in tableView.DetailTables)
            {
                AddTableView(detail, depth + 1);
            }
        }

        private void TableViewSelected(object sender, EventArgs e)
        {
            // Only pages that are GridWizardControl are told to LoadSettings; other pages keep
            // what they show.
            foreach (IWizardPage page in Pages)
            {
                GridWizardControl gridPage = page as GridWizardControl;
                if (gridPage != null)
                {
                    gridPage.LoadSettings();
                }
            }
        }

        private void InitializeComponent()
        {
            tableViewComboBox = new ComboBox();
            columnsTab = new RadTabPage();
            clientSettingsTab = new RadTabPage();
            columnsControl = new GridColumnsControl();
            clientSettingsControl = new GridClientSettingsControl();
            SuspendLayout();
            tableViewComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            tableViewComboBox.Location = new Point(420, 20);
            tableViewComboBox.Size = new Size(200, 21);
            columnsTab.Text = "Columns";
            columnsTab.Name = "columnsTab";
            columnsTab.Selected = true;
            columnsTab.Controls.Add(columnsControl);
            columnsControl.Dock = DockStyle.Fill;
            clientSettingsTab.Text = "Client Settings";
            clientSettingsTab.Name = "clientSettingsTab";
            clientSettingsTab.Controls.Add(clientSettingsControl);
            clientSettingsControl.Dock = DockStyle.Fill;
            tabControl.Controls.Add(columnsTab);
            tabControl.Controls.Add(clientSettingsTab);
            Controls.Add(tableViewComboBox);
            Name = "GridWizardForm";
            ResumeLayout(false);
        }
    }
}
