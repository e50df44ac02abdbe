using System;
using System.ComponentModel.Design;
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Smart-tag action of a designer that opens its configuration wizard; the change the wizard
    /// makes is one designer transaction, kept when the wizard closes with OK.
    /// </summary>
    internal class WizardActionList : DesignerActionList
    {
        private readonly ControlDesigner designer;
        private readonly string text;
        private readonly Func<bool> showWizard;

        public WizardActionList(ControlDesigner designer, string text, Func<bool> showWizard)
            : base(designer.Component)
        {
            this.designer = designer;
            this.text = text;
            this.showWizard = showWizard;
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();
            items.Add(new DesignerActionMethodItem(this, "OpenWizard", text, "Wizard", true));
            return items;
        }

        public void OpenWizard()
        {
            ControlDesigner.InvokeTransactedChange(Component, delegate { return showWizard(); }, null, text);
            designer.UpdateDesignTimeHtml();
        }
    }
}
