using System;
using System.Collections.Specialized;
using SelleZo.Sequence.WindowsServices.BRS.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of the workflow instances' late status, for the background runtime
	/// service's late status modifier (084), which the service doesn't start (its OnStart starts no such thread);
	/// the update isn't served.
	/// </summary>
	public sealed class MemoryWorkflowLateStatusDataProvider : IWorkflowLateStatusDataProvider
	{
		public void Initialize(NameValueCollection config)
		{
		}

		public void UpdateWorkflowLateStatus(int numOfServices, int modValue)
		{
			throw new NotSupportedException();
		}
	}
}
