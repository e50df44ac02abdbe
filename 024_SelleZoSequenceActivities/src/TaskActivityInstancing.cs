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
		MultipleInstancing = 1
	}
}
