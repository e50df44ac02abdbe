using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.HotOperations.Services
{
    /// <summary>
    /// The engine the services run in: the engine of the current engine context.
    /// </summary>
    internal static class Current
    {
        internal static IWorkflowEngine Engine
        {
            get { return WorkflowEngineContext.Current.Engine; }
        }
    }
}
