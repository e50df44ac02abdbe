/*
 * Declares the settings of a data-bound organisational chart. These are the names of the record
 * fields that give each node its ID, parent ID, text, image URL and collapsed state, plus switches
 * for collapsing, group collapsing, drag and drop, drill down and load on demand. Every setting is
 * kept in view state and yields an empty string, false or the enum's zero value until it is set.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>An organisational chart of the nodes of its data source.</summary>
    [EmbeddedSkin("OrgChart")]
    public class RadOrgChart : RadDataBoundControl
    {
        public virtual string DataFieldID
        {
            // An unset field name comes back as an empty string rather than null, so readers
            // should treat an empty string as not set.
            get { return GetViewStateValue("DataFieldID", string.Empty); }
            set { ViewState["DataFieldID"] = value; }
        }

        public virtual string DataFieldParentID
        {
            get { return GetViewStateValue("DataFieldParentID", string.Empty); }
            set { ViewState["DataFieldParentID"] = value; }
        }

        public virtual string DataTextField
        {
            get { return GetViewStateValue("DataTextField", string.Empty); }
            set { ViewState["DataTextField"] = value; }
        }

        public virtual string DataImageUrlField
        {
            get { return GetViewStateValue("DataImageUrlField", string.Empty); }
            set { ViewState["DataImageUrlField"] = value; }
        }

        public virtual string DataCollapsedField
        {
            get { return GetViewStateValue("DataCollapsedField", string.Empty); }
            set { ViewState["DataCollapsedField"] = value; }
        }

        public virtual bool EnableCollapsing
        {
            get { return GetViewStateValue("EnableCollapsing", false); }
            set { ViewState["EnableCollapsing"] = value; }
        }

        public virtual bool EnableGroupCollapsing
        {
            get { return GetViewStateValue("EnableGroupCollapsing", false); }
            set { ViewState["EnableGroupCollapsing"] = value; }
        }

        public virtual bool EnableDragAndDrop
        {
            get { return GetViewStateValue("EnableDragAndDrop", false); }
            set { ViewState["EnableDragAndDrop"] = value; }
        }

        public virtual bool EnableDrillDown
        {
            get { return GetViewStateValue("EnableDrillDown", false); }
            set { ViewState["EnableDrillDown"] = value; }
        }

        public virtual OrgChartLoadOnDemand LoadOnDemand
        {
            // Falls back to the enum value 0 when nothing is stored.
            get { return GetViewStateValue("LoadOnDemand", default(OrgChartLoadOnDemand)); }
            set { ViewState["LoadOnDemand"] = value; }
        }
    }
}
