/*
 * Gives the property grid an item that opens the roles assignment wizard window for the activity
 * being edited. Each call to CreateValueControl builds a new item, which casts the described
 * instance to an Activity and attaches roles window options built from it.
 */
using System.ComponentModel;
using System.Web.UI;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.HotOperations.Design.Web.UI.Activities.DynamicTask;

namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Editors
{
    public class DynamicTaskActivityRolesWebUITypeEditor : WebUITypeEditor
    {
        #region Nested Classes

        private class DynamicTaskActivityRolesPropertyGridWindowOpenItem : PropertyGridWindowOpenItem
        {
            public DynamicTaskActivityRolesPropertyGridWindowOpenItem(ITypeDescriptorContext context)
                : base(context)
            {
                // context.Instance must be an Activity or the cast throws. The grid item is the
                // owner control passed to the window options.
                var options = new RolesAssignmentWizardOptions((SelleZo.Sequence.Activity)context.Instance, this);
                OpenWindowOptions = options;
            }
        }

        #endregion Nested Classes

        #region Public Methods

        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new DynamicTaskActivityRolesPropertyGridWindowOpenItem(context);
        }

        #endregion Public Methods
    }
}
