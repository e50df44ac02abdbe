/*
 * Base for per-page extensions attached to a SequencePageBase. Every lifecycle handler here is a
 * virtual no-op. A subclass overrides the ones it needs and attaches them to the page's events
 * itself, usually in its constructor, because the base subscribes nothing. Each subclass supplies
 * Name as its identifier.
 */
using System;
using System.Web.UI;

namespace SelleZo.Sequence.Web.UI
{
    public abstract class SequencePageAdapter
    {
        #region Fields
        private SequencePageBase page;

        #endregion

        #region Initializer
        /// <summary>
        /// No null check is made here; the page is stored as given.
        /// </summary>
        protected SequencePageAdapter(SequencePageBase page)
        {
            this.page = page;
        }
        #endregion

        #region Public properties



        protected SequencePageBase Page
        {
            get { return this.page; }
        }

        protected internal abstract string Name { get; }

        #endregion

        #region Event

        protected internal virtual void OnInit(object sender, EventArgs e)
        {

        }


        protected internal virtual void OnInitComplete(object sender, EventArgs e)
        {

        }

        protected internal virtual void OnPreLoad(object sender, EventArgs e)
        {

        }

        protected internal virtual void OnLoad(object sender, EventArgs e)
        {

        }

        protected internal virtual void OnPreRender(object sender, EventArgs e)
        {

        }

        protected internal virtual void OnPreRenderComplete(object sender, EventArgs e)
        {

        }

        protected internal virtual void OnUnload(object sender, EventArgs e)
        {

        }
        #endregion

    }
}
