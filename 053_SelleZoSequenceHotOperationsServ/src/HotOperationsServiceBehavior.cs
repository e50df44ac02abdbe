/*
 * Plugs HotOperationsServiceInstanceProvider into the shared service behavior, so service
 * instances created for this service name read their configuration the hot-operations way.
 */
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.UI.Commands;

namespace SelleZo.Sequence.HotOperations.Services
{
    public class HotOperationsServiceBehavior : FlowtimeServiceBehavior
    {
        public HotOperationsServiceBehavior(string serviceName) : base(serviceName) { }

        protected override FlowtimeServiceInstanceProvider CreateFlowtimeServiceInstanceProvider()
        {
            return new HotOperationsServiceInstanceProvider(this.ServiceName);
        }        
    }
}
