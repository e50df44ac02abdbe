namespace SelleZo.Sequence.Design.Web.UI.Statistics
{
    public partial class StatisticsList
    {
        protected global::System.Web.UI.UpdatePanel StatisticsListUpdatePanel;

        protected global::System.Web.UI.WebControls.ListBox StatisticsLst;

        protected global::System.Web.UI.WebControls.Button AddButton;

        protected global::System.Web.UI.WebControls.Button EditButton;

        protected global::System.Web.UI.WebControls.Button RemoveButton;

        protected global::System.Web.UI.WebControls.Button RefreshButton;
    }
}
