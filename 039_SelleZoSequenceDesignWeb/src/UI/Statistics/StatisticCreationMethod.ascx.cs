/*
 * Lets the user choose between creating a new statistic and duplicating an existing one. When
 * duplicating, the source is picked through three combos: workflow space, workflow and statistic.
 * LoadWorkflowSpaces, LoadWorkflows and LoadStatistics are public loaders that return these lists
 * from the engine's definition service. Statistic turns the three selected ids back into an item
 * by walking space, then workflow, then statistic. The radio handler either clears all three
 * combos or rebinds the space combo, and it shows the duplicate panel only in duplicate mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using UI = System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Runtime;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using UIExtensions = SelleZo.Sequence.Design.Web.UI.UIExtensions;
using ShowModalDialogOptions = SelleZo.Sequence.Design.Web.UI.ShowModalDialogOptions;

using JsUtil = SelleZo.Sequence.Web.Utility.JsUtil;

namespace SelleZo.Sequence.Design.Web.UI.Statistics
{
    public partial class StatisticCreationMethod : WorkflowElementDesignerView<Workflow>
    {
        [Browsable(false)]
        public WorkflowStatisticCreationMethod CreationMethod
        {
            // Any state other than rbCreateNew being checked, including neither button being
            // checked, is reported as DuplicateExisting.
            get 
            {
                if (rbCreateNew.Checked)
                {
                    return WorkflowStatisticCreationMethod.CreateNew;
                }
                else
                {
                    return WorkflowStatisticCreationMethod.DuplicateExisting;
                }
            }
        }

        [Browsable(false)]
        protected Workflow Workflow
        {
            get { return Host.WorkflowElement; }
        }

        [Browsable(false)]
        public WorkflowStatisticItem Statistic
        {
            get 
            {
                // The definition service comes from the global engine, not from Host, so the
                // search is not limited to the workflow being designed.
                IWorkflowDefinitionService definitionService = WorkflowRuntime.Engine.GetService<IWorkflowDefinitionService>();
                Guid workflowSpaceId = Guid.Empty;
                Guid workflowId = Guid.Empty;
                Guid statisticId = Guid.Empty;
                WorkflowStatisticItem statistic = null;

                // The lookup below runs only when all three ids are non-empty; in every other case
                // the property returns null.
                GuidUtil.TryParse(cmbWorkflowSpaces.SelectedValue, out workflowSpaceId);
                GuidUtil.TryParse(cmbWorkflows.SelectedValue, out workflowId);
                GuidUtil.TryParse(cmbStatistics.SelectedValue, out statisticId);

                if (workflowSpaceId != Guid.Empty
                    && workflowId != Guid.Empty
                    && statisticId != Guid.Empty
                    )
                {
                    // Each step narrows the search: space, then a workflow inside that space, then
                    // a statistic of that workflow. If any step finds nothing, the result is null.
                    WorkflowSpace workflowSpace = definitionService.GetWorkflowSpace(workflowSpaceId);
                    if (workflowSpace != null)
                    {
                        Workflow workflow = workflowSpace.Workflows.FirstOrDefault(w => w.Id == workflowId);
                        if (workflow != null)
                        {
                            statistic = workflow.Statistics.StatisticItems.FirstOrDefault(si => si.Id == statisticId);
                        }
                    }
                }

                return statistic; 
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        public IEnumerable LoadWorkflowSpaces()
        {
            return WorkflowRuntime.Engine.GetService<IWorkflowDefinitionService>().WorkflowSpaces;
        }

        public IEnumerable LoadWorkflows(Guid workflowSpaceId)
        {
            // Returns the workflows of the given space.
            return WorkflowRuntime.Engine.GetService<IWorkflowDefinitionService>().GetWorkflowSpace(workflowSpaceId).Workflows;
        }

        public IEnumerable LoadStatistics(Guid workflowId)
        {
            // Looks the workflow up by id directly, whatever space is selected.
            IWorkflowDefinitionService def = (IWorkflowDefinitionService)WorkflowRuntime.Engine.GetService(typeof(IWorkflowDefinitionService));
            Workflow workflow = def.GetWorkflow(workflowId);
            return workflow.Statistics.StatisticItems;
        }

        protected void rbStatisticCreationMethod_CheckedChanged(object sender, EventArgs e)
        {
            if (rbCreateNew.Checked)
            {
                // Removing the items and selections leaves no earlier duplicate source selected in
                // create-new mode.
                cmbWorkflowSpaces.Items.Clear();
                cmbWorkflows.Items.Clear();
                cmbStatistics.Items.Clear();
                cmbWorkflowSpaces.SelectedValue = string.Empty;
                cmbWorkflows.SelectedValue = string.Empty;
                cmbStatistics.SelectedValue = string.Empty;
            }
            else if (rbDuplicateExisting.Checked)
            {
                // Only the workflow space combo is rebound here; this handler does not bind the
                // workflow or statistic combos.
                cmbWorkflowSpaces.DataBind();
            }

            // The selection panel is visible only while duplicating.
            pnlDuplicateStatistic.Visible = rbDuplicateExisting.Checked;
        }
    }
}
