namespace SelleZo.Sequence.WindowsServices.BRS
{
	/// <summary>
	/// Background runtime service interface.
	/// </summary>
	public interface IBackgroundRuntimeService
	{
		/// <summary>
		/// Gets the number of services.
		/// </summary>
		int NumberOfServices { get; }

		/// <summary>
		/// Gets the mod value of this service.
		/// </summary>
		int ModValue { get; }
	}
}
