/*
 * Implements an inclusive split: the first execution of an instance stores its data key and a
 * token row, and redirection follows every link whose condition holds. Conditions with no
 * expression always qualify, and with no conditions at all every target link is followed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Activities
{
    [Serializable]
    [ActivityMetadata("{A244C735-97DC-43C6-A870-51B9AF8D1FAE}", "Split")]
    [RsDisplayName(Constants.CmSplitOrActivityDisplayName)]
    [RsCategory(Constants.CmFlowActivitiesSection)]
    [RsDescription(Constants.CmSplitOrActivityDescription)]
    [ToolboxBitmap(typeof(SplitOrActivity), "Toolbox.Bitmaps.SplitOrActivity.bmp")]
    [WorkflowDiagramElement(0xFFFFFF, 60, 60,
        "activity_Rhombus", false,
        ImageHorizontalAlignment.Center, ImageVerticalAlignment.Middle,
        0, 0, 20, 20, "SelleZo_Sequence_Activities_SplitOrActivity_Overlay")]
    [ActivityImage("InclusiveGatewayActivity.png")]
    [Designer("SelleZo.Sequence.Design.Web.UI.Activities.SplitOr.SplitOrActivityDesigner, " +
                "SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner))]
    public sealed class SplitOrActivity : SplitActivity
    {
        #region Methods

        protected override void Execute(ActivityExecutionContext ctx)
        {
            // Set the DataKeyValue so that the next time this activity is executed it will pickup it's data.
            if (ctx.CurrentInstance.Status == ActivityInstanceStatus.Created)
            {
                ctx.CurrentInstance.DataKeyValue = new DataKey(
                    new DataKeyMember("fldIActId", ctx.CurrentInstance.Id));

                // Unlike the AND join, the token row is written only on the first execution, while
                // the instance is Created.
                var outgoingLink = ctx.SourceInstance.Activity.TargetLinks.Where(link => link.TargetActivity == this).FirstOrDefault();
                if (outgoingLink != null)
                {
                    UpdateDataSource(ctx, outgoingLink.Id);
                }
            }
        }
        
        protected override void OnRedirecting(ActivityRedirectingEventArgs e)
        {
            // Links proposed before this point are discarded; only the links chosen below are
            // followed.
            e.Links.Clear();
            IEnumerable<Link> linkList = null;
            if (this.Conditions != null && this.Conditions.Count > 0)
            {
                // By operator precedence a condition qualifies when its non-empty expression
                // evaluates true for the workflow and current instance, or when its expression is
                // null or SqExpression.Empty. Example: c1 true, c2 empty and c3 false give the
                // links of c1 and c2.
                linkList = this.Conditions
                                .Where(condition =>
                                    condition.Expression != null && condition.Expression != SqExpression.Empty 
                                    && condition.Expression.Invoke<bool>(new object[] { e.WorkflowInstance, e.CurrentInstance }) ||
                                    condition.Expression == null || condition.Expression == SqExpression.Empty)
                                .Select(condition => condition.LinkRef.Link);
            }
            else
            {
                // With no conditions, every target link is followed.
                linkList = this.TargetLinks;
            }
            // The query is lazy, so the expressions are evaluated here, during this enumeration,
            // in condition order.
            foreach (Link link in linkList)
            {
                e.Links.Add(link);
            }

            // If no link qualifies, the instance waits (stays Executed, so it is redirected again)
            // instead of completing.
            if (e.Links.Count > 0)
            {
                e.CurrentInstance.SetStatus(ActivityInstanceStatus.Completed);
            }
            else
            {
                e.CurrentInstance.SetStatus(ActivityInstanceStatus.Executed);
            }
        }

        #endregion // Methods
    }
}
