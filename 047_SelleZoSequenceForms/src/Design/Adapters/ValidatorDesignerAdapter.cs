/*
 * Designer adapter for validator controls that gives them an empty smart tag. FilterActionList
 * ignores the incoming action list and passes a new empty ValidatorControlActionList to the base
 * filter, while property handling comes from WebControlDesignerAdapter.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Web;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace SelleZo.Sequence.Forms.Design.Adapters
{
    public class ValidatorDesignerAdapter : WebControlDesignerAdapter
    {
        /// <summary>
        /// Action list bound to the control that always reports no items.
        /// </summary>
        private class ValidatorControlActionList : DesignerActionList
        {
            public ValidatorControlActionList(IComponent component)
                : base(component)
            {
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                return new DesignerActionItemCollection();
            }
        }

        public ValidatorDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {
        }


        /// <summary>
        /// Each incoming list is replaced, so no stock validator action survives filtering.
        /// </summary>
        protected override DesignerActionListWrapper FilterActionList(DesignerActionList actionList)
        {
            return base.FilterActionList(new ValidatorControlActionList(Control));
        }
    }
}
