/*
 * Routes page view state to the page adapters that implement IStateManager. Create picks an
 * implementation by adapter count: none gives null, one gives a manager that forwards each call to
 * that adapter, and more give a manager that combines their state into an array. The IStateManager
 * members are implemented explicitly and forward to protected abstract ones that each nested class
 * overrides. Adapters that do not implement IStateManager are skipped and contribute nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace SelleZo.Sequence.Web.UI
{
    internal abstract class SequencePageAdapterManager : IPageAdapterManager, IStateManager
    {
        #region Fields
        private SequencePageBase page;
        #endregion

        #region Initializer

        protected SequencePageAdapterManager(SequencePageBase page)
        {
            this.page = page;
        }

        #region Create

        /// <summary>
        /// A null result for an empty collection leaves SequencePageBase saving and loading only
        /// its own view state.
        /// </summary>
        internal static SequencePageAdapterManager Create(SequencePageBase page, SequencePageAdapterCollection adapters)
        {
            if (adapters.Count == 0)
                return null;
            if (adapters.Count == 1)
                return new SinglePageAdapterManager(page, adapters[0]);

            return new CollectionPageAdapterManager(page, adapters);
        }

        /// <summary>
        /// This overload wraps any single adapter directly, without the count check.
        /// </summary>
        internal static SequencePageAdapterManager Create(SequencePageBase page, SequencePageAdapter adapter)
        {
            return new SinglePageAdapterManager(page, adapter);
        }

        #endregion
        #endregion


        #region IStateManager

        bool IStateManager.IsTrackingViewState
        {
            get { return this.IsTrackingViewState; }
        }

        void IStateManager.LoadViewState(object state)
        {
            this.LoadViewState(state);
        }

        object IStateManager.SaveViewState()
        {
            return this.SaveViewState();
        }

        void IStateManager.TrackViewState()
        {
            this.TrackViewState();
        }

        protected abstract bool IsTrackingViewState { get; }

        protected abstract void LoadViewState(object state);

        protected abstract object SaveViewState();

        protected abstract void TrackViewState();

        #endregion

        /// <summary>
        /// Used when exactly one adapter is configured; its state is passed through as is, not
        /// inside an array.
        /// </summary>
        private class SinglePageAdapterManager : SequencePageAdapterManager
        {
            #region Fields
            private SequencePageAdapter adapter;
            #endregion

            #region Initializer

            public SinglePageAdapterManager(SequencePageBase page, SequencePageAdapter adapter)
                : base(page)
            {
                this.adapter = adapter;
            }

            protected override bool IsTrackingViewState
            {
                get
                {
                    IStateManager sm = this.adapter as IStateManager;
                    return sm != null && sm.IsTrackingViewState;
                }
            }


            protected override void LoadViewState(object o)
            {
                IStateManager sm = this.adapter as IStateManager;
                if (sm != null)
                    sm.LoadViewState(o);
            }

            /// <summary>
            /// An adapter without IStateManager saves null, and LoadViewState ignores whatever it
            /// is given for such an adapter.
            /// </summary>
            protected override object SaveViewState()
            {
                IStateManager sm = this.adapter as IStateManager;
                if (sm != null)
                    return sm.SaveViewState();

                return null;
            }

            protected override void TrackViewState()
            {
                IStateManager sm = this.adapter as IStateManager;
                if (sm != null)
                    sm.TrackViewState();
            }
            #endregion

        }

        /// <summary>
        /// Handles two or more adapters. State is kept as an object array with one slot per
        /// IStateManager adapter, in collection order.
        /// </summary>
        private class CollectionPageAdapterManager : SequencePageAdapterManager
        {

            #region Fields
            private SequencePageAdapterCollection adapters;
            #endregion

            #region Initializer

            public CollectionPageAdapterManager(SequencePageBase page, SequencePageAdapterCollection adapters)
                : base(page)
            {
                this.adapters = adapters;
            }

            protected override bool IsTrackingViewState
            {
                get
                {
                    IEnumerable<IStateManager> stateManagers = this.adapters.OfType<IStateManager>();
                    if (stateManagers == null)
                        return false;

                    // Reports tracking as soon as any stateful adapter is tracking.
                    return stateManagers.Any(s => s.IsTrackingViewState);
                }
            }
            #endregion

            protected override void LoadViewState(object state)
            {
                object[] viewStates = state as object[];
                List<IStateManager> stateManagers = this.adapters.OfType<IStateManager>().ToList();
                // State is loaded only when the array length matches the current count of stateful
                // adapters. Otherwise nothing is loaded, so if the adapter set changes between
                // requests the saved state is discarded rather than handed to the wrong adapter.
                if (viewStates != null && viewStates.Length == stateManagers.Count)
                {
                    for (int i = 0; i < stateManagers.Count ; i++)
                    {
                        stateManagers[i].LoadViewState(viewStates[i]);
                    }
                }
            }

            protected override object SaveViewState()
            {
                // For adapters A (stateful), B (not) and C (stateful), the result is A's state
                // followed by C's state, length 2, and LoadViewState expects them back in that
                // order.
                List<IStateManager> stateManagers = this.adapters.OfType<IStateManager>().ToList();
                object[] viewStates = new object[stateManagers.Count];
                for (int i = 0; i < stateManagers.Count; i++)
                {
                    viewStates[i] = stateManagers[i].SaveViewState();
                }

                return viewStates;
            }

            protected override void TrackViewState()
            {
                // Every stateful adapter is told to start tracking, in collection order.
                foreach (IStateManager stateManager in this.adapters.OfType<IStateManager>())
                {
                    stateManager.TrackViewState();
                }
            }
        }


    }
}
