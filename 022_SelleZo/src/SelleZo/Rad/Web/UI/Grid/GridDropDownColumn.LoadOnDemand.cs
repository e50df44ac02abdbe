namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The drop-down column's settings for its combo box editor (DropDownControlType RadComboBox):
    /// how many items the combo box asks for at a time (-1: the combo box's own default), whether it
    /// shows the "more results" box, and whether it loads its items on demand by itself.
    /// </summary>
    public partial class GridDropDownColumn
    {
        private int itemsPerRequest = -1;

        public int ItemsPerRequest
        {
            get { return itemsPerRequest; }
            set { itemsPerRequest = value; }
        }

        public bool ShowMoreResultsBox { get; set; }

        public bool AllowAutomaticLoadOnDemand { get; set; }
    }
}
