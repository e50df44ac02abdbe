namespace SelleZo.Rad.Web.UI
{
    public partial class RadGrid
    {
        /// <summary>The page the master table shows.</summary>
        public int CurrentPageIndex
        {
            get { return MasterTableView.CurrentPageIndex; }
            set { MasterTableView.CurrentPageIndex = value; }
        }
    }
}
