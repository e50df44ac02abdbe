#pragma warning disable 1591

namespace SelleZo.Sequence.Activities
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Linq;

    using SelleZo.Diagnostics;
    using SelleZo.Sequence.Activities.Targetables;
    using SelleZo.Sequence.Activities.Utility;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Diagnostics;
    using SelleZo.Sequence.Events;

    /// <summary>
    /// Represents Switch activity. Switch activity will activate exactly one
    /// outgoing sequence flow, or it will propagate to the default sequence flow if
    /// all other outgoing sequence flows can not be activated.
    /// Normal, ControlFlow instances that connect a Switch to one of its condition
    /// activities specifies a Boolean expression that determines if the condition
    /// activity will be activated.
    /// You can also specify a default condition that will be activated only when
    /// all other conditions could not be activated.
    /// </summary>
    [Serializable]
    [ActivityMetadata("{D4A04280-13C1-4893-8ACE-9800C60EB86B}")]
    [RsDisplayName("CmSwitchActivityDisplayName")]
    [Designer("SelleZo.Sequence.Design.Web.UI.Activities.Switch.SwitchActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
              typeof(IWebWorkflowElementDesigner))]
    [RsCategory("CmFlowActivitiesSection")]
    [RsDescription("CmSwitchActivityDescription")]
    [ToolboxBitmap(typeof(SwitchActivity), "Toolbox.Bitmaps.SwitchActivity.bmp")]
    [ActivityImage("ExclusiveGatewayActivity.png")]
    [WorkflowDiagramElement(0xFFFFFF, 60, 60,
        "activity_Rhombus", false,
        ImageHorizontalAlignment.Center, ImageVerticalAlignment.Middle,
        0, 0, 20, 20, "SelleZo_Sequence_Activities_SwitchActivity_Overlay")]
    public sealed class SwitchActivity : SplitActivity
    {
        /// <summary>
        /// Executes the activity in the specified execution context.
        /// </summary>
        /// <param name="ctx">The workflow execution context.</param>
        protected override void Execute(ActivityExecutionContext ctx)
        {
            // Only the first pass through a new (Created) instance records its data key and
            // incoming link; later calls do nothing.
            if (ctx.CurrentInstance.Status == ActivityInstanceStatus.Created)
            {
                ctx.CurrentInstance.DataKeyValue = new DataKey(new DataKeyMember("fldIActId", ctx.CurrentInstance.Id));

                // The link from the source activity that points at this switch is the one the case
                // came in on; if none points here, no link id is recorded.
                Link selectedLink = ctx.SourceInstance.Activity.TargetLinks.FirstOrDefault(link => link.TargetActivity == this);
                if (selectedLink != null)
                {
                    UpdateDataSource(ctx, selectedLink.Id);
                }
            }
        }

        /// <summary>
        /// Implementation for the <see cref="Redirecting"/> event.
        /// </summary>
        /// <param name="e">The data associated with the event.</param>
        protected override void OnRedirecting(ActivityRedirectingEventArgs e)
        {
            // Any links the engine proposed are dropped so that at most one outgoing link is ever
            // followed.
            e.Links.Clear();

            SplitActivityCondition selected = null;

            try
            {
                // Every condition must resolve to a real link before any expression runs, so a
                // dangling reference fails the whole redirect instead of being skipped.
                foreach (var condition in Conditions)
                {
                    if (condition.LinkRef.Link == null)
                    {
                        throw ThrowUtil.LinkDoesNotExist(condition.LinkRef.ToId);
                    }
                }

                // Conditions are tried in ascending link Order and the first true one wins, so
                // with orders 1, 2 and 3 all true, order 1 is taken.
                selected = Conditions.OrderBy(con => con.LinkRef.Link.Order).FirstOrDefault(con => con.Expression.Invoke<bool>(e.CurrentInstance));
            }
            finally
            {
                // This runs even when a link check or an expression throws; then nothing is
                // selected and the instance falls back to Executed.
                if (selected != null)
                {
                    e.Links.Add(selected.LinkRef.Link);

                    e.CurrentInstance.SetStatus(ActivityInstanceStatus.Completed);
                }
                else
                {
                    // With no condition true and no link added, the instance stays Executed (and is
                    // redirected again), so the case waits here instead of completing.
                    e.CurrentInstance.SetStatus(ActivityInstanceStatus.Executed);
                }
            }
        }
    }
}
