/*
 * Supplies a form activity's tab references to the tabbed-content base provider. The constructor
 * captures the controller's activity once, and both the multiple-tabs check and the tab list read
 * that captured instance.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Forms.Activities;
using FormActivity = SelleZo.Sequence.Forms.Activities.FormActivity;
using System.Collections.Generic;

namespace SelleZo.Sequence.Forms.Client.Models
{
    public class FormActivityTabsProvider : ActivityTabsProvider
    {
        private FormActivity formActivity;

        internal FormActivityTabsProvider(ActivityController controller)
            : base(controller)
        {
            // The as cast leaves the field null when the hosted activity is not a FormActivity,
            // and the multiple-tabs check guards against that.
            this.formActivity = controller.ActivityInstance.Activity as FormActivity;
        }

        protected override bool SupportsMultipleTabs
        {
            get { return this.formActivity != null && this.formActivity.Tabs.Count > 0; }
        }

        protected override IEnumerable<ActivityReference> GetActivities()
        {
            return this.formActivity.Tabs;
        }
    }
}
