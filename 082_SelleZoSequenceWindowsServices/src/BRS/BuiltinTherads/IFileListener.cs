using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// File listener interface
	/// </summary>
	public interface IFileListener
	{
		/// <summary>
		/// Listen
		/// </summary>
		void Listen(IWorkflowEngine engine, int numOfServices, int modValue, ref bool bAbort);
	}
}
