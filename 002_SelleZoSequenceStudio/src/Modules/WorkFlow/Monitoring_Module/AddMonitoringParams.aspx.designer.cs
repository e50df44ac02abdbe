namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Monitoring_Module
{
    public partial class AddMonitoringParams
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl body;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.HiddenField captionHiddenField;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell spSetting;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell selectSp;
        protected global::System.Web.UI.WebControls.ListBox lstStoredProcedures;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell prmSp;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divScroll;
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.GridView gvParameters;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell ExprErr;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tableBottom;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton btnRef;
        protected global::System.Web.UI.WebControls.Button btnValidation;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton btnCancel;
        protected global::System.Web.UI.WebControls.Button btnNext;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hParameters;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hParam;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hType;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hDefault;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hTypeVal;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hDisplay;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hvalid;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hShow;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hSource;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hCaption;
    }
}
