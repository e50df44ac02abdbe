/*
 * Implements ISubscriber by fetching an ISubscriberDataProvider from the workflow engine through
 * GetDataProviderWithCheck and forwarding both calls to it, so the provider does the work and
 * fills the out arrays.
 */
using System;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.Subscription.BuiltinTherads;
using SelleZo.Sequence.WindowsServices.Subscription.Providers;

namespace SelleZo.Sequence.WindowsServices.ADSS.BuiltinTherads
{
    public class Subscriber : ISubscriber
    {
        public void Subscribe(IWorkflowEngine engine, Guid adssInstanceId, int timeout, out object[] output)
        {
            engine.GetDataProviderWithCheck<ISubscriberDataProvider>().Subscribe(adssInstanceId, timeout, out output);
        }

        public void Unsubscribe(IWorkflowEngine engine, Guid brsInstanceId, out object[] output)
        {
            engine.GetDataProviderWithCheck<ISubscriberDataProvider>().Unsubscribe(brsInstanceId, out output);
        }
    }
}
