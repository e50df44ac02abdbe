/*
 * Redirects a workflow to an activity chosen by name at run time. Execute evaluates the
 * TargetActivity expression against the current instance to get a name. It resolves that name in
 * the workflow, checks the activity implements IGotoTargetActivity, and stores its Guid Id in the
 * instance Value. OnRedirecting then replaces every outgoing link with a single link from this
 * activity to that stored Id.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

using System.Resources;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Design;


using SelleZo.Sequence;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Descriptors;
using SelleZo.Sequence.ComponentModel;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;
using SelleZo.Utility;
using SelleZo.Sequence.Expressions.Projection.ObjectModel;
using SelleZo.Sequence.Expressions.Projection.Dynamic;
using SelleZo.Sequence.Expressions.Built_in;
using SelleZo.Sequence.AdministrationManagement;
using SelleZo.Sequence.Execution;
using SelleZo.Sequence.ExecutionEngine;
using SelleZo.Sequence.Ofs;
using SelleZo.Sequence.DesignTime;
using SelleZo.Sequence.ComponentModel.EventDescriptors;

namespace SelleZo.Sequence.Activities
{
    [Serializable]
    [ActivityMetadata("{dbe4b568-d232-489c-a152-5e550d4526f1}")]
    [RsDisplayName("CmGotoActivityDisplayName")]
    [RsCategory("CmFlowActivitiesSection")]
    [RsDescription("CmGotoActivityDescription")]
    [ActivityImage("GotoActivity.png")]
    [ToolboxBitmap(typeof(GotoActivity), "Toolbox.Bitmaps.GotoActivity.png")]
    [TypeDescriptionProvider(typeof(DefaultActivityTypeDescriptionProvider<GotoActivity>))]
    [Designer("SelleZo.Sequence.Design.Web.UI.Activities.Goto.GotoActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(SelleZo.Sequence.ComponentModel.IWebWorkflowElementDesigner))]
    [ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
    public sealed class GotoActivity : Activity, IFlowActivity, ICompensationTargetActivity
    {
        /// <summary>
        /// The expression is required and must produce a string; it names the target activity
        /// rather than holding its Id.
        /// </summary>
        [RsDisplayName("CmGotoActivityTargetActivityDisplayName")]
        [RsCategory("CmActivityBehaviorCategory")]
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.MultilineWorkflowExpressionWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        [ExpressionValidation(IsRequired = true, Format = SqExpressionFormat.Object, ExpectedType = typeof(string), UseTypeConvert = false)]
        public SqExpression TargetActivity
        {
            get { return Get<SqExpression>("TargetActivity"); }
            set { Set("TargetActivity", value); }
        }

        /// <summary>
        /// Runs only from Created. It resolves the target and stores its Id in the instance Value,
        /// which OnRedirecting reads later.
        /// </summary>
        protected internal override void Execute(ActivityExecutionContext ctx)
        {
            ActivityInstance current = ctx.CurrentInstance;

            if (current.Status == ActivityInstanceStatus.Created)
            {
                try
                {
                    // Evaluated per instance, so the target can depend on runtime data; an
                    // expression yielding "Approve" resolves to the activity named Approve.
                    string targetActivityName = TargetActivity.Invoke<string>(current);

                    // Null and empty names both fail here, before any lookup.
                    if (string.IsNullOrEmpty(targetActivityName))
                        throw ThrowUtil.GotoActivityTargetValueCannotBeNull();

                    Activity targetActivity = Workflow.GetActivityByName(targetActivityName);
                    if (targetActivity == null)
                        throw ThrowUtil.ActivityDoesNotExist(targetActivityName);

                    // Checks the runtime type, so any activity type implementing the interface
                    // passes.
                    if (!typeof(IGotoTargetActivity).IsAssignableFrom(targetActivity.GetType()))
                        throw ThrowUtil.ActivityMustImplementInterface(targetActivity, typeof(IGotoTargetActivity));

                    // Set only after every check passes; on any throw, Value keeps its earlier
                    // content and the status stays Created.
                    current.Value = targetActivity.Id;

                    current.SetStatus(ActivityInstanceStatus.Executed);
                }
                finally
                {
                    // Marks the instance modified even when one of the checks above throws.
                    current.SetModified();
                }
            }
        }

        protected override void OnRedirecting(ActivityRedirectingEventArgs e)
        {
            // Ensure that only the specified branches are returned
            // for the target activity instance.
            e.Links.Clear();
            // If Execute never stored a target, Value is null and the cleared list leaves no
            // outgoing links at all.
            object currentActivityId = e.CurrentInstance.Value;
            if (currentActivityId != null)
            {
                Link link = new Link();
                link.SourceActivityId = this.Id;
                link.TargetActivityId = (Guid)currentActivityId;
                link.RedirectMode = WorkflowRedirectMode.All;
                e.Links.Add(link);
            }
             

        }
    }
}
