using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.Models;

namespace SelleZo.Sequence.Forms.Client.Models
{
    /// <summary>
    /// Represents an activity hierarchy provider for hosting FormActivity activity instances in a WorkflowExplorer component tree view.
    /// </summary>
    public class FormActivityHierarchyProvider : ActivityHierarchyProvider
    {
        internal FormActivityHierarchyProvider(ActivityController controller)
            : base(controller)
        {
        }

        protected override HierarchyItem CreateActivityHierarchyItem(HierarchyItem parent, ActivityInstance activityInstance)
        {
            var item = base.CreateActivityHierarchyItem(parent, activityInstance);
            // Only the icons change. Everything else comes from the base item.
            item.IconId = "form.gif";
            item.RtlIconId = "form_rtl.gif";
            return item;
        }
    }
}
