namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Sub-status of a sub-workflow activity instance: whether the results of its sub-workflow have
	/// come back (Complete) or are still awaited (Incomplete).
	/// </summary>
	internal enum SubstatusCompletionState : byte
	{
		Complete = 0,
		Incomplete = 1,
	}
}
