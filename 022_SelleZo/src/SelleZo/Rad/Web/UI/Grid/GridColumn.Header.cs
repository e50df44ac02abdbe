using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>What a column's header shows and how it sorts, filters and groups.</summary>
    public abstract partial class GridColumn
    {
        public string HeaderImageUrl { get; set; }
        /// <summary>The header cell's abbr and axis attributes.</summary>
        public string HeaderAbbr { get; set; }
        public string HeaderAxis { get; set; }
        /// <summary>The background of the column's cells while the table is sorted by it.</summary>
        public Color SortedBackColor { get; set; }
        /// <summary>The tooltip of the filter button, and the tooltip, width and alternate text of the filter box.</summary>
        public string FilterImageToolTip { get; set; }
        public string FilterControlToolTip { get; set; }
        public Unit FilterControlWidth { get; set; }
        public string FilterControlAltText { get; set; }
        /// <summary>What the filter cell shows instead of the filter box.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate FilterTemplate { get; set; }
        public GridHeaderButtonType HeaderButtonType { get; set; }
        public bool ShowSortIcon { get; set; } = true;
        public string SortAscImageUrl { get; set; }
        public string SortDescImageUrl { get; set; }
        public string FilterImageUrl { get; set; }
        public bool AutoPostBackOnFilter { get; set; }
        public string GroupByExpression { get; set; }
        /// <summary>The column of the edit form the column's editor stands in, and the format of its label there.</summary>
        public int EditFormColumnIndex { get; set; }
        public string EditFormHeaderTextFormat { get; set; }
        /// <summary>The column's place among the table view's columns.</summary>
        public int OrderIndex { get; set; }
    }

    /// <summary>The kind of button a column's header sorts by; callers copy it from column to column.</summary>
    public enum GridHeaderButtonType
    {
    }

    /// <summary>Whether a column's value is read from its cells although the column is read-only or hidden; callers copy it from column to column.</summary>
    public enum GridForceExtractValues
    {
    }
}
