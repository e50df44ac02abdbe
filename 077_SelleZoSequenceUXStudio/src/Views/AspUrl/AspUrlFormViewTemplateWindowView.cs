/*
 * Window view for an AspFormViewTemplate designer. It exposes its ApplicationWindow control as the
 * shell window that the base ComponentDesignerWindowView works with.
 */
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Shell;
using SelleZo.Sequence.Forms.Core;

namespace SelleZo.Sequence.UXStudio.Views.AspUrl
{
	public class AspUrlFormViewTemplateWindowView : ComponentDesignerWindowView<AspFormViewTemplate>
	{
		#region Designer controls
		protected global::SelleZo.Sequence.Design.Web.UI.Shell.ApplicationWindow ApplicationWindow;

		protected global::SelleZo.Sequence.Design.Web.UI.Shell.DocumentWindow DocumentWindow;
		#endregion
		#region Properties

		public override ApplicationWindow Window
		{
			get
			{
				return ApplicationWindow;
			}
		}

		#endregion
		
	}
}
