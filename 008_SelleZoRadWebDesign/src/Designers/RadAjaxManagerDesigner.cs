using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Designer of the ajax manager and its proxy: its smart tag opens the configuration wizard
    /// (<see cref="RadAjaxManagerWizardForm"/>) that edits which controls update which.
    /// </summary>
    public class RadAjaxManagerDesigner : ControlDesigner
    {
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection lists = new DesignerActionListCollection();
                lists.AddRange(base.ActionLists);
                lists.Add(new WizardActionList(this, "Configure Ajax Manager", ShowWizard));
                return lists;
            }
        }

        /// <summary>Opens the wizard; true when it was closed with OK.</summary>
        public bool ShowWizard()
        {
            using (RadAjaxManagerWizardForm wizard = new RadAjaxManagerWizardForm("Ajax Settings", this))
            {
                return wizard.ShowDialog() == DialogResult.OK;
            }
        }
    }
}
