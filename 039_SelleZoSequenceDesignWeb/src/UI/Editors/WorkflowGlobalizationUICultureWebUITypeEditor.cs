/*
 * Edits the workflow's UI culture as a drop-down of the stored languages headed by an "(auto)"
 * entry. GetValue reads UICultureName straight from the Workflow, and SetValue maps the empty
 * "(auto)" selection to null.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using System.ComponentModel;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Globalization;
    using SelleZo.Sequence.Activities;

    public sealed class WorkflowGlobalizationUICultureWebUITypeEditor : LanguageWebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new WorkflowGlobalizationUICulturePropertyGridItem(context);
        }

        internal class WorkflowGlobalizationUICulturePropertyGridItem : LanguagePropertyGridItem
        {
            public WorkflowGlobalizationUICulturePropertyGridItem(ITypeDescriptorContext context)
                : base(context) { }

            /// <summary>
            /// The base bind fills the languages first, and "(auto)" is then inserted at index 0 so
            /// it stays first.
            /// </summary>
            protected override void BindProperty()
            {
                if (DropDown != null)
                {
                    base.BindProperty();

                    DropDown.Items.Insert(0, new ListItem("(auto)", string.Empty));
                }
            }

            /// <summary>
            /// The method returns null when the instance is not a Workflow or UICultureName is
            /// empty, which matches the "(auto)" entry.
            /// </summary>
            protected override object GetValue()
            {
                var activity = Instance as Workflow;

                if (activity != null)
                {
                    if (!string.IsNullOrEmpty(activity.Globalization.UICultureName))
                        return GlobalizationInfo.CreateCulture(activity.Globalization.UICultureName);
                }

                return null;
            }

            /// <summary>
            /// An empty string is stored as null. A non-empty string such as "fr-FR" is passed on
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
