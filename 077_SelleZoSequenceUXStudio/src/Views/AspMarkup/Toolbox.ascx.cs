/*
 * Toolbox user control that sets up its inner toolbox before rendering, and only when the page
 * hosts a component. It takes the toolbox id from the host's form designer options, uses the basic
 * toolbox id when none is found, and appends the compatibility level for any template that is not
 * V7. Read-only is set when the user lacks the Edit design-time permission.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup
{
    public class Toolbox : System.Web.UI.UserControl
    {
        protected SelleZo.Sequence.Design.Web.UI.WebControls.Toolbox ToolboxControl;

        protected override void OnPreRender(EventArgs e)
        {
            string toolboxId = null;
            // Check for custom tool box
            IComponentPage page = Page as IComponentPage;
            // On a page that is not a component page, the inner toolbox keeps its markup settings.
            if (page != null)
            {
                IDesignerOptionServiceWrapper service = page.Host.GetService<IDesignerOptionServiceWrapper>();
                if (service != null)
                {
                    DesignerOptionServiceBase formDesignerOptionService = service.GetFormDesigner();
                    if (formDesignerOptionService != null)
                    {
                        FormDesignerOptions formDesignerOptions = (FormDesignerOptions)formDesignerOptionService.DesignerOptions;
                        if (formDesignerOptions != null)
                        {
                            toolboxId = formDesignerOptions.ToolboxId;
                        }
                    }
                }

                // A null id, because of missing options or none set, falls back to the basic
                // toolbox.
                if (toolboxId == null)
                {
                    toolboxId = FormDesignerOptions.BasicToolboxId;
                }

                IFormViewTemplate formViewTemplate = page.Host.Designer.Component as IFormViewTemplate;
                if (formViewTemplate != null
                    && formViewTemplate.CompatibilityLevel != FormViewTemplateCompatibilityLevel.V7)
                {
                    // The level name is appended to the id, so an id "T" for a V8 template becomes
                    // "TV8", giving each version its own toolbox; V7 keeps the bare id.
                    toolboxId += formViewTemplate.CompatibilityLevel.ToString();
                }

                this.ToolboxControl.ToolboxId = toolboxId;
                // The same edit-permission check the window view uses, here on the host's root
                // component.
                this.ToolboxControl.IsReadOnly = !WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowDesignService>().CheckDesignTimePermissions(page.Host.RootComponent as WorkflowElement, WorkflowDesignTimeAuthorizedActions.Edit);
            }


            base.OnPreRender(e);
        }
    }
}
