/*
 * Wizard form for RadSocialShare, titled "RadSocialShare". The constructor hands the selected page
 * and designer to WizardTabControl, and then InitializeComponent adds the Main Buttons and Compact
 * Buttons tabs.
 */
using System.Windows.Forms;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public partial class RadSocialShareWizardForm : WizardTabControl
    {
        private readonly RadSocialShareDesigner designer;

        public override string Title
        {
            get { return "RadSocialShare"; }
        }

        public RadSocialShareWizardForm(string selectedPage, RadSocialShareDesigner designer)
            : base(selectedPage, designer)
        {
            this.designer = designer;
            InitializeComponent();
        }
    }
}
