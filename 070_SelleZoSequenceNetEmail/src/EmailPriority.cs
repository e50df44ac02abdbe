namespace SelleZo.Sequence.Net.Email
{
	/// <summary>
	///	Represents the email priorities.
	/// </summary>
	public enum EmailPriority : byte
	{
		/// <summary>
		/// Values are not contiguous; keep them as they are, since stored priorities depend on
		/// these numbers.
		/// </summary>
		Normal = 0,
		High = 2
	}
}
