namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    public partial class AddDeveloper
    {
        protected global::System.Web.UI.WebControls.Label lblTableName;

        protected global::SelleZo.Sequence.Web.UI.DataManagerControl dmDataManager;

        protected global::System.Web.UI.WebControls.Label lblDeveloper;

        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox cmbDeveloper;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvDeveloper;

        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.DataSource dsDevelopers;
    }
}
