/*
 * Declares the grid settings the property pages read and write, so a page can work through the
 * same members whatever object holds them. Each member stands for the setting of that name on the
 * object behind it. GridEditorForm hands pages a wrapper over the whole grid, created anew on each
 * read.
 */
using System.Drawing;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// The grid settings the grid's property pages edit, over the object that holds them: the grid
    /// itself (EditObjectFromRadGrid) or one of its table views (EditObjectFromDataView).
    /// </summary>
    internal abstract class EditObject
    {
        /// <summary>
        /// The control that holds the settings, for callers that need the control itself rather
        /// than one setting.
        /// </summary>
        public abstract System.Web.UI.Control Instance { get; }

        public abstract bool ShowHeader { get; set; }

        public abstract bool ShowFooter { get; set; }

        public abstract bool AllowPaging { get; set; }

        public abstract bool AllowSorting { get; set; }

        /// <summary>
        /// Style and collection members have getters only, so pages change their contents but never
        /// replace them.
        /// </summary>
        public abstract GridPagerStyle PagerStyle { get; }

        public abstract bool AllowCustomPaging { get; set; }

        public abstract int PageSize { get; set; }

        public abstract int CellPadding { get; set; }

        public abstract int CellSpacing { get; set; }

        public abstract GridLines GridLines { get; set; }

        public abstract Color BorderColor { get; set; }

        public abstract Unit BorderWidth { get; set; }

        public abstract bool AutoGenerateColumns { get; set; }

        public abstract GridColumnCollection Columns { get; }

        public abstract string DataMember { get; set; }

        public abstract bool AllowFilteringByColumn { get; set; }

        public abstract bool AllowMultiColumnSorting { get; set; }

        public abstract string DataKeyNames { get; set; }

        public abstract Style ControlStyle { get; }

        public abstract Style HeaderStyle { get; }

        public abstract Style FooterStyle { get; }

        public abstract Style ItemStyle { get; }

        public abstract Style AlternatingItemStyle { get; }

        public abstract Style SelectedItemStyle { get; }

        public abstract Style EditItemStyle { get; }

        public abstract Style GroupHeaderItemStyle { get; }
    }
}
