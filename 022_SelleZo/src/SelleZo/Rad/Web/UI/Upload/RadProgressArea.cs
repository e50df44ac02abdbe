/*
 * Holds the header text and the cancel button switch of an upload progress display, both kept in
 * view state.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The area that shows the progress of an upload.</summary>
    [EmbeddedSkin("Upload")]
    public class RadProgressArea : RadWebControl
    {
        public virtual string HeaderText
        {
            get { return GetViewStateValue("HeaderText", string.Empty); }
            set { ViewState["HeaderText"] = value; }
        }

        public virtual bool DisplayCancelButton
        {
            // The cancel button stays hidden unless this is set.
            get { return GetViewStateValue("DisplayCancelButton", false); }
            set { ViewState["DisplayCancelButton"] = value; }
        }
    }
}
