/*
 * Master page for list dashboards. Content pages set HelpTitle and ListTitle on it. At PreRender
 * the body switches to right-to-left when the culture is not left-to-right, and the list title
 * text is copied into the title label's tooltip.
 */
namespace SelleZo.Sequence.Studio
{
    using System;
    using System.Web.UI;
    using SelleZo.Sequence.Globalization;
    

    public partial class AdministrationListDashboard : MasterPage
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!GlobalizationInfo.Current.IsLeftToRight)
            {
                body.Attributes["class"] = "dashboard-body bodyRtl";
                body.Attributes["dir"] = "rtl";
            }

            // The master's PreRender runs after the content page's OnPreRender, so a title set
            // there is already in the label when it is copied.
            titleListLabel.ToolTip = titleListLabel.Text;
        }

        public string HelpTitle
        {
            get
            {
                // EnsureChildControls makes sure the controls exist even when a content page reads
                // or writes these properties early.
                EnsureChildControls();
                return helpLinkButton.Title;
            }
            set
            {
                EnsureChildControls();
                helpLinkButton.Title = value;
            }
        }

        public string ListTitle
        {
            get
            {
                EnsureChildControls();
                return titleListLabel.Text;
            }
            set
            {
                EnsureChildControls();
                titleListLabel.Text = value;
            }
        }
    }
}
