namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Names of the data contracts that describe execution records in the workflow protocol.
	/// </summary>
	internal static class WorkflowProtocolOMConstants
	{
		internal const string ProtocolNamespace = "http://workflow.example/sequence/2008/03/workflowExecution";
		internal const string ActivityInstanceObjectName = "ActivityInstance";
	}
}
