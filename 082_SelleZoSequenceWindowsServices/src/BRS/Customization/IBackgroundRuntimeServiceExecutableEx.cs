namespace SelleZo.Sequence.WindowsServices.BRS.Customization
{
	/// <summary>
	/// Background runtime services executable extended interface
	/// </summary>
	public interface IBackgroundRuntimeServiceExecutableEx
	{
		/// <summary>
		/// Execute
		/// </summary>
		/// <param name="context"></param>
		void Execute(BackgroundRuntimeContext context);
	}
}
