/*
 * Stores the rotator's type, scroll direction, scroll duration and starting item index in
 * ViewState through GetViewStateValue, each with a fixed default passed in.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A rotator: the items of its data source shown one after another.</summary>
    [EmbeddedSkin("Rotator")]
    public class RadRotator : RadDataBoundControl
    {
        public virtual RotatorType RotatorType
        {
            // default(RotatorType) is the enum's zero value, the same kind of fallback
            // ScrollDirection uses.
            get { return GetViewStateValue("RotatorType", default(RotatorType)); }
            set { ViewState["RotatorType"] = value; }
        }

        public virtual RotatorScrollDirection ScrollDirection
        {
            get { return GetViewStateValue("ScrollDirection", default(RotatorScrollDirection)); }
            set { ViewState["ScrollDirection"] = value; }
        }

        public virtual int ScrollDuration
        {
            // Unless set, the duration is 500; the setter stores any value, including zero or a
            // negative one.
            get { return GetViewStateValue("ScrollDuration", 500); }
            set { ViewState["ScrollDuration"] = value; }
        }

        public virtual int InitialItemIndex
        {
            // Defaults to 0, the first item; nothing here checks it against the number of items.
            get { return GetViewStateValue("InitialItemIndex", 0); }
            set { ViewState["InitialItemIndex"] = value; }
        }
    }
}
