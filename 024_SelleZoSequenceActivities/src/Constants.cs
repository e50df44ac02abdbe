/*
 * Holds resource key names as compile-time constants, because attribute arguments must be
 * constants. Each value equals its field name, so renaming a resource entry means changing both.
 */
namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Resource keys (SelleZo.Sequence.Activities.Rs) named in attributes.
	/// </summary>
	internal static class Constants
	{
		internal const string CmFlowActivitiesSection = "CmFlowActivitiesSection";
		internal const string CmIfElseActivityMultipleCheck = "CmIfElseActivityMultipleCheck";
		internal const string CmJoinAndActivityDisplayName = "CmJoinAndActivityDisplayName";
		internal const string CmJoinAndActivityDescription = "CmJoinAndActivityDescription";
		internal const string CmSplitOrActivityDisplayName = "CmSplitOrActivityDisplayName";
		internal const string CmSplitOrActivityDescription = "CmSplitOrActivityDescription";
	}
}
