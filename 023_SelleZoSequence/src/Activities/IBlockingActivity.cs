namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Represents blocking activity.
	/// </summary>
	public interface IBlockingActivity
	{
		/// <summary>
		/// Indicates whether process is blocked until activity is completed.
		/// </summary>
		bool IsBlocking { get; set; }
	}
}
