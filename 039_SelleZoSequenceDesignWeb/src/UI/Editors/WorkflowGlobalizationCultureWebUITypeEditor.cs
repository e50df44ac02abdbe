/*
 * Edits the workflow's globalization culture as a drop-down of cultures headed by an "(auto)"
 * entry. GetValue reads CultureName straight from the Workflow, and SetValue maps the empty
 * "(auto)" selection to null.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using System.ComponentModel;

    using WebControls = SelleZo.Sequence.Design.Web.UI.WebControls;
    using Globalization = SelleZo.Sequence.Globalization;
    using SelleZo.Sequence.Activities;
    using System.Web.UI.WebControls;

    public sealed class WorkflowGlobalizationCultureWebUITypeEditor : CultureInfoWebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new WorkflowGlobalizationCulturePropertyGridItem(context);
        }

        internal class WorkflowGlobalizationCulturePropertyGridItem : CultureInfoPropertyGridItem
        {
            public WorkflowGlobalizationCulturePropertyGridItem(ITypeDescriptorContext context) : base(context) { }

            protected override void BindProperty()
            {
                if (DropDown != null)
                {
                    base.BindProperty();

                    // Inserting at index 0 after the base bind keeps "(auto)" first. Its empty
                    // value is what SetValue turns into null.
                    DropDown.Items.Insert(0, new ListItem("(auto)", string.Empty));
                }
            }

            /// <summary>
            /// The method returns null when the instance is not a Workflow or CultureName is null
            /// or empty, which corresponds to "(auto)".
            /// </summary>
            protected override object GetValue()
            {
                var activity = Instance as Workflow;

                if (activity != null)
                {
                    if (!string.IsNullOrEmpty(activity.Globalization.CultureName))
                        return Globalization.GlobalizationInfo.CreateCulture(activity.Globalization.CultureName);
                }

                return null;
            }

            /// <summary>
            /// An empty string is stored as null. A non-empty string such as "de-DE" is passed on
            /// as a string, and any other value is passed on unchanged.
            /// </summary>
            protected override void SetValue(object value)
            {
                if (value is string)
                {
                    var stringValue = (string)value;
                    if (string.IsNullOrEmpty(stringValue))
                    {
                        base.SetValue(null);
                        return;
                    }
                    
                    base.SetValue(stringValue);
                    return;
                }

                base.SetValue(value);
            }
        }
    }
}
