namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Monitoring_Module
{
    public partial class AddTitleByLanguages
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl body;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.HtmlControls.HtmlTable tblMain;
        protected System.Web.UI.HtmlControls.HtmlTableCell titleTop;
        protected System.Web.UI.WebControls.Label lblLanguages;
        protected System.Web.UI.WebControls.Label lblReq1;
        protected System.Web.UI.WebControls.DropDownList ddLng;
        protected System.Web.UI.WebControls.Label lblTitle;
        protected System.Web.UI.WebControls.Label Label2;
        protected System.Web.UI.WebControls.TextBox txtTitle;
        protected System.Web.UI.WebControls.Label lblDesc;
        protected System.Web.UI.HtmlControls.HtmlTextArea txtDescription;
        protected System.Web.UI.HtmlControls.HtmlTableCell tableBottom;
        protected System.Web.UI.WebControls.Button btnSave;
        protected System.Web.UI.WebControls.Button btnSaveAndNew;
        protected System.Web.UI.HtmlControls.HtmlInputButton btnCancel;
    }
}
