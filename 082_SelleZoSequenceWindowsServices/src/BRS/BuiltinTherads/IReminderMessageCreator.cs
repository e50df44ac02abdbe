using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// Reminder message creator interface.
	/// </summary>
	public interface IReminderMessageCreator
	{
		/// <summary>
		/// Creates reminder messages.
		/// </summary>
		void CreateReminderMessages(IWorkflowEngine engine, int numOfServices, int modValue, ref bool bAbort);
	}
}
