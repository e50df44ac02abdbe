/*
 * Runs a two-page dialog wizard that edits an existing workflow statistic named by the statisticId
 * request value. The first page binds the details control on the first request; moving on binds
 * the expression editor once per statistic. Finish checks the expression with the service, writes
 * name, description, expression and the workflow-wide history interval through an edit context,
 * then closes the dialog or shows the error.
 */
using System;
using System.ComponentModel;
using System.Linq;
using JS = System.Web.UI.ScriptManager;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Web.UI.Constants;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using UIExtensions = SelleZo.Sequence.Design.Web.UI.UIExtensions;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Web.Design.Web;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Service.Client;

namespace SelleZo.Sequence.Design.Web.UI.Statistics
{
	public partial class StatisticsWizard : WorkflowPage
	{
		private WorkflowElementDesigner<Workflow> Designer
		{
			get { return Host.GetDesigner(); }
		}

		private WizardTemplatedPage StatisticDetailsPage
		{
			get { return (WizardTemplatedPage)wizardForm.WizardPages[0]; }
		}

		private StatisticDetails StatisticDetails
		{
			get { return StatisticDetailsPage.ContentTemplateContainer.FindControl<StatisticDetails>("statisticDetails"); }
		}

		private WizardTemplatedPage EditStatisticPage
		{
			get { return wizardForm.FindControl<WizardTemplatedPage>("editStatisticPage"); }
		}

		private EditStatisticExpression EditStatisticExpression
		{
			get { return EditStatisticPage.ContentTemplateContainer.FindControl<EditStatisticExpression>("createStatistic"); }
		}

		[Browsable(false)]
		public WorkflowStatisticItem Statistic
		{
			get 
            {
                // Read afresh on every access: the request's statisticId is parsed and looked up
                // in the workflow, giving null when it is missing, unparseable or matches no
                // statistic here.
                Guid statisticId = Guid.Empty;
                WorkflowStatisticItem statistic = null;

                GuidUtil.TryParse(Request["statisticId"], out statisticId);

                if (statisticId != Guid.Empty)
                {
                    statistic = Workflow.Statistics.StatisticItems.FirstOrDefault(si => si.Id == statisticId);
                }
                return statistic; 
            }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

            // Every request, postback or not, stops here when the id doesn't match a statistic of
            // this workflow.
            if (Statistic == null)
                throw new InvalidOperationException("The specified statistics does not exist or does not belong to this workflow.");

			if (!Page.IsPostBack)
			{
				this.StatisticDetails.Statistic = Statistic;
				this.StatisticDetails.DataBind();
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Finish skips page validators; the expression is checked by ValidateStatistic in the
			// click handler instead.
			EditStatisticPage.FindControl<WizardButton>("Finish").CausesValidation = false;
		}

		protected void FinishButton_Click(object sender, EventArgs e)
		{
			if (!this.EditStatisticExpression.ValidateStatistic())
			{
				// A failed check calls the page's ValidateFailed script and leaves the statistic
				// unchanged.
				ScriptManager.RegisterStartupScript(this, typeof(Page), "vf", "ValidateFailed();", true);
				return;
			}

			try
			{
				using (WorkflowEditContext context = Host.RequestEditContext())
				{
					Workflow workflow = (Workflow)context.RootWorkflowElement;
					// The statistic is looked up again in the context's root workflow so the edits
					// land on the object the context submits.
					WorkflowStatisticItem statistic = workflow.Statistics.StatisticItems.FirstOrDefault(si => si.Id == Statistic.Id);

					if (statistic != null)
					{
						statistic.Name = this.StatisticDetails.Name;
						statistic.Description = this.StatisticDetails.Description;
						statistic.Expression = this.EditStatisticExpression.Expression;
                        workflow.Statistics.HistoryInterval = (byte)this.StatisticDetails.HistoryInterval;

						context.Validate();
						context.SubmitChanges(WorkflowEditContextSubmitOptions.DefinitionOnly | WorkflowEditContextSubmitOptions.FullValidation);
					}
					else
						throw new InvalidOperationException("The specified statistics does not exist.");
				}

				// Reached only when submitting did not throw; any exception, including a missing
				// statistic, becomes an error message instead.
				ScriptManager.RegisterStartupScript(this, typeof(Page), "close", "top.closeDialog(window);", true);
			}
			catch (Exception ex)
			{
				GetService<IUIService>().ShowError(ex.Message);
			}
		}

		protected void NextButton_Click(object sender, WizardFormNavigationEventArgs e)
		{
			if (Page.IsValid)
			{
				Host.GetService<WebControls.ValidationSummary>();
				// The expression editor is bound only when leaving the first page and it doesn't
				// yet hold this statistic, so returning to it keeps the user's edited text.
				if (this.wizardForm.ActivePageIndex == 0 && this.EditStatisticExpression.StatisticId != Statistic.Id)
				{
					this.EditStatisticExpression.Statistic = Statistic;
					this.EditStatisticExpression.DataBind();
				}
			}
			else
				e.Cancel = true;
		}
	}
}
