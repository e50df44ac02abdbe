namespace SelleZo.Sequence.Studio.Tables
{
    public partial class UpdateDeveloper
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl body;

        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;

        protected global::System.Web.UI.ScriptManager PageScriptManager;

        protected global::SelleZo.Sequence.Web.UI.DataManagerControl dmDataManager;

        protected global::System.Web.UI.WebControls.Label lblTableName;

        protected global::System.Web.UI.WebControls.Label lblDeveloper;

        protected global::System.Web.UI.WebControls.Label lblReq1;

        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox cmbDeveloper;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvDeveloper;

        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.DataSource dsDevelopers;
    }
}
