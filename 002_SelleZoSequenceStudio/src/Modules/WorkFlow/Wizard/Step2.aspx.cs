/*
 * Wizard step page that adds only a tagTitle control field; all its other behaviour comes from
 * ActivityPage<Activity>.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard
{
	/// <summary>
	/// Summary description for Step2.
	/// </summary>
	public class Step2 : ActivityPage<Activity>
	{
		protected System.Web.UI.HtmlControls.HtmlTitle tagTitle;
	}
}
