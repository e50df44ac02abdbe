namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	public partial class ActionStatus
	{
		protected global::System.Web.UI.WebControls.Panel pnlActionStatus;
		protected global::System.Web.UI.WebControls.Panel pnlErrorMessage;
		protected global::System.Web.UI.WebControls.Image imgError;
		protected global::System.Web.UI.WebControls.Label lblFailureMessage;
		protected global::System.Web.UI.WebControls.Label lblWith;
		protected global::System.Web.UI.WebControls.Label lblElementNameError;
		protected global::System.Web.UI.WebControls.Label lblErrorMessage;
		protected global::System.Web.UI.WebControls.Label lblErrorInststruction;
		protected global::System.Web.UI.WebControls.Panel pnlSuccesMessage;
		protected global::System.Web.UI.WebControls.Image imgSuccess;
		protected global::System.Web.UI.WebControls.Label lblSuccessMessage;
		protected global::System.Web.UI.WebControls.Label lblElementType;
		protected global::System.Web.UI.WebControls.Label lblElementName;
		protected global::System.Web.UI.WebControls.Label lblElementStatus;
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardButton btnViewLog;
	}
}
