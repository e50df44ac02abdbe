using System.ComponentModel.Design;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Designer of the tile list: a data-bound control whose smart tag opens its configuration
    /// wizard (<see cref="TileListWizardForm"/>: data bindings and tiles).
    /// </summary>
    public class RadTileListDesigner : RadDataBoundControlDesigner
    {
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection lists = new DesignerActionListCollection();
                lists.AddRange(base.ActionLists);
                lists.Add(new WizardActionList(this, "Open Configuration Wizard", ShowWizard));
                return lists;
            }
        }

        /// <summary>Opens the wizard; true when it was closed with OK.</summary>
        public bool ShowWizard()
        {
            using (TileListWizardForm wizard = new TileListWizardForm("Data Bindings", this))
            {
                return wizard.ShowDialog() == DialogResult.OK;
            }
        }
    }
}
