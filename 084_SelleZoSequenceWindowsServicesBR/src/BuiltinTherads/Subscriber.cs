using System;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.Subscription.BuiltinTherads;
using SelleZo.Sequence.WindowsServices.Subscription.Providers;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// Registers this service instance among the running instances through the engine's subscriber
	/// data provider, which reports the number of instances and this instance's share of the work.
	/// </summary>
	public class Subscriber : ISubscriber
	{
		public void Subscribe(IWorkflowEngine engine, Guid brsInstanceId, int timeout, out object[] output)
		{
			engine.GetDataProviderWithCheck<ISubscriberDataProvider>().Subscribe(brsInstanceId, timeout, out output);
		}

		public void Unsubscribe(IWorkflowEngine engine, Guid brsInstanceId, out object[] output)
		{
			engine.GetDataProviderWithCheck<ISubscriberDataProvider>().Unsubscribe(brsInstanceId, out output);
		}
	}
}
