using System;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// What deleting (or rolling back) a sub-workflow activity instance does with the sub-workflow
	/// instance it started: nothing, delete it too, or refuse.
	/// </summary>
	[Serializable]
	public enum SubWorkflowActivityInstanceDeleteAction
	{
		None,
		Cascade,
		Restrict,
	}
}
