using System;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Whether a task activity keeps one instance for all recipients or splits into one instance
	/// per recipient. Byte-backed and serializable, so the stored numeric values must not change.
	/// </summary>
	[Serializable]
	public enum TaskActivityInstancing : byte
	{
		[RsDescription("CmTaskActivityInstancingSingleInstancing")]
		SingleInstancing = 0,

		[RsDescription("CmTaskActivityInstancingMultipleInstancing")]
		MultipleInstancing = 1,
		// The studio's task form pages (002): one instance shared by the recipients, or one for each.
		SharedInstance = SingleInstancing,
		Instancing = MultipleInstancing,
	}
}
