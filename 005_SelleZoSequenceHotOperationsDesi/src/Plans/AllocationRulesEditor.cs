/*
 * Keeps an editable working copy of the default plan's allocation rules and writes it back to the
 * solution when SaveTo is called. On the first pre-render the default plan's rule set is cloned
 * into view state. After that, list view commands insert, update, delete and reorder entries in
 * that list and then rebind. Each rule has a condition plus a then and an else statement, and each
 * statement is either a set of resource groups checked in combo boxes or an expression typed or
 * built with a wizard dialog. The groups offered come from the runtime's resource group manager
 * for the group set through RootResourceGroupId. They are cached in view state, which OnLoad must
 * create before that setter or the item events touch it. The editItemIndex field carries a newly
 * inserted row's index from a command handler to OnPreRender of the same request, where the row is
 * opened for editing.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.Workflows;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Plans
{
    /// <summary>
    /// Solution, Host, Initialized and GetService are not declared here and come from the base
    /// designer view, which is also where SaveTo is declared.
    /// </summary>
    public class AllocationRulesEditor : SolutionDesignerViewBase<HotOperationSolution>
    {
        protected Panel AllocationRulesWrapper;
        protected UpdatePanel AllocationRulesUpdatePanel;
        protected RadListView AllocationRulesListView;
        protected CustomValidator InEditOrInsertValidator;

        /// <summary>
        /// View state copy of the rules being edited, under the key "AllocationRuleSet". It is null
        /// until the first OnPreRender assigns it. After that, every handler changes the returned
        /// list directly (Insert, RemoveAt, Remove, Add, indexer) and never calls the setter again.
        /// </summary>
        private List<AllocationRule> AllocationRules
        {
            get { return ViewState.Get<List<AllocationRule>>("AllocationRuleSet"); }
            set { ViewState.Set("AllocationRuleSet", value); }
        }

        /// <summary>
        /// Plain field, not view state, so it starts as null on each request. InsertNewRuleAt sets
        /// it and OnPreRender reads it later in the same request to open that row in edit mode.
        /// </summary>
        private int? editItemIndex = null;

        /// <summary>
        /// Resource groups that can be picked, keyed by group id, with the root group itself left
        /// out. There is no setter: OnLoad stores the empty dictionary, and the RootResourceGroupId
        /// setter clears and refills it in place.
        /// </summary>
        private Dictionary<int, ResourceGroupInfo> ResourceGroups
        {
            get { return ViewState.Get<Dictionary<int, ResourceGroupInfo>>("ResourceGroups"); }
        }

        /// <summary>
        /// Passes through to the outer wrapper panel; OnPreRender derives the inner rules list
        /// height from this value.
        /// </summary>
        public Unit Height
        {
            get { return AllocationRulesWrapper.Height; }
            set { AllocationRulesWrapper.Height = value; }
        }

        /// <summary>
        /// Reloading happens only when the new id differs from the stored one, so setting the same
        /// id again keeps the cached groups. Example: stored 5, set 7, and group 7 exists: the
        /// dictionary is cleared and refilled with every info entry returned for 7 except 7 itself.
        /// If the manager returns null for the id, the dictionary keeps its old contents, but the
        /// new id is still stored below.
        /// </summary>
        internal int RootResourceGroupId
        {
            get { return ViewState.Get<int>("RootResourceGroupId"); }
            set
            {
                // ResourceGroups must already exist here, because Clear and Add are called on the
                // dictionary returned from view state; OnLoad is what creates it.
                if (RootResourceGroupId != value)
                {
                    var hotOperationRuntime = GetService<IHotOperationRuntime>();
                    var rootGroup = hotOperationRuntime.ResourceGroupManager.GetResource(value);

                    if (rootGroup != null)
                    {
                        var resourcesInfo = hotOperationRuntime.ResourceGroupManager.GetResourcesInfo(rootGroup.Id);

                        // Clearing first keeps groups from a previous root out of the combo boxes
                        // and display names; Dictionary.Add throws if the returned info repeats an
                        // id.
                        ResourceGroups.Clear();

                        foreach (var item in resourcesInfo)
                        {
                            if (item.Id != rootGroup.Id)
                            {
                                ResourceGroups.Add(item.Id, item);
                            }
                        }
                    }
                }

                // Stored whether or not the group was found or the id changed.
                ViewState.Set("RootResourceGroupId", value);
            }
        }

        /// <summary>
        /// A value stored in view state takes precedence. Without one, the getter falls back to the
        /// space of the solution's current master workflow, or null when there is no master
        /// workflow. ItemCreated uses this to choose which workflow the expression wizards work
        /// against.
        /// </summary>
        internal Guid? MasterWorkflowSpaceId
        {
            get
            {
                var masterWorkflowSpaceId = ViewState.Get<Guid?>("MasterWorkflowSpaceId");

                if (!masterWorkflowSpaceId.HasValue)
                {
                    if (Solution.MasterWorkflow != null && Solution.MasterWorkflow.Workflow != null)
                    {
                        return Solution.MasterWorkflow.Workflow.Space.Id;
                    }

                    return null;
                }

                return ViewState.Get<Guid?>("MasterWorkflowSpaceId");
            }
            set
            {
                ViewState.Set("MasterWorkflowSpaceId", value);
            }
        }

        /// <summary>
        /// Does nothing while AllocationRules is still null, that is, before the first OnPreRender
        /// has loaded it. Otherwise the default plan's rule set is emptied and refilled with the
        /// working list's rule objects in list order, which is the order shown in the editor.
        /// </summary>
        public override void SaveTo(HotOperationSolution solution)
        {
            if (AllocationRules != null)
            {
                // Single throws when the solution has no default plan or more than one;
                // OnPreRender makes the same assumption.
                var defaultPlan = solution.Plans.Where(p => p.IsDefault).Single();

                defaultPlan.AllocationRuleSet.Items.Clear();

                foreach (var rule in AllocationRules)
                {
                    defaultPlan.AllocationRuleSet.Items.Add(rule);
                }
            }
        }

        /// <summary>
        /// Asks the update panel around the rules list to re-render in the current partial
        /// postback.
        /// </summary>
        public void Refresh()
        {
            AllocationRulesUpdatePanel.Update();
        }

        /// <summary>
        /// Handlers are attached after the base builds the child controls, because
        /// AllocationRulesListView has to exist before its events can be subscribed.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            AllocationRulesListView.ItemDataBound += AllocationRulesListViewItemDataBound;
            AllocationRulesListView.NeedDataSource += AllocationRulesListViewNeedDataSource;
            AllocationRulesListView.ItemCommand += AllocationRulesListViewItemCommand;
            AllocationRulesListView.ItemCreated += AllocationRulesListViewItemCreated;
        }

        /// <summary>
        /// ResourceGroups is null only on a first request; on postbacks the dictionary comes back
        /// from view state and is left alone.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (ResourceGroups == null)
            {
                ViewState.Set("ResourceGroups", new Dictionary<int, ResourceGroupInfo>());
            }
        }

        /// <summary>
        /// Three steps run in order: load the working list once, apply a pending edit index, then
        /// size the rules list from Height.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            if (!Initialized)
            {
                var component = Host.Designer.Component;

                var defaultPlan = Solution.Plans.Where(p => p.IsDefault).Single();
                // The working list is built from a clone of the default plan's rule set, so edits
                // go to the clone's items until SaveTo puts them into the plan.
                var allocationRuleSet = (AllocationRuleSet)defaultPlan.AllocationRuleSet.Clone(true);

                AllocationRules = allocationRuleSet.Items.ToList();

                Initialized = true;
            }

            // This runs after the command handlers, so a row inserted by InsertNewRuleAt is opened
            // for editing. Clearing first leaves that row as the only one in edit mode. Example:
            // InsertAfter on row 2 inserts at 3, so row 3 opens.
            if (editItemIndex.HasValue)
            {
                AllocationRulesListView.EditIndexes.Clear();
                AllocationRulesListView.EditIndexes.Add(editItemIndex.Value);
                AllocationRulesListView.Rebind();
            }

            // The list container lives in the list view's layout, so it is found through the list
            // view rather than as a field.
            var rulesList = AllocationRulesListView.FindControl<HtmlGenericControl>("rulesList");

            // An unset Height has Value 0 and skips sizing. Otherwise 34 pixels are taken off, so
            // a Height of 300 gives "266px;".
            if (Height.Value > 0)
            {
                rulesList.Style.Add(HtmlTextWriterStyle.Height, String.Format("{0}px;", Height.Value - 34));
            }
        }

        /// <summary>
        /// Switches the edited row's then side between the drop-down panel and the expression
        /// panel. The link text always names the mode you would switch to.
        /// </summary>
        protected void OnIfAllocationGroupTypeChangeClick(object sender, EventArgs e)
        {
            var linkButton = sender as LinkButton;
            var editableItem = linkButton.NamingContainer as RadListViewEditableItem;

            if (editableItem != null)
            {
                var listAllocationGroupTypePanel = editableItem.FindControl<Panel>("ThenAllocationGroupTypeListPanel");
                var exprAllocationGroupTypePanel = editableItem.FindControl<Panel>("ThenAllocationGroupTypeExpressionPanel");

                // The two panels are toggled together and are expected to have opposite
                // visibility, so exactly one ends up shown.
                listAllocationGroupTypePanel.Visible = !listAllocationGroupTypePanel.Visible;
                exprAllocationGroupTypePanel.Visible = !exprAllocationGroupTypePanel.Visible;

                linkButton.Text = listAllocationGroupTypePanel.Visible ? "Use Expression" : "Use Drop Down";

                // The insert row is not a RadListViewDataItem, so there no rule is touched and
                // PerformInsert builds the statement from panel visibility instead.
                var dataItem = editableItem as RadListViewDataItem;

                // The statement is replaced with an empty one of the kind now shown, which
                // discards previously chosen groups or expression text. This keeps the statement
                // type matching the visible panel, and the Update command relies on that when it
                // casts the statement.
                if (listAllocationGroupTypePanel.Visible && dataItem != null)
                {
                    AllocationRules[dataItem.DataItemIndex].ThenStatement = new ResourceGroupAllocationStatement();
                }

                if (exprAllocationGroupTypePanel.Visible && dataItem != null)
                {
                    AllocationRules[dataItem.DataItemIndex].ThenStatement = new ExpressionAllocationStatement();
                }
            }
        }

        /// <summary>
        /// Same toggle as the then side, applied to the else panels, link and statement.
        /// </summary>
        protected void OnElseAllocationGroupTypeChangeClick(object sender, EventArgs e)
        {
            var linkButton = sender as LinkButton;
            var editableItem = linkButton.NamingContainer as RadListViewEditableItem;

            if (editableItem != null)
            {
                var listAllocationGroupTypePanel = editableItem.FindControl<Panel>("ElseAllocationGroupTypeListPanel");
                var exprAllocationGroupTypePanel = editableItem.FindControl<Panel>("ElseAllocationGroupTypeExpressionPanel");

                listAllocationGroupTypePanel.Visible = !listAllocationGroupTypePanel.Visible;
                exprAllocationGroupTypePanel.Visible = !exprAllocationGroupTypePanel.Visible;

                linkButton.Text = listAllocationGroupTypePanel.Visible ? "Use Expression" : "Use Drop Down";

                var dataItem = editableItem as RadListViewDataItem;

                if (listAllocationGroupTypePanel.Visible && dataItem != null)
                {
                    AllocationRules[dataItem.DataItemIndex].ElseStatement = new ResourceGroupAllocationStatement();
                }

                if (exprAllocationGroupTypePanel.Visible && dataItem != null)
                {
                    AllocationRules[dataItem.DataItemIndex].ElseStatement = new ExpressionAllocationStatement();
                }
            }
        }

        /// <summary>
        /// New rules from this button go to the top of the list and open for editing.
        /// </summary>
        protected void InsertNewRuleButtonClick(object sender, EventArgs e)
        {
            InsertNewRuleAt(0);
        }

        /// <summary>
        /// insertIndex must be between 0 and the rule count; List.Insert throws
        /// ArgumentOutOfRangeException outside that range. The new rule has an empty condition and
        /// empty group statements on both sides, so it opens in drop-down mode.
        /// </summary>
        private void InsertNewRuleAt(int insertIndex)
        {
            AllocationRules.Insert
            (
                insertIndex,
                new AllocationRule
                {
                    Name = "Allocation Rule",
                    IfCondition = SqExpression.Empty,
                    ThenStatement = new ResourceGroupAllocationStatement(),
                    ElseStatement = new ResourceGroupAllocationStatement()
                }
            );

            // Rebinding first builds the rows from the updated list, and editItemIndex then lets
            // OnPreRender put the new row into edit mode.
            AllocationRulesListView.Rebind();
            editItemIndex = insertIndex;
        }

        /// <summary>
        /// Fails while any row is being edited or the insert row is open. Validated actions are
        /// therefore held back until the user updates or cancels that row.
        /// </summary>
        protected void InEditOrInsertValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;

            if (AllocationRulesListView.EditIndexes.Count > 0 || AllocationRulesListView.IsItemInserted)
            {
                args.IsValid = false;
            }
        }

        /// <summary>
        /// Display rows get read-only text for the condition, name and allocations. The edit row
        /// gets its inputs filled and its panels set to match the rule.
        /// </summary>
        private void AllocationRulesListViewItemDataBound(object sender, RadListViewItemEventArgs e)
        {
            if (e.Item.ItemType == RadListViewItemType.DataItem || e.Item.ItemType == RadListViewItemType.AlternatingItem)
            {
                var rule = (e.Item as RadListViewDataItem).DataItem as AllocationRule;

                if (rule != null)
                {
                    var conditionLiteral = e.Item.FindControl<Literal>("ConditionLiteral");
                    var allocationLiteral = e.Item.FindControl<Literal>("AllocationLiteral");
                    var elseAlocationLiteral = e.Item.FindControl<Literal>("ElseAllocationLiteral");
                    var ruleNameLiteral = e.Item.FindControl<Literal>("RuleNameLiteral");
                    var resultElsePlaceHolder = e.Item.FindControl<PlaceHolder>("ResultElsePlaceHolder");

                    if (rule.IfCondition != null)
                    {
                        conditionLiteral.Text = rule.IfCondition.ToString();
                    }

                    ruleNameLiteral.Text = rule.Name ?? "Allocation Rule";

                    if (rule.ThenStatement is ResourceGroupAllocationStatement)
                    {
                        var resourceGroupAllocationStatement = rule.ThenStatement as ResourceGroupAllocationStatement;

                        // Enumerable.Join keeps only groups whose Id is a key in ResourceGroups
                        // and yields names in dictionary order. Example: ResourceGroups {3: "A",
                        // 5: "B"} with group ids [5, 9] gives "B".
                        allocationLiteral.Text = String.Join
                        (
                            ", ",
                            ResourceGroups.Join
                            (
                                resourceGroupAllocationStatement.Groups,
                                kv => kv.Key,
                                inner => inner.Id,
                                (kv, inner) => kv.Value.Name
                            ).ToArray()
                        );
                    }

                    if (rule.ElseStatement is ResourceGroupAllocationStatement)
                    {
                        var resourceGroupAllocationStatement = rule.ElseStatement as ResourceGroupAllocationStatement;

                        // An else side with no groups hides the whole else output; the then side
                        // has no such check and simply shows an empty text.
                        if (resourceGroupAllocationStatement.Groups.Count > 0)
                        {
                            elseAlocationLiteral.Text = String.Join
                            (
                                ", ",
                                ResourceGroups.Join
                                (
                                    resourceGroupAllocationStatement.Groups,
                                    kv => kv.Key,
                                    inner => inner.Id,
                                    (kv, inner) => kv.Value.Name
                                ).ToArray()
                            );
                        }
                        else
                        {
                            resultElsePlaceHolder.Visible = false;
                        }
                    }

                    // An expression statement shows its expression text; a null expression leaves
                    // the literal empty.
                    if (rule.ThenStatement is ExpressionAllocationStatement)
                    {
                        var thenStatement = rule.ThenStatement as ExpressionAllocationStatement;

                        allocationLiteral.Text = thenStatement.ResourceGroupExpression?.ToString();
                    }

                    if (rule.ElseStatement is ExpressionAllocationStatement)
                    {
                        var elseStatement = rule.ElseStatement as ExpressionAllocationStatement;

                        elseAlocationLiteral.Text = elseStatement.ResourceGroupExpression?.ToString();
                    }
                }
            }
            else if (e.Item.ItemType == RadListViewItemType.EditItem)
            {
                // Combo items already exist at this point because ItemCreated runs for the row
                // before its data is bound.
                var editItem = (e.Item as RadListViewDataItem).DataItem as AllocationRule;

                if (editItem != null)
                {
                    var thenAllocationGroupPanel = e.Item.FindControl<Panel>("ThenAllocationGroupTypeListPanel");
                    var thenAllocationGroupExpr = e.Item.FindControl<Panel>("ThenAllocationGroupTypeExpressionPanel");
                    var elseAllocationGroupPanel = e.Item.FindControl<Panel>("ElseAllocationGroupTypeListPanel");
                    var elseAllocationGroupExpr = e.Item.FindControl<Panel>("ElseAllocationGroupTypeExpressionPanel");
                    var thenAllocationComboBox = e.Item.FindControl<RadComboBox>("ThenAllocationComboBox");
                    var elseAllocationComboBox = e.Item.FindControl<RadComboBox>("ElseAllocationComboBox");
                    var thenAllocationExpression = e.Item.FindControl<TextBox>("ThenAllocationExpressionTextBox");
                    var elseAllocationExpression = e.Item.FindControl<TextBox>("ElseAllocationExpressionTextBox");
                    var thenAllocationGroupTypeLinkButton = e.Item.FindControl<LinkButton>("ThenAllocationGroupTypeLinkButton");
                    var elseAllocationGroupTypeLinkButton = e.Item.FindControl<LinkButton>("ElseAllocationGroupTypeLinkButton");
                    var ifExpression = e.Item.FindControl<TextBox>("IfConditionTextBox");
                    var ruleName = e.Item.FindControl<RadTextBox>("RuleNameTextBox");

                    if (editItem.IfCondition != null)
                    {
                        ifExpression.Text = editItem.IfCondition.ToString();
                    }

                    ruleName.Text = editItem.Name ?? "Allocation Rule";

                    // Checks the combo entry for each group the statement holds. Ids with no
                    // entry, meaning groups not in ResourceGroups, are skipped quietly.
                    if (editItem.ThenStatement is ResourceGroupAllocationStatement)
                    {
                        foreach (var item in (editItem.ThenStatement as ResourceGroupAllocationStatement).Groups)
                        {
                            var radItem = thenAllocationComboBox.FindItemByValue(item.Id.ToString());

                            if (radItem != null)
                            {
                                radItem.Checked = true;
                            }
                        }
                    }

                    if (editItem.ElseStatement is ResourceGroupAllocationStatement)
                    {
                        foreach (var item in (editItem.ElseStatement as ResourceGroupAllocationStatement).Groups)
                        {
                            var radItem = elseAllocationComboBox.FindItemByValue(item.Id.ToString());

                            if (radItem != null)
                            {
                                radItem.Checked = true;
                            }
                        }
                    }

                    if (editItem.ThenStatement is ExpressionAllocationStatement)
                    {
                        var thenExpr = (ExpressionAllocationStatement)editItem.ThenStatement;
                        thenAllocationExpression.Text = thenExpr.ResourceGroupExpression?.ToString();
                    }

                    if (editItem.ElseStatement is ExpressionAllocationStatement)
                    {
                        var elseExpr = (ExpressionAllocationStatement)editItem.ElseStatement;
                        elseAllocationExpression.Text = elseExpr.ResourceGroupExpression?.ToString();
                    }

                    // A statement that is not a group statement, including a null one, shows the
                    // expression panel. This overrides the defaults set in ItemCreated for rows
                    // that have a bound rule.
                    var thenIsList = editItem.ThenStatement is ResourceGroupAllocationStatement;
                    thenAllocationGroupPanel.Visible = thenIsList;
                    thenAllocationGroupExpr.Visible = !thenIsList;
                    thenAllocationGroupTypeLinkButton.Text = thenIsList ? "Use Expression" : "Use Drop Down";

                    var elseIsList = editItem.ElseStatement is ResourceGroupAllocationStatement;
                    elseAllocationGroupPanel.Visible = elseIsList;
                    elseAllocationGroupExpr.Visible = !elseIsList;
                    elseAllocationGroupTypeLinkButton.Text = elseIsList ? "Use Expression" : "Use Drop Down";
                }
            }
        }

        /// <summary>
        /// Rows in edit mode get their expression wizards and group choices set up, and then the
        /// method returns. Rows that are not in edit mode continue to the move-button logic further
        /// down.
        /// </summary>
        private void AllocationRulesListViewItemCreated(object sender, RadListViewItemEventArgs e)
        {
            if (e.Item is RadListViewInsertItem || e.Item is RadListViewEditableItem)
            {
                if (e.Item.IsInEditMode)
                {
                    var thenAllocationGroupTypeListBox = e.Item.FindControl<RadComboBox>("ThenAllocationComboBox");
                    var elseAllocationGroupTypeListBox = e.Item.FindControl<RadComboBox>("ElseAllocationComboBox");
                    var ifExpression = e.Item.FindControl<TextBox>("IfConditionTextBox");
                    var newRuleExprButton = e.Item.FindControl<Button>("ExpressionButton");

                    Workflow workflow = null;

                    // The in-memory master workflow is used when its space matches
                    // MasterWorkflowSpaceId, which is always the case while no explicit space id
                    // is stored, because the getter then falls back to that very space.
                    if (Solution.MasterWorkflow != null && Solution.MasterWorkflow.Workflow != null)
                    {
                        if (MasterWorkflowSpaceId == Solution.MasterWorkflow.Workflow.Space.Id)
                        {
                            workflow = Solution.MasterWorkflow.Workflow;
                        }
                    }

                    // Otherwise the active workflow of the stored space is loaded from the
                    // definition service. workflow stays null when there is no space id at all.
                    if (workflow == null && MasterWorkflowSpaceId.HasValue)
                    {
                        var workflowDefinitionService = GetService<IWorkflowDefinitionService>();
                        workflow = workflowDefinitionService.GetWorkflowSpace(MasterWorkflowSpaceId.Value).ActiveWorkflow;
                    }

                    // The condition wizard asks for a bool-typed expression and targets
                    // IfConditionTextBox on the client. Its dialog script becomes the button's
                    // client click, with the solution id passed in the query string.
                    var exprOptions = new WorkflowExpressionWizardOptions(Page, workflow) { CancelPostBack = true, ClientValueControl = ifExpression.ClientID };
                    exprOptions.ExpressionClrType = typeof(bool).FullName;
                    exprOptions.AllowComplexTypeSelection = true;
                    exprOptions.QueryString.Add("solutionId", Solution.Id.ToString());
                    newRuleExprButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(exprOptions);

                    // Each combo box gets its own item objects, built from the same group. The
                    // value is the group id as text, which the Update and PerformInsert commands
                    // parse back with Int32.Parse, and the tooltip shows the group's path.
                    foreach (var pair in ResourceGroups)
                    {
                        var thenItem = new RadComboBoxItem(pair.Value.Name, pair.Key.ToString());
                        var elseItem = new RadComboBoxItem(pair.Value.Name, pair.Key.ToString());

                        thenItem.ToolTip = pair.Value.Path;
                        elseItem.ToolTip = pair.Value.Path;
                        thenAllocationGroupTypeListBox.Items.Add(thenItem);
                        elseAllocationGroupTypeListBox.Items.Add(elseItem);
                    }

                    var thenAllocationGroupTypeExpressionPanel = e.Item.FindControl<Panel>("ThenAllocationGroupTypeExpressionPanel");
                    var elseAllocationGroupTypeExpressionPanel = e.Item.FindControl<Panel>("ElseAllocationGroupTypeExpressionPanel");
                    // Expression panels start hidden and both links read "Use Expression", so a
                    // row is in drop-down mode unless ItemDataBound later switches it for a bound
                    // rule.
                    thenAllocationGroupTypeExpressionPanel.Visible = false;
                    elseAllocationGroupTypeExpressionPanel.Visible = false;

                    var thenAllocationGroupTypeExpression = e.Item.FindControl<TextBox>("ThenAllocationExpressionTextBox");
                    var thenAllocationExpressionButton = e.Item.FindControl<Button>("ThenAllocationExpressionButton");

                    var elseAllocationGroupTypeExpression = e.Item.FindControl<TextBox>("ElseAllocationExpressionTextBox");
                    var elseAllocationExpressionButton = e.Item.FindControl<Button>("ElseAllocationExpressionButton");

                    var thenAllocationGroupTypeLinkButton = e.Item.FindControl<LinkButton>("ThenAllocationGroupTypeLinkButton");
                    var elseAllocationGroupTypeLinkButton = e.Item.FindControl<LinkButton>("ElseAllocationGroupTypeLinkButton");

                    thenAllocationGroupTypeLinkButton.Text = elseAllocationGroupTypeLinkButton.Text = "Use Expression";

                    // Unlike the condition wizard, the group expression wizards set no expected
                    // CLR type and turn off complex type selection. Each one writes to its own
                    // side's text box.
                    var thenResourceGroupExprOptions = new WorkflowExpressionWizardOptions(Page, workflow) { CancelPostBack = true, ClientValueControl = thenAllocationGroupTypeExpression.ClientID };
                    thenResourceGroupExprOptions.AllowComplexTypeSelection = false;

                    var elseResourceGroupExprOptions = new WorkflowExpressionWizardOptions(Page, workflow) { CancelPostBack = true, ClientValueControl = elseAllocationGroupTypeExpression.ClientID };
                    elseResourceGroupExprOptions.AllowComplexTypeSelection = false;

                    thenResourceGroupExprOptions.QueryString.Add("solutionId", Solution.Id.ToString());
                    thenAllocationExpressionButton.OnClientClick =
                        ScriptManager.GetCurrent(Page).GetShowModalDialogReference(thenResourceGroupExprOptions);

                    elseResourceGroupExprOptions.QueryString.Add("solutionId", Solution.Id.ToString());
                    elseAllocationExpressionButton.OnClientClick =
                        ScriptManager.GetCurrent(Page).GetShowModalDialogReference(elseResourceGroupExprOptions);

                    // Returning here keeps edit rows out of the move-button logic below.
                    return;
                }
            }

            // Hides moves that would leave the list. With 3 rules, row 0 hides up and top, row 2
            // hides down and bottom, and row 1 keeps all four; a single rule hides all four.
            if (e.Item is RadListViewDataItem)
            {
                var dataItem = e.Item as RadListViewDataItem;
                var bottomMove = dataItem.FindControl<Button>("MoveDownButton");
                var topMove = dataItem.FindControl<Button>("MoveUpButton");
                var first = dataItem.FindControl<Button>("MoveToTop");
                var last = dataItem.FindControl<Button>("MoveToBottom");

                if (dataItem.DataItemIndex == 0)
                {
                    topMove.Visible = false;
                    first.Visible = false;
                    if (AllocationRules.Count == 1)
                    {
                        bottomMove.Visible = false;
                        last.Visible = false;
                    }
                }
                else if (dataItem.DataItemIndex + 1 == AllocationRules.Count)
                {
                    last.Visible = false;
                    bottomMove.Visible = false;
                }
            }
        }

        /// <summary>
        /// Rebind and the list view's own binding ask for data here, so the rows always reflect the
        /// current working list.
        /// </summary>
        private void AllocationRulesListViewNeedDataSource(object sender, RadListViewNeedDataSourceEventArgs e)
        {
            AllocationRulesListView.DataSource = AllocationRules;
        }

        /// <summary>
        /// Insert, update and cancel read the row's form controls; the other commands change the
        /// working list by the row's DataItemIndex. Cancel looks up the controls but changes no
        /// rule.
        /// </summary>
        private void AllocationRulesListViewItemCommand(object sender, RadListViewCommandEventArgs e)
        {
            if (e.CommandName == "PerformInsert" || e.CommandName == "Update" || e.CommandName == "Cancel")
            {
                var thenListPanel = e.ListViewItem.FindControl<Panel>("ThenAllocationGroupTypeListPanel");
                var thenExpressionPanel = e.ListViewItem.FindControl<Panel>("ThenAllocationGroupTypeExpressionPanel");
                var elseListPanel = e.ListViewItem.FindControl<Panel>("ElseAllocationGroupTypeListPanel");
                var elseExpressionPanel = e.ListViewItem.FindControl<Panel>("ElseAllocationGroupTypeExpressionPanel");
                var ifCondition = e.ListViewItem.FindControl<TextBox>("IfConditionTextBox");
                var ruleName = e.ListViewItem.FindControl<RadTextBox>("RuleNameTextBox");

                var thenComboBox = e.ListViewItem.FindControl<RadComboBox>("ThenAllocationComboBox");
                var elseComboBox = e.ListViewItem.FindControl<RadComboBox>("ElseAllocationComboBox");

                var thenExpression = e.ListViewItem.FindControl<TextBox>("ThenAllocationExpressionTextBox");
                var elseExpression = e.ListViewItem.FindControl<TextBox>("ElseAllocationExpressionTextBox");

                // The new rule's statements are built only from the visible panels. If neither
                // panel on a side is visible, that side's statement is left unset.
                if (e.CommandName == "PerformInsert")
                {
                    var rule = new AllocationRule
                    {
                        Name = ruleName.Text,
                        IfCondition = ifCondition.Text
                    };

                    if (thenListPanel.Visible)
                    {
                        // Checked values are the group ids ItemCreated stored as text. Example:
                        // "3" and "8" checked give two groups with GroupId 3 and 8, and none
                        // checked gives an empty group list.
                        var checkedGroups = thenComboBox.CheckedItems.Select(i => Int32.Parse(i.Value)).ToArray();
                        var thenStatement = new ResourceGroupAllocationStatement();

                        if (checkedGroups.Length > 0)
                        {
                            for (int i = 0; i < checkedGroups.Length; i++)
                            {
                                thenStatement.Groups.Add(new ObsResourceGroup { GroupId = checkedGroups[i] });
                            }
                        }

                        rule.ThenStatement = thenStatement;
                    }

                    if (elseListPanel.Visible)
                    {
                        var checkedGroups = elseComboBox.CheckedItems.Select(i => Int32.Parse(i.Value)).ToArray();
                        var elseStatement = new ResourceGroupAllocationStatement();

                        if (checkedGroups.Length > 0)
                        {
                            for (int i = 0; i < checkedGroups.Length; i++)
                            {
                                elseStatement.Groups.Add(new ObsResourceGroup { GroupId = checkedGroups[i] });
                            }
                        }

                        rule.ElseStatement = elseStatement;
                    }

                    if (thenExpressionPanel.Visible)
                    {
                        var thenStatement = new ExpressionAllocationStatement();
                        thenStatement.ResourceGroupExpression = thenExpression.Text;
                        rule.ThenStatement = thenStatement;
                    }

                    if (elseExpressionPanel.Visible)
                    {
                        var elseStatement = new ExpressionAllocationStatement();
                        elseStatement.ResourceGroupExpression = elseExpression.Text;
                        rule.ElseStatement = elseStatement;
                    }

                    // Added at index 0, the same position that InsertNewRuleButtonClick uses.
                    AllocationRules.Insert(0, rule);
                }
                else if (e.CommandName == "Update")
                {
                    // The rule is changed in place at the row's index. The casts below assume the
                    // statement type matches the visible panel, which the toggle handlers keep
                    // true by replacing the statement whenever the mode changes.
                    var editedRule = AllocationRules[(e.ListViewItem as RadListViewDataItem).DataItemIndex];

                    editedRule.IfCondition = ifCondition.Text;
                    editedRule.Name = ruleName.Text;

                    if (thenListPanel.Visible)
                    {
                        var checkedGroups = thenComboBox.CheckedItems.Select(i => Int32.Parse(i.Value)).ToArray();
                        var thenStatement = editedRule.ThenStatement as ResourceGroupAllocationStatement;
                        // Clearing before refilling means unchecking every group leaves an empty
                        // list rather than the old selection.
                        thenStatement.Groups.Clear();

                        if (checkedGroups.Length > 0)
                        {
                            for (int i = 0; i < checkedGroups.Length; i++)
                            {
                                thenStatement.Groups.Add(new ObsResourceGroup { GroupId = checkedGroups[i] });
                            }
                        }
                    }

                    if (elseListPanel.Visible)
                    {
                        var checkedGroups = elseComboBox.CheckedItems.Select(i => Int32.Parse(i.Value)).ToArray();
                        var elseStatement = editedRule.ElseStatement as ResourceGroupAllocationStatement;
                        elseStatement.Groups.Clear();

                        if (checkedGroups.Length > 0)
                        {
                            for (int i = 0; i < checkedGroups.Length; i++)
                            {
                                elseStatement.Groups.Add(new ObsResourceGroup { GroupId = checkedGroups[i] });
                            }
                        }
                    }

                    // Only the expression text is replaced; the statement object set by the toggle
                    // or the original rule is kept.
                    if (thenExpressionPanel.Visible)
                    {
                        var thenStatement = editedRule.ThenStatement as ExpressionAllocationStatement;
                        thenStatement.ResourceGroupExpression = thenExpression.Text;
                    }

                    if (elseExpressionPanel.Visible)
                    {
                        var elseStatement = editedRule.ElseStatement as ExpressionAllocationStatement;
                        elseStatement.ResourceGroupExpression = elseExpression.Text;
                    }
                }
            }
            else
            {
                // Removes by the row's position in the working list.
                if (e.CommandName == "Delete")
                {
                    AllocationRules.RemoveAt((e.ListViewItem as RadListViewDataItem).DataItemIndex);
                }
                else
                {
                    // CommandArgument "MoveUp" moves the rule up one place, and any other argument
                    // moves it down one place.
                    if (e.CommandName == "MoveRule")
                    {
                        OnAllocationRulesListBiewItemReordered(sender, e);
                        AllocationRulesListView.Rebind();
                    }
                    else
                    {
                        if (e.CommandName == "MoveToBottom")
                        {
                            MoveItemToBottom(e.ListViewItem as RadListViewDataItem);
                            AllocationRulesListView.Rebind();
                        }
                        else
                        {
                            if (e.CommandName == "MoveToTop")
                            {
                                MoveItemToTop(e.ListViewItem as RadListViewDataItem);
                                AllocationRulesListView.Rebind();
                            }
                            else
                            {
                                // Adds a blank rule right after the clicked row and opens it for
                                // editing through InsertNewRuleAt.
                                if (e.CommandName == "InsertAfter")
                                {
                                    var dataItem = e.ListViewItem as RadListViewDataItem;
                                    if (dataItem != null)
                                    {
                                        InsertNewRuleAt(dataItem.DataItemIndex + 1);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the rule to the end of the list. An edited row that sat after it shifts up one so
        /// the same rule stays in edit. Example: [A, B, C, D] with C (index 2) in edit; moving B to
        /// the bottom gives [A, C, D, B] and the edit index becomes 1.
        /// </summary>
        private void MoveItemToBottom(RadListViewDataItem dataItem)
        {
            AllocationRule rule = null;
            var rulesCount = AllocationRules.Count;

            try
            {
                // An index out of range throws here before anything is removed, so rule stays null
                // and the catch below restores nothing.
                rule = AllocationRules[dataItem.DataItemIndex];

                if (AllocationRules.Remove(rule))
                {
                    AllocationRules.Add(rule);
                }

                // Only an edit index greater than the moved row's index shifts; the edit index is
                // not changed when the moved row is itself the one being edited.
                if (AllocationRulesListView.EditIndexes.Count > 0)
                {
                    if (AllocationRulesListView.EditIndexes[0] > dataItem.DataItemIndex)
                    {
                        AllocationRulesListView.EditIndexes[0] = AllocationRulesListView.EditIndexes[0] - 1;
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // If the rule was removed but could not be placed, it goes back to its old index
                // so the list keeps the same members.
                if (rule != null && !AllocationRules.Contains(rule))
                {
                    AllocationRules.Insert(dataItem.DataItemIndex, rule);
                }
            }
        }

        /// <summary>
        /// Moves the rule to index 0. An edited row that sat before it shifts down one so the same
        /// rule stays in edit. Example: [A, B, C, D] with B (index 1) in edit; moving D to the top
        /// gives [D, A, B, C] and the edit index becomes 2.
        /// </summary>
        private void MoveItemToTop(RadListViewDataItem dataItem)
        {
            AllocationRule rule = null;
            var rulesCount = AllocationRules.Count;

            try
            {
                rule = AllocationRules[dataItem.DataItemIndex];

                if (AllocationRules.Remove(rule))
                {
                    AllocationRules.Insert(0, rule);
                }

                // Only an edit index smaller than the moved row's index shifts, since only those
                // rows move one place down.
                if (AllocationRulesListView.EditIndexes.Count > 0)
                {
                    if (AllocationRulesListView.EditIndexes[0] < dataItem.DataItemIndex)
                    {
                        AllocationRulesListView.EditIndexes[0] = AllocationRulesListView.EditIndexes[0] + 1;
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // Restores the removed rule at its old index when the move fails partway, so no
                // rule is lost.
                if (rule != null && !AllocationRules.Contains(rule))
                {
                    AllocationRules.Insert(dataItem.DataItemIndex, rule);
                }
            }
        }

        /// <summary>
        /// Swaps a rule with its neighbour above or below by removing it and inserting it one place
        /// over.
        /// </summary>
        private void OnAllocationRulesListBiewItemReordered(object sender, RadListViewCommandEventArgs e)
        {
            var dataItem = e.ListViewItem as RadListViewDataItem;

            if (dataItem != null)
            {
                AllocationRule rule = null;
                int oldIndex = dataItem.DataItemIndex;
                // Any argument other than "MoveUp" is treated as a move down.
                var isMovingUp = e.CommandArgument.Equals("MoveUp");

                try
                {
                    rule = AllocationRules[oldIndex];

                    if (AllocationRules.Remove(rule))
                    {
                        // Moving up from index 0 gives -1, and moving down from the last index
                        // gives a position beyond the shortened list; both make Insert throw, and
                        // the catch puts the rule back. ItemCreated hides those buttons on the end
                        // rows.
                        var newIndex = isMovingUp ? oldIndex - 1 : oldIndex + 1;
                        AllocationRules.Insert(newIndex, rule);

                        // If the edited row was the neighbour, that rule now sits at oldIndex, so
                        // the edit index follows it. Example: [A, B, C] with A in edit; moving B
                        // up gives [B, A, C] and the edit index changes from 0 to 1.
                        if (AllocationRulesListView.EditIndexes.Count > 0)
                        {
                            if (AllocationRulesListView.EditIndexes[0] == newIndex)
                            {
                                AllocationRulesListView.EditIndexes[0] = oldIndex;
                            }
                        }
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    // Reinserts the rule at its original index when the insert failed, leaving the
                    // order as it was.
                    if (rule != null && !AllocationRules.Contains(rule))
                    {
                        AllocationRules.Insert(oldIndex, rule);
                    }
                }
            }
        }
    }
}
