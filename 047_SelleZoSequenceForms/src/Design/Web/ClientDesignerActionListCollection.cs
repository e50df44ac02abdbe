/*
 * Holds the design-time HTML of an element's designer action panel and whether that panel opens by
 * itself, both filled by one call to Initialize.
 */
using System.Web;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Web.UI;
using SelleZo.Sequence.Forms.Design.Utility;

namespace SelleZo.Sequence.Forms.Design.Web
{
	public class ClientDesignerActionListCollection
	{
		public ClientDesignerActionListCollection()
		{

		}

		public bool AutoShow
		{
			get;
			set;
		}

		public string DesignTimeHtml
		{
			get;
			set;
		}

		internal void Initialize(FormElementDesigner formElementDesigner)
		{
			bool autoShow;
			// DesignerActionPanel returns the HTML and reports the auto-show flag through the out
			// parameter, which is then copied to AutoShow.
			DesignTimeHtml = DesignerActionPanel.GetDesignTimeHtml(formElementDesigner, out autoShow);
			AutoShow = autoShow;
		}
	}
}
