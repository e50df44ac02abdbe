/*
 * Answers a name-existence request with a fixed reply: Page_Load writes the text "False" to the
 * response and never reads the request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard
{
	/// <summary>
	/// Summary description for XmlHttpCheckNameExist.
	/// </summary>
	public class XmlHttpCheckNameExist : ActivityPage<Activity>
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
			Response.Write(false);
		}
	}
}
