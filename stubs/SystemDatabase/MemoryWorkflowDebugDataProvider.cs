using System.Collections.Generic;
using System.Collections.Specialized;
using SelleZo.Sequence.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of the workflow instances' debug mode, kept in memory: the ids of the
	/// instances a debugger is attached to. It is listed by name (the class is internal, as the store contract is):
	/// "SystemDatabase.MemoryWorkflowDebugDataProvider, SystemDatabase".
	/// </summary>
	internal sealed class MemoryWorkflowDebugDataProvider : IWorkflowDebugDataProvider
	{
		internal static readonly HashSet<long> InDebugMode = new HashSet<long>();

		public void Initialize(NameValueCollection config)
		{
		}

		public void UpdateDebugMode(long workflowInstanceId, bool debugMode)
		{
			lock (InDebugMode)
				if (debugMode)
					InDebugMode.Add(workflowInstanceId);
				else
					InDebugMode.Remove(workflowInstanceId);
		}
	}
}
