/*
 * Edits a workflow's stage definition through a modal dialog wizard. The value is kept in a hidden
 * field and a label shows it. Read-only grids get the same layout. Pre-render binds
 * WorkflowStagesWizardOptions to the workflow, and the displayed text is the definition's stage
 * set name when the value is a WorkflowStageDefinition.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using System;
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using WebControls = SelleZo.Sequence.Design.Web.UI.WebControls;
    using System.Drawing.Design;
    using System.Security.Principal;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Security.AccessControl;

    using SelleZo.Sequence.Design.Web.UI.Stages;

    public class WorkflowStagesWebUITypeEditor : WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new WorkflowStagesGridItem(context);
        }

        private class WorkflowStagesGridItem : WebControls.PropertyGridShowModalDialogItem
        {
            public WorkflowStagesGridItem(ITypeDescriptorContext context) : base(context) { }

            /// <summary>
            /// A read-only grid is given the edit layout, so it still gets the dialog button and
            /// hidden field.
            /// </summary>
            protected override void CreateReadOnlyControl(Control container)
            {
                base.CreateEditControl(container);
            }

            protected override Control CreateValueControl()
            {
                return new HiddenField();
            }

            protected override Control CreateLabelControl()
            {
                return new Label();
            }

            protected override void OnPreRender(EventArgs e)
            {
                // The cast requires the instance to be a Workflow. The options are rebuilt each
                // request so that they target this request's hidden field.
                Options = new WorkflowStagesWizardOptions((Workflow)Instance, this);

                Options.ClientValueControl = Value.ClientID;
                
                base.OnPreRender(e);
            }

            /// <summary>
            /// Other values, including null, fall back to the base text.
            /// </summary>
            protected override string GetValueText()
            {
                var value = GetValue() as WorkflowStageDefinition;

                if (value != null)
                {
                    return value.StageSetName;
                }
                else
                {
                    return base.GetValueText();
                }
            }
        }
    }
}
