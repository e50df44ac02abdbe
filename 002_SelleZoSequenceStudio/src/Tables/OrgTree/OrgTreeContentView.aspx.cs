/*
 * Renders the organization tree in the same way as OrgTreeContent, but without popup menus or
 * message scripts. On first load BuildTree reads nodes from spOrgAndEmpNuggets for
 * Session["EmpId"] and GetNode appends one row per node to CH0. Meanwhile Page_Load resolves the
 * key to preselect and keeps it in ViewState for RegisterJSVariables. Only the Key and EmpLng
 * variables are written as client script.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Text;
using System.Security.Principal;
using System.Web.Configuration;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Specifications;
using SelleZo.Security.Providers;

namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
	public class OrgTreeViewContent : ObsTreeBase
	{
		protected System.Web.UI.HtmlControls.HtmlGenericControl body;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.HtmlControls.HtmlTable MainFrame;
		protected System.Web.UI.WebControls.Table CH0;
		protected System.Web.UI.WebControls.HyperLink hpCompany;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Direction is applied on every request. Ltr anchors MainFrame to the left with dir
			// ltr; otherwise MainFrame is anchored right with dir rtl.
			if (CurrentUser.CurrentUserInfo.Ltr)
			{
				MainFrame.Style["left"]="0px";
				body.Attributes["dir"]="ltr";
			}
			else
			{
				MainFrame.Style["right"]="0px";
				body.Attributes["dir"]="rtl";
			}

			if (!IsPostBack)
			{
				hpCompany.Text=WebConfigurationManager.AppSettings["CompanyName"];

				BuildTree();
				
				if (Request["Delete"]=="yes")
				{
					ViewState["OKey"]=string.Empty;						
				}
				else
				{	
					// Key precedence is MyKey, then Key, then DocKeyCookie, with the cookie used
					// when the value so far is empty or stam. Delete=yes skips all of these and
					// stores an empty key.
					string okey=Request["MyKey"];
					if ((okey==null) || (okey.Length==0))
					{
						okey=Request["Key"];
					}

					if ((okey==null) || (okey.Length==0) || (okey=="stam"))
					{
						if(Request.Cookies["DocKeyCookie"] != null)
							okey=Request.Cookies["DocKeyCookie"].Value ;
					}
					ViewState["OKey"] = (okey != null)? okey: string.Empty;						
				}	
			}

		
			body.Attributes["onload"]="window_onload()";
			body.Attributes["oncontextmenu"]="return false";
			
			// Only the variables script is written here; this page produces no menu or GetMsg
			// script.
			RegisterJSVariables();
		}

		protected override void OnInit(EventArgs e)
		{
		
			InitializeComponent();
			base.OnInit(e);
		}
		
		#region Web Form Designer generated code
		
		private void InitializeComponent()
		{
					
		}
		#endregion
				
		/// <summary>
		/// Runs the same procedure call as OrgTreeContent, except the employee id comes from
		/// Session["EmpId"], so a missing session value leaves the parameter value null. Errors are
		/// logged under this page's name and swallowed, leaving CH0 with the rows added so far.
		/// </summary>
		protected void BuildTree()
		{			
			SqlDataReader drNug= null;

			try
			{
				SqlParameter parmEmp = new SqlParameter("@EmpId", SqlDbType.Int);
				SqlParameter parmParent = new SqlParameter("@Parent", SqlDbType.NVarChar, 500);
				parmEmp.Value = Session["EmpId"];
				parmParent.Value = "TOP";

				drNug = Util.GetDataReader("spOrgAndEmpNuggets", new SqlParameter[]{ parmEmp, parmParent });
				
				while (drNug.Read())
				{
					int iChild = 1;
					// The permission code is 3 for admin rows and 0 otherwise.
					int iPermCode = 3 * Math.Abs(Util.NVL(drNug["fldAdmin"], false) ? 1 : 0);
			
					string strKey= Util.NVL(drNug["fldNumber"], String.Empty);
					// The display name gets a trailing non-breaking space after encoding.
					string Name = Server.HtmlEncode(Util.NVL(drNug["fldName"], String.Empty)) + "&nbsp;";
					int ChangingDeepLevel, LastChangingDeepLevel=0;
					
					if (Util.NVL(drNug["fldChildren"],false))
					{
						ChangingDeepLevel= Util.NVL(drNug["fldLevel"],0);
						LastChangingDeepLevel = ChangingDeepLevel;
						iChild = 1;
					}						
					else
					{
						ChangingDeepLevel = LastChangingDeepLevel + 1;
						iChild = 0;
					}

					string strIntID = Util.NVL(drNug["ID"], "0");
					// The document name is passed unencoded here; GetNode HTML-encodes it when
					// filling the hidden cell.
					string strTempDocName = Util.NVL(drNug["fldName"], string.Empty);
					int intFldIcon= Util.NVL(drNug["fldIcon"],0);
					string strParentId= Util.NVL(drNug["fldParent"], string.Empty);
											
				
					// Read as a string, fldIcon names the gif; read as an int with default 0, it
					// becomes the type code.
					string strTempIconKey=Util.NVL(drNug["fldIcon"], string.Empty);

				
					GetNode(CH0,strKey,strParentId,iChild,iPermCode,intFldIcon,strIntID,strTempDocName,Name, strTempIconKey, ChangingDeepLevel.ToString());
				}
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "Tables/OrgTree/OrgTreeViewContent.aspx","BuildTree");
			} 
			finally
			{
				if (drNug!= null)
					drNug.Close();
			}
			
		}

		/// <summary>
		/// Builds the same row layout as OrgTreeContent: seven hidden data cells, an expander cell
		/// and the name cell. Element IDs are formed from TR, ico, img, TD and Sp plus the node
		/// key.
		/// </summary>
		protected void GetNode(System.Web.UI.WebControls.Table table,string NodeKey,string ParentId, int Children,int PermCode,int TypeCode,string DocID, string DocName,string NodeName,string IconKey, string LevelId)
		{
			TableRow trTreeLine= new TableRow();
			trTreeLine.ID="TR"+NodeKey;
			trTreeLine.Style["display"]="block";
			trTreeLine.CssClass="universalClass";
			trTreeLine.Style["font-size"]="11px"; 
			trTreeLine.Style["font-weight"]="normal"; 

					
		
			// add trTreeLine to the Table
			table.Rows.Add(trTreeLine);

			//"TDKey" Nugget's Key
			TableCell tdKey= new TableCell();
			tdKey.Style["display"]="none";
			tdKey.Text=NodeKey;
			trTreeLine.Cells.Add(tdKey);

			//"TDParent" Nugget's Parent
			TableCell tdParent= new TableCell();
			tdParent.Style["display"]="none";	
			tdParent.Text=ParentId;
			trTreeLine.Cells.Add(tdParent);

			//"TDChild" Has Nugget Children
			TableCell tdChild= new TableCell();
			tdChild.Style["display"]="none";
			tdChild.Text=Children.ToString();
			trTreeLine.Cells.Add(tdChild);

			//"TDPermCode" Permissions Code of employee for this Nugget
			TableCell tdPermCode= new TableCell();
			tdPermCode.Style["display"]="none";
			tdPermCode.Text=PermCode.ToString();
			trTreeLine.Cells.Add(tdPermCode);
			
			//"TDTypeCode" Nugget's type code
			TableCell tdTypeCode= new TableCell();
			tdTypeCode.Style["display"]="none";
			tdTypeCode.Text=TypeCode.ToString();
			trTreeLine.Cells.Add(tdTypeCode);
			
			//"TDDocID" Nugget's document id
			TableCell tdDocID= new TableCell();
			tdDocID.Style["display"]="none";
			tdDocID.Text=DocID.ToString();
			trTreeLine.Cells.Add(tdDocID);

			//"TDDocName" Nugget's document name
			TableCell tdDocName= new TableCell();
			tdDocName.Style["display"]="none";
			// DocName is encoded here, unlike NodeName, which arrives already encoded from
			// BuildTree.
			tdDocName.Text=Server.HtmlEncode(DocName);
			trTreeLine.Cells.Add(tdDocName);

			//IconTable
			HtmlImage imgIcon = new HtmlImage();
			imgIcon.ID="ico" + NodeKey;
			imgIcon.Src= "../../images/TreeImg/ImgOrg/"+IconKey +".gif";
			imgIcon.Attributes["onmousedown"]="return node_onmousedown()";
			imgIcon.Style["height"]="16px";
			imgIcon.Style["width"]="16px";
			imgIcon.Style["vertical-align"]="top";
			
			//SpanTable
			System.Web.UI.HtmlControls.HtmlGenericControl SpanName= new HtmlGenericControl("span");
			SpanName.ID="Sp"+NodeKey;
			
			//DivTable
			HtmlGenericControl div = new HtmlGenericControl("div");
			div.Controls.Add(new LiteralControl("&nbsp;"));
			div.Controls.Add(imgIcon);
			div.Controls.Add(new LiteralControl("&nbsp;" + NodeName));

			// tdKey is reused, first for the expander cell and then for the name cell.
			tdKey= new TableCell();
			
			// Expand image for nuggets that have children
			if (Children==1)
			{
				// Only nodes with children get the plus image; leaves get three non-breaking
				// spaces instead.
				HtmlImage imgChild = new HtmlImage();
				imgChild.ID= "img"+NodeKey;
				imgChild.Attributes["onmousedown"]="return img_onmousedown()";
				imgChild.Style["cursor"]="hand";
				imgChild.Style["position"]="relative";
				imgChild.Style["top"]="2px";
				imgChild.Width=9;
				imgChild.Height=9;
				imgChild.Src="../../images/TreeImg/plus.gif";

				tdKey.VerticalAlign=VerticalAlign.Top;
				tdKey.Controls.Add(new LiteralControl("&nbsp;"));
				tdKey.Controls.Add(imgChild);
			}	
			else
			{	
				tdKey.Controls.Add(new LiteralControl("&nbsp;&nbsp;&nbsp;"));
			}
					
			trTreeLine.Cells.Add(tdKey);

			//"TDName" Nugget's Title  
			tdKey= new TableCell();
			tdKey.ID="TD" + NodeKey;
			tdKey.Wrap=false;
			tdKey.Attributes["onmousedown"]="return node_onmousedown()";
			tdKey.Attributes["onmouseover"]="return node_onmouseover()";
			tdKey.Attributes["onmouseout"]="return node_onmouseout()";
			tdKey.Controls.Add(div);
			tdKey.Controls.Add(SpanName);
			trTreeLine.Cells.Add(tdKey);

		}
		
		/// <summary>
		/// Key is JavaScript-string-encoded and quoted. EmpLng is lower-cased and unquoted, so text
		/// True becomes true. Session["EmpLng"] must be present, or ToString throws.
		/// </summary>
		protected void RegisterJSVariables()
		{
			StringBuilder script = new StringBuilder();		
			script.Append("\n<script type=\"text/javascript\">\n<!--\n\t");

			script.AppendFormat("var Key = \"{0}\";\n\t",HttpUtility.JavaScriptStringEncode(Convert.ToString(ViewState["OKey"])));
			script.AppendFormat("var EmpLng = {0};\n",Session["EmpLng"].ToString().ToLower());

			script.Append("//-->\n</script>\n");

			Response.Write(script.ToString());
		}

		/// <summary>
		/// This is a fixed English message, not looked up by culture.
		/// </summary>
		protected override void InitializePermissionViolationMessage()
		{
			PermissionViolationMessage="You don't have sufficient permissions to access organization structure."; 
		}

	}
} 
