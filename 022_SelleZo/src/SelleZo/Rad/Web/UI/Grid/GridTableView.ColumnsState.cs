namespace SelleZo.Rad.Web.UI
{
    public partial class GridTableView
    {
        private bool enableColumnsViewState = true;

        /// <summary>Whether the view keeps its columns in view state between requests (true) or builds them anew each time.</summary>
        public bool EnableColumnsViewState
        {
            get { return enableColumnsViewState; }
            set { enableColumnsViewState = value; }
        }
    }
}
