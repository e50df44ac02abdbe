/*
 * Puts the data source picker at the top of the list view wizard's general page and hands it the
 * designer's current data source.
 */
using System.Web.UI.Design.WebControls;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>The list view wizard's general page: picks the list view's data source.</summary>
    public class RadListViewGeneralControl : RadListViewWizardControl
    {
        private readonly DataSourceComboBoxControl dataSourceComboBox;

        public RadListViewGeneralControl()
        {
            dataSourceComboBox = new DataSourceComboBoxControl();
            dataSourceComboBox.Dock = DockStyle.Top;
            Controls.Add(dataSourceComboBox);
        }

        public override void Initialize()
        {
            base.Initialize();
            // When the form or its designer is missing, or the designer is not data-bound, the
            // picker is initialised with no designer and no data source ID.
            DataBoundControlDesigner designer = Form != null ? Form.Designer as DataBoundControlDesigner : null;
            dataSourceComboBox.Initialize(Component, designer != null ? designer.DataSourceID : null, designer);
        }
    }
}
