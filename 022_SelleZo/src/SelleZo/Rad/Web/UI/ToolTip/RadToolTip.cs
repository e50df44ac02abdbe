/*
 * Keeps a tooltip's text, its placement and the events that show and hide it in ViewState, through
 * GetViewStateValue with fixed defaults.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A tooltip shown next to its target control.</summary>
    [EmbeddedSkin("ToolTip")]
    public class RadToolTip : RadWebControl
    {
        public virtual string Text
        {
            // Text defaults to the empty string rather than null.
            get { return GetViewStateValue("Text", string.Empty); }
            set { ViewState["Text"] = value; }
        }

        public virtual ToolTipRelativeDisplay RelativeTo
        {
            // Each enum setting defaults through default(...), so RelativeTo, Position, ShowEvent
            // and HideEvent all start at the value 0 of their enum until set.
            get { return GetViewStateValue("RelativeTo", default(ToolTipRelativeDisplay)); }
            set { ViewState["RelativeTo"] = value; }
        }

        public virtual ToolTipPosition Position
        {
            get { return GetViewStateValue("Position", default(ToolTipPosition)); }
            set { ViewState["Position"] = value; }
        }

        public virtual ToolTipShowEvent ShowEvent
        {
            get { return GetViewStateValue("ShowEvent", default(ToolTipShowEvent)); }
            set { ViewState["ShowEvent"] = value; }
        }

        public virtual ToolTipHideEvent HideEvent
        {
            get { return GetViewStateValue("HideEvent", default(ToolTipHideEvent)); }
            set { ViewState["HideEvent"] = value; }
        }
    }
}
