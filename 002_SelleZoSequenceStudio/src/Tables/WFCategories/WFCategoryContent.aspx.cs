/*
 * Renders the workflow-category page: a one-row tree holding a root categories node, plus client
 * script for context menus and messages. Page_Load sets text direction and body handlers, builds
 * the tree only on the first request, and registers the menu and message scripts on every request.
 * The menu script is built twice from AdministrationService.GetMenu rows, once for the current UI
 * culture and once for en-US. Each build produces a JavaScript function that assembles menu HTML
 * for a given menu number and permission level.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Resources;
using System.Security.Principal;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Studio.Resources;

namespace SelleZo.Sequence.Studio.Tables.WFCategories
{
	/// <summary>
	/// Summary description for WFCatContent.
	/// </summary>
	public class WFCatContent : BasePages.AdministrationSecuredPage
	{
		protected HtmlGenericControl body;
		protected HtmlForm Form1;
		protected Table CH0;

		protected override void InitializePermissionViolationMessage()
		{
			PermissionViolationMessage = "You don't have sufficient permissions to manage workflow categories.";
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Left-to-right users get automatic scrolling and ltr direction, while others get a
			// forced scrollbar and rtl.
			if (CurrentUser.CurrentUserInfo.Ltr)
			{
				body.Attributes["scroll"] = "auto";
				body.Attributes["dir"] = "ltr";
			}
			else
			{
				body.Attributes["scroll"] = "yes";
				body.Attributes["dir"] = "rtl";
			}
			body.Attributes["oncontextmenu"] = "return false";
			body.Attributes["onload"] = "window_onload()";
			// The tree row is added only on the first request, but the scripts below are
			// registered every time.
			if (!IsPostBack)	BuildTree();
			CreateMenuJavascript();
			BuildMessages();
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
		}
		#endregion

		private void CreateMenuJavascript()
		{
			IDataReader objDdlReader = null;
			try
			{
				int intMenuNum = 0;
				// A missing or non-numeric PageNum leaves the menu number at 0.
				int.TryParse(Request["PageNum"],out intMenuNum);

				objDdlReader = AdministrationService.GetMenu(intMenuNum, GlobalizationInfo.Current.UICulture.Name);

				var strBuilder = new System.Text.StringBuilder();
				strBuilder.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
				strBuilder.Append("function CreateUserPopup(MenuNum, PermLevel)\n\t{\n\t\t");
				strBuilder.Append("var strHTM=\"\";\n\t\t\n\t\t");

				string Url = VirtualPathUtility.ToAbsolute("~/");
				string strMenuImg;
				while (objDdlReader.Read()) 
				{
					// Rows with a non-empty fldPic get an image whose src is the application root
					// followed by that value, and the rest get a non-breaking space in the icon
					// cell.
					if (!DBNull.Value.Equals(objDdlReader["fldPic"]) && objDdlReader["fldPic"].ToString().Length > 0)
					{
						// The backslash-quote sequences emit escaped quotes into the script, so
						// the attribute quotes stay inside the double-quoted JavaScript string.
						strMenuImg = string.Format("<img src=\\\"{0}{1}\\\">", Url, objDdlReader["fldPic"]);
					}
					else 
					{
						strMenuImg = "&nbsp;";
					}

					// The opening brace is passed as the {2} argument because a literal brace in a
					// format string would need escaping. The emitted test shows a row only when
					// PermLevel is at least its fldPermLevel and MenuNum equals its fldMenuNum.
					// For example, CreateUserPopup(1, 3) includes a row with level 2 and menu 1,
					// but not one with level 4.
					strBuilder.AppendFormat("if ((PermLevel >= {0}) && (MenuNum == {1}))\n\t\t{2}\n\t\t\t",	objDdlReader["fldPermLevel"], objDdlReader["fldMenuNum"], "{");
					// A fldParent of -1 renders a plain header row with no click handler, while
					// other rows highlight on hover and call objMenuTbl_OnClick with their
					// fldValue. The cast throws if the column is not an int, and the catch then
					// leaves the whole menu script unregistered.
					if ((int)objDdlReader["fldParent"] == -1) 
					{
						strBuilder.AppendFormat("strHTM += \"<table cellpadding=0 cellspacing=0  STYLE=\\\"position:relative; top:0; left:0;width:100%; background-color:#eeeeee;height:22px; color:black; font-family:verdana;font-size:11px;\\\"><tr><td style=\\\"BACKGROUND-COLOR:#EFEDDE;WIDTH:20px;\\\" align=center> {0}</td><td>&nbsp;{1}</td></tr></table>\";\n\t\t",
							strMenuImg, objDdlReader["fldText"]);
					}
					else 
					{
						strBuilder.AppendFormat("strHTM += \"<table cellpadding=0 cellspacing=0  STYLE=\\\"position:relative; top:0; left:0;width:100%; background-color:#FCFCF9;height:22px; color:black; font-family:verdana;font-size:11px; cursor:hand\\\" onmouseover=\\\"this.style.background='#c2d3fc'\\\" onmouseout=\\\"this.style.background='#fcfcf9'\\\" onclick=\\\"objMenuTbl_OnClick('{0}');\\\"><tr><td style=\\\"BACKGROUND-COLOR:#EFEDDE;WIDTH:20px;\\\" align=center> {1}</td><td>&nbsp;{2}</td></tr></table>\";\n\t\t",
							objDdlReader["fldValue"], strMenuImg, objDdlReader["fldText"]);
					}
					strBuilder.Append("}\n\t\t\n\t\t");
				}
				strBuilder.Append("document.getElementById(\"oContext\").innerHTML = strHTM;\n\t}\n\t\n\t");

				strBuilder.Append("function CreateUserPopupFlat(MenuNum, PermLevel)\n\t{\n\t\t");
				strBuilder.Append("CreateUserPopup(MenuNum, PermLevel);\n\t}\n\t\n\t");
				// The first reader is closed before the variable is reused for the en-US query.
				// The finally block closes only the reader the variable holds last.
				objDdlReader.Close();

				strBuilder.Append("function CreateUserPopupEnglish(MenuNum, PermLevel)\n\t{\n\t\t");
				strBuilder.Append("var strHTM=\"\";\n\t\t\n\t\t");

				// Uses the same row logic with the culture fixed to en-US, and emits it as
				// CreateUserPopupEnglish, so the client can build an English menu whatever the UI
				// culture.
				objDdlReader = AdministrationService.GetMenu(intMenuNum, "en-US");
				while (objDdlReader.Read()) 
				{
					if (!DBNull.Value.Equals(objDdlReader["fldPic"]) && objDdlReader["fldPic"].ToString().Length > 0)
					{
						strMenuImg = string.Format("<img src=\\\"{0}{1}\\\">", Url, objDdlReader["fldPic"]);
					}
					else 
					{
						strMenuImg = "&nbsp;";
					}

					strBuilder.AppendFormat("if((PermLevel >= {0}) && (MenuNum == {1}))\n\t\t{2}\n\t\t\t",	objDdlReader["fldPermLevel"], objDdlReader["fldMenuNum"], "{");
					if ((int)objDdlReader["fldParent"] == -1) 
					{
						strBuilder.AppendFormat("strHTM += \"<table cellpadding=0 cellspacing=0  STYLE=\\\"position:relative; top:0; left:0;width:100%; background-color:#eeeeee;height:22px; color:black; font-family:verdana;font-size:11px;\\\"><tr><td style=\\\"BACKGROUND-COLOR:#EFEDDE;WIDTH:20px;\\\" align=center> {0}</td><td>&nbsp;{1}</td></tr></table>\";\n\t\t",
							strMenuImg, objDdlReader["fldText"]);
					}
					else 
					{
						strBuilder.AppendFormat("strHTM += \"<table cellpadding=0 cellspacing=0  STYLE=\\\"position:relative; top:0; left:0;width:100%; background-color:#FCFCF9;height:22px; color:black; font-family:verdana;font-size:11px; cursor:hand\\\" onmouseover=\\\"this.style.background='#c2d3fc'\\\" onmouseout=\\\"this.style.background='#fcfcf9'\\\" onclick=\\\"objMenuTbl_OnClick('{0}');\\\"><tr><td style=\\\"BACKGROUND-COLOR:#EFEDDE;WIDTH:20px;\\\" align=center> {1}</td><td>&nbsp;{2}</td></tr></table>\";\n\t\t",
							objDdlReader["fldValue"], strMenuImg, objDdlReader["fldText"]);
					}
					strBuilder.Append("}\n\t\t\n\t\t");
				}
				strBuilder.Append("document.getElementById(\"oContext\").innerHTML = strHTM;\n\t}\n");

				strBuilder.Append("//-->\n</script>\n");
				// Both popup functions and the flat alias go out in one block under the key Menu.
				Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "Menu", strBuilder.ToString());
			}
			catch(Exception err) 
			{
				Util.LogError(err, "Tables/WFCategories/WFCatContent.aspx", "CreateMenuJavascript");
			}
			finally
			{
				if ( objDdlReader != null )
					objDdlReader.Close();
			}
		}

		private void BuildTree()
		{

			string nobeName = RsFieldLabels.Categories;
			int level = 1;
			int children = 3;

			// Arguments are positional: the local level (1) fills GetNode's children parameter, so
			// the root gets the expand image, and the local children (3) fills permCode. typeCode
			// and iconKey are both 5, level is "0", and the categories label serves as both
			// docName and nodeName.
			GetNode(CH0, Guid.Empty, "Null", level, children, 5, Guid.Empty.ToString(), nobeName, nobeName, 5, "0");
		}

		/// <summary>
		/// Adds one table row for a tree node: nine hidden cells carrying its data, then an
		/// expander cell, then the visible cell with the icon and name. Element IDs are a prefix
		/// plus the key in Guid "N" format, which is 32 hex digits without hyphens, so the row,
		/// icon, expander, cell and span of one node share one suffix.
		/// </summary>
		private void GetNode(Table table, Guid nodeKey, string parent, int children, int permCode, int typeCode, string docId, string docName, string nodeName, int iconKey, string level)
		{
			TableRow row = new TableRow();
			row.ID = string.Format("TR{0:N}", nodeKey);
			row.Style["display"] = "block";
			row.CssClass = "universalClass";
			row.Style["font-size"] = "11px";
			row.Style["font-weight"] = "normal";
			table.Rows.Add(row);
			
			TableCell cell = new TableCell();
			cell.Style["display"] = "none";
			cell.Text = nodeKey.ToString();
			row.Cells.Add(cell);

			cell = new TableCell();
			cell.Style["display"] = "none";
			cell.Text = parent;
			row.Cells.Add(cell);

			cell = new TableCell();
			cell.Style["display"] = "none";
			cell.Text =children.ToString();
			row.Cells.Add(cell);

			cell = new TableCell();
			cell.Style["display"] = "none";
			cell.Text = permCode.ToString();
			row.Cells.Add(cell);

			cell = new TableCell();
			cell.Style["display"] = "none";
			cell.Text = typeCode.ToString();
			row.Cells.Add(cell);

			cell = new TableCell();
			cell.Style["display"] = "none";
			cell.Text = docId;
			row.Cells.Add(cell);

			cell = new TableCell();
			cell.Style["display"] = "none";
			cell.Text = docName;
            row.Cells.Add(cell);

			cell = new TableCell();
			cell.Style["display"] = "none";
			// The hidden cells follow their own order, not the parameter order: key, parent,
			// children, permCode, typeCode, docId and docName, then level eighth and iconKey
			// ninth.
			cell.Text = level;
			row.Cells.Add(cell);
			
			cell = new TableCell();
			cell.Style["display"] = "none";
			cell.Text = iconKey.ToString();
			row.Cells.Add(cell);
			
			HtmlImage objImgTree = new HtmlImage();
			objImgTree.ID = string.Format("ico{0:N}", nodeKey);
			// The icon file is named by iconKey, so 5 gives ../../images/TreeImg/ImgOrg/5.gif.
			objImgTree.Src =  "../../images/TreeImg/ImgOrg/" + iconKey + ".gif";
			objImgTree.Attributes["onmousedown"] = "return node_onmousedown()";
			objImgTree.Style["height"] = "16px";
			objImgTree.Style["width"] = "16px";
			objImgTree.Style["vertical-align"] = "top";

			HtmlGenericControl spanNodeName = new HtmlGenericControl("span");
			spanNodeName.ID = string.Format("Sp{0:N}", nodeKey);

			HtmlGenericControl objHTML = new HtmlGenericControl("div");
			objHTML.Controls.Add(new LiteralControl("&nbsp;"));
			objHTML.Controls.Add(objImgTree);
			objHTML.Controls.Add(new LiteralControl("&nbsp;" + nodeName));
			// Only a children value of exactly 1 gets the clickable plus image. Any other value
			// gets a cell of three non-breaking spaces instead.
			if (children == 1)
			{
				HtmlImage objImg = new HtmlImage();
				objImg.ID = string.Format("img{0:N}", nodeKey);
				objImg.Attributes["onmousedown"] = "return img_onmousedown()";
				objImg.Src = "../../images/TreeImg/plus.gif";
				objImg.Style["cursor"] = "hand";
				objImg.Style["position"] = "relative";
				objImg.Style["top"] = "2px";
				objImg.Width = 9;
				objImg.Height = 9;

				cell = new TableCell();
				cell.VerticalAlign = VerticalAlign.Top;
				cell.Controls.Add(new LiteralControl("&nbsp;"));
				cell.Controls.Add(objImg);
				row.Cells.Add(cell);
			}
			else 
			{
				cell = new TableCell();
				cell.Controls.Add(new LiteralControl("&nbsp;&nbsp;&nbsp;"));
				row.Cells.Add(cell);
			}

			cell = new TableCell();
			cell.ID = string.Format("TD{0:N}", nodeKey);
			cell.Attributes["onmousedown"] = "return node_onmousedown()";
			cell.Attributes["onmouseover"] = "return node_onmouseover()";
			cell.Attributes["onmouseout"] = "return node_onmouseout()";
			cell.Controls.Add(objHTML);
			cell.Controls.Add(spanNodeName);
			row.Cells.Add(cell);
			
		}

		/// <summary>
		/// This Sub Builds a clientside Messages Array
		/// </summary>
		protected void BuildMessages()
		{
			System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
			// Unlike the culture-based GetMsg in ObsTreeBase, rows here are filtered by the
			// integer language code held in Session["EmpLng"], together with the PageNum query
			// value.
			string strSQL = "SELECT * FROM VIEWMsg WHERE fldPageNum = @PageNum AND fldLanguageCode = @EmpLng ORDER BY fldMsgCode";
			SqlDataReader oSqlDataReader = null;
			try
			{
				SqlParameter oSqlParameter1;
				SqlParameter oSqlParameter2;
				oSqlParameter1 = new SqlParameter("@PageNum", SqlDbType.Int);
				oSqlParameter2 = new SqlParameter("@EmpLng", SqlDbType.Int);
				oSqlParameter1.Value = Request.QueryString["PageNum"];
				oSqlParameter2.Value = Session["EmpLng"];
				oSqlDataReader = Util.GetDataReader(strSQL, CommandType.Text, oSqlParameter1, oSqlParameter2);

				strBuilder.Append("<script type=\"text/javascript\">\n<!--\n\t");
				strBuilder.Append("function GetMsg(MsgCode)\n\t{\n\t\t");
				strBuilder.Append("switch (MsgCode)\n\t\t{\n\t\t\t");

				while (oSqlDataReader.Read()) 
				{
					strBuilder.AppendFormat("case {0}:\n\t\t\t\t", oSqlDataReader["fldMsgCode"]);
					// Message text is encoded and put inside a double-quoted JavaScript string.
					strBuilder.AppendFormat("return \"{0}\";\n\t\t\t", HttpUtility.JavaScriptStringEncode(oSqlDataReader["fldMsgText"].ToString()));
				}
				strBuilder.Append("default:\n\t\t\t\t");
				strBuilder.Append("return \"No Message\";\n\t\t}\n\t");
				strBuilder.Append("}\n");
				strBuilder.Append("//-->\n</script>\n");
				
				// Registered as a startup script under the key buildMessage. On any error the
				// error is logged and no GetMsg function is registered, and the reader is closed
				// either way.
				Page.ClientScript.RegisterStartupScript(typeof(Page), "buildMessage",strBuilder.ToString());
			}
			catch(Exception err)
			{
				Util.LogError(err, "Tables/WFCategories/WFCatContenta.aspx", "BuildMessages");
			}
			finally
			{
				if ( oSqlDataReader != null )
					oSqlDataReader.Close();
			}
		}
	}
}
