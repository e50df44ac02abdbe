using System;
using System.Globalization;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// This class allows a bridge for the data source cacheing system to exist.
    /// Because data source implementations have no "runtime" behavior, the default start/stop 
    /// implementation provided on data sources can't react to cache refresh requests.
    /// </summary>
    sealed class DataSourceCacheMonitor : IDataSourceCacheMonitor
    {
        /// <summary>
        /// Only one callback is kept; registering again replaces the previous callback and its
        /// state.
        /// </summary>
        Action<object> changeCallback;
        object changeCallbackState;
        string id;
        bool activeChangeCallbacks = true;

        internal DataSourceCacheMonitor()
        {
            // The "N" format gives 32 hex digits with no hyphens.
            id = Guid.NewGuid().ToString("N",
                CultureInfo.InvariantCulture);
        }

        public string Id
        {
            get
            {
                return id;
            }
        }

        public bool ActiveChangeCallbacks
        {
            get
            {
                return activeChangeCallbacks;
            }
        }

        public void NotifyChanged()
        {
            if (activeChangeCallbacks)
            {
                InvokeNotifyChanged();
            }
        }

        public void RegisterChangeCallback(Action<object> changeCallback, object state)
        {
            // After Stop, new registrations are ignored so a stopped monitor can never fire again.
            if (activeChangeCallbacks)
            {
                this.changeCallback = changeCallback;
                changeCallbackState = state;
            }
        }

        public void Stop()
        {
            // The flag is cleared first, then the current callback gets one last notification so a
            // listener learns of the stop, and only then are the references dropped.
            activeChangeCallbacks = false;
            InvokeNotifyChanged();
            changeCallback = null;
            changeCallbackState = null;
        }

        private void InvokeNotifyChanged()
        {
            if (changeCallback != null)
            {
                changeCallback(changeCallbackState);
            }
        }
    }
}
