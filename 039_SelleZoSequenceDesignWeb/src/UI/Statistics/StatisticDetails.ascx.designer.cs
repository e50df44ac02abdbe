namespace SelleZo.Sequence.Design.Web.UI.Statistics
{
    public partial class StatisticDetails
    {
        protected global::System.Web.UI.WebControls.Label lblName;

        protected global::System.Web.UI.WebControls.TextBox txtName;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvName;

        protected global::System.Web.UI.WebControls.CustomValidator cvName;

        protected global::System.Web.UI.WebControls.Label lblDescription;

        protected global::System.Web.UI.WebControls.Label lblDescriptionInstruction;

        protected global::System.Web.UI.WebControls.TextBox txtDescription;

        protected global::System.Web.UI.WebControls.Label lblHistoryInterval;

        protected global::System.Web.UI.WebControls.Label lblComment;

        protected global::System.Web.UI.WebControls.DropDownList cmbHistoryInterval;
    }
}
