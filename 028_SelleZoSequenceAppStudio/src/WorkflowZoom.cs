/*
 * Shows the designer's zoom drop-down, registers it for client access and preselects the zoom
 * level saved in the current workflow designer's options.
 */
using System;
using System.Web.UI.WebControls;
using SelleZo.Sequence.AppStudio.DesignerOption;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Common.UserControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.AppStudio
{
	public class WorkflowZoom : SequenceUserControl
	{
		#region Controls

		protected DropDownList zoomDropDown;

		#endregion

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			this.RegisterControlOnClient(this.zoomDropDown);

			var workDesigner = this.GetService<Design.Services.IDesignerOptionServiceWrapper>().GetWorkflowDesigner();
			if (workDesigner != null)
			{
				var options = workDesigner.DesignerOptions as WorkflowDesignerOptions;
				if (options != null)
				{
					// Invariant culture keeps the text independent of the server culture, so it
					// can match the list's item values.
					this.zoomDropDown.SelectedValue = options.Zoom.ToString(System.Globalization.CultureInfo.InvariantCulture);
				}
			}
		}
	}
}
