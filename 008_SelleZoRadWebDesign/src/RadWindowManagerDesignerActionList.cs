/*
 * Builds the RadWindowManager smart-tag panel: one item that opens the configuration wizard, the
 * inherited items after it, and documentation links in a Learning category. The wizard receives
 * the designer itself, so it works on the same control that the smart tag belongs to. Link items
 * name private *_Link methods by string, and each of those passes an article path to
 * OpenWindowDocs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.Design
{
    using SelleZo.Rad.Web.UI;

    internal class RadWindowManagerDesignerActionList : RadWebControlDesignerActionList
    {
        private RadWindowManagerDesigner _designer;

        public RadWindowManagerDesignerActionList(RadWindowManagerDesigner designer, IComponent component)
           : base(designer, component)
        {
            this._designer = designer;
        }

        protected override string ProductName
        {
            get
            {
                return "Window";
            }
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection actionItem = new DesignerActionItemCollection();
            // The final true also exposes the wizard as a designer verb, so it can be reached
            // outside the smart-tag panel too.
            actionItem.Add(new DesignerActionMethodItem(this, "CallConfigurationWizard", "Open Configuration Wizard", "Wizard", "Open Configuration Wizard", true));

            base.CopyActionItemsTo(base.GetSortedActionItems(), actionItem);
            return actionItem;
        }

        private void CallConfigurationWizard()
        {
            RadWindowManagerWizardForm form = new RadWindowManagerWizardForm("Window manager Configuration Wizard", _designer);
            // ShowDialog blocks the designer until the wizard is closed.
            form.ShowDialog();
        }

        protected override void AddControlSpecificResourceLinks(DesignerActionItemCollection actionItemsCollection)
        {

             // The keys are member names for the link items and must match the methods below; Add
             // throws on a repeated key.
             Dictionary<string, string> docsLinks = new Dictionary<string, string>();

             docsLinks.Add("RadWindowManagerOverview_Link", "RadWindowManager Overview");
             docsLinks.Add("RadWindowManagerClientSideObject_Link", "RadWindowManager Client-Side Object");
             docsLinks.Add("AlertConfirmPromptDialogs_Link", "Alert, Confirm, Prompt Dialogs");
             docsLinks.Add("AlertConfirmPromptDialogTemplates_Link", "How to Change the Dialog Templates");

             foreach (KeyValuePair<string, string> item in docsLinks)
             {
                 actionItemsCollection.Add(this.CreateDocsLink(item.Key,item.Value));
             }
        }

        private DesignerActionItem CreateDocsLink(string action, string linkText)
        {
            // Same shape as the RadWindow links: category Learning and a fixed description.
            return new DesignerActionMethodItem(this, action, linkText, "Learning", "Open online documentation");
        }

        private void RadWindowManagerOverview_Link()
        {
            OpenWindowDocs("getting-started/radwindowmanager"); 
        }

        private void RadWindowManagerClientSideObject_Link()
        {
            OpenWindowDocs("client-side-programming/radwindowmanager-object"); 
        }

        private void AlertConfirmPromptDialogs_Link()
        {
            OpenWindowDocs(@"alert,-confirm,-prompt-dialogs/overview");
        }

        private void AlertConfirmPromptDialogTemplates_Link()
        {
            OpenWindowDocs(@"alert,-confirm,-prompt-dialogs/how-to-change-the-dialog-templates");
        }

        private void OpenWindowDocs(string article)
        {
            // Appends the article path to a fixed online documentation root and opens it through
            // the inherited OpenResource.
            OpenResource(@"http://docs.telerik.com/devtools/aspnet-ajax/controls/window/" + article, "Open Resource");
        }
    }
}
