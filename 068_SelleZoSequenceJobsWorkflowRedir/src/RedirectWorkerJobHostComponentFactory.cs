/*
 * Registers RedirectCommand with the host's handler factories, then leaves component creation to
 * the base class.
 */
using System.Collections.Specialized;

namespace SelleZo.Sequence.Jobs.WorkflowRedirect
{
    public class RedirectWorkerJobHostComponentFactory : JobHostComponentFactory
    {
        public override IJobHostComponent CreateComponent(JobHostContext context, NameValueCollection config)
        {
            context.HandlerFactories.RegisterCommand(typeof(RedirectCommand));
            return base.CreateComponent(context, config);
        }
    }
}
