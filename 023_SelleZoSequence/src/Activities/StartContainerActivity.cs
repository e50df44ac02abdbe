/*
 * Start marker of a container flow, hidden from the toolbox and from import selection. It has no
 * members of its own, so its behavior comes from its attributes and from the flow and goto-target
 * interfaces it implements.
 */
using SelleZo.Sequence.ComponentModel;
using System;
using System.ComponentModel;

namespace SelleZo.Sequence.Activities
{
    [Serializable]
    [ActivityMetadata("{9874DC69-0B26-46EC-B8E6-C27EF6EDC6FE}")]
    [RsDisplayName("CmStartEventActivityDisplayName")]
    [ActivityImage("StartContainerActivity.png")]
    [ToolboxItem(false)]
    [DeploymentActions(CanBeSelectedForImport = false)]
    [TypeDescriptionProvider(typeof(DefaultActivityTypeDescriptionProvider<StartContainerActivity>))]
    [ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All) ]
    public sealed class StartContainerActivity : Activity, IFlowActivity, IGotoTargetActivity
    {
    }
}
