using System;
using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The validation settings a postback of the input goes by, and the event a derived input raises
    /// once it has made its child controls (its buttons).
    /// </summary>
    public abstract partial class RadInputControl
    {
        private static readonly object EventChildrenCreated = new object();

        /// <summary>Whether a postback the input raises validates the page first.</summary>
        [DefaultValue(false)]
        public virtual bool CausesValidation
        {
            get { return GetViewStateValue("CausesValidation", false); }
            set { ViewState["CausesValidation"] = value; }
        }

        /// <summary>The group of validators that postback validates.</summary>
        [DefaultValue("")]
        public virtual string ValidationGroup
        {
            get { return GetViewStateValue("ValidationGroup", string.Empty); }
            set { ViewState["ValidationGroup"] = value; }
        }

        /// <summary>Raised when the input has created its child controls.</summary>
        public event EventHandler ChildrenCreated
        {
            add { Events.AddHandler(EventChildrenCreated, value); }
            remove { Events.RemoveHandler(EventChildrenCreated, value); }
        }

        protected virtual void OnChildrenCreated()
        {
            EventHandler handler = (EventHandler)Events[EventChildrenCreated];
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
