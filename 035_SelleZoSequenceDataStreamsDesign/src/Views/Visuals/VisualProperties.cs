/*
 * Shows and edits a visual's name, title and description and displays an icon and localized label
 * for the visual's runtime type. OnInit shows or hides the preview panel from EnablePreview, and
 * OnPreRender registers the text boxes on the client and copies the component's values into them.
 * SaveTo later writes the trimmed text back to a Visual, but only when page validation passed.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Validation;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.DataStreams.Design;
using System.ServiceModel.Web;
using SelleZo.Rad.Web.UI;

#endregion

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
	public class VisualProperties : VisualComponentDesignerView
	{
		protected global::System.Web.UI.WebControls.TextBox VisualName;
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WorkflowElementMemberValidator VisualUniqueNameValidator;
		protected RegularExpressionValidator VisualNameRegularExpressionValidator;
		protected global::System.Web.UI.WebControls.TextBox VisualTitle;
		protected RegularExpressionValidator VisualTitleRegularExpressionValidator;
		protected global::System.Web.UI.WebControls.TextBox VisualDescription;
		protected RegularExpressionValidator VisualDescriptionRegularExpressionValidator;
		protected Image VisualTypeImage;
		protected Label VisualTypeLabel;
		protected global::System.Web.UI.WebControls.Panel PreviewPanel;
		protected VisualPreviewView VisualPreview;

		#region Page Properties
		/// <summary>
		/// Defaults to true from the backing field, and is read in OnInit, so it must be set before
		/// then to hide the preview panel.
		/// </summary>
		[Description("Show/Hide Preview Window"), Category("View")]
		public bool EnablePreview
		{
			get
			{
				return enablePreview;
			}

			set
			{
				enablePreview = value;
			}
		}

		private bool enablePreview = true;
		#endregion
		#region Events
		protected override void OnInit(EventArgs e)
		{
			PreviewPanel.Visible = EnablePreview;
			base.OnInit(e);
		}

		#endregion

		#region IVisualDefinitionEditor implementation
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			this.RegisterControlOnClient(VisualName);
			this.RegisterControlOnClient(VisualTitle);
			this.RegisterControlOnClient(VisualDescription);
			// The text boxes are loaded from the component only while Initialized is false, so
			// pre-renders after it is set keep what the user typed.
			if (Initialized) { return; }
			VisualName.Text = base.Component.Name;
			VisualTitle.Text = base.Component.Title;
			VisualDescription.Text = base.Component.Description;

			VisualTypeImage.ImageUrl = "~/Web/UI/Shell/ToolboxImageHandler.ashx?toolboxId=Sequence.VisualsDesigner&toolId=" + Component.GetType().Name + "&v=8.0.0.0";
			// The type's DisplayNameAttribute value is used as a resource key, so the label shows
			// the localized string rather than the raw display name.
			VisualTypeLabel.Text = Rs.ResourceManager.GetString(Component.GetType().GetAttribute<DisplayNameAttribute>().DisplayName);
			Initialized = true;
		}

		public override void SaveTo(Visual visual)
		{
			// On an invalid page nothing is written and the visual keeps its earlier values.
			if (!this.Page.IsValid) { return; }
			visual.Name = VisualName.Text.Trim();
			visual.Title = VisualTitle.Text.Trim();
			visual.Description = VisualDescription.Text.Trim();
		}
		#endregion
	}
}
