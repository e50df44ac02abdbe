/*
 * Declares an activity type with no members of its own, so its behaviour comes from the Activity
 * base class and its attributes. It is hidden from the toolbox, cannot be picked for import,
 * persists all execution state, and takes part in flow through IFlowActivity.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

using SelleZo.Sequence;
using SelleZo.Sequence.Descriptors;
using SelleZo.Sequence.ComponentModel;

using SelleZo.Sequence.Data;
using SelleZo.Utility;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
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
    /// <summary>
    /// Display name and image come from the resource key and image file named in these attributes.
    /// </summary>
    [Serializable]
    [ToolboxItem(false)]
    [ActivityMetadata("{7062485B-7AFB-4E7A-95D9-42CD05283ACD}")]
    [RsDisplayName("CmStartEventActivityDisplayName")]
    [ActivityImage("EndEvent.png")]
    [DeploymentActions(CanBeSelectedForImport = false)]
    [TypeDescriptionProvider(typeof(DefaultActivityTypeDescriptionProvider<EndContainerActivity>))]
    [ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
    public sealed class EndContainerActivity : Activity, IFlowActivity
    {
    }
}
