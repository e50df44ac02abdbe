namespace SelleZo.Sequence.Design.Web.UI.Statistics
{
    public partial class StatisticCreationMethod
    {
        protected global::System.Web.UI.WebControls.Label lblSelectStatistic;

        protected global::System.Web.UI.WebControls.RadioButton rbCreateNew;

        protected global::System.Web.UI.WebControls.Label lblCreateNew;

        protected global::System.Web.UI.WebControls.Label lblCreateNewInstruction;

        protected global::System.Web.UI.WebControls.RadioButton rbDuplicateExisting;

        protected global::System.Web.UI.WebControls.Label lblDuplicateExisting;

        protected global::System.Web.UI.WebControls.Label lblDuplicateExistingInstruction;

        protected global::System.Web.UI.WebControls.Panel pnlDuplicateStatistic;

        protected global::SelleZo.Rad.Web.UI.RadComboBox cmbWorkflowSpaces;

        protected global::System.Web.UI.UpdatePanel Updatepanel1;

        protected global::SelleZo.Rad.Web.UI.RadComboBox cmbWorkflows;

        protected global::System.Web.UI.UpdatePanel Updatepanel2;

        protected global::SelleZo.Rad.Web.UI.RadComboBox cmbStatistics;

        protected global::System.Web.UI.WebControls.ObjectDataSource odsWorkflowSpaces;

        protected global::System.Web.UI.WebControls.ObjectDataSource odsWorkflows;

        protected global::System.Web.UI.WebControls.ObjectDataSource odsStatistics;
    }
}
