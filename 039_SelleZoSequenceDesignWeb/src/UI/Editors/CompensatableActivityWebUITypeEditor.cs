/*
 * Offers, in a property-grid drop-down, the other activities of the same workflow that implement
 * ICompensationTargetActivity. Each item shows an activity's name and carries its Id text as the
 * item value. The current property value, as a string, is then matched against those values to
 * preselect an entry.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Design;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Web.UI.WebControls;

    public sealed class CompensatableActivityWebUITypeEditor : WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new CompensatableActivityPropertyGridDropDownItem(context);
        }

        private class CompensatableActivityPropertyGridDropDownItem : PropertyGridDropDownItem
        {
            public CompensatableActivityPropertyGridDropDownItem(ITypeDescriptorContext context) : base(context)
            { }

            protected override void BindProperty()
            {
                DropDownList dropDown = DropDown;

                if (dropDown != null)
                {
                    dropDown.Items.Clear();
                    // A blank first item allows no target to be chosen. It is the only item when
                    // the activity has no workflow.
                    dropDown.Items.Add(string.Empty);

                    Activity activity = Instance as Activity;
                    Workflow workflow = activity.Workflow;
                    if (workflow != null)
                    {
                        // The edited activity itself is excluded by Id, and the remaining targets
                        // are listed in Name order.
                        var activities = from Activity a in workflow.Activities
                                         where a is ICompensationTargetActivity && a.Id != activity.Id
                                         orderby a.Name
                                         select a;
                        foreach (var activityItem in activities)
                        {
                            dropDown.Items.Add(new ListItem(activityItem.Name, activityItem.Id.ToString()));
                        }
                    }

                    object value = GetValue();
                    string targetValue = null;
                    // String values are used as they are. Any other value goes through the
                    // property's TypeConverter in invariant culture, so it can be compared with
                    // item values written from Id.ToString().
                    if (value is string)
                    {
                        targetValue = (string)value;
                    }
                    else
                    {
                        targetValue = Converter.ConvertToInvariantString(value);
                    }

                    dropDown.TrySetSelectedValue(targetValue);
                }
            }
        }
    }
}
