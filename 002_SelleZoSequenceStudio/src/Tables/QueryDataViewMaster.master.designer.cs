namespace SelleZo.Sequence.Studio.Tables
{
    public partial class QueryDataViewMaster
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder head;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl body;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl mainContainer;

        protected global::SelleZo.Rad.Web.UI.RadScriptManager RadScriptManager1;

        protected global::System.Web.UI.WebControls.Button exportButton;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl gridTitle;

        protected global::System.Web.UI.WebControls.Label tableNameLabel;

        protected global::System.Web.UI.WebControls.Image exportImage;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder Content;

        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.Grid lookUpTableGridView;

        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.Button addButton;

        protected global::System.Web.UI.WebControls.HiddenField exportSetting;

        protected global::System.Web.UI.WebControls.Panel exportSettingsDialog;

        protected global::System.Web.UI.WebControls.RadioButtonList exportOptions;
    }
}
