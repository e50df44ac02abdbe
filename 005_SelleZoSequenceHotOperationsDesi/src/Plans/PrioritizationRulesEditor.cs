/*
 * Edits the prioritization rules of one plan in a hot operation solution; PlanId in view state
 * picks the plan. Before initialization, load deep-clones that plan's rule set into view state.
 * The list view's insert, update and delete commands change only this copy, and the list rebinds
 * from it. SaveTo finds the same plan on the solution it is given and replaces that plan's rules
 * with the copy's items. PlanId must be set before load, since both lookups use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using System.Linq.Expressions;
using Expr = System.Linq.Expressions;
using SelleZo.Sequence.Management;
using SelleZo.Sequence.Design.ObjectExpressions;
using SelleZo.Sequence.Diagnostics;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Plans
{
    public class PrioritizationRulesEditor : SolutionDesignerViewBase<HotOperationSolution>
    {
        protected System.Web.UI.UpdatePanel PrioritizationRulesUpdatePanel;
        protected RadListView PrioritizationRulesListView;

        #region Public Methods

        /// <summary>
        /// Kept in view state so the chosen plan survives postbacks. OnLoad and SaveTo both use it
        /// to find the plan.
        /// </summary>
        internal Guid PlanId
        {
            get { return ViewState.Get<Guid>("PlanId"); }
            set { ViewState.Set<Guid>("PlanId", value); }
        }

        /// <summary>
        /// Saves dialog options to the attached HotOperationSolution component.
        /// </summary>
        public override void SaveTo(HotOperationSolution workflowElement)
        {
            // Single throws if no plan, or more than one plan, has this id.
            var plan = workflowElement.Plans.Where(p => p.Id == PlanId).Single();
            // Clearing and then re-adding keeps the plan's own rule set object while replacing its
            // contents with the edited rules, in their list order.
            plan.PrioritizationRuleSet.Items.Clear();
            foreach (var item in PrioritizationRuleSet.Items)
            {
                plan.PrioritizationRuleSet.Items.Add(item);
            }
        }

        #endregion Public Methods

        #region Properties

        /// <summary>
        /// The working copy of the plan's rules. Keeping it in view state lets inserts, updates and
        /// deletes build up across postbacks until SaveTo copies them onto the plan.
        /// </summary>
        private PrioritizationRuleSet PrioritizationRuleSet
        {
            get { return ViewState.Get<PrioritizationRuleSet>("PrioritizationRuleSet"); }
            set { ViewState.Set<PrioritizationRuleSet>("PrioritizationRuleSet", value); }
        }

        #endregion Properties

        #region Event Handlers

        protected override void OnLoad(EventArgs e)
        {
            if (!Initialized)
            {
                ViewState.Set<Dictionary<int, string>>("ResourceGroups", new Dictionary<int, string>());

                // The designer's component is expected to be a HotOperationSolution. With any
                // other component the "as" cast yields null and this lookup throws.
                Plan plan = (Host.Designer.Component as HotOperationSolution).Plans.Where(p => p.Id == this.PlanId).Single();

                // The deep clone lets the list commands change rules freely, while the plan keeps
                // its original rules until SaveTo runs.
                this.PrioritizationRuleSet = (SelleZo.Sequence.HotOperations.PrioritizationRuleSet)plan.PrioritizationRuleSet.Clone(true);
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Event subscriptions do not persist between requests, so the handlers are attached
            // again each time the child controls are created.
            PrioritizationRulesListView.ItemDataBound += PrioritizationRulesListViewItemDataBound;
            PrioritizationRulesListView.NeedDataSource += PrioritizationRulesListViewNeedDataSource;
            PrioritizationRulesListView.ItemCommand += new EventHandler<RadListViewCommandEventArgs>(PrioritizationRulesListViewItemCommand);
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!Initialized)
            {
                Initialized = true;
            }
        }

        /// <summary>
        /// Opens the insert row and hides its own button so only one insert is pending. The item
        /// command handler shows the button again after an insert, update or cancel.
        /// </summary>
        protected void InsertNewRuleButtonClick(object sender, EventArgs e)
        {
            PrioritizationRulesListView.ShowInsertItem();
            PrioritizationRulesListView.FindControl<Button>("InsertNewRuleButton").Visible = false;
            return;
        }

        private void PrioritizationRulesListViewItemCommand(object sender, RadListViewCommandEventArgs e)
        {
            // Insert, update and cancel all close editing in the same way at the end. Only insert
            // and update change rules, while delete is handled separately.
            if (e.CommandName == "PerformInsert" || e.CommandName == "Update" || e.CommandName == "Cancel")
            {
                if (e.CommandName == "PerformInsert")
                {
                    TextBox conditionTextBox = e.ListViewItem.FindControl<TextBox>("IfConditionTextBox");
                    RadNumericTextBox prioritizationValueTextBox = e.ListViewItem.FindControl<RadNumericTextBox>("PrioritizationValueTextBox");
                    // The new rule keeps the condition text as typed and wraps the numeric box's
                    // text as an object expression, so an entry of 5 becomes
                    // SqExpression.Object("5").
                    PrioritizationRule prioritizationRule = new PrioritizationRule()
                    { 
                         IfCondition = conditionTextBox.Text,
                         ThenStatement = new PrioritizationValueStatement()
                         {
                             Value = SqExpression.Object(prioritizationValueTextBox.Text)
                         }
                     };

                    // Only the view-state copy gains the rule. The list view reads that copy
                    // through NeedDataSource.
                    PrioritizationRuleSet.Items.Add(prioritizationRule);
                }
                else if (e.CommandName == "Update")
                {
                    TextBox conditionTextBox = e.ListViewItem.FindControl<TextBox>("IfConditionTextBox");
                    RadNumericTextBox prioritizationValueTextBox = e.ListViewItem.FindControl<RadNumericTextBox>("PrioritizationValueTextBox");
                    // The list is bound to PrioritizationRuleSet.Items, so DataItemIndex picks the
                    // rule that this row shows.
                    PrioritizationRule prioritizationRule = PrioritizationRuleSet.Items[((RadListViewDataItem)e.ListViewItem).DataItemIndex];
                    prioritizationRule.IfCondition = conditionTextBox.Text;
                    (prioritizationRule.ThenStatement as PrioritizationValueStatement).Value = SqExpression.Object(prioritizationValueTextBox.Text);                  
                }

                // Removing the insert row and showing the insert button again returns the list to
                // its normal display.
                PrioritizationRulesListView.InsertItemPosition = RadListViewInsertItemPosition.None;
                PrioritizationRulesListView.FindControl<Button>("InsertNewRuleButton").Visible = true;
            }
            else if (e.CommandName == "Delete")
            {
                // The rule is found through the row's data index and then removed by reference
                // from the working copy.
                PrioritizationRule prioritizationRule = PrioritizationRuleSet.Items[((RadListViewDataItem)e.ListViewItem).DataItemIndex];
                PrioritizationRuleSet.Items.Remove(prioritizationRule);
            }
        }

        private void PrioritizationRulesListViewNeedDataSource(object sender, RadListViewNeedDataSourceEventArgs e)
        {
            // Binding straight to the working copy makes every rebind show the current inserts,
            // updates and deletes.
            PrioritizationRulesListView.DataSource = PrioritizationRuleSet.Items;
        }

        private void PrioritizationRulesListViewItemDataBound(object sender, RadListViewItemEventArgs e)
        {
            // Only data items carry a bound rule; the handler skips every other item kind.
            if (e.Item is RadListViewDataItem)
            {
                var conditionalRule = ((RadListViewDataItem)e.Item).DataItem as PrioritizationRule;

                // Display rows show the condition and the priority value as text. The cast assumes
                // each rule's ThenStatement is a PrioritizationValueStatement.
                if (e.Item.ItemType == RadListViewItemType.DataItem ||
                    e.Item.ItemType == RadListViewItemType.AlternatingItem)
                {


                    if (conditionalRule != null)
                    {
                        Literal ifConditionLiteral = e.Item.FindControl<Literal>("ConditionLiteral");
                        Literal prioritizationValueLiteral = e.Item.FindControl<Literal>("PrioritizationLiteral");

                        ifConditionLiteral.Text = conditionalRule.IfCondition.ToString();
                        prioritizationValueLiteral.Text = ((PrioritizationValueStatement)conditionalRule.ThenStatement).Value.ToString();
                    }
                }
                else if (e.Item.ItemType == RadListViewItemType.InsertItem)
                {
                    TextBox ifConditionTextBox = e.Item.FindControl<TextBox>("IfConditionTextBox");
                    RadNumericTextBox prioritizationValueTextBox = e.Item.FindControl<RadNumericTextBox>("PrioritizationValueTextBox");
                    ifConditionTextBox.Text = conditionalRule.IfCondition.ToString();
                    prioritizationValueTextBox.Text = ((PrioritizationValueStatement)conditionalRule.ThenStatement).Value.ToString();
                }
            }
        }

        #endregion Event Handlers

        private bool IsSelectedPlan(Plan p)
        {
            return p.Id == PlanId;
        }
    }
}
