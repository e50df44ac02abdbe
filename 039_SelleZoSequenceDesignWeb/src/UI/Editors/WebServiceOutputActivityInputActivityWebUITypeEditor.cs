/*
 * Shows which input activity a WebServiceOutputActivity refers to and opens the activity details
 * window for it. The displayed text is the referenced activity's name, or its id wrapped in
 * question marks when the reference no longer resolves.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using System;
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Activities = SelleZo.Sequence.Design.Web.UI.Activities;
    using WebControls = SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Activities;

    public class WebServiceOutputActivityInputActivityWebUITypeEditor : WebUITypeEditor
    {
        public WebServiceOutputActivityInputActivityWebUITypeEditor()
            : base()
        { }

        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new WebServiceOutputActivityInputActivityPropertyGridWindowOpenItem(context);
        }

        private class WebServiceOutputActivityInputActivityPropertyGridWindowOpenItem : WebControls.PropertyGridWindowOpenItem
        {
            public WebServiceOutputActivityInputActivityPropertyGridWindowOpenItem(ITypeDescriptorContext context)
                : base(context)
            {
                // These constructor options cover instances that are not a
                // WebServiceOutputActivity. Pre-render replaces them for output activities.
                OpenWindowOptions = new Activities.ActivityDetailsOpenWindowOptions((Activity)context.Instance, this);
            }

            protected override void OnPreRender(EventArgs e)
            {
                var activity = Instance as WebServiceOutputActivity;

                if (activity != null)
                {
                    OpenWindowOptions = new Activities.ActivityDetailsOpenWindowOptions(activity, this);
                    // For a missing reference or an empty ToId, Text is not set here and keeps its
                    // previous value.
                    if ((activity.InputActivity != null) && (activity.InputActivity.ToId != Guid.Empty))
                    {
                        var inputActivity = activity.InputActivity.Activity;
                        if (inputActivity != null)
                        {
                            Text = inputActivity.Name;
                        }
                        else
                        {
                            // An unresolved reference shows as the id wrapped in question marks.
                            // For example, with ToId g the text is "?" + g + "?".
                            Text = "?" + activity.InputActivity.ToId + "?";
                        }
                    }
                }

                base.OnPreRender(e);
            }
        }
    }
}
