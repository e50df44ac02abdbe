using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>Where an input's button sits: after its text (Right) or before it (Left).</summary>
    public enum InputButtonsPosition
    {
        Right,
        Left
    }

    /// <summary>
    /// The names of the client functions an input calls on its client events; kept in the
    /// input's view state. Used by the designers' item editors.
    /// </summary>
    public class InputClientEvents
    {
        private readonly StateBag viewState;

        internal InputClientEvents(StateBag viewState)
        {
            this.viewState = viewState;
        }

        /// <summary>Called when the input gets the focus.</summary>
        public string OnFocus
        {
            get { return (string)viewState["ClientEvents.OnFocus"] ?? string.Empty; }
            set { viewState["ClientEvents.OnFocus"] = value; }
        }
    }

    /// <summary>
    /// The text an empty input shows, the side of its button and its client events, as
    /// 039's search boxes and expression pickers set them.
    /// </summary>
    public abstract partial class RadInputControl
    {
        private InputClientEvents clientEvents;

        /// <summary>The hint the input shows while it holds no text.</summary>
        [DefaultValue("")]
        public virtual string EmptyMessage
        {
            get { return (string)ViewState["EmptyMessage"] ?? string.Empty; }
            set { ViewState["EmptyMessage"] = value; }
        }

        [DefaultValue(InputButtonsPosition.Right)]
        public virtual InputButtonsPosition ButtonsPosition
        {
            get { return GetViewStateValue("ButtonsPosition", InputButtonsPosition.Right); }
            set { ViewState["ButtonsPosition"] = value; }
        }

        [Browsable(false)]
        public InputClientEvents ClientEvents
        {
            get { return clientEvents ?? (clientEvents = new InputClientEvents(ViewState)); }
        }
    }
}
