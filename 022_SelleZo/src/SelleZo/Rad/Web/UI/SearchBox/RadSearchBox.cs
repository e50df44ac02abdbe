/*
 * Keeps the search box's settings in ViewState through GetViewStateValue: the data fields for each
 * entry's text and value, the model ID, the empty message, filtering and result limits, and
 * display switches.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A search box that offers the matching entries of its data source as the user types.</summary>
    [EmbeddedSkin("SearchBox")]
    public class RadSearchBox : RadDataBoundControl
    {
        public virtual string DataTextField
        {
            // Text and value fields default to empty strings rather than null.
            get { return GetViewStateValue("DataTextField", string.Empty); }
            set { ViewState["DataTextField"] = value; }
        }

        public virtual string DataValueField
        {
            get { return GetViewStateValue("DataValueField", string.Empty); }
            set { ViewState["DataValueField"] = value; }
        }

        public virtual string DataModelID
        {
            get { return GetViewStateValue("DataModelID", string.Empty); }
            set { ViewState["DataModelID"] = value; }
        }

        public virtual string EmptyMessage
        {
            get { return GetViewStateValue("EmptyMessage", string.Empty); }
            set { ViewState["EmptyMessage"] = value; }
        }

        public virtual SearchBoxFilter Filter
        {
            // default(SearchBoxFilter) is the enum's zero value.
            get { return GetViewStateValue("Filter", default(SearchBoxFilter)); }
            set { ViewState["Filter"] = value; }
        }

        public virtual int MinFilterLength
        {
            // Both limits are stored as given, with 0 passed as the default; nothing here rejects
            // negative values.
            get { return GetViewStateValue("MinFilterLength", 0); }
            set { ViewState["MinFilterLength"] = value; }
        }

        public virtual int MaxResultCount
        {
            get { return GetViewStateValue("MaxResultCount", 0); }
            set { ViewState["MaxResultCount"] = value; }
        }

        public virtual bool EnableAutoComplete
        {
            // Autocomplete and the search button are on by default, while highlighting the first
            // match is off.
            get { return GetViewStateValue("EnableAutoComplete", true); }
            set { ViewState["EnableAutoComplete"] = value; }
        }

        public virtual bool HighlightFirstMatch
        {
            get { return GetViewStateValue("HighlightFirstMatch", false); }
            set { ViewState["HighlightFirstMatch"] = value; }
        }

        public virtual bool ShowSearchButton
        {
            get { return GetViewStateValue("ShowSearchButton", true); }
            set { ViewState["ShowSearchButton"] = value; }
        }

        public virtual Unit LabelWidth
        {
            // Unit.Empty as the default means no width is set.
            get { return GetViewStateValue("LabelWidth", Unit.Empty); }
            set { ViewState["LabelWidth"] = value; }
        }
    }
}
