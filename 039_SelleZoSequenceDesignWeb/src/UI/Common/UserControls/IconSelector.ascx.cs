/*
 * Keeps a chosen icon value in view state and copies it into a hidden field that client script can
 * change; posting that field back writes the new value into Icon. The render setup runs only once,
 * guarded by Initialized.
 */
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Common.UserControls
{
	public partial class IconSelector : WorkflowElementDesignerView<Workflow>
	{
		public string Icon
		{
			get { return ViewState.Get<string>("Icon"); }
			set { ViewState.Set("Icon", value); }
		}

		public bool IsPopup
		{
			// Defaults to true when never set, so the control starts in popup mode.
			get { return ViewState.Get("IsPopup", true); }
			set { ViewState.Set("IsPopup", value); }
		}

		protected override void OnPreRender(System.EventArgs e)
		{
			base.OnPreRender(e);

			SelectIconButton.Text = DesignRs.SelectIcon;

			if (!Initialized)
			{
				IconHiddenField.Value = Icon;
				SelectIconButton.Visible = IsPopup;
				CurrentIconLabel.Visible = !IsPopup;
				IconsPanel.Attributes["class"] = IsPopup ? "icons-panel" : "icons-panel active";
				IconsPanel.Attributes["data-popup"] = IsPopup.ToString().ToLower();
				Initialized = true;
			}
		}

		protected void OnIconHiddenFieldValueChanged(object sender, System.EventArgs e)
		{
			Icon = IconHiddenField.Value;
		}
	}
}
