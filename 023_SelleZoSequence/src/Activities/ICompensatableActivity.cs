namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Represents an activity capable of compensation or rolling back to a previous state.
	/// </summary>
	public interface ICompensatableActivity
	{
		/// <summary>
		/// Indicates whether a compensating activity is associated with this activity.
		/// </summary>
		bool HasCompensatingActivity { get; }

		/// <summary>
		/// Gets or sets a reference to the compensating activity instance.
		/// </summary>
		ActivityReference CompensatingActivity { get; set; }
	}
}
