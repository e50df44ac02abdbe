/*
 * Keeps a slider's range, step sizes, selection bounds and track position in ViewState as
 * decimals, with the defaults passed to GetViewStateValue.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A slider selecting a value or a range on a track.</summary>
    [EmbeddedSkin("Slider")]
    public class RadSlider : RadWebControl
    {
        public virtual decimal MinimumValue
        {
            // The range defaults to 0 through 100; setters store any value, so nothing here keeps
            // MinimumValue below MaximumValue.
            get { return GetViewStateValue("MinimumValue", 0m); }
            set { ViewState["MinimumValue"] = value; }
        }

        public virtual decimal MaximumValue
        {
            get { return GetViewStateValue("MaximumValue", 100m); }
            set { ViewState["MaximumValue"] = value; }
        }

        public virtual decimal SmallChange
        {
            // SmallChange defaults to 1, LargeChange to 0.
            get { return GetViewStateValue("SmallChange", 1m); }
            set { ViewState["SmallChange"] = value; }
        }

        public virtual decimal LargeChange
        {
            get { return GetViewStateValue("LargeChange", 0m); }
            set { ViewState["LargeChange"] = value; }
        }

        public virtual decimal SelectionStart
        {
            // The selection defaults to 0 through 0, an empty range at the start of the track.
            get { return GetViewStateValue("SelectionStart", 0m); }
            set { ViewState["SelectionStart"] = value; }
        }

        public virtual decimal SelectionEnd
        {
            get { return GetViewStateValue("SelectionEnd", 0m); }
            set { ViewState["SelectionEnd"] = value; }
        }

        public virtual SliderTrackPosition TrackPosition
        {
            // default(SliderTrackPosition) is the enum's zero value.
            get { return GetViewStateValue("TrackPosition", default(SliderTrackPosition)); }
            set { ViewState["TrackPosition"] = value; }
        }
    }
}
