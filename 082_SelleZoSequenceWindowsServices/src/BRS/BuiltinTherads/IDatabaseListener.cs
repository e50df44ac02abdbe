using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// Database listener interface
	/// </summary>
	public interface IDatabaseListener
	{
		/// <summary>
		/// Listen
		/// </summary>
		void Listen(IWorkflowEngine engine, int numOfServices, int modValue, ref bool bAbort);
	}
}
