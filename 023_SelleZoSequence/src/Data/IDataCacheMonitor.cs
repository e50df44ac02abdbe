/*
 * Data source cache monitor: holds change callbacks with state, signals changes and stops;
 * cachable definitions expose one.
 */
using System;

namespace SelleZo.Sequence.Data
{
	interface IDataSourceCacheMonitor
	{
		string Id { get; }
		bool ActiveChangeCallbacks { get; }
		void RegisterChangeCallback(Action<object> changeCallback, object state);
		void NotifyChanged();
		void Stop();
	}

	interface ICachableDataSourceDefinition
	{
		IDataSourceCacheMonitor CacheMonitor { get; }
	}
}
