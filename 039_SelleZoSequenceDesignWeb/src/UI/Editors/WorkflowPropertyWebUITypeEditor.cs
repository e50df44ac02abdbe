/*
 * Opens a centred browser window from the workflow property grid, choosing the page and size by
 * the name of the property being edited. The constructor builds window options with no toolbar,
 * location, directories or status bar, scrollable but not resizable. It then picks the URL and
 * pixel size in a switch on the property name, passing the workflow's id in the query string.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using SelleZo.Sequence.Design.Web.UI.Data;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web.UI.Expressions;
    using SelleZo.Sequence.SourceControl;
    using System.ComponentModel;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class WorkflowPropertyWebUITypeEditor : WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new WorkflowPropertyGridWindowOpenItem(context);
        }
        private class WorkflowPropertyGridWindowOpenItem : PropertyGridWindowOpenItem
        {
            public WorkflowPropertyGridWindowOpenItem(ITypeDescriptorContext context)
                : base(context)
            {
                OpenWindowOptions options = new OpenWindowOptions(this);
                options.Center = true;
                options.ShowToolBar = false;
                options.ShowLocation = false;
                options.ShowDirectories = false;
                options.ShowStatusBar = false;
                options.Scrollable = true;
                options.Resizable = false;
                options.CopyHistory = false;
                // The cast fails unless the instance is a Workflow, so this editor only suits
                // workflow properties.
                Workflow workflow = (Workflow)context.Instance;
                Unit height = Unit.Empty;
                Unit width = Unit.Empty;
                string url = null;
                // A property name outside these cases leaves width and height empty and the URL
                // null, and those values are still assigned below.
                switch (context.PropertyDescriptor.Name)
                {
                    case "ActivityGroups":
                        width = Unit.Pixel(750);
                        height = Unit.Pixel(500);
                        // The id's ToString text is appended directly to the query string. Paths
                        // starting with ~ are application-relative.
                        url = "~/modules/workflow/wizard/GroupManage.aspx?workflowId=" + workflow.Id;
                        break;
                    case "DisplayField":
                        width = Unit.Pixel(750);
                        height = Unit.Pixel(580);
                        url = "~/modules/workflow/wizard/StepsetDisplay.aspx?workflowId=" + workflow.Id;
                        // DisplayField is the only case that sets the item text, and only when a
                        // field value exists.
                        if (workflow.DisplayField != null && workflow.DisplayField.FieldValue != null)
                        {
                            Text = workflow.DisplayField.FieldValue.ToString();
                        }
                        break;
                    case "Variables":
                        width = Unit.Pixel(900);
                        height = Unit.Pixel(455);
                        url = "~/Web/UI/WorkflowVariablesWizard.aspx?workflowId=" + workflow.Id;
                        break;
                    case "Statistics":
                        width = Unit.Pixel(800);
                        height = Unit.Pixel(615);
                        url = "~/Web/UI/Statistics/StepStatistics.aspx?workflowId=" + workflow.Id;
                        break;
                    case "QuickSearchDefinition":
                        width = Unit.Pixel(650);
                        height = Unit.Pixel(500);
                        url = "~/modules/workflow/Wizard/QSMain.aspx?workflowId=" + workflow.Id;
                        break;
                }

                // Size and URL are set after the switch, so each case only fills the locals.
                options.Width = width;
                options.Height = height;
                options.Url = url;
                OpenWindowOptions = options;
            }
        }
    }
}
