/*
 * Wraps a non-null workflow engine and exposes it read-only through Engine; the reference is fixed
 * at construction.
 */
namespace SelleZo.Sequence.Obs
{
    using Runtime;
    using Utility;

    internal sealed class ObsContext
    {
        private readonly IWorkflowEngine engine;

        internal ObsContext(IWorkflowEngine engine)
        {
            Guard.ArgumentNotNull("engine", engine);
            this.engine = engine;
        }

        internal IWorkflowEngine Engine { get { return this.engine; } }
    }
}
