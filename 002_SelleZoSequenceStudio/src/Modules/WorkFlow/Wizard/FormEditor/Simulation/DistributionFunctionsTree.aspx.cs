/*
 * Renders the distribution functions list as an expandable tree of nested server-side HTML tables.
 * BuildTree reads SPTreeDistibutionsFunctionsList row by row and passes each row to GetNode, which
 * adds a table row to the current container. A top-level row gets a hidden child table that
 * GetNode returns. BuildTree makes that table the container for the following lower-level rows
 * until the next top-level row resets it to CH0. Expanding, hovering and double-clicking are
 * handled by the client script functions named in the emitted attributes.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Administration;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.Simulation
{
	public partial class DistributionFunctionsTree : AdministrationSecuredPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		/// <summary>
		/// This is the root table of the tree; BuildTree fills it on every request, postbacks
		/// included.
		/// </summary>
		protected System.Web.UI.WebControls.Table CH0;
	
		protected void Page_Load(object sender, System.EventArgs e)
		{
			this.BuildTree();
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			this.InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion
		
		protected void BuildTree()
		{
			SqlDataReader dr = null;

			try
			{
				Table CH = this.CH0;
				// PrevLevelId starts at 0, and CH already points at the root table for the first
				// row.
				int PrevLevelId = 0;
				string NodeKey = string.Empty;
				string DocId = string.Empty;
				string DocName = string.Empty;
				string IconKey = string.Empty;
			
				dr = Util.GetDataReader("SPTreeDistibutionsFunctionsList", System.Data.CommandType.StoredProcedure, null);

				while (dr.Read())
				{
					string CssClass = string.Empty;
					string Style = string.Empty;
					string Indent = string.Empty;
					string Space = string.Empty;
					string IndentSize = string.Empty;
					int Children = 0;
					
					string NodeName = Util.NVL(dr["fldFunctionName"], string.Empty);
					// The non-breaking space is appended before NVL, so a null description shows
					// as "&nbsp;" and not as empty.
					string NodeDesc = Util.NVL(dr["fldFunctionDesc"] + "&nbsp;", string.Empty);
					// fldFunctionLevel is 1-based and a null level counts as 1, so LevelId is 0
					// for top-level rows and 1 or more for the rest.
					int LevelId = Util.NVL(dr["fldFunctionLevel"], 1) - 1;
					int tmp_id = LevelId;
					
					
					// Top-level rows are marked as having children and get icon key 5; other rows
					// get 8. GetNode turns these into images/TreeImg/ImgOrg/5.gif or 8.gif.
					if (LevelId == 0)
					{
						Children = 1;
						IndentSize = "5";
					}
					else
					{
						Children = 0;
						IndentSize = "8";
					}
					
					string DocID = Util.NVL(dr["fldFunctionName"], string.Empty);
					string DocNAME = Util.NVL(dr["fldFunctionDesc"], string.Empty);
				
					// Root rows always go to the root table. This
					// supports two levels only: a root followed by its leaves.
					if (LevelId == 0)
					{
						CH = this.CH0;
					}

					// Arguments bind by position. The function name becomes the node key and
					// control ID suffix, the padded description becomes the visible label, and
					// IndentSize becomes the icon key.
					Table tmpTable = this.GetNode(CH, NodeName, Children, DocID, DocNAME, NodeDesc, IndentSize, LevelId.ToString(), PrevLevelId.ToString());

					// A leaf returns null, so CH stays on the current parent's child table and
					// later leaves are added under that parent.
					if (tmpTable != null)
						CH = tmpTable;
					
					PrevLevelId = LevelId;
				}
			}
			catch(Exception ex)
			{
				Util.LogError(ex, "Modules/Workflow/Wizard/FormEditor/Simulation/DistibutionFunctionsTree.aspx", "BuildTree");
			}
			finally
			{
				if (dr != null)
				{
					dr.Close();
				}
			}
		}
		
		/// <summary>
		/// Appends one row for a node to table. Returns the hidden child table when Children is 1,
		/// or null otherwise. Control IDs with the TR, ico, img, CH and TD prefixes are built from
		/// NodeKey, so they are unique only as long as function names are.
		/// </summary>
		protected Table GetNode(Table table, string NodeKey, int Children, string DocId, string DocName, string NodeName, string IconKey, string LevelId, string PrevLevelId)
		{
			string CssClass = string.Empty;
			string Style = string.Empty;
			string Indent = string.Empty;
			string Space = string.Empty;
			string Toggle = string.Empty;
			Table node = null;
		
			TableRow nodeTR = new TableRow();
			nodeTR.ID = "TR" + NodeKey;
			nodeTR.Style["display"] = "block";
			nodeTR.CssClass = "universalClass";
			nodeTR.Style["font-size"] = "11px";
			nodeTR.Style["font-weight"] = "normal";
			table.Rows.Add(nodeTR); 
		
			// Six hidden cells come first, in a fixed order: key, blank, child flag, blank, id and
			// name. They are told apart only by position, so inserting or reordering cells changes
			// what each index holds.
			TableCell nodeTD = new TableCell();
			nodeTD.Style["display"] = "none"; 
			nodeTD.Text = NodeKey;
			nodeTR.Cells.Add(nodeTD);
			
			nodeTD = new TableCell();
			nodeTD.Style["display"] = "none"; 
			nodeTD.Text = string.Empty;
			nodeTR.Cells.Add(nodeTD);
			
			nodeTD = new TableCell();
			nodeTD.Style["display"] = "none";
			nodeTD.Text = Children.ToString(); 
			nodeTR.Cells.Add(nodeTD);

			nodeTD = new TableCell();
			nodeTD.Style["display"] = "none";
			nodeTD.Text = string.Empty; 
			nodeTR.Cells.Add(nodeTD);
					
			nodeTD = new TableCell();
			nodeTD.Style["display"] = "none"; 
			nodeTD.Text = DocId;
			nodeTR.Cells.Add(nodeTD);
			
			nodeTD = new TableCell();
			nodeTD.Style["display"] = "none"; 
			nodeTD.Text = DocName;
			nodeTR.Cells.Add(nodeTD); 
		
			HtmlImage img = new HtmlImage();
			img.ID = "ico" + NodeKey;
			img.Src = "../../../../../images/TreeImg/ImgOrg/" + IconKey + ".gif";
			img.Style["height"] = "16px";
			img.Style["width"] = "16px";
			img.Style["vertical-align"] = "top";
			
			HtmlGenericControl divControl = new HtmlGenericControl("div");
			divControl.Controls.Add(new LiteralControl("&nbsp;"));
			divControl.Controls.Add(img);
			divControl.Controls.Add(new LiteralControl("&nbsp;" + NodeName));

			nodeTD = new TableCell();
			// Parent nodes get a clickable plus image and a collapsed child table. Leaves get
			// three spaces instead, so their labels line up with those of parents.
			if (Children == 1)
			{
				HtmlImage img2 = new HtmlImage();
				img2.ID = "img" + NodeKey;
				img2.Attributes["onclick"] = "return img_onmousedown()";
				img2.Style["cursor"] = "hand";
				img2.Style["position"] = "relative";
				img2.Style["top"] = "2px";
				img2.Width = 9;
				img2.Height = 9;
				img2.Src = "../../../../../images/TreeImg/plus.gif";
				
				nodeTD.VerticalAlign = VerticalAlign.Top; 
				nodeTD.Controls.Add(new LiteralControl("&nbsp;"));
				nodeTD.Controls.Add(img2);
				
				node = new Table();
				node.ID = "CH" + NodeKey;
				node.CssClass = "universalClass"; 
				node.Style["display"] = "none"; 
				node.Style["font-size"] = "11px";
				node.BorderWidth = 0;
				node.CellPadding = 1;
				node.CellSpacing = 0;
			}
			else
			{
				nodeTD.Controls.Add(new LiteralControl("&nbsp;&nbsp;&nbsp;"));
			}
			nodeTR.Cells.Add(nodeTD);
			
			nodeTD = new TableCell();
			nodeTD.ID = "TD" + NodeKey;
			nodeTD.Wrap = false;
			nodeTD.Attributes["ondblclick"] = "return node_dblclick()";
			nodeTD.Attributes["onmouseover"] = "return node_onmouseover()";
			nodeTD.Attributes["onmouseout"] = "return node_onmouseout()";
			nodeTD.Controls.Add(divControl);
			
			if (node != null)
			{
				// The child table is placed inside the label cell, under the parent's label, and
				// stays hidden by its display:none style.
				nodeTD.Controls.Add(node);
			}
	
			nodeTR.Cells.Add(nodeTD);
			
			return node;
		}
	}
}
