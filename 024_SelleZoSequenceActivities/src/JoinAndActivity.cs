/*
 * Implements an AND join: each arriving token is stored as a row for the gateway instance, and the
 * instance moves on only when it holds one row per source activity. Pairing a new token with an
 * existing instance happens beforehand in GatewayActivity.OnExecuting; Execute only records the
 * token and sets the status.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Activities
{
    [Serializable]
    [ActivityMetadata("{E3A09510-CE81-40bc-BADE-837AA7372EBB}", "And")]
    [RsDisplayName(Constants.CmJoinAndActivityDisplayName)]
    [RsCategory(Constants.CmFlowActivitiesSection)]
    [RsDescription(Constants.CmJoinAndActivityDescription)]
    [TypeDescriptionProvider(typeof(ActivityTypeDescriptionProvider<JoinAndActivity>))]
    [ToolboxBitmap(typeof(JoinAndActivity), "Toolbox.Bitmaps.JoinAndActivity.bmp")]
    [WorkflowDiagramElement(0xFFFFFF, 60, 60, 
        "activity_Rhombus", false, 
        ImageHorizontalAlignment.Center, ImageVerticalAlignment.Middle,
        0, 0, 20, 20, "SelleZo_Sequence_Activities_JoinAndActivity_Overlay")]
    [ActivityImage("SubProcessActivity.png")]
    [Designer("SelleZo.Sequence.Design.Web.UI.Activities.JoinAnd.JoinActivityDesigner, " +
                "SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
        typeof(IWebWorkflowElementDesigner))]
    [Designer("SelleZo.Sequence.Design.Web.UI.Activities.JoinAnd.JoinActivityWebRootDesigner, " +
                "SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
        typeof(IWebRootDesigner))]
    public sealed class JoinAndActivity : GatewayActivity
    {
        #region Methods

        protected override void Execute(ActivityExecutionContext ctx)
        {
            // Set the DataKeyValue so that the next time this activity is executed it will pickup it's data.
            if (ctx.CurrentInstance.Status == ActivityInstanceStatus.Created)
            {
                ctx.CurrentInstance.DataKeyValue = new DataKey(
                    new DataKeyMember("fldIActId", ctx.CurrentInstance.Id));
            }

            // Tokens are recorded only while the instance is Created or Pending; a later call in
            // another status adds no row.
            if (ctx.CurrentInstance.Status == ActivityInstanceStatus.Created || ctx.CurrentInstance.Status ==  ActivityInstanceStatus.Pending)
            {
                // The token's link is the one from the source activity into this join; when none
                // exists, no row is written.
                var outgoingLink = ctx.SourceInstance.Activity.TargetLinks.Where(link => link.TargetActivity == this).FirstOrDefault();
                if (outgoingLink != null)
                {
                    UpdateDataSource(ctx, outgoingLink.Id);
                }
            }

            var activityView = (DataBoundActivityView)ctx.CurrentInstance.GetView();
            // Rows in the view are compared with SourceActivities.Count after the insert step.
            // Example: with three source activities, two stored tokens leave the instance Pending
            // and the third makes it Executed. A null Data also keeps it Pending.
            if (activityView.Data != null && activityView.Data.Count == SourceActivities.Count)
            {
                ctx.CurrentInstance.SetStatus(ActivityInstanceStatus.Executed);
            }
            else
            {
                ctx.CurrentInstance.SetStatus(ActivityInstanceStatus.Pending);
            }
        }

        #endregion // Methods
    }
}
