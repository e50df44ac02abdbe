namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    public partial class UpdateEmployeeRoleInGroup
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl BodyTag;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.WebControls.Label HeaderLabel;

        protected global::System.Web.UI.WebControls.Label RolesSelectionLabel;

        protected global::SelleZo.Rad.Web.UI.RadListView RolesListView;

        protected global::System.Web.UI.UpdatePanel ButtonsUpdatePanel;

        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.Button BackButton;

        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.Button SaveRolesButton;
    }
}
