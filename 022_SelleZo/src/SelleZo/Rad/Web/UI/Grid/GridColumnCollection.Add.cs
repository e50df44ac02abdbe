namespace SelleZo.Rad.Web.UI
{
    public partial class GridColumnCollection
    {
        /// <summary>Inserts the column at the position (as Insert).</summary>
        public void AddAt(int index, GridColumn column)
        {
            Insert(index, column);
        }

        /// <summary>Adds a column given as an object (a designer's list entry); anything but a column is an error.</summary>
        public void Add(object column)
        {
            base.Add((GridColumn)column);
        }
    }
}
