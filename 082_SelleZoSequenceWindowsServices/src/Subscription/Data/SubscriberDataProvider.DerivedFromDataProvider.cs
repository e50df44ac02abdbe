using System;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.WindowsServices.Subscription.Providers;

namespace SelleZo.Sequence.WindowsServices.Subscription.Data
{
	/// <summary>
	/// Base DataProvider, all Subsvriber DataProviders must inherit from this class.
	/// </summary>
	public abstract class SubscriberDataProvider : DataProvider, ISubscriberDataProvider
	{
		#region ISubscriberDataProvider Members

		/// <summary>
		/// Implementations return any procedure results through output; its length and meaning are
		/// up to the implementing provider.
		/// </summary>
		public abstract void Subscribe(Guid instanceId, int timeout, out object[] output);

		/// <summary>
		/// Implementations may set output to null when nothing is returned.
		/// </summary>
		public abstract void Unsubscribe(Guid instanceId, out object[] output);

		#endregion
	}
}
