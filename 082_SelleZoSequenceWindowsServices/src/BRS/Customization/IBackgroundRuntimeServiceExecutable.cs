namespace SelleZo.Sequence.WindowsServices.BRS.Customization
{
	/// <summary>
	/// Custom import service interface.
	/// </summary>
	public interface IBackgroundRuntimeServiceExecutable
	{
		/// <summary>
		/// Execute method.
		/// </summary>
		void Execute();
	}
}
