/*
 * Designer for AspFormViewTemplate components. The View window type loads the
 * AspUrlFormViewTemplateWindowView user control through IControlLoaderService, and other window
 * types fall back to the base designer.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Forms.Core;

namespace SelleZo.Sequence.UXStudio.Views.AspUrl
{
	public class AspUrlFormViewTemplateDesigner : WorkflowElementWebDesigner<AspFormViewTemplate>
	{
		#region Methods

		public override object GetView(WebDesignerWindowType viewType)
		{
			if(viewType == WebDesignerWindowType.View)
			{
				return Host.GetService<IControlLoaderService>().LoadControl(WebExtensions.DesignTimeWebFormFolder + "/AspUrl/AspUrlFormViewTemplateWindowView.ascx");
			}
			else
			{
				return base.GetView(viewType);
			}
		}

		#endregion
	}
}
