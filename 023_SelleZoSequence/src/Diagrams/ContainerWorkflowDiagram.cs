using System;

namespace SelleZo.Sequence.Diagrams
{
	/// <summary>
    /// Represents a container Workflow Diagram definition
    /// </summary>
	[Serializable]
	public sealed class ContainerWorkflowDiagram : WorkflowDiagram
	{
        /// <summary>
        /// Gets or sets the start event activity
        /// </summary>
		public ActivityReference StartEventActivity
        {
			get => Get<ActivityReference>("StartEventActivity");
			set => Set("StartEventActivity", value);
		}

        /// <summary>
        /// Gets or sets the end event activity
        /// </summary>
		public ActivityReference EndEventActivity
        {
			get => Get<ActivityReference>("EndEventActivity");
            set => Set("EndEventActivity", value);
		}

		/// <summary>
		/// Gets the diagram type.
		/// </summary>
		public override WorkflowDiagramType Type => WorkflowDiagramType.Container;

		/// <exclude/>
		protected override void Init()
		{
			// Only a diagram that has no Id yet gets its stored type set, so existing diagrams
			// keep their stored value.
			if (Get<Guid>(nameof(Id)) == Guid.Empty)
			{
				Set(nameof(Type), WorkflowDiagramType.Container);
			}

			// Runs after the type is stored, so base initialization sees the container type.
			base.Init();
		}
	}
}
