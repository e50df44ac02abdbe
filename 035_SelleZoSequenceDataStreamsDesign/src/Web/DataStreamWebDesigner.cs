/*
 * Designer for DataStream elements that returns the data stream definition control for the
 * designer window and null for every other window type, like the dashboard designer.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.Design.Web;

namespace SelleZo.Sequence.DataStreams.Design.Web
{
	public sealed class DataStreamWebDesigner : SelleZo.Sequence.Design.Web.WorkflowElementWebDesigner<DataStream>
	{
		public override object GetView(WebDesignerWindowType viewType)
		{
			if (viewType == WebDesignerWindowType.DesignerWindow)
			{
				return this.Host.GetService<SelleZo.Sequence.Design.Web.IControlLoaderService>().LoadControl("~/Web/UI/Analytics/Views/DataStreamDefinitionWindowView.ascx");
			}

			return null;
		}
	}
}
