/*
 * Routes a workflow to one of two links by evaluating a boolean condition when an instance is
 * redirected. Execute does nothing; OnRedirecting picks IfTrueLink or ElseLink, completes the
 * instance and adds the chosen link. When the chosen reference has no link, the instance either
 * completes with no outgoing link or, for timer-only business rules, stays Executed with a
 * NextRedirect time so it is checked again. The activity keeps no data table of its own.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Activities
{
    [Serializable]
    [ActivityMetadata("{248afd02-f0b9-423a-89f5-9eb5a1c4e08a}")]
    [RsDisplayName("CmIfElseActivityDisplayName")]
    [RsDescription("CmIfElseActivityDescription")]
    [DebuggingTypeDescriptionProvider("SelleZo.Sequence.Diagnostics.ComponentModel.IfElseActivityDebuggingTypeDescriptionProvider, " +
      "SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [ValidationProvider(typeof(IfElseActivityValidationProvider))]
    [TypeDescriptionProvider(typeof(ActivityTypeDescriptionProvider<IfElseActivity>))]
    [RsCategory(Constants.CmFlowActivitiesSection)]
    [ToolboxBitmap(typeof(IfElseActivity), "Toolbox.Bitmaps.IfElseActivity.bmp")]
    [WorkflowDiagramElement(0xFFFFFF, 60, 60, "condition", "", false)]
    [ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
    public sealed class IfElseActivity : ConditionalActivity
    {
        #region Constructors

        public IfElseActivity()
        {
        }

        #endregion // Constructors
        #region Properties

        [Browsable(false)]
        public LinkReference IfTrueLink
        {
            get { return Get<LinkReference>("IfTrueLink"); }
            set { Set("IfTrueLink", value); }
        }
        
        [Browsable(false)]
        public LinkReference ElseLink
        {
            get { return Get<LinkReference>("ElseLink"); }
            set { Set("ElseLink", value); }
        }
        
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.IfElseActivityBreWebUITypeEditor, " +
             "SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        [ExpressionValidation(ExpectedType = typeof(bool), IsRequired = true)]
        [BasicUIBrowsable(true)]
        public SqExpression Condition
        {
            get { return Get<SqExpression>("Condition"); }
            set { Set("Condition", value); }
        }

        [RsDisplayName(Constants.CmIfElseActivityMultipleCheck)]
        public bool MultipleCheck
        {
            // Decides what an unmatched outcome does: when false the instance simply completes,
            // when true the business-rule timers are examined first.
            get { return Get<bool>("MultipleCheck", true); }
            set { Set("MultipleCheck", value); }
        }

        [Browsable(false)]
        [IgnoreValidation]
        public override DbDataSourceDefinition DataSource
        {
            // Both DataSource and CreateDataSource return null, so this activity has no backing
            // table and its data source is excluded from validation.
            get { return null; }
        }

        #endregion // Properties
        #region Methods

        protected override DbDataSourceDefinition CreateDataSource()
        {
            return null;
        }

        /// <summary>
        /// Left empty because every decision is made in OnRedirecting.
        /// </summary>
        protected override void Execute(ActivityExecutionContext ctx)
        {
        }

        protected override void OnRedirecting(ActivityRedirectingEventArgs e)
        {
            // Start from an empty link set so that a skipped (already Completed) or unmatched
            // instance follows no link.
            e.Links.Clear();
            ActivityInstance instance = e.CurrentInstance;
            if (instance.Status == ActivityInstanceStatus.Completed)
            {
                return;
            }

            // With no Condition the result stays true, so IfTrueLink is taken.
            bool result = true;
            if (Condition != null)
            {
                if (DiagnosticUtility.Runtime.ShouldTraceInformation)
                {
                    DiagnosticUtility.Runtime.TraceEvent(
                        System.Diagnostics.TraceEventType.Information,
                        Rs.TraceConditionEvaluating,
                        Condition.ToString());
                }
                // The expression is evaluated against the current instance; the tracing around it
                // logs the expression text and then the result.
                result = Condition.Invoke<bool>(instance);
                if (DiagnosticUtility.Runtime.ShouldTraceInformation)
                {
                    DiagnosticUtility.Runtime.TraceEvent(System.Diagnostics.TraceEventType.Information, Rs.TraceConditionEvaluated, result);
                }
            }
            // A null reference, or a reference whose Link is unresolved, counts as no match for
            // this outcome.
            LinkReference linkRef = result ? IfTrueLink : ElseLink;
            if (linkRef == null || linkRef.Link == null)
            {
                if (!MultipleCheck)
                {
                    instance.SetStatus(ActivityInstanceStatus.Completed);
                    return;
                }

                // If the activity did not match with any link, then we need to check if all its link configurations are time sensitive.
                // If all link configurations are time sensitive and have a time expression we set 
                // the NextRedirect property to the time from the expression so it can be redirected at the specified time.
                // Otherwise we should Skip the activity.
                bool shouldSkipRedirection = false;
                if (Condition is BusinessRuleExpression businessRuleExpression)
                {
                    // The flag starts true only for business-rule conditions and stays true only
                    // while every rule is a timer; once false, no later rule sets it back.
                    shouldSkipRedirection = true;

                    DateTime engineDateTime = e.WorkflowInstance.Engine.GetEngineTime();
                    foreach (BusinessRule rule in businessRuleExpression.BusinessRules)
                    {
                        if (rule.Expression is TimerExpression timer)
                        {
                            var ruleResult = timer.InvokeInterval(instance);
                            // A finite interval counts as a timer still to fire: a positive one
                            // sets NextRedirect to engine time plus the interval, and each later
                            // positive timer overwrites it. Example: timer rules returning 2 hours
                            // and then 30 minutes leave NextRedirect at engine time plus 30
                            // minutes.
                            if (ruleResult > TimeSpan.MinValue && ruleResult < TimeSpan.MaxValue)
                            {
                                if (ruleResult > TimeSpan.Zero)
                                {
                                    try
                                    {
                                        // DateTime addition throws ArgumentOutOfRangeException
                                        // when the sum passes DateTime.MaxValue; that case
                                        // redirects at MaxValue instead.
                                        var redirectAt = engineDateTime + ruleResult;
                                        e.NextRedirect = redirectAt;
                                    }
                                    catch (ArgumentOutOfRangeException ex)
                                    {
                                        e.NextRedirect = DateTime.MaxValue;
                                        if (DiagnosticUtility.Runtime.ShouldTraceError)
                                        {
                                            DiagnosticUtility.Runtime.TraceErrorData(ex);
                                        }
                                    }
                                }
                                continue;
                            }
                            else
                            {
                                // An interval of TimeSpan.MinValue keeps the flag as it was, while
                                // TimeSpan.MaxValue clears it, so the instance completes.
                                shouldSkipRedirection = shouldSkipRedirection && (ruleResult == TimeSpan.MinValue);
                                // If a rule is marked false we should not try to continue checking if timer or other is true
                                continue;
                            }
                        }

                        // If there is at least one rule that is not a DateTimer then we should not skip redirections.
                        shouldSkipRedirection = false;
                    }
                }
                // A skipped redirection stays Executed, so the instance is redirected again at
                // NextRedirect.
                if (shouldSkipRedirection)
                {
                    instance.SetStatus(ActivityInstanceStatus.Executed);
                }
                else
                {
                    // Completing with an empty link list ends this branch without following any
                    // link.
                    instance.SetStatus(ActivityInstanceStatus.Completed);
                }
                return;
            }

            // The chosen reference's ToId becomes the instance Value, then the instance completes
            // and the matching link is the only one added.
            instance.Value = linkRef.ToId;
            if (instance.Status != ActivityInstanceStatus.Completed)
            {
                instance.SetStatus(ActivityInstanceStatus.Completed);
            }
            e.Links.Add(linkRef.Link);
        }

        #endregion // Methods
    }
}
