/*
 * Fills a drop-down list with "(None)", followed by the IDs of the IDataSource controls in the
 * component's container, then selects the current ID. A user's choice is written to the designer's
 * DataSourceID, the empty string standing for none, and is passed on through SelectedIndexChanged.
 * The initializing flag keeps Initialize's own selection from being written back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Control = System.Web.UI.Control;
using IDataSource = System.Web.UI.IDataSource;
using System.Web.UI.Design.WebControls;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// A combo box of the wizard pages that picks a data-bound control's data source: "(None)" and
    /// the IDs of the data source controls on the page. Picking one sets the designer's
    /// DataSourceID; SelectedIndexChanged follows.
    /// </summary>
    public class DataSourceComboBoxControl : UserControl
    {
        private const string NoneItem = "(None)";
        private readonly ComboBox comboBox;
        private DataBoundControlDesigner designer;
        /// <summary>
        /// True only inside Initialize, where clearing and selecting raise the combo box's change
        /// event. The handler then skips the designer but still raises SelectedIndexChanged.
        /// </summary>
        private bool initializing;

        public event EventHandler SelectedIndexChanged;

        public DataSourceComboBoxControl()
        {
            comboBox = new ComboBox();
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.Dock = DockStyle.Top;
            comboBox.SelectedIndexChanged += ComboBoxSelectedIndexChanged;
            Controls.Add(comboBox);
            Size = new Size(200, 24);
        }

        /// <summary>The picked data source ID; empty for none.</summary>
        public string SelectedDataSourceID
        {
            get
            {
                // Every item is a string, so the cast yields null only when nothing is selected.
                string item = comboBox.SelectedItem as string;
                return item == null || item == NoneItem ? string.Empty : item;
            }
        }

        /// <summary>Lists the page's data source controls and selects the given one.</summary>
        public void Initialize(IComponent component, string dataSourceID, DataBoundControlDesigner designer)
        {
            this.designer = designer;
            initializing = true;
            try
            {
                comboBox.Items.Clear();
                comboBox.Items.Add(NoneItem);
                // Without a site or container only "(None)" is listed. Controls that are not data
                // sources, or have no ID, are skipped; the rest keep container order.
                if (component != null && component.Site != null && component.Site.Container != null)
                {
                    foreach (IComponent other in component.Site.Container.Components)
                    {
                        Control control = other as Control;
                        if (control is IDataSource && !string.IsNullOrEmpty(control.ID))
                        {
                            comboBox.Items.Add(control.ID);
                        }
                    }
                }
                // An ID not in the list, such as a data source since removed from the page, gives
                // -1 and falls back to "(None)" at index 0.
                int index = string.IsNullOrEmpty(dataSourceID) ? 0 : comboBox.Items.IndexOf(dataSourceID);
                comboBox.SelectedIndex = index < 0 ? 0 : index;
            }
            finally
            {
                initializing = false;
            }
        }

        private void ComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            // Writes only when the ID differs, so the designer gets no needless change. Without a
            // designer the event is still raised.
            if (!initializing && designer != null && designer.DataSourceID != SelectedDataSourceID)
            {
                designer.DataSourceID = SelectedDataSourceID;
            }
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, e);
            }
        }
    }
}
