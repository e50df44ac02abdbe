/*
 * Script-callable web service that reads and writes single form designer option values by name,
 * scoping each call to the page name of the current form designer option service.
 */
using System.Web;
using System.Web.Services;
using System.Web.Script.Services;

using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Design.Web.UI.Shell;

namespace SelleZo.Sequence.UXStudio.DesignerOption
{
	[WebService(Namespace = "http://designer.example/sequence/2012/01/Design/Option")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ScriptService]
	public class FormDesignerOptionUtilityService : DesignerOptionService
	{
		/// <summary>
		/// Session state is enabled for this method, as for the getter below.
		/// </summary>
		[WebMethod(true)]
		public void SetFormDesignerOptionValue(string valueName, object value)
		{
			base.SetOptionValue(this.PageName, valueName, value);
		}

	    [WebMethod(true)]
		public object GetFormDesignerOptionValue(string valueName)
		{
			return base.GetOptionValue(this.PageName, valueName);
		}

		private string PageName
		{
			get
			{
				return this.DesignerOptionServiceWrapper.GetFormDesigner().PageName;
			}
		}
	}
}
