/*
 * Page base class that attaches configured adapters and threads their view state through the
 * page's own. The adapter manager is resolved in OnPreInit, so adapter constructors can still
 * subscribe to Init and later events. TrackViewState, SaveViewState and LoadViewState then forward
 * to the manager when one exists.
 */
using System;
using System.Web.UI;

namespace SelleZo.Sequence.Web.UI
{
    public abstract class SequencePageBase : Page
    {
        private IPageAdapterManager pageAdapterManager;

        #region Public properties

        internal IPageAdapterManager PageAdapterManager
        {
            get { return this.pageAdapterManager; }
        }
        #endregion

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            this.pageAdapterManager = this.ResolvePageAdapterManager();


        }

        /// <summary>
        /// Subclasses can override this to supply a different manager, or return null to leave
        /// adapter view state out.
        /// </summary>
        protected virtual IPageAdapterManager ResolvePageAdapterManager()
        {
            return SequencePageAdapterManager.Create(this, SequencePageAdapterCollection.GetPageDefault(this));
        }

        #region ViewState

        protected override void TrackViewState()
        {
            base.TrackViewState();

            if (this.PageAdapterManager != null)
            {
                this.pageAdapterManager.TrackViewState();
            }
        }

        protected override object SaveViewState()
        {
            object pageViewState = base.SaveViewState();

            if (this.PageAdapterManager != null)
            {
                // With a manager, the saved state becomes a two-element array of page state then
                // adapter state. LoadViewState expects the same shape, so the saving and loading
                // requests must both resolve a manager.
                pageViewState = new object[] { 
                    base.SaveViewState(),
                    this.PageAdapterManager.SaveViewState()
                };
            }
            return pageViewState;
        }


        protected override void LoadViewState(object savedState)
        {
            if (this.PageAdapterManager != null)
            {
                object[] stateArray = savedState as object[];
                base.LoadViewState(stateArray[0]);
                this.PageAdapterManager.LoadViewState(stateArray[1]);
            }
            else
            {
                base.LoadViewState(savedState);
            }
        }


        #endregion
    }
}
