namespace SelleZo.Sequence.Runtime
{
    /// <summary>
    /// The context of the definitions the engine serves (not an edit or a scratch context):
    /// elements check for it before they wire themselves to the runtime.
    /// </summary>
    public sealed class WorkflowDefinitionContext : WorkflowContext
    {
        internal WorkflowDefinitionContext(IServiceProviderEx provider, SystemDataManager systemDataManager, WorkflowExtensionManager extensionManager)
            : base(provider, systemDataManager, extensionManager)
        {
        }
    }
}
