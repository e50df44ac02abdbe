/*
 * Designer for AspMarkupFormViewTemplate components that supplies the main designer window. For
 * the View window type it loads the AspMarkupFormViewTemplateWindowView user control from the
 * design-time web form folder through the host's IControlLoaderService. Every other window type is
 * left to the base WorkflowElementWebDesigner.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.UI.Design;
using SelleZo.Sequence.Configuration.Resources;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.UXStudio;
using SelleZo.Sequence.Forms.Web;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup
{
	public class AspMarkupFormViewTemplateDesigner : WorkflowElementWebDesigner<AspMarkupFormViewTemplate>
	{
		#region Methods
		public override object GetView(WebDesignerWindowType viewType)
		{
			if(viewType == WebDesignerWindowType.View)
			{
				return this.Host.GetService<SelleZo.Sequence.Design.Web.IControlLoaderService>().LoadControl(WebExtensions.DesignTimeWebFormFolder + "/AspMarkup/AspMarkupFormViewTemplateWindowView.ascx");
			}
			else
			{
				return base.GetView(viewType);
			}
		}

		#endregion
	}
}
