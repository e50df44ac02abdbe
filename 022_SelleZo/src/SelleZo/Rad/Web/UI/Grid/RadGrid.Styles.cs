/*
 * Holds the grid's own row styles, each created on first read, along with its cell padding,
 * spacing and footer flag. Padding and spacing live on the grid's control style rather than in
 * view state, so reading them does not create that style. The footer flag lives in view state and
 * is false when unset.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The styles of the grid's rows and the spacing of its table's cells.</summary>
    public partial class RadGrid
    {
        /// <summary>
        /// These fields stay null until their property is first read.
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

        /// <summary>The space between a cell's border and its content; -1: not set.</summary>
        [DefaultValue(-1)]
        public virtual int CellPadding
        {
            // Returns -1 while the control style has not been created, so reading never creates
            // it. The cast requires the grid's control style to be a TableStyle.
            get { return ControlStyleCreated ? ((TableStyle)ControlStyle).CellPadding : -1; }
            // Reading ControlStyle here creates the style if it does not exist yet, so setting a
            // value always creates it.
            set { ((TableStyle)ControlStyle).CellPadding = value; }
        }

        /// <summary>The space between the cells; -1: not set.</summary>
        [DefaultValue(-1)]
        public virtual int CellSpacing
        {
            // Same rule as CellPadding: -1 until the control style exists, and reading does not
            // create it.
            get { return ControlStyleCreated ? ((TableStyle)ControlStyle).CellSpacing : -1; }
            set { ((TableStyle)ControlStyle).CellSpacing = value; }
        }

        /// <summary>Whether the tables show their footer row.</summary>
        [DefaultValue(false)]
        public virtual bool ShowFooter
        {
            // A missing key reads as false.
            get { return ViewState["ShowFooter"] != null && (bool)ViewState["ShowFooter"]; }
            set { ViewState["ShowFooter"] = value; }
        }
    }
}
