/*
 * Gives organization-tree pages a way to write a client-side GetMsg lookup, built from the message
 * rows for the PageNum query value and the current UI culture, and a way to end a page by showing
 * one of those messages.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
	public class ObsTreeBase : BasePages.ObsSecuredPage
	{
		protected void AddJSGetMsg() 
		{
			SqlDataReader objDR = null;
			string       strPageNum = Request.QueryString["PageNum"];
			string strSQL = "SELECT * FROM VIEWMsg WHERE fldPageNum = @PageNum AND fldCulture = @Culture ORDER BY fldMsgCode";
			try 
			{
				SqlParameter oSqlParameter1 = new SqlParameter("@PageNum", SqlDbType.Int);
				SqlParameter oSqlParameter2 = new SqlParameter("@Culture", SqlDbType.NVarChar, 10);
				oSqlParameter1.Value = strPageNum;
				oSqlParameter2.Value = GlobalizationInfo.Current.UICulture.Name;
				objDR = Util.GetDataReader(strSQL, CommandType.Text, oSqlParameter1, oSqlParameter2);
				var strBuilder = new System.Text.StringBuilder();

				strBuilder.Append("<script type=\"text/javascript\">\n<!--\n\t");
				strBuilder.Append("function GetMsg(MsgCode)\n\t{\n\t\t");
				strBuilder.Append("switch (MsgCode)\n\t\t{\n\t\t\t");

				// Each row becomes a switch case that returns its encoded text, in message-code
				// order, and a code with no row returns "No Message". On any error the error is
				// logged and nothing is written, and the finally block closes the reader either
				// way.
				while (objDR.Read()) 
				{
					strBuilder.AppendFormat("case {0}:\n\t\t\t\t", objDR["fldMsgCode"]);
					strBuilder.AppendFormat("return \"{0}\";\n\t\t\t", HttpUtility.JavaScriptStringEncode(objDR["fldMsgText"].ToString()));
				}
				strBuilder.Append("default:\n\t\t\t\t");
				strBuilder.Append("return \"No Message\";\n\t\t");
				strBuilder.Append("}\n\t}\n");
				strBuilder.Append("//-->\n</script>\n");
				Response.Write(strBuilder.ToString());
			}
			catch(Exception err) 
			{
				Util.LogError(err, "Tables/OrgTree/OrgUpdateBase.cs", "AddJSGetMsg");
			}
			finally
			{
				if ( objDR != null )
					objDR.Close();
			}
		}

		protected void Exit() 
		{
			var strBuilder = new System.Text.StringBuilder();
			strBuilder.Append("<script type=\"text/javascript\">\n<!--\n\t");
			// Relies on GetMsg having been written earlier in the same response, for example by
			// AddJSGetMsg. The script shows message code 7 and then navigates to empty.htm.
			strBuilder.Append("alert (GetMsg(7));\n\t");
			strBuilder.Append("window.navigate(\"empty.htm\");\n");
			strBuilder.Append("//-->\n</script>\n");
			Response.Write(strBuilder.ToString());
		}
	}
}
