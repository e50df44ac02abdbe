/*
 * Designer adapter for wizard controls that trims the stock wizard smart tag. FilterActionList
 * recognizes WizardDesigner's nested WizardDesignerActionList by declaring type, name and
 * assembly. It wraps that list with a callback that keeps only the View property item and returns
 * null for every other item. Any other list goes to the base adapter.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Forms.Design.Adapters
{
    internal class WizardDesignerAdapter : ControlDesignerAdapter
    {
        internal WizardDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {
        }

        protected override DesignerActionListWrapper FilterActionList(DesignerActionList actionList)
        {
            var type = actionList.GetType();

            // The nested list type is matched by its declaring type and simple name rather than by
            // a type reference.
            if (type.DeclaringType == typeof(System.Web.UI.Design.WebControls.WizardDesigner) &&
                type.Name == "WizardDesignerActionList" && type.Assembly == typeof(System.Web.UI.Design.WebControls.WizardDesigner).Assembly)
            {
                // Only the View property item (the step selector) is kept. Every other item maps
                // to null.
                return new DesignerActionListWrapper(
                    actionList, (item) => item is DesignerActionPropertyItem && ((DesignerActionPropertyItem)item).MemberName == "View" ? item : null
                );
            }

            return base.FilterActionList(actionList);
        }

    }
}
