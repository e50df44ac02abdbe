/*
 * Lists the workflow's WebServiceInputActivity activities, sorted by name, as choices for a
 * WebServiceFaultActivity's input activity. Each item shows the activity name and carries its Id.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using System.ComponentModel;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using WebControls = SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Activities;

    public sealed class WebServiceFaultActivityInputActivityWebUITypeEditor : WebUITypeEditor
    {
        public WebServiceFaultActivityInputActivityWebUITypeEditor()
            : base()
        { }

        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new WebServiceFaultActivityInputActivityPropertyGridWindowOpenItem(context);
        }

        private class WebServiceFaultActivityInputActivityPropertyGridWindowOpenItem : WebControls.PropertyGridDropDownItem
        {
            public WebServiceFaultActivityInputActivityPropertyGridWindowOpenItem(ITypeDescriptorContext context) : base(context) { }

            protected override void BindDropDownControl()
            {
                var activity = (WebServiceFaultActivity)Instance;
                var dropDown = DropDown;
                dropDown.Items.Clear();

                // A blank first item is added only while no input activity is set, so the
                // drop-down can represent the unset state.
                if (activity.InputActivity == null)
                    dropDown.Items.Add(new ListItem());

                // The list is sorted over all activities and then filtered. A workflow with no
                // input activities yields only the blank item, or no items at all once one is set.
                foreach (var item in activity.Workflow.Activities.OrderBy(a => a.Name))
                {
                    if (item is WebServiceInputActivity)
                        dropDown.Items.Add(new ListItem(item.Name, item.Id.ToString()));
                }
            }
        }
    }
}
