/*
 * Shows the instances of one workflow, chosen by the WorkflowId query value, and puts that
 * workflow's alias into the master page's Title label. WorkflowId is re-parsed on every read.
 * Workflow fetches the definition through the engine's definition service and keeps it in the
 * field for later reads in the same request.
 */
namespace SelleZo.Sequence.Runtime.Web.UI.Pages
{
    using SelleZo.Sequence.Flowtime.Controls;
    using SelleZo.Sequence.Utility;
    using System;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class Process : PortalBasePage
    {
        #region Fields

        private Workflow workflow;

        #endregion

        #region Properties

        private Guid WorkflowId
        {
            get
            {
                Guid guid;
                // The parse outcome is not checked; Workflow below treats Guid.Empty as meaning no
                // id was given.
                GuidUtil.TryParse(this.Request.QueryString["WorkflowId"], out guid);
                return guid;
            }
        }

        protected Workflow Workflow
        {
            get
            {
                // The lookup runs only while nothing is cached and an id is present, so a lookup
                // that leaves the field null is tried again on the next read.
                if (workflow == null && WorkflowId != Guid.Empty)
                {
                    Engine.GetService<IWorkflowDefinitionService>().TryGetWorkflow(WorkflowId, out workflow);
                }

                return workflow;
            }
        }
        #endregion

        protected HtmlAnchor BackButton;

        protected ProcessInstancesGridControl ProcessInstancesGridControl;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // InnerText HTML-encodes the resource string when the anchor renders.
            this.BackButton.InnerText = ResourceManager.GetString("BackNavigation");

            // If the master has no Title control, the title is left alone; with no workflow, the
            // null-conditional assigns null to the label text.
            var Title = (Label)this.Master.FindControl("Title");
            if (Title != null)
            {
                Title.Text = this.Workflow?.Alias;
            }
        }
    }
}
