/*
 * Flow activity that ends a flow by marking the current activity instance Completed when it
 * executes; its diagram, toolbox, display and persistence metadata come from attributes.
 */
using SelleZo.Sequence.ComponentModel;
using System;
using System.ComponentModel;
using System.Drawing;

namespace SelleZo.Sequence.Activities
{
  [Serializable]
  [RsCategory("CmFlowActivitiesSection")]
  [WorkflowDiagramElement(15357505, 48, 48, "activity_CircleNoBorder", "SelleZo_Sequence_Activities_EndEventActivity_Overlay", false)]
  [ActivityMetadata("{BA57F332-C038-49bd-A678-B071BD268206}")]
  [RsDisplayName("CmEndEventActivityDisplayName")]
  [DeploymentActions(CanBeSelectedForImport = false)]
  [RsDescription("CmEndEventActivityDescription")]
  [ToolboxBitmap(typeof (EndEventActivity), "Toolbox.Bitmaps.EndEventActivity.png")]
  [TypeDescriptionProvider(typeof (DefaultActivityTypeDescriptionProvider<EndEventActivity>))]
  [ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All) ]
  public sealed class EndEventActivity : Activity, IFlowActivity
  {
    /// <summary>
    /// An instance that is already Completed is left untouched, so running Execute again does not
    /// set the status again.
    /// </summary>
    protected internal override void Execute(ActivityExecutionContext ctx)
    {
      if (ctx.CurrentInstance.Status == ActivityInstanceStatus.Completed)
        return;
      ctx.CurrentInstance.SetStatus(ActivityInstanceStatus.Completed);
    }
  }
}
