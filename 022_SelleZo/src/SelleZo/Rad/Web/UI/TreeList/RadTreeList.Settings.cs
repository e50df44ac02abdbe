using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The tree list's paging, sorting, generated columns, parent keys and client selection settings.</summary>
    public partial class RadTreeList
    {
        private readonly TreeListClientSettings clientSettings = new TreeListClientSettings();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TreeListClientSettings ClientSettings
        {
            get { return clientSettings; }
        }

        /// <summary>The names of the fields holding each record's parent's keys, in DataKeyNames' order.</summary>
        [TypeConverter(typeof(StringArrayConverter))]
        public string[] ParentDataKeyNames
        {
            get { return (string[])ViewState["ParentDataKeyNames"] ?? new string[0]; }
            set { ViewState["ParentDataKeyNames"] = value; }
        }

        public virtual bool AllowPaging
        {
            get { return GetViewStateValue("AllowPaging", false); }
            set { ViewState["AllowPaging"] = value; }
        }

        public virtual int PageSize
        {
            get { return GetViewStateValue("PageSize", 10); }
            set { ViewState["PageSize"] = value; }
        }

        public virtual bool AllowSorting
        {
            get { return GetViewStateValue("AllowSorting", false); }
            set { ViewState["AllowSorting"] = value; }
        }

        public virtual bool AutoGenerateColumns
        {
            get { return GetViewStateValue("AutoGenerateColumns", true); }
            set { ViewState["AutoGenerateColumns"] = value; }
        }
    }

    /// <summary>What the tree list lets the user do in the browser.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TreeListClientSettings
    {
        private readonly TreeListSelectingSettings selecting = new TreeListSelectingSettings();

        public TreeListSelectingSettings Selecting
        {
            get { return selecting; }
        }
    }

    /// <summary>Whether the user selects items by clicking them, and whether a second click unselects.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TreeListSelectingSettings
    {
        public bool AllowItemSelection { get; set; }

        public bool AllowToggleSelection { get; set; }
    }
}
