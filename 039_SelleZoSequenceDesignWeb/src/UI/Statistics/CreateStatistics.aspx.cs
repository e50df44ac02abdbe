/*
 * Runs a three-step wizard that adds a statistic to the root workflow. The first page picks how
 * the statistic is created, the second takes its name, description and history interval, and the
 * edit page takes its expression. NextButton_Click hands the chosen statistic forward to the later
 * page controls as the user moves through the wizard. FinishButton_Click checks the expression,
 * writes a new WorkflowStatisticItem through an edit context, submits it and closes the hosting
 * dialog with a startup script. Any exception from the edit is shown through IUIService, and the
 * dialog then stays open.
 */
using System;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Statistics;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Statistics
{
    public partial class CreateStatistics : WorkflowPage
    {
        /// <summary>
        /// Lookups by index rely on the wizard's page order: index 0 must be the creation-method
        /// page and index 1 the details page, while the edit page is found by its id.
        /// </summary>
        WizardTemplatedPage StatisticCreationMethodPage
        {
            get { return (WizardTemplatedPage)wizardForm.WizardPages[0]; }
        }

        StatisticCreationMethod StatisticCreationMethod
        {
            get
            {
                return StatisticCreationMethodPage.ContentTemplateContainer
                    .FindControl<StatisticCreationMethod>("statisticCreationMethod");
            }
        }

        WizardTemplatedPage StatisticDetailsPage
        {
            get { return (WizardTemplatedPage)wizardForm.WizardPages[1]; }
        }

        StatisticDetails StatisticDetails
        {
            get
            {
                return StatisticDetailsPage.ContentTemplateContainer
                    .FindControl<StatisticDetails>("statisticDetails");
            }
        }

        WizardTemplatedPage EditStatisticPage
        {
            get
            {
                return wizardForm.FindControl<WizardTemplatedPage>("editStatisticPage");
            }
        }

        EditStatisticExpression EditStatisticExpression
        {
            get
            {
                return EditStatisticPage.ContentTemplateContainer
                    .FindControl<EditStatisticExpression>("createStatistic");
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The page's own validators are skipped when Finish is clicked; FinishButton_Click
            // checks the expression itself and runs the ValidateFailed script when that check
            // fails.
            EditStatisticPage.FindControl<WizardButton>("Finish").CausesValidation = false;
        }

        protected void FinishButton_Click(object sender, EventArgs e)
        {
            if (EditStatisticExpression.ValidateStatistic())
            {
                try
                {
                    // The edit context is disposed when the using block ends, and changes persist
                    // only through SubmitChanges; if Validate or SubmitChanges throws, the close
                    // script is never registered and the message is shown in the catch block
                    // instead.
                    using (var context = Host.RequestEditContext())
                    {
                        var rootWorkflow = (Workflow)context.RootWorkflowElement;

                        var statisticItem = new WorkflowStatisticItem();
                        statisticItem.Name = StatisticDetails.Name;
                        statisticItem.Description = StatisticDetails.Description;
                        statisticItem.Expression = EditStatisticExpression.Expression;
                        // The item is appended to the root workflow's statistics, so each
                        // successful Finish adds one more entry.
                        rootWorkflow.Statistics.StatisticItems.Add(statisticItem);

                        // The cast keeps only the low byte in the default unchecked context, so
                        // for example 300 is stored as 44.
                        rootWorkflow.Statistics.HistoryInterval = (byte)StatisticDetails.HistoryInterval;

                        context.Validate();
                        // The two flags are combined with a bitwise OR so that the submit applies
                        // both options.
                        context.SubmitChanges(WorkflowEditContextSubmitOptions.FullValidation
                            | WorkflowEditContextSubmitOptions.DefinitionOnly);
                    }
                    // The script runs after the response reaches the browser and asks the top
                    // window to close this dialog; it is registered only after a successful
                    // submit.
                    ScriptManager.RegisterStartupScript(this, typeof(Page), "close", "top.closeDialog(window);", true);
                }
                catch (System.Exception ex)
                {
                    GetService<IUIService>().ShowError(ex.Message);
                }
            }
            else
            {
                ScriptManager.RegisterStartupScript(this, typeof(Page), "vf", "ValidateFailed();", true);
            }
        }

        protected void NextButton_Click(object sender, WizardFormNavigationEventArgs e)
        {
            if (IsValid)
            {
                Host.GetService<ValidationSummary>();
                // Later pages are rebound only when the chosen statistic has changed (their bound
                // statistic's id is kept across postbacks), so edits already made on them survive
                // going back and forward again.
                WorkflowStatisticItem statistic = StatisticCreationMethod.Statistic;
                // A missing selection maps to Guid.Empty so that it can be compared with the id
                // already bound to a later page.
                Guid statisticId = null == statistic ? Guid.Empty : statistic.Id;
                // ActivePageIndex is the page being left: leaving page 0 prepares the details
                // page, and leaving page 1 prepares the expression page.
                if (wizardForm.ActivePageIndex == 0 && StatisticDetails.StatisticId != statisticId)
                {
                    StatisticDetails.Statistic = statistic;
                    StatisticDetails.DataBind();
                }

                if (wizardForm.ActivePageIndex == 1 && EditStatisticExpression.StatisticId != statisticId)
                {
                    EditStatisticExpression.Statistic = statistic;
                    EditStatisticExpression.DataBind();
                }
            }
            else
            {
                // Cancelling the navigation keeps the wizard on the current page so that the
                // validation messages stay visible.
                e.Cancel = true;
            }
        }
    }
}
