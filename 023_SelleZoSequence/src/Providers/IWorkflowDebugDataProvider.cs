/*
 * Declares switching debug mode on or off for one workflow instance.
 */
namespace SelleZo.Sequence.Providers
{
    internal interface IWorkflowDebugDataProvider : SelleZo.Sequence.Data.IDataProvider
    {
        void UpdateDebugMode(long workflowInstanceId, bool debugMode);
    }
}
