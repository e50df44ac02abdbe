/*
 * Runs a multi-step ASP.NET Wizard in which the user lists, adds, edits, deletes and reorders a
 * workflow's business rules, and gathers them into a BusinessRuleExpression. The rule list and the
 * editing state live in ViewState, so every postback handler reads and writes them there. That
 * state covers the active rule's name and type, a pending new rule and its flag. Button handlers
 * validate the page, update that state and call BreWizard.MoveTo, and OnBreWizardActiveStepChanged
 * then fills the new active step's controls from the active rule. The host sets WorkflowId and
 * Expression, handles FinishButtonClick to persist changes, and handles
 * RetrieveExpressionArguments to supply runtime arguments to the expression builder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.Expressions
{
    /// <summary>
    /// Apart from BreWizard and BusinessRuleList, every control is found by ID inside the wizard's
    /// step templates through FindWizardStepChildControl.
    /// </summary>
    public class BusinessRuleExpressionWizard : UserControl
    {
        /// <summary>
        /// Step indices are used as positions in BreWizard.WizardSteps for MoveTo and are compared
        /// with ActiveStepIndex. The flow runs list (0), then name and kind (1), then the standard
        /// (2) or activity-timer (3) editor, optionally timer-based (4), then operator (5), then
        /// back to the list.
        /// </summary>
        public const int BusinessRuleListStepIndex = 0;

        public const int BusinessRuleAddOrEditStepIndex = 1;

        public const int StandardBusinessRuleStepIndex = 2;

        public const int ActivityTimerBusinessRuleStepIndex = 3;

        public const int TimerBasedStepIndex = 4;

        public const int BusinessRuleOperatorStepIndex = 5;

        /// <summary>
        /// This cache lasts only for the current request and is not kept in ViewState, so the
        /// Workflow property loads it again on each postback.
        /// </summary>
        private Workflow workflow;

        /// <summary>
        /// Holds the arguments only for the current request; the host fills it during
        /// RetrieveExpressionArguments.
        /// </summary>
        private object[] expressionArguments;

        protected System.Web.UI.WebControls.Wizard BreWizard;

        protected TemplatedWizardStep BusinessRuleList;

        protected Workflow Workflow
        {
            get
            {
                // Lazy lookup by WorkflowId. If TryGetWorkflow finds nothing, the field stays null
                // and the lookup runs again on every access.
                if (workflow == null)
                {
                    ((IServiceProviderEx)WorkflowRuntime.Engine).GetService<IWorkflowDefinitionService>().TryGetWorkflow(WorkflowId, out workflow);
                }
                return workflow;
            }
        }

        public Guid WorkflowId
        {
            get
            {
                var viewState = ViewState["WorkflowId"];
                // The value is stored in ViewState so it survives postbacks; it reads as
                // Guid.Empty when never set.
                if (viewState != null) return (Guid)viewState;
                return Guid.Empty;
            }

            set
            {
                ViewState["WorkflowId"] = value;
            }
        }

        public int StartStepIndex
        {
            get
            {
                var viewState = ViewState["StartStepIndex"];
                if (viewState != null) return (int)viewState;
                return 0;
            }

            set
            {
                ViewState["StartStepIndex"] = value;

                // perform step transition from outside
                if (this.Page.IsPostBack == false) MoveToStartStepWithReflection(value);
            }
        }

        public BusinessRuleExpression Expression
        {
            get
            {
                // Each call builds a new BusinessRuleExpression and fills it from the rules
                // currently held in ViewState, in list order.
                var result = new BusinessRuleExpression();
                foreach (var businessRule in BusinessRules)
                {
                    result.BusinessRules.Add(businessRule);
                }

                return result;
            }

            set
            {
                // A null value is ignored and leaves the current rules as they are. Otherwise the
                // list is replaced, and any pending new rule is discarded through the
                // IsNewActiveBusinessRule setter.
                if (value != null)
                {
                    BusinessRules.Clear();
                    IsNewActiveBusinessRule = false;
                    foreach (var businessRule in value.BusinessRules)
                        BusinessRules.Add(businessRule);
                }
            }
        }

        protected List<BusinessRule> BusinessRules
        {
            get
            {
                // The list is created on first access, so callers never see null. Because it is
                // kept in ViewState, the BusinessRule objects must be serializable for page state
                // to be saved.
                if (ViewState["BusinessRules"] == null)
                {
                    ViewState["BusinessRules"] = new List<BusinessRule>();
                }
                return (List<BusinessRule>)ViewState["BusinessRules"];
            }
        }

        public string ActiveBusinessRuleName
        {
            get
            {
                return ViewState["ActiveBusinessRuleName"] as string;
            }

            set
            {
                ViewState["ActiveBusinessRuleName"] = value;
            }
        }

        public BusinessRuleType ActiveBusinessRuleType
        {
            get
            {
                var viewState = ViewState["ActiveBusinessRuleType"];
                if (viewState != null) return (BusinessRuleType)viewState;
                // Defaults to Standard when nothing is stored. This value can differ from
                // ActiveBusinessRule.Type until OnSetBusinessRuleClick writes it onto the rule.
                return BusinessRuleType.Standard;
            }

            set
            {
                ViewState["ActiveBusinessRuleType"] = value;
            }
        }

        protected BusinessRule ActiveBusinessRule
        {
            // Resolution order: a pending new rule comes first; otherwise the rule whose name
            // matches ActiveBusinessRuleName, ignoring case; otherwise null, as on the list step
            // where the name is reset.
            get
            {
                if (this.IsNewActiveBusinessRule)
                {
                    return this.NewBusinessRule;
                }

                if (ActiveBusinessRuleName != null)
                {
                    return
                        (from br in BusinessRules where string.Compare(br.Name, ActiveBusinessRuleName, true) == 0 select br)
                        .FirstOrDefault();
                }

                return null;
            }
        }

        protected bool IsNewActiveBusinessRule
        {
            get
            {
                var viewState = ViewState["IsNewActiveBusinessRule"];
                return viewState != null && (bool)viewState;
            }

            set
            {
                // Every assignment, true or false, also clears NewBusinessRule. Code that creates
                // a new rule must therefore set this flag first and NewBusinessRule afterwards.
                ViewState["IsNewActiveBusinessRule"] = value;
                this.NewBusinessRule = null;
            }
        }

        protected BusinessRule NewBusinessRule
        {
            get
            {
                // Returns null whenever the flag is false, even if ViewState still holds an
                // object.
                if (this.IsNewActiveBusinessRule)
                {
                    return ViewState["NewBusinessRule"] as BusinessRule;
                }

                return null;
            }

            set
            {
                ViewState["NewBusinessRule"] = value;
            }
        }

        public object[] ExpressionArguments
        {
            get
            {
                return expressionArguments;
            }
            set
            {
                expressionArguments = value;
            }
        }

        /// <summary>
        /// Raised after a rule is finished, deleted or moved, so the host can persist Expression. A
        /// CheckoutException thrown by a handler is caught only on the finish path.
        /// </summary>
        public event EventHandler FinishButtonClick;

        public event EventHandler CloseButtonClick;

        /// <summary>
        /// Raised when the expression builder asks for runtime arguments. A handler is expected to
        /// assign ExpressionArguments, which is then passed back to the builder.
        /// </summary>
        public event EventHandler RetrieveExpressionArguments;
        protected override void CreateChildControls()
        {
            // The builder's RetrieveRuntime request is hooked after the templated children exist,
            // so it can be forwarded to RetrieveExpressionArguments.
            base.CreateChildControls();
            var expressionBuilder = FindWizardStepChildControl<WorkflowExpressionBuilder>("WorkflowExpressionBuilder");
            expressionBuilder.RetrieveRuntime += OnExpressionBuilderRetrieveRuntime;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Event subscriptions are not kept across requests, so the handler is attached again
            // on every request.
            this.BreWizard.ActiveStepChanged += OnBreWizardActiveStepChanged;
        }

        protected void OnAddBusinessRuleClick(object sender, EventArgs e)
        {
            FindWizardStepChildControl<ListBox>("BreNames").SelectedIndex = -1;
            // Setting the flag also drops any stale pending rule. Because ActiveBusinessRuleName
            // was reset when the list step was shown, step 1 then renders as "Add New Business
            // Rule" with an empty name.
            IsNewActiveBusinessRule = true;
            BreWizard.MoveTo(BreWizard.WizardSteps[BusinessRuleAddOrEditStepIndex]);
        }

        protected void OnEditBusinessRuleClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            IsNewActiveBusinessRule = false;

            var name = FindWizardStepChildControl<ListBox>("BreNames").SelectedValue;
            ActiveBusinessRuleName = FindWizardStepChildControl<ListBox>("BreNames").SelectedValue;
            // The type is seeded from the stored rule so the following steps start from the rule's
            // current kind. This requires the selected name to match a rule in the list.
            ActiveBusinessRuleType = ActiveBusinessRule.Type;
            BreWizard.MoveTo(BreWizard.WizardSteps[BusinessRuleAddOrEditStepIndex]);
        }

        protected void OnDeleteBusinessRuleClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            var ddlBreNames = FindWizardStepChildControl<ListBox>("BreNames");
            var dlgtName = ddlBreNames.SelectedValue;
            // Names are matched ignoring case. A name that is not in the list removes nothing, but
            // the host is still notified.
            var selectedBussinessRule =
                (from br in BusinessRules where string.Compare(br.Name, dlgtName, true) == 0 select br)
                    .FirstOrDefault();

            if (selectedBussinessRule != null)
            {
                BusinessRules.Remove(selectedBussinessRule);
                ddlBreNames.SelectedIndex = -1;
            }

            if (FinishButtonClick != null)
            {
                FinishButtonClick(this, EventArgs.Empty);
            }

            // Re-runs the step handler for the current step, which on the list step rebuilds the
            // items; the cleared selection leaves the rebuilt list unselected.
            OnBreWizardActiveStepChanged(this, EventArgs.Empty);
        }

        protected void OnShowBusinessRuleDetailsClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            var businessRuleName = FindWizardStepChildControl<TextBox>("BreName").Text.Trim();
            var nextStepIndex = -1;
            var businessRule = ActiveBusinessRule;
            // A null ActiveBusinessRuleName means an add. A rule with the typed name is kept as
            // NewBusinessRule, and since the add click set the flag, ActiveBusinessRule now
            // returns it. Otherwise the existing rule is renamed in place, and the tracked name
            // follows it so later lookups still find it.
            if (ActiveBusinessRuleName == null)
            {
                var newBussinessRule = new BusinessRule { Name = businessRuleName };
                NewBusinessRule = newBussinessRule;
                ActiveBusinessRuleName = businessRuleName;
            }
            else
            {
                ActiveBusinessRule.Name = businessRuleName;
                ActiveBusinessRuleName = businessRuleName;
            }

            // The radio choice picks the editor: CondType1 and CondType3 share the standard step,
            // and CondType2 goes to the activity-timer step. The rule type itself is recorded when
            // that step is shown.
            if (FindWizardStepChildControl<RadioButton>("CondType1").Checked ||
                FindWizardStepChildControl<RadioButton>("CondType3").Checked)
            {
                nextStepIndex = BusinessRuleExpressionWizard.StandardBusinessRuleStepIndex;
            }
            else if (FindWizardStepChildControl<RadioButton>("CondType2").Checked)
            {
                nextStepIndex = BusinessRuleExpressionWizard.ActivityTimerBusinessRuleStepIndex;
            }

            BreWizard.MoveTo(BreWizard.WizardSteps[nextStepIndex]);
        }

        protected void OnSetBusinessRuleClick(object sender, EventArgs e)
        {
            if (!Page.IsValid) return;

            var bre = ActiveBusinessRule;
            // The default target is the operator step; only the StandardTimer branch can redirect
            // elsewhere.
            var nextStepIndex = BusinessRuleOperatorStepIndex;

            // Writes the kind and the expression onto the active rule, according to the
            // ActiveBusinessRuleType recorded when the editor step was shown.
            if (ActiveBusinessRuleType == BusinessRuleType.Standard)
            {
                bre.Type = BusinessRuleType.Standard;
                bre.Expression = FindWizardStepChildControl<WorkflowExpressionBuilder>("WorkflowExpressionBuilder").Expression;
            }
            else if (ActiveBusinessRuleType == BusinessRuleType.ActivityTimer)
            {
                bre.Type = BusinessRuleType.ActivityTimer;
                bre.Expression = FindWizardStepChildControl<ActivityTimerExpressionBuilder>("ActivityTimerExpressionBuilder").Expression;
            }
            else if (ActiveBusinessRuleType == BusinessRuleType.StandardTimer)
            {
                bre.Type = BusinessRuleType.StandardTimer;

                // StandardTimer takes two passes. Example: CondType3 leads to step 2. The first
                // click here copies the builder's text into the timer control's Body, and into an
                // existing StandardTimerExpression, then moves to step 4. The second click, made
                // while step 4 is active, takes the timer control's full Expression and continues
                // to step 5.
                var timerBasedControl = FindWizardStepChildControl<TimerBasedExpressionBuilder>("TimerBasedExpressionBuilder");
                timerBasedControl.Body =
                    FindWizardStepChildControl<WorkflowExpressionBuilder>("WorkflowExpressionBuilder").Expression.ToString();

                if (bre.Expression != null && bre.Expression is StandardTimerExpression)
                {
                    ((StandardTimerExpression)bre.Expression).Body = timerBasedControl.Body;
                }

                // switch to time based step
                if (BreWizard.ActiveStepIndex != TimerBasedStepIndex) { nextStepIndex = TimerBasedStepIndex; }
                else
                {
                    bre.Expression = timerBasedControl.Expression;
                }
            }

            BreWizard.MoveTo(BreWizard.WizardSteps[nextStepIndex]);
        }

        protected void OnFinishButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            var businessRule = ActiveBusinessRule;
            // Enum.Parse needs the dropdown value to be a BusinessRuleOperatorType name. Step 5
            // selects that value from OperatorType.ToString(), which keeps both sides in the same
            // format.
            businessRule.OperatorType = (BusinessRuleOperatorType)Enum.Parse(typeof(BusinessRuleOperatorType),  FindWizardStepChildControl<DropDownList>("LogicalBinding").SelectedValue);

            // A new rule joins the list only here, whereas edits to an existing rule were already
            // applied in place by earlier steps. Resetting the flag also drops the pending copy.
            if (IsNewActiveBusinessRule)
            {
                BusinessRules.Add(businessRule);
                IsNewActiveBusinessRule = false;
                NewBusinessRule = null;
            }

            // If a FinishButtonClick handler throws CheckoutException, its message is shown
            // through the page's IUIService and the wizard stays on the current step. By then the
            // rule is already in the list.
            try
            {
                if (FinishButtonClick != null)
                {
                    FinishButtonClick(this, EventArgs.Empty);
                }

                BreWizard.MoveTo(BreWizard.WizardSteps[BusinessRuleListStepIndex]);
            }
            catch (System.ComponentModel.Design.CheckoutException exc)
            {
                ((IServiceProviderEx)Page).GetService<IUIService>().ShowError(exc.Message);
            }
        }

        protected void OnCloseButtonClick(object sender, EventArgs e)
        {
            if (CloseButtonClick != null)
            {
                CloseButtonClick(this, EventArgs.Empty);
            }
        }

        protected void OnValidateBusinessRuleClick(object sender, EventArgs e)
        {
            var message = FindWizardStepChildControl<Label>("MessageText");
            // The "ok" attribute marks the label for this request. OnPreRender hides the label
            // whenever that attribute is empty, so this keeps it visible after the validate click.
            message.Visible = Page.IsValid;
            message.Attributes.Add("ok", "1");
        }

        protected void OnValidateBusinessRuleName(object source, ServerValidateEventArgs args)
        {
            // Keeping the active rule's own name, compared ignoring case, is always valid, and so
            // is any name when the list is empty. Otherwise the name is rejected if another rule
            // already uses it; that comparison is case-sensitive.
            if (ActiveBusinessRuleName == null || string.Compare(ActiveBusinessRuleName, args.Value, true) != 0)
            {
                if (BusinessRules.Count > 0)
                {
                    var busRules = from br in BusinessRules
                                   where string.Compare(br.Name, args.Value, false) == 0
                                   select br;

                    if (ActiveBusinessRuleName != null)
                    {
                        // Leaving out the active rule keeps a rule from colliding with itself.
                        busRules = busRules.Except(new[] { ActiveBusinessRule });
                    }

                    args.IsValid = busRules.FirstOrDefault() == null;
                    return;
                }
            }

            args.IsValid = true;
        }

        protected void OnBreListMoveUpButton(object sender, EventArgs e)
        {
            var breNames = FindWizardStepChildControl<ListBox>("BreNames");
            // Requires a selected index of at least 1. After the two rules are swapped, their
            // OperatorType values are swapped back, so each operator stays at its list position.
            // Example: A(And), B(Or) with B moved up becomes B(And), A(Or).
            int selIndex = breNames.SelectedIndex;
            var br = BusinessRules[selIndex - 1];
            BusinessRules[selIndex - 1] = BusinessRules[selIndex];
            BusinessRules[selIndex] = br;
            var binding = BusinessRules[selIndex].OperatorType;
            BusinessRules[selIndex].OperatorType = BusinessRules[selIndex - 1].OperatorType;
            BusinessRules[selIndex - 1].OperatorType = binding;
            // Moving the selection before the rebuild lets InitBusinessRuleList restore it on the
            // moved rule; the host is then told to persist the new order.
            breNames.SelectedIndex--;
            OnBreWizardActiveStepChanged(this, EventArgs.Empty);

            if (FinishButtonClick != null)
            {
                FinishButtonClick(this, EventArgs.Empty);
            }
        }

        protected void OnBreListMoveDownButton(object sender, EventArgs e)
        {
            var breNames = FindWizardStepChildControl<ListBox>("BreNames");
            // Mirror of the move-up handler; the selection must not be the last item, since
            // selIndex + 1 must address a rule.
            int selIndex = breNames.SelectedIndex;
            var br = BusinessRules[selIndex];
            BusinessRules[selIndex] = BusinessRules[selIndex + 1];
            BusinessRules[selIndex + 1] = br;
            var binding = BusinessRules[selIndex].OperatorType;
            BusinessRules[selIndex].OperatorType = BusinessRules[selIndex + 1].OperatorType;
            BusinessRules[selIndex + 1].OperatorType = binding;
            breNames.SelectedIndex++;
            OnBreWizardActiveStepChanged(this, EventArgs.Empty);

            if (FinishButtonClick != null)
            {
                FinishButtonClick(this, EventArgs.Empty);
            }
        }

        private void OnBreWizardActiveStepChanged(object sender, EventArgs e)
        {
            // Runs after each step change, after handlers that need a rebuild, and on first render
            // from OnPreRender. It fills the now active step from the ViewState editing state.
            int step = BreWizard.ActiveStepIndex;
            switch (step)
            {
                case BusinessRuleListStepIndex:
                    {
                        // Clearing the name makes ActiveBusinessRule null unless a new rule is
                        // still pending.
                        ActiveBusinessRuleName = null;
                        InitBusinessRuleList();
                    }
                    break;

                case BusinessRuleAddOrEditStepIndex:
                    {
                        if (ActiveBusinessRule != null)
                        {
                            FindWizardStepChildControl<TextBox>("BreName").Text = ActiveBusinessRule.Name;
                            BreWizard.ActiveStep.Title = "Edit Business Rule";

                            // On a postback the kind chosen during this editing session
                            // (ActiveBusinessRuleType) is shown. On first render, such as when the
                            // control is opened through StartStepIndex, the stored rule's Type is
                            // used.
                            var breType = Page.IsPostBack ? ActiveBusinessRuleType : ActiveBusinessRule.Type;

                            switch (breType)
                            {
                                case BusinessRuleType.ActivityTimer:
                                    {
                                        FindWizardStepChildControl<RadioButton>("CondType1").Checked = false;
                                        FindWizardStepChildControl<RadioButton>("CondType2").Checked = true;
                                        FindWizardStepChildControl<RadioButton>("CondType3").Checked = false;
                                    }
                                    break;

                                case BusinessRuleType.Standard:
                                    {
                                        FindWizardStepChildControl<RadioButton>("CondType1").Checked = true;
                                        FindWizardStepChildControl<RadioButton>("CondType2").Checked = false;
                                        FindWizardStepChildControl<RadioButton>("CondType3").Checked = false;
                                    }
                                    break;
                                case BusinessRuleType.StandardTimer:
                                    {
                                        FindWizardStepChildControl<RadioButton>("CondType1").Checked = false;
                                        FindWizardStepChildControl<RadioButton>("CondType2").Checked = false;
                                        FindWizardStepChildControl<RadioButton>("CondType3").Checked = true;
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            FindWizardStepChildControl<TextBox>("BreName").Text = string.Empty;
                            BreWizard.ActiveStep.Title = "Add New Business Rule";

                            FindWizardStepChildControl<RadioButton>("CondType1").Checked = true;
                            FindWizardStepChildControl<RadioButton>("CondType2").Checked = false;
                            FindWizardStepChildControl<RadioButton>("CondType3").Checked = false;
                        }
                    }
                    break;
                case StandardBusinessRuleStepIndex:
                    {
                        BreWizard.ActiveStep.Title = "Edit Business Rule - ";

                        // Step 1's radio buttons are read here to set the title suffix and the
                        // recorded type. CondType1 records Standard and every other branch records
                        // StandardTimer, which OnSetBusinessRuleClick then acts on.
                        if (FindWizardStepChildControl<RadioButton>("CondType1").Checked)
                        {
                            ActiveBusinessRuleType = BusinessRuleType.Standard;
                            BreWizard.ActiveStep.Title += "Standard";
                        }
                        else if (FindWizardStepChildControl<RadioButton>("CondType2").Checked)
                        {
                            ActiveBusinessRuleType = BusinessRuleType.StandardTimer;
                            BreWizard.ActiveStep.Title += "Activity Timer";
                        }
                        else if (FindWizardStepChildControl<RadioButton>("CondType3").Checked)
                        {
                            ActiveBusinessRuleType = BusinessRuleType.StandardTimer;
                            BreWizard.ActiveStep.Title += "Time Based";
                        }
                        else
                        {
                            ActiveBusinessRuleType = BusinessRuleType.StandardTimer;
                            BreWizard.ActiveStep.Title += "User Defined Stored Procedure";
                        }

                        var expressionBuilder =
                            FindWizardStepChildControl<WorkflowExpressionBuilder>("WorkflowExpressionBuilder");

                        var timerBasedControl =
                            FindWizardStepChildControl<TimerBasedExpressionBuilder>("TimerBasedExpressionBuilder");

                        var expression = ActiveBusinessRule.Expression;
                        // Activity-timer expressions are not loaded as text; any other expression
                        // is. A StandardTimerExpression is also handed to the timer control so
                        // step 4 starts from it. With no usable expression, both builders are
                        // reset.
                        if (expression != null && !(expression is ActivityTimerExpression))
                        {
                            expressionBuilder.Expression = expression.ToString(); 

                            //set expression for time based bre
                            if (expression is StandardTimerExpression)
                            {
                                timerBasedControl.Expression = ActiveBusinessRule.Expression as StandardTimerExpression;
                            }
                        }
                        else
                        {
                            expressionBuilder.Expression = string.Empty;
                            timerBasedControl.Expression = null;
                        }

                        expressionBuilder.ExpressionFormat = SqExpressionFormat.String;
                        // Hides any message left over from an earlier validation.
                        FindWizardStepChildControl<Label>("MessageText").Visible = false;
                    }
                    break;
                case ActivityTimerBusinessRuleStepIndex:
                    {
                        ActiveBusinessRuleType = BusinessRuleType.ActivityTimer;
                        var activityTimerExpressionBuilder = FindWizardStepChildControl<ActivityTimerExpressionBuilder>("ActivityTimerExpressionBuilder");
                        // The activity-timer builder gets WorkflowId from this control. Only an
                        // existing ActivityTimerExpression is loaded into it; otherwise it is
                        // reset, as when a standard rule is switched to an activity timer.
                        activityTimerExpressionBuilder.WorkflowId = WorkflowId;
                        var actExper = ActiveBusinessRule.Expression as ActivityTimerExpression;
                        if (actExper != null && actExper != null)
                        {
                            activityTimerExpressionBuilder.Expression = actExper;
                        }
                        else
                        {
                            activityTimerExpressionBuilder.Expression = null;
                        }

                        FindWizardStepChildControl<Label>("MessageText").Visible = false;
                    }
                    break;
                case TimerBasedStepIndex:
                    var timerBasedControl2 =
                            FindWizardStepChildControl<TimerBasedExpressionBuilder>("TimerBasedExpressionBuilder");
                    var standardTimerExper = ActiveBusinessRule.Expression as StandardTimerExpression;
                    // When the rule has no StandardTimerExpression yet, the control is left as it
                    // is, keeping the Body that OnSetBusinessRuleClick just copied into it.
                    if (standardTimerExper != null)
                    {
                        timerBasedControl2.Expression = standardTimerExper;
                    }
                    break;

                case BusinessRuleOperatorStepIndex:
                    {
                        if (ActiveBusinessRule != null)
                        {
                            var logicalBindingList = FindWizardStepChildControl<DropDownList>("LogicalBinding");
                            // Selects by enum name, the same form OnFinishButtonClick parses back.
                            logicalBindingList.SelectedValue = ActiveBusinessRule.OperatorType.ToString();
                        }
                    }
                    break;
            }

            // Runs for every step so the header always shows the title just set.
            SetTitle();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // On the first GET, binding and the step handler run here so the active step,
            // including one set through StartStepIndex, is filled before rendering.
            if (!this.Page.IsPostBack)
            {
                this.OnDataBinding(EventArgs.Empty);
                this.OnBreWizardActiveStepChanged(this, EventArgs.Empty);
            }

            if (!this.Page.IsCallback)
            {
                var messageLabel = FindWizardStepChildControl<Label>("MessageText");
                // Callbacks skip this check. Otherwise the label is hidden unless
                // OnValidateBusinessRuleClick marked it "ok" during this request.
                if (messageLabel != null && string.IsNullOrEmpty(messageLabel.Attributes["ok"]))
                {
                    messageLabel.Visible = false;
                }
            }
            ValidateButtonsAccess();
        }

        private void ValidateButtonsAccess()
        {
            var designService = WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowDesignService>();
            // Without Edit permission, the buttons that change rules are disabled on the server;
            // InitBusinessRuleList passes the same permission to the client as isChangeAllowed.
            if (!designService.CheckDesignTimePermissions(this.Workflow, WorkflowDesignTimeAuthorizedActions.Edit))
            {
                var removeButton = FindWizardStepChildControl<Button>("RemoveButton");
                var addButton = FindWizardStepChildControl<Button>("AddButton");
                var moveUpButton = FindWizardStepChildControl<Button>("MoveUpButton");
                var moveDownButton = FindWizardStepChildControl<Button>("MoveDownButton");
                var finishButton = FindWizardStepChildControl<Button>("LastFinishButton");

                removeButton.Enabled = addButton.Enabled = moveUpButton.Enabled = moveDownButton.Enabled = finishButton.Enabled = false;
            }
        }

        /// <summary>
        /// Copies the active step's title into the help button and the literal found in BreWizard's
        /// HeaderContainer.
        /// </summary>
        private void SetTitle()
        {
            ((SelleZo.Sequence.Design.Web.UI.WebControls.HelpLinkButton)(BreWizard.FindControl("HeaderContainer").FindControl("helpLinkButton"))).Title = BreWizard.ActiveStep.Title;
            ((Literal)(BreWizard.FindControl("HeaderContainer").FindControl("HeaderTitleLiteral"))).Text = BreWizard.ActiveStep.Title;
        }

        private void InitBusinessRuleList()
        {
            var designService = WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowDesignService>();
            bool isEditAllowed = designService.CheckDesignTimePermissions(this.Workflow, WorkflowDesignTimeAuthorizedActions.Edit);

            var upButton = FindWizardStepChildControl<Button>("MoveUpButton");
            var downButton = FindWizardStepChildControl<Button>("MoveDownButton");
            var breList = FindWizardStepChildControl<ListBox>("BreNames");
            // The selection is captured before Items.Clear so it can be restored after the
            // rebuild.
            int selIndex = breList.SelectedIndex;

            breList.Items.Clear();
            int idx = 0;

            // Items follow rule order, so list item i matches the hidden field "bre" + i
            // registered below.
            foreach (var br in Expression.BusinessRules)
            {
                breList.Items.Add(new ListItem(br.Name, br.Name));

                // Each hidden field holds the rule's expression text, followed by a space and the
                // operator's upper-cased enum name; OperatorType None adds nothing.
                string brExpression = br.Expression == null ? string.Empty : br.Expression.ToString(WorkflowEngineHttpModule.Engine);
                if (br.OperatorType != BusinessRuleOperatorType.None)
                {
                    brExpression += " " + br.OperatorType.ToString().ToUpper();
                }

                Page.ClientScript.RegisterHiddenField("bre" + idx, brExpression);
                idx++;
            }

            // Each registered control becomes a client variable named by its server ID, which the
            // startup scripts below use, for example BreNames.
            RegisterControlOnClient(upButton);
            RegisterControlOnClient(downButton);
            RegisterControlOnClient(breList);
            RegisterControlOnClient(FindWizardStepChildControl<TextBox>("ExpressionText"));

            var editButton = FindWizardStepChildControl<Button>("EditButton");
            var removeButton = FindWizardStepChildControl<Button>("RemoveButton");

            RegisterControlOnClient(editButton);
            RegisterControlOnClient(removeButton);

            // The permission is emitted as the quoted string "true" or "false", not as a boolean
            // literal.
            Page.ClientScript.RegisterStartupScript(
                typeof(Page),
                "IsChangeAllowed",
                @"var isChangeAllowed = """ + isEditAllowed.ToString().ToLower() + @""";",
                true);

            Page.ClientScript.RegisterStartupScript(
                typeof(Page),
                "OnBreNamesSelectedIndexChanged",
                "OnBreNamesSelectedIndexChanged();",
                true);

            // A selection of -1, as left by delete or add, is not restored. Otherwise the same
            // index is selected again and a script reassigns that option's selected state.
            if (selIndex >= 0)
            {
                breList.SelectedIndex = selIndex;

                Page.ClientScript.RegisterStartupScript(
                    typeof(Page),
                    "OnBreNamesScrollIntoView",
                    "BreNames[BreNames.selectedIndex].selected = BreNames[BreNames.selectedIndex].selected;",
                    true);
            }
        }

        private void MoveToStartStepWithReflection(int value)
        {
            // A value of 0 needs no move. The wizard's non-public History stack is read by
            // reflection and filled with the earlier indices. Example: value 3 pushes 2, 1, then
            // 0, leaving 0 on top, and ActiveStepIndex becomes 3. If the property is not found,
            // the active step is left unchanged.
            if (value > 0)
            {
                var type = BreWizard.GetType();
                var propInfo = type.GetProperty("History",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.Public);
                if (propInfo != null)
                {
                    var history = (Stack)propInfo.GetValue(BreWizard, null);
                    int index = value;
                    while (index > 0) history.Push(--index);
                    BreWizard.ActiveStepIndex = value;
                }
            }
        }

        private void OnExpressionBuilderRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            // Arguments are supplied only when the host subscribes; otherwise e.RuntimeArguments
            // is left untouched.
            if (RetrieveExpressionArguments != null)
            {
                RetrieveExpressionArguments(this, EventArgs.Empty);
                e.RuntimeArguments = expressionArguments;
            }
        }

        private T FindWizardStepChildControl<T>(string id) where T : Control
        {
            // Searches the active step first, then every step in order, so controls of other
            // steps, such as step 1's radio buttons, can be reached from any step. Returns null
            // when the ID is found nowhere.
            var result = FindWizardStepChildControl<T>(id, (TemplatedWizardStep)BreWizard.ActiveStep);
            if (result == null)
            {
                foreach (TemplatedWizardStep step in BreWizard.WizardSteps)
                {
                    result = FindWizardStepChildControl<T>(id, step);
                    if (result != null) break;
                }
            }

            return result as T;
        }

        private T FindWizardStepChildControl<T>(string id, TemplatedWizardStep step) where T : Control
        {
            // Calls FindControl on each top-level child of the content template, then of the
            // custom navigation template. A first match of another type returns null for this step
            // rather than searching on.
            foreach (Control controlContainer in step.ContentTemplateContainer.Controls)
            {
                Control button = controlContainer.FindControl(id);
                if (button != null)
                {
                    return button as T;
                }
            }

            foreach (Control controlContainer in step.CustomNavigationTemplateContainer.Controls)
            {
                Control button = controlContainer.FindControl(id);
                if (button != null)
                {
                    return button as T;
                }
            }

            return null;
        }

        private void RegisterControlOnClient(Control c)
        {
            // Uses the server ID as the client variable name.
            RegisterControlOnClient(c.ID, c);
        }

        private void RegisterControlOnClient(string clientId, Control c)
        {
            // The script key includes ClientID, so registering the same control twice in one
            // request emits a single declaration.
            this.Page.ClientScript.RegisterStartupScript(
                this.GetType(),
                string.Format("register{0}OnClient", c.ClientID),
                string.Format("var {0} = document.getElementById('{1}');", clientId, c.ClientID),
                true);
        }
    }
}
