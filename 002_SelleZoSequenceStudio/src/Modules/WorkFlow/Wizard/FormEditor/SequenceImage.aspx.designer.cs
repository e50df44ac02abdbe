namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	public partial class SequenceImage
	{
		protected global::System.Web.UI.HtmlControls.HtmlForm UploadForm;
		protected global::System.Web.UI.HtmlControls.HtmlTableCell TitleTd;
		protected global::System.Web.UI.HtmlControls.HtmlInputFile file1;
		protected global::System.Web.UI.HtmlControls.HtmlInputText TargetURL;
		protected global::System.Web.UI.HtmlControls.HtmlInputText txtWidth;
		protected global::System.Web.UI.HtmlControls.HtmlInputText txtHeight;
		protected global::System.Web.UI.WebControls.Button CancelBtn;
		protected global::System.Web.UI.WebControls.Button NextBtn;
	}
}
