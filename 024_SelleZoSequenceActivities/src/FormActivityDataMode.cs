using System;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Which record of the form activity's table a submission writes: the activity instance's own
	/// record, or a new record for each submission (then keyed by fldAIId as well).
	/// Byte-backed and serializable, so the stored numeric values must not change.
	/// </summary>
	[Serializable]
	public enum FormActivityDataMode : byte
	{
		[RsDescription("CmFormActivityDataModeUseExistingRecord")]
		UseExistingRecord = 0,

		[RsDescription("CmFormActivityDataModeCreateNewRecord")]
		CreateNewRecord = 1,
	}
}
