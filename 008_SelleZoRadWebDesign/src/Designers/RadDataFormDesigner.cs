using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Designer of the data form: a data-bound control whose smart tag opens its configuration
    /// wizard (<see cref="RadDataFormWizardForm"/>), which generates the templates from one of the
    /// layouts for the data source's fields (<see cref="AutoLayouts"/>).
    /// </summary>
    public class RadDataFormDesigner : DataBoundControlDesigner
    {
        /// <summary>The layouts for the fields of the data source's schema (none known: no fields).</summary>
        internal Collection<RadDataFormDesignLayout> AutoLayouts
        {
            get
            {
                IDesignerHost host = (IDesignerHost)Component.Site.GetService(typeof(IDesignerHost));
                DesignerDataSourceView view = DesignerView;
                return RadDataFormDesignLayout.GetLayouts(host, view != null ? view.Schema : null);
            }
        }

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
            using (RadDataFormWizardForm wizard = new RadDataFormWizardForm("General", this))
            {
                return wizard.ShowDialog() == DialogResult.OK;
            }
        }
    }
}
