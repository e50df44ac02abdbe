/*
 * Runs another workflow as a child of the current activity instance and copies mapped data into
 * and out of it. On first execution it evaluates input mappings into child workflow variables,
 * starts the child, stores the child's Id as the instance value and pushes activity-field inputs
 * into the child's activity instances. A child that already completed has its outputs copied back
 * at once; otherwise a blocking activity stays Pending until a later Execute call brings the child
 * as input data. IsBlocking and IsOneWay exclude each other, and deleting or rolling back the
 * instance can delete or roll back the child.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SelleZo.Sequence.ComponentModel;
using System.Drawing;
using SelleZo.Sequence.Activities.Utility;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.Tokens;
using System.Security.Principal;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.Activities
{
    [Serializable]
    [ActivityMetadata("{6b62eac1-3519-4dcb-aad0-d1a5d36230df}", "Subflow")]
    [RsDisplayName("CmSubWorkflowActivityDisplayName")]
    [Designer("SelleZo.Sequence.Design.Web.UI.Activities.SubWorkflow.SubWorkflowActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner))]
    [RsCategory("CmServerSideSection"), ActivityImage("Subflow.png"), RsDescription("CmSubWorkflowActivityDescription")]
    [TypeDescriptionProvider(typeof(ActivityTypeDescriptionProvider<SubWorkflowActivity>))]
    [DebuggingTypeDescriptionProvider("SelleZo.Sequence.Diagnostics.ComponentModel.SubWorkflowActivityDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [ValidationProvider(typeof(SubWorkflowValidationProvider))]
    [ToolboxBitmap(typeof(SubWorkflowActivity), "Toolbox.Bitmaps.SubWorkflowActivity.bmp")]
    [ComponentController("SelleZo.Sequence.Client.Controllers.SubWorkflowControllerFactoryBuilder", "SelleZo.Sequence.Client.Controllers.IControllerFactoryBuilder")]
    public sealed class SubWorkflowActivity : OperationalActivity, IBlockingActivity
    {
        public SubWorkflowActivity() { }
        
        [Browsable(false)]
        [IgnoreValidation]
        public override SelleZo.Sequence.Data.DbDataSourceDefinition DataSource
        {
            get
            {
                // Always null, matching CreateDataSource, so this activity carries no database
                // command.
                return null;
            }
        }
        
        [Browsable(false)]
        public WorkflowReference SubWorkflowRef
        {
            get
            {
                // Stored under the key "SubWorkflow"; StartSubWorkflow throws when the referenced
                // workflow resolves to null.
                return this.Get<WorkflowReference>("SubWorkflow");
            }
            set
            {
                this.Set<WorkflowReference>("SubWorkflow", value);
            }
        }

        [BasicUIBrowsable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.SubWorkflowActivityMainToSubWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        [RsDisplayName("CmSubWorkflowActivityMainWorkflowToSubWorkflow")]
        public SubWorkflowActivityArgumentCollection MainWorkflowToSubWorkflow
        {
            get
            {
                return this.GetOrCreate<SubWorkflowActivityArgumentCollection>("MainWorkflowToSubWorkflow");
            }
        }

        [BasicUIBrowsable(true)]
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.SubWorkflowActivitySubToMainWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        [RsDisplayName("CmSubWorkflowActivitySubWorkflowToMainWorkflow")]
        public SubWorkflowActivityArgumentCollection SubWorkflowToMainWorkflow
        {
            get
            {
                return this.GetOrCreate<SubWorkflowActivityArgumentCollection>("SubWorkflowToMainWorkflow");
            }
        }

        [Browsable(false)]
        public bool ShowInTree
        {
            get
            {
                return this.Get<bool>("ShowInTree");
            }
            set
            {
                // Also writes UIVisible with the same value; the getter reads only ShowInTree, and
                // HierarchyVisibility falls back to it when unset.
                this.Set<bool>("ShowInTree", value);
                this.Set<bool>("UIVisible", value);
            }
        }

        [BasicUIBrowsable(true)]
        [RsCategory("CmActivityUICategory")]
        [RsDisplayName("CmSubWorkflowActivityHierarchyVisibility")]
        public SubWorkflowActivityHierarchyVisibility HierarchyVisibility
        {
            get
            {
                // With no stored value, the default follows ShowInTree: true gives Visible, false
                // gives Hidden.
                return this.Get("HierarchyVisibility", ShowInTree ? SubWorkflowActivityHierarchyVisibility.Visible : SubWorkflowActivityHierarchyVisibility.Hidden);
            }
            set
            {
                this.Set("HierarchyVisibility", value);
            }
        }

        [BasicUIBrowsable(true)]
        [RsCategory("CmActivityBehaviorCategory")]
        [RsDisplayName("CmSubWorkflowActivityIsBlocking")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool IsBlocking
        {
            get
            {
                return this.Get<bool>("IsBlocking");
            }
            set
            {
                // The new value is stored first, so clearing IsOneWay below passes that setter's
                // check, which only rejects setting true while blocking.
                this.Set<bool>("IsBlocking", value);

                if (value && this.IsOneWay)
                {
                    this.IsOneWay = false;
                }
            }
        }

        [RsCategory("CmActivityBehaviorCategory")]
        [RsDisplayName("CmSubWorkflowActivityIsOneWay")]
        public bool IsOneWay
        {
            get
            {
                return this.Get<bool>("IsOneWay");
            }
            set
            {
                // Unlike IsBlocking, this setter does not clear the other flag: setting true while
                // IsBlocking is true throws, so callers must clear IsBlocking first.
                if (value && this.IsBlocking)
                {
                    throw ThrowUtil.SubflowActivityCantSetIsOneWayWhenBlocking(this);
                }

                this.Set<bool>("IsOneWay", value);
            }
        }

        [Browsable(false)]
        [WorkflowElementMember("SubWorkflowInstanceDeleteExtension")]
        public SubWorkflowActivityInstanceDeleteBehavior DeleteBehavior
        {
            get 
            {
                // Stored under the same key the WorkflowElementMember attribute names.
                return this.GetOrCreate<SubWorkflowActivityInstanceDeleteBehavior>("SubWorkflowInstanceDeleteExtension");
            }
        }

        [RsCategory("CmActivityBehaviorCategory")]
        [RsDisplayName("CmSubWorkflowActivityRunAsUserId")]
        public SqExpression RunAsUserId
        {
            get
            {
                return this.Get<SqExpression>("RunAsUserId");
            }
            set
            {
                this.Set<SqExpression>("RunAsUserId", value);
            }
        }

        public override ActivityView GetView()
        {
            return new SubWorkflowActivityView(this);
        }

        protected override DbDataSourceDefinition CreateDataSource()
        {
            return null;
        }

        protected override void Execute(ActivityExecutionContext ctx)
        {
            try
            {
                // A new (Created) instance starts the child; any later call is the resume after the
                // child finished, with the child passed as input data.
                if (ctx.CurrentInstance.Status == ActivityInstanceStatus.Created)
                {
                    // Impersonate returns null when no user applies, and a using statement on null
                    // skips disposal, so the child then starts under the current security context.
                    using (Impersonate(ctx))
                    {
                        this.StartSubWorkflow(ctx);
                    }
                }
                else
                {
                    // The resume path expects the child workflow instance in ctx.InputData; a null
                    // input copies no outputs.
                    this.OnSubWorkflowCompleted(ctx);
                }
            }
            catch
            {
                // Any failure on either path marks the instance modified and rethrows the same
                // exception.
                ctx.CurrentInstance.SetModified();
                throw;
            }
        }

        protected override void OnInstanceDeleting(ActivityInstanceDeletingEventArgs e)
        {
            base.OnInstanceDeleting(e);
            // The base handling runs before the sub-workflow delete helper.
            SubWorkflowActivityInstanceDeleteHelper.OnDeleting(this, e);
        }

        protected override void DeleteInstance(ActivityInstance activityInstance)
        {
            // A null item or one of another type leaves the child untouched, and only the base
            // deletion runs.
            var info = activityInstance.Items["__DeleteContext"] as WorkflowInstanceDeleteContext;

            if (info != null && !info.WithRollback)
            {
                // Without rollback the child instance is deleted before this instance's own
                // deletion.
                info.WorkflowInstance.Delete();
            }

            base.DeleteInstance(activityInstance);
        }

        protected override void RollbackInstance(ActivityInstance activityInstance)
        {
            var info = activityInstance.Items["__DeleteContext"] as WorkflowInstanceDeleteContext;

            if (info != null && info.WithRollback)
            {
                // With rollback requested, the child is rolled back instead, passing on the force
                // flag, before the base rollback.
                var rollbackInfo = new WorkflowInstanceRollbackParameters();
                rollbackInfo.ForceRollback = info.ForceRollback;

                info.WorkflowInstance.Rollback(rollbackInfo);
            }

            base.RollbackInstance(activityInstance);
        }

        private IDisposable Impersonate(ActivityExecutionContext ctx)
        {
            IDisposable ctxDispose = null;

            // No impersonation for a null or empty expression, or for an expression that evaluates
            // to user Id 0; in each case null is returned.
            if (this.RunAsUserId != null && this.RunAsUserId != SqExpression.Empty)
            {
                // The expression is evaluated against the parent workflow instance and the current
                // activity instance and must yield an int.
                var userId = this.RunAsUserId.Invoke<int>(ctx.CurrentInstance.WorkflowInstance, ctx.CurrentInstance);

                if (userId != 0)
                {
                    var authToken = new UserAuthenticationToken(userId);
                    var userIdentity = ctx.GetService<IAuthenticationService>().Authenticate(authToken);
                    // The identity comes from the authentication service for that user Id; the
                    // returned context is disposed by the using block in Execute once
                    // StartSubWorkflow returns or throws.
                    ctxDispose = SecurityManager.CreateContext(userIdentity);
                }
            }

            return ctxDispose;
        }

        private void StartSubWorkflow(ActivityExecutionContext ctx)
        {
            var wfexec = ctx.WorkflowInstance.Engine.GetServiceWithCheck<IWorkflowExecutionService>();
            // Stays null unless some input maps to a workflow variable, so the child is started
            // with a null variable set in that case.
            Dictionary<string, object> wfVariables = null;

            foreach (var inputMap in this.MainWorkflowToSubWorkflow)
            {
                var wfVariableField = inputMap.TargetField as WorkflowVariableDataFieldReference;

                if (wfVariableField != null)
                {
                    if (wfVariables == null)
                    {
                        // Names compare case-insensitively, so mappings to "Total" and "total" hit
                        // one entry and the later mapping's value wins.
                        wfVariables = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
                    }

                    // Each source is evaluated against the parent activity instance before the
                    // child exists.
                    wfVariables[wfVariableField.VariableName] = inputMap.SourceValue.Invoke(ctx.CurrentInstance);
                }
            }

            // Input expressions have already run when a missing target workflow throws here,
            // before anything is started.
            var w = this.SubWorkflowRef.Workflow;

            if (w == null)
            {
                throw ThrowUtil.SubWorkflowDoesNotExist(this.SubWorkflowRef);
            }

            var sw = wfexec.StartSubWorkflow(w, ctx.CurrentInstance, wfVariables);
            ctx.CurrentInstance.Value = sw.Id;

            // Activity-field inputs and the redirect are handled only when the child has more than
            // one activity instance; with exactly one, both are skipped.
            if (sw.ActivityInstances.Count > 1)
            {
                var activityMaps = new Dictionary<ActivityInstance, IDictionary<string, SqExpression>>();

                foreach (var inputMap in this.MainWorkflowToSubWorkflow)
                {
                    var activityField = inputMap.TargetField as ActivityInstanceDataFieldReference;

                    if (activityField != null)
                    {
                        ActivityInstance ai;
                        string dataFieldName;
                        // The target is resolved within the new child instance sw, not the parent.
                        activityField.Invoke(out ai, out dataFieldName, sw);

                        if (ai != null)
                        {
                            var oa = ai.Activity as OperationalActivity;

                            // A target activity must provide the target execution extension, or
                            // the start fails with a not-supported error after the child was
                            // already started.
                            if (oa.Extensions.Find<ISubWorkflowActivityTargetExecutionExtension>() != null)
                            {
                                if (!activityMaps.ContainsKey(ai))
                                {
                                    activityMaps.Add(ai, new Dictionary<string, SqExpression>());
                                }

                                // Inputs are grouped per target instance and keyed by the target
                                // field expression, so two mappings to the same field keep only
                                // the later source.
                                activityMaps[ai][inputMap.TargetField.Expression] = inputMap.SourceValue;
                            }
                            else
                            {
                                throw ThrowUtil.SubflowActivityTargetActivityTypeNotSupported(oa);
                            }
                        }
                        else if (ai == null && DiagnosticUtility.Runtime.ShouldTraceWarning)
                        {
                            // An unresolved target is skipped; a warning is traced only when
                            // warning tracing is enabled.
                            DiagnosticUtility.Runtime.TraceEvent(System.Diagnostics.TraceEventType.Warning, "The target activity instance is not found.");
                        }
                    }
                }

                foreach (var item in activityMaps)
                {
                    var targetInstance = item.Key;
                    var executionExtension = ((OperationalActivity)targetInstance.Activity).Extensions.Find<ISubWorkflowActivityTargetExecutionExtension>();

                    // Each group is applied in its own AssignContext built from the target
                    // instance and the parent instance, disposed right after the extension runs;
                    // the output path passes the child instead, with false flags.
                    using (var input = new AssignContext(RuntimeExpression.Create(targetInstance), RuntimeExpression.Create(ctx.CurrentInstance), new object[] { targetInstance, true, true }))
                    {
                        executionExtension.Execute(input, item.Value);
                    }
                }

                // After the inputs are assigned the child is redirected, unless it already
                // completed or was aborted.
                if (sw.Status != WorkflowInstanceStatus.Completed && sw.Status != WorkflowInstanceStatus.Aborted)
                {
                    sw.Redirect();
                }
            }

            // Complete is the default; only a child still running for a non-one-way activity is
            // marked Incomplete.
            byte substatus = (byte)SubstatusCompletionState.Complete;

            // Example: a completed child with IsOneWay false gives outputs copied now, Executed
            // and Complete; an aborted child gives Executed without outputs.
            if (sw.Status == WorkflowInstanceStatus.Completed)
            {
                if (!this.IsOneWay)
                {
                    this.OnSubWorkflowCompleted(ctx.CurrentInstance, sw);
                }

                ctx.CurrentInstance.SetStatus(ActivityInstanceStatus.Executed);
            }
            else if (sw.Status == WorkflowInstanceStatus.Aborted)
            {
                ctx.CurrentInstance.SetStatus(ActivityInstanceStatus.Executed);
            }
            else
            {
                if (!this.IsOneWay)
                {
                    substatus = (byte)SubstatusCompletionState.Incomplete;
                }

                // Example: a running child with IsBlocking true gives Pending and Incomplete,
                // waiting for the resume call; with IsOneWay true it gives Executed and Complete;
                // with neither flag, Executed and Incomplete. Outputs are not copied on this
                // branch.
                var cs = this.IsBlocking ? ActivityInstanceStatus.Pending : ActivityInstanceStatus.Executed;
                ctx.CurrentInstance.SetStatus(cs);
            }

            ctx.CurrentInstance.SubStatus = substatus;
        }

        private void OnSubWorkflowCompleted(ActivityExecutionContext ctx)
        {
            // Outputs come from the child passed as input data, and the substatus becomes Complete
            // whatever the flags.
            this.OnSubWorkflowCompleted(ctx.CurrentInstance, (WorkflowInstance)ctx.InputData);
            ctx.CurrentInstance.SubStatus = (byte)SubstatusCompletionState.Complete;

            // Only a blocking instance was left Pending, so only it is moved to Executed here.
            if (this.IsBlocking)
            {
                ctx.CurrentInstance.SetStatus(ActivityInstanceStatus.Executed);
            }
        }

        private void OnSubWorkflowCompleted(ActivityInstance instance, WorkflowInstance subworkflowInstance)
        {
            // A null child copies nothing and leaves the variables and activity instances
            // untouched.
            if (subworkflowInstance == null)
                return;

            foreach (var outputMap in this.SubWorkflowToMainWorkflow)
            {
                var wfVariableField = outputMap.TargetField as WorkflowVariableDataFieldReference;

                if (wfVariableField != null)
                {
                    // Variable outputs are evaluated against the child instance and written
                    // straight into the parent workflow's variables, one at a time in mapping
                    // order.
                    instance.WorkflowInstance.Variables[wfVariableField.VariableName] = outputMap.SourceValue.Invoke(subworkflowInstance);
                }
            }

            var activityMaps = new Dictionary<ActivityInstance, IDictionary<string, SqExpression>>();

            foreach (var outputMap in this.SubWorkflowToMainWorkflow)
            {
                var activityField = outputMap.TargetField as ActivityInstanceDataFieldReference;

                if (activityField != null)
                {
                    ActivityInstance ai;
                    string dataFieldName;
                    // Unlike the input path, targets resolve within the parent workflow instance.
                    activityField.Invoke(out ai, out dataFieldName, instance);

                    // An unresolved target is skipped without any trace here.
                    if (ai != null)
                    {
                        var oa = ai.Activity as OperationalActivity;

                        // The same extension rule applies: a target without it throws a
                        // not-supported error, after the variable outputs have already been
                        // written.
                        if (oa.Extensions.Find<ISubWorkflowActivityTargetExecutionExtension>() != null)
                        {
                            if (!activityMaps.ContainsKey(ai))
                            {
                                activityMaps.Add(ai, new Dictionary<string, SqExpression>());
                            }

                            activityMaps[ai][outputMap.TargetField.Expression] = outputMap.SourceValue;
                        }
                        else
                        {
                            throw ThrowUtil.SubflowActivityTargetActivityTypeNotSupported(oa);
                        }
                    }
                }
            }

            foreach (var item in activityMaps)
            {
                var targetInstance = item.Key;
                var executionExtension = ((OperationalActivity)targetInstance.Activity).Extensions.Find<ISubWorkflowActivityTargetExecutionExtension>();

                // The AssignContext pairs the parent-side target with the child instance as the
                // source side.
                using (var output = new AssignContext(RuntimeExpression.Create(targetInstance), RuntimeExpression.Create(subworkflowInstance), new object[] { targetInstance, false, false }))
                {
                    executionExtension.Execute(output, item.Value);
                }
            }
        }
    }
}
