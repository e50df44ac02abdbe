/*
 * Gives the property grid an item that opens the due date wizard window for the activity being
 * edited. CreateValueControl builds a new grid item for each request. That item's constructor
 * casts the described instance to an Activity and attaches due date window options built from it.
 */
using SelleZo.Sequence.Design;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System.ComponentModel;
using SelleZo.Sequence.Design.Web.Proxies;
using SelleZo.Sequence.Design.Web;
using System.Diagnostics;
using SelleZo.Sequence.HotOperations.Design.Web.UI.Activities.DynamicTask;

namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Editors
{
    public class DynamicTaskActivityDueDateWebUITypeEditor : WebUITypeEditor
    {
        #region Nested Classes

        private class DynamicTaskActivityDueDatePropertyGridItem : PropertyGridWindowOpenItem
        {
            public DynamicTaskActivityDueDatePropertyGridItem(ITypeDescriptorContext context)
                : base(context)
            {
                // The cast throws unless context.Instance is an Activity. The grid item itself is
                // passed in as the owner control of the popup.
                var options = new DueDateWizardOptions((SelleZo.Sequence.Activity)context.Instance, this);
                OpenWindowOptions = options;
            }
        }

        #endregion Nested Classes

        #region Public Methods

        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new DynamicTaskActivityDueDatePropertyGridItem(context);
        }

        #endregion Public Methods
    }
}
