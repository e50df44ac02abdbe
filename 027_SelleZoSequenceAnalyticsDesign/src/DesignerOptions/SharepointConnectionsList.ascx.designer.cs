namespace SelleZo.Sequence.Analytics.Design.DesignerOptions
{
	public partial class SharepointConnectionsList
	{
		protected global::System.Web.UI.WebControls.HiddenField SharepointConnectionIdHidden;
		protected global::System.Web.UI.WebControls.Label SharepointConnectionsLabel;
		protected global::System.Web.UI.WebControls.ListBox SharepointConnectionsListBox;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator SharepointConnectionsRequiredValidator;
		protected global::System.Web.UI.WebControls.Button AddConnectionButton;
		protected global::System.Web.UI.WebControls.Button EditConnectionButton;
		protected global::System.Web.UI.WebControls.Button RemoveConnectionButton;
	}
}
