using System;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Which sub-workflow instances users see in their instance lists. Hidden (0) and Visible (1)
	/// are the values the older ShowInTree flag maps to.
	/// </summary>
	[Serializable]
	public enum SubWorkflowActivityHierarchyVisibility : byte
	{
		[RsDescription("CmSubWorkflowActivityHierarchyVisibilityHidden")]
		Hidden = 0,

		[RsDescription("CmSubWorkflowActivityHierarchyVisibilityVisible")]
		Visible = 1,

		[RsDescription("CmSubWorkflowActivityHierarchyVisibilityRootHidden")]
		RootHidden = 2,
	}
}
