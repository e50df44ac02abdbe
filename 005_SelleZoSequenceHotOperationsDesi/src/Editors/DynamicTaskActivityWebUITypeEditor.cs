/*
 * Gives the property grid an item that opens the dynamic task wizard window for the activity being
 * edited. Each call to CreateValueControl builds a new item, which casts the described instance to
 * an Activity and attaches dynamic task window options built from it.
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
    public class DynamicTaskActivityWebUITypeEditor : WebUITypeEditor
    {
        #region Nested Classes

        private class DynamicTaskActivityPropertyGridItem : PropertyGridWindowOpenItem
        {
            public DynamicTaskActivityPropertyGridItem(ITypeDescriptorContext context)
                : base(context)
            {
                // The cast throws unless context.Instance is an Activity. The grid item itself
                // serves as the owner control of the popup.
                var options = new DynamicTaskActivityWizardOptions((SelleZo.Sequence.Activity)context.Instance, this);
                OpenWindowOptions = options;
            }
        }

        #endregion Nested Classes

        #region Public Methods

        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new DynamicTaskActivityPropertyGridItem(context);
        }

        #endregion Public Methods
    }
}
