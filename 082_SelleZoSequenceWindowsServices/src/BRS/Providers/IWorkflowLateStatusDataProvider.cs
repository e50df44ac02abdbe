using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.WindowsServices.BRS.Providers
{
	/// <summary>
	/// Data provider for Workflow Late status modifier.
	/// </summary>
	public interface IWorkflowLateStatusDataProvider : IDataProvider
	{
		/// <summary>
		/// Updates workflow late status.
		/// </summary>
		void UpdateWorkflowLateStatus(int numOfServices, int modValue);
	}
}
