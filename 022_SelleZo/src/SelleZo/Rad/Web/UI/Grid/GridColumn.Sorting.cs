namespace SelleZo.Rad.Web.UI
{
    /// <summary>How a button column asks its confirm question: the browser's dialog, or a window of the page.</summary>
    public enum GridConfirmDialogType { Classic, RadWindow }

    public abstract partial class GridColumn
    {
        private bool allowSorting = true;

        /// <summary>Whether the grid sorts by the column (when the grid allows sorting); true unless set otherwise.</summary>
        public bool AllowSorting
        {
            get { return allowSorting; }
            set { allowSorting = value; }
        }
    }
}
