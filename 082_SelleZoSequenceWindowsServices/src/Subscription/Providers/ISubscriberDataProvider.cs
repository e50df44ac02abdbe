using System;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.WindowsServices.Subscription.Providers
{
	/// <summary>
	/// Data provider interface for subscribers.
	/// </summary>
	public interface ISubscriberDataProvider : IDataProvider
	{
		/// <summary>
		/// Subscribes the instance.
		/// </summary>
		void Subscribe(Guid instanceId, int timeout, out object[] output);

		/// <summary>
		/// Unsubscribes the instance.
		/// </summary>
		void Unsubscribe(Guid instanceId, out object[] output);
	}
}
