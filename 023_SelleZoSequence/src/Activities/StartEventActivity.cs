/*
 * Memberless start-event flow activity, hidden from the toolbox and from import selection,
 * described by its diagram, display and persistence attributes and by the start-event and flow
 * interfaces it implements.
 */
using SelleZo.Sequence.ComponentModel;
using System;
using System.ComponentModel;

namespace SelleZo.Sequence.Activities
{
  [Serializable]
  [WorkflowDiagramElement(6150029, 48, 48, "activity_CircleNoBorder", false)]
  [ToolboxItem(false)]
  [RsDisplayName("CmStartEventActivityDisplayName")]
  [ActivityMetadata("{9E5CEE45-8B08-4f48-A766-B7DF2EC844B4}")]
  [DeploymentActions(CanBeSelectedForImport = false)]
  [TypeDescriptionProvider(typeof (DefaultActivityTypeDescriptionProvider<StartEventActivity>))]
  [ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All) ]
  public sealed class StartEventActivity : Activity, IStartEventActivity, IFlowActivity
  {
  }
}
