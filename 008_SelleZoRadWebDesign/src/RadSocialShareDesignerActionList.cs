/*
 * Adds an "Open Configuration Wizard" item to the RadSocialShare smart tag and opens the wizard
 * form when it is chosen. The item is placed first, ahead of the items the base list supplies. The
 * method is found by its name string, so that string must match CallConfigurationWizard.
 */
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    internal class RadSocialShareDesignerActionList : RadWebControlDesignerActionList
    {
        RadSocialShareDesigner _designer;

        public RadSocialShareDesignerActionList(RadSocialShareDesigner designer, IComponent component)
            : base(designer, component)
        {
            _designer = designer;
        }

        protected override string ProductName
        {
            get
            {
                return "SocialShare";
            }
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            var items = new DesignerActionItemCollection();

            items.Add(new DesignerActionMethodItem(this, "CallConfigurationWizard", "Open Configuration Wizard", "Wizard", "Open Configuration Wizard", true));

            CopyActionItemsTo(base.GetSortedActionItems(), items);

            return items;
        }

        void CallConfigurationWizard()
        {
            RadSocialShareWizardForm window = new RadSocialShareWizardForm("Social share Configuration Wizard", _designer);
            // ShowDialog blocks the designer until the wizard form is closed.
            window.ShowDialog();
        }
    }
}
