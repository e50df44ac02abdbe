/*
 * Base page for organization updates. It resolves its security group from the OrgCookie cookie
 * before the base pre-init runs, and it provides two client-script helpers. AddJSGetMsg writes a
 * GetMsg(code) function filled with localized page messages, and Exit writes a script that shows
 * message 7 and navigates to empty.htm. Exit's script calls GetMsg, so AddJSGetMsg must have
 * written that function earlier in the same response.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Specifications;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Controls.Web;

namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
	public class OrgUpdateBase : ObsGroupSecuredPage 
	{
		#region Variable Declaration 

		protected string OrgNumber;
		protected string OrgChild;
		protected string OrgTitle;
		protected int OrgId;
		
		#endregion

		#region Page Life Cycle Methods

		protected override void OnPreInit(EventArgs e)
		{
			// group is assigned before base.OnPreInit runs. The OrgCookie cookie must be present,
			// because a missing cookie makes .Value throw.
			int UserGroupId = GetGroupId(Request.Cookies["OrgCookie"].Value);
			group = ObsService.GetGroupById(UserGroupId);
			base.OnPreInit(e);
		}
		
		#endregion
		
		
		protected void AddJSGetMsg()
		{
			SqlDataReader dr = null;
			string pageNum = Request.QueryString["PageNum"];
			// Returns this page's messages in the current UI culture, plus en-GB text for codes
			// the culture lacks, sorted by code. Example: if the culture has codes 1 and 3 and
			// en-GB has 1, 2 and 3, the result gives 1 and 3 from the culture and 2 from en-GB.
			const string sqlMsgs =
				@"
SELECT	fldMsgCode, fldMsgText
FROM	VIEWMsg
WHERE	fldPageNum = @PageNum
			AND fldCulture = @Culture
UNION ALL
SELECT	fldMsgCode, fldMsgText
FROM	VIEWMsg
WHERE	fldPageNum = @PageNum
			AND fldCulture = 'en-GB'
			AND fldMsgCode NOT IN
				(
					SELECT	fldMsgCode
					FROM	VIEWMsg
					WHERE	fldPageNum = @PageNum
								AND fldCulture = @Culture
				)
ORDER	BY fldMsgCode
            ";

			try
			{
				SqlParameter paramPageNum = new SqlParameter("@PageNum", SqlDbType.Int);
				SqlParameter paramCulture = new SqlParameter("@Culture", SqlDbType.NVarChar, 10);
				paramPageNum.Value = pageNum;
				paramCulture.Value = GlobalizationInfo.Current.UICulture.Name;
				
				dr = Util.GetDataReader(sqlMsgs, System.Data.CommandType.Text, new SqlParameter[]{paramPageNum, paramCulture});

				StringBuilder script = new StringBuilder();

				script.Append("<script type=\"text/javascript\">\n<!--\n\t");
				script.Append("function GetMsg(MsgCode)\n\t{\n\t\t");
				script.Append("switch (MsgCode)\n\t\t{\n\t\t\t");
				
				while (dr.Read())
				{
					script.AppendFormat("case {0}:\n\t\t\t\t", dr["fldMsgCode"]);
					// Each code becomes a case that returns the JavaScript-encoded text. Codes not
					// in the result fall to the default case and return No Message.
					script.AppendFormat("return \"{0}\";\n\t\t\t", HttpUtility.JavaScriptStringEncode(dr["fldMsgText"].ToString()));
				}

				script.Append("default:\n\t\t\t\t");
				script.Append("return \"No Message\";\n\t\t");
				script.Append("}\n\t}\n");
				
				script.Append("//-->\n</script>\n");
				Response.Write(script.ToString());
			}
			catch (Exception exc)
			{
				// On failure nothing is written, so the page gets no GetMsg function.
				Util.LogError(exc, "Tables/OrgTree/OrgUpdateBase.cs","AddJSGetMsg");
			}
			finally
			{
				if (dr != null)
					dr.Close();
			}
		}

		/// <summary>
		/// Writes a script that alerts message 7 through GetMsg and then navigates the window to
		/// empty.htm.
		/// </summary>
		protected void Exit()
		{
			StringBuilder script = new StringBuilder();
			script.Append("<script type=\"text/javascript\">\n<!--\n\t");
			script.Append("alert (GetMsg(7));\n\t");
			script.Append("window.navigate(\"empty.htm\");\n");
			script.Append("//-->\n</script>\n");

			Response.Write(script.ToString());
		}

	}
}
