using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// Workflow Late Status Modifier interface.
	/// </summary>
	public interface IWorkflowLateStatusModifier
	{
		/// <summary>
		/// Updates workflow late status.
		/// </summary>
		void UpdateWorkflowLateStatus(IWorkflowEngine engine, int numOfServices, int modValue, ref bool bAbort);
	}
}
