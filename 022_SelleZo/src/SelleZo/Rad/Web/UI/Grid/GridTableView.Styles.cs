/*
 * Holds a table view's row styles and its table settings. Each style is created on first read and
 * then kept in a field. The sorting, grid-line, padding, spacing and footer settings are stored in
 * view state, and each getter supplies a fallback when the key is missing. That fallback matches
 * the DefaultValue attribute on the property.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The styles of the table's rows, the lines and spacing of its cells, and whether it sorts.</summary>
    public partial class GridTableView
    {
        /// <summary>
        /// These fields stay null until their property is first read, so a view whose styles are
        /// never touched allocates none.
        /// </summary>
        private TableItemStyle headerStyle;
        private TableItemStyle itemStyle;
        private TableItemStyle alternatingItemStyle;
        private TableItemStyle editItemStyle;
        private TableItemStyle footerStyle;
        private TableItemStyle groupHeaderItemStyle;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TableItemStyle HeaderStyle
        {
            get { return headerStyle ?? (headerStyle = new TableItemStyle()); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TableItemStyle ItemStyle
        {
            get { return itemStyle ?? (itemStyle = new TableItemStyle()); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TableItemStyle AlternatingItemStyle
        {
            get { return alternatingItemStyle ?? (alternatingItemStyle = new TableItemStyle()); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TableItemStyle EditItemStyle
        {
            get { return editItemStyle ?? (editItemStyle = new TableItemStyle()); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TableItemStyle FooterStyle
        {
            get { return footerStyle ?? (footerStyle = new TableItemStyle()); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TableItemStyle GroupHeaderItemStyle
        {
            get { return groupHeaderItemStyle ?? (groupHeaderItemStyle = new TableItemStyle()); }
        }

        /// <summary>Whether the table sorts when a header is clicked.</summary>
        [DefaultValue(false)]
        public virtual bool AllowSorting
        {
            // A missing key reads as false, so sorting is off until it is set.
            get { return ViewState["AllowSorting"] != null && (bool)ViewState["AllowSorting"]; }
            set { ViewState["AllowSorting"] = value; }
        }

        [DefaultValue(GridLines.Both)]
        public virtual GridLines GridLines
        {
            // A missing key reads as GridLines.Both.
            get { return ViewState["GridLines"] == null ? GridLines.Both : (GridLines)ViewState["GridLines"]; }
            set { ViewState["GridLines"] = value; }
        }

        [DefaultValue(-1)]
        public virtual int CellPadding
        {
            // A missing key reads as -1, meaning no padding is set.
            get { return ViewState["CellPadding"] == null ? -1 : (int)ViewState["CellPadding"]; }
            set { ViewState["CellPadding"] = value; }
        }

        [DefaultValue(-1)]
        public virtual int CellSpacing
        {
            // A missing key reads as -1, meaning no spacing is set.
            get { return ViewState["CellSpacing"] == null ? -1 : (int)ViewState["CellSpacing"]; }
            set { ViewState["CellSpacing"] = value; }
        }

        [DefaultValue(false)]
        public virtual bool ShowFooter
        {
            // A missing key reads as false, so the footer stays hidden until it is set.
            get { return ViewState["ShowFooter"] != null && (bool)ViewState["ShowFooter"]; }
            set { ViewState["ShowFooter"] = value; }
        }
    }
}
