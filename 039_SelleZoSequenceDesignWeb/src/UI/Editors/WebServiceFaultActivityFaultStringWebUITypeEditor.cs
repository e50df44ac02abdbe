/*
 * Edits the fault string of a WebServiceFaultActivity with the workflow expression wizard in a
 * modal dialog. The expression is shown in a label, while the posted value travels in a hidden
 * multiline text box. An empty posted value clears the property.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using System;
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Expressions = SelleZo.Sequence.Design.Web.UI.Expressions;
    using WebControls = SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Activities;

    public sealed class WebServiceFaultActivityFaultStringWebUITypeEditor : WebUITypeEditor
    {
        public WebServiceFaultActivityFaultStringWebUITypeEditor()
            : base()
        { }

        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new WebServiceFaultActivityFaultStringPropertyGridWindowOpenItem(context);
        }

        private class WebServiceFaultActivityFaultStringPropertyGridWindowOpenItem : WebControls.PropertyGridShowModalDialogItem
        {
            public WebServiceFaultActivityFaultStringPropertyGridWindowOpenItem(ITypeDescriptorContext context)
                : base(context)
            {
                // The options are bound once, to the activity's workflow and the activity, when
                // the item is created.
                var activity = (Activity)context.Instance;
                Options = new Expressions.WorkflowExpressionWizardOptions(this, activity.Workflow, activity);
            }

            protected override void OnPreRender(EventArgs e)
            {
                // Pre-render casts the instance to WebServiceFaultActivity and the options to
                // WorkflowExpressionWizardOptions. It then sets the titles, string expression
                // format and validate-on-close on the object made in the constructor.
                var activity = (WebServiceFaultActivity)Instance;
                var options = (Expressions.WorkflowExpressionWizardOptions)Options;
                options.PageTitle = "Fault String Editor";
                options.WizardTitle = "Fault String Editor";
                options.ExpressionFormat = SelleZo.Sequence.Expressions.SqExpressionFormat.String;

                options.ClientValueControl = Value?.ClientID;
                options.ValidateOnClose = true;
                options.CancelPostBack = false;

                // If the label control is not a Label, its text is left unchanged.
                var label = Label as Label;
                if (label != null)
                {
                    if (activity.FaultString != null)
                        label.Text = activity.FaultString.ToString();
                    else
                        label.Text = string.Empty;
                }

                base.OnPreRender(e);
            }

            protected override Control CreateLabelControl()
            {
                return new Label();
            }

            /// <summary>
            /// The value control must be a TextBox. It stays in the form so its value is posted,
            /// but it is hidden and multiline so that expressions spanning several lines survive.
            /// </summary>
            public override void RenderControl(HtmlTextWriter writer)
            {
                var valueControl = (TextBox)Value;
                valueControl.Style[HtmlTextWriterStyle.Display] = "none";
                valueControl.TextMode = TextBoxMode.MultiLine;

                base.RenderControl(writer);
            }

            /// <summary>
            /// Any value that is not a non-empty string is stored as null. For example, "" or an
            /// object of another type clears FaultString.
            /// </summary>
            protected override void SetValue(object value)
            {
                var text = value as string;

                if (string.IsNullOrEmpty(text))
                {
                    base.SetValue(null);
                    return;
                }

                base.SetValue(value);
            }
        }
    }
}
