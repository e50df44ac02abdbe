/*
 * Renders a workflow's fields as a nested HTML table tree inside treeDiv. Page_Load reads
 * TemplateID and Mode from the query string, exposes them to client script as WFID and Mode, then
 * calls BuildTree. BuildTree loads every row from spWZFieldsTreeWithOutSelectedAct into the ds
 * field once. GetNode renders one row, and GetSubNode recursively gathers the rows whose fldParent
 * equals a given fldNumber, rescanning the whole table at each level. Rows carry hidden data cells
 * and IDs built from nodeKey, and wire mouse events to client functions such as node_dblclick and
 * img_onmousedown.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard
{
	/// <summary>
	/// Summary description for ActsTree.
	/// </summary>
	public class ActsTree : AdministrationSecuredPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		/// <summary>
		/// Filled by BuildTree and read by GetSubNode, so GetSubNode only works after BuildTree has
		/// loaded it.
		/// </summary>
		private DataSet ds;
		/// <summary>
		/// Overwritten on every GetNode call, so it only holds the key of the most recently
		/// rendered node.
		/// </summary>
		private string nodeKey;
		protected System.Web.UI.HtmlControls.HtmlGenericControl treeDiv;
		string WFID;
	

		protected void Page_Load(object sender, System.EventArgs e)
		{
			
			string mode = string.Empty;
			WFID = SelleZo.Sequence.Studio.Util.NVL(Request.QueryString["TemplateID"],string.Empty);
            if (Request.QueryString["Mode"] != null)
                mode = Request.QueryString["Mode"];

			// Both values are JavaScript-encoded so a quote or backslash from the query string
			// stays inside the single-quoted literals.
			Page.ClientScript.RegisterStartupScript(typeof(Page),"","<script type='text/javascript'> var WFID = '"+ HttpUtility.JavaScriptStringEncode(WFID) +"'; var Mode = '"+HttpUtility.JavaScriptStringEncode(mode)+"'</script>");

			BuildTree();
		}

		private void BuildTree()
		{
			Table MyTable = new Table();
			MyTable.Attributes.Add("border","0");
			MyTable.CellSpacing=0;
			MyTable.CellPadding=0;
			MyTable.ID = "CH0";
			MyTable.CssClass = "universalClass";
			MyTable.Style.Add("cursor","default");
			MyTable.Style.Add("font-size","11px");
			SqlParameter[] paramArray = new SqlParameter[4];
			paramArray[0] = new SqlParameter("@TemplateId",DbType.Int32);
			paramArray[0].Value = WFID;
			paramArray[1] = new SqlParameter("@LangCode",DbType.Int32);
			paramArray[1].Value = Studio.Util.NVL(Session["EmpLng"],1);
			paramArray[2] = new SqlParameter("@ShowStatistics",DbType.Boolean);
			paramArray[2].Value = true;
			paramArray[3] = new SqlParameter("@ActId",DbType.Int32);
			paramArray[3].Value = Studio.Util.NVL(Request.QueryString["TActId"],0);
			// All levels of the tree come from this one result set; the tables below only regroup
			// its first table's rows.
			ds = Studio.Util.GetDataSet("spWZFieldsTreeWithOutSelectedAct",paramArray);

			// Root rows are those whose fldParent is the literal "a". Each root always gets a
			// following row that holds its child table, even when it has no children, unlike the
			// check GetSubNode makes.
			for (int i=0; i < ds.Tables[0].Rows.Count;i++)
			{
				if (ds.Tables[0].Rows[i]["fldParent"].ToString() == "a")
				{
					MyTable.Rows.Add(GetNode(ds.Tables[0].Rows[i]));
					TableRow row = new TableRow();
					TableCell cell = new TableCell();
					cell.Text = "   ";
					row.Cells.Add(cell);
					cell = new TableCell();
					// The first cell of this row indents the child table; the table's ID becomes
					// "CH" plus the root's fldNumber.
					cell.Controls.Add(GetSubNode(ds.Tables[0].Rows[i]["fldNumber"].ToString()));
					row.Cells.Add(cell);
					MyTable.Rows.Add(row);
				}
				
			}
			treeDiv.Controls.Add(MyTable);
		}
		private TableRow GetNode(DataRow rowDS)
		{
			string RdoBtn = string.Empty;
			string Columns = string.Empty;
			string FormFldElemNum=string.Empty, CondValue=string.Empty;
            string Img = string.Empty, NodesIcoPath = string.Empty;
			bool HasChildren = false;

			string Type=rowDS["fldType"].ToString();
			// With fldParentName "Order" and fldName "Total" the key is "{Order}.Total"; it feeds
			// the hidden first cell and the image and cell IDs.
			nodeKey="{" + rowDS["fldParentName"].ToString()+"}."+ rowDS["fldName"].ToString();
			string nodeName=rowDS["fldName"].ToString() + " ";
			string nodeId=rowDS["fldNumber"].ToString();
			string nodeLabel=rowDS["fldName"].ToString();
			string parentId=rowDS["fldParent"].ToString();
			// Icon choice: a node with children, or a childless node at fldLevel "0", uses 2.gif;
			// any other childless node uses 4.gif.
			if (rowDS["fldchildren"].ToString()=="1")
			{
				HasChildren=true;
				Img="2";
			}
			else
			{
				HasChildren=false;
				if (rowDS["fldLevel"].ToString()=="0")
					Img="2";
				else
					Img="4";
				
			}
			TableRow parentRow = new TableRow();
			parentRow.ID="TR"+FormFldElemNum;
			parentRow.CssClass="universalClass";
			parentRow.Style.Add("display","block");
			parentRow.Style.Add("font-size","11px" );
			parentRow.Style.Add("font-weight","normal" );
			// The three hidden cells come first, so the visible toggle or spacer and the label
			// always start at the fourth cell.
			parentRow.Cells.Add(CreateCell(nodeKey));
			parentRow.Cells.Add(CreateCell(nodeId));
			parentRow.Cells.Add(CreateCell(Type));
			
			HtmlImage pageImg = new HtmlImage();
			pageImg.ID="ico"+ nodeKey;
			pageImg.Src="../../../images/TreeImg/ImgAdministration/" + Img +".gif"   ;
			pageImg.Style.Add("height","16px"  );
			pageImg.Style.Add("weight","16px"  );
			pageImg.Style.Add("vertical-align", "top");
			
			// Parents get a plus image bound to img_onmousedown and a label cell with ID "TD" plus
			// nodeKey. Leaves get a spacer and a label cell whose ID is nodeKey itself, carrying
			// the hover and double-click handlers.
			if (HasChildren)
			{
				HtmlImage arr= new HtmlImage();
				arr.ID="img"+ nodeKey;
				arr.Attributes.Add("onmousedown","img_onmousedown();");
				arr.Src= "../../../images/TreeImg/plus.gif";
				arr.Style.Add("position","relative");
				arr.Style.Add("top","2px");
				arr.Style.Add("cursor","hand");
				arr.Width=9;arr.Height=9;
				
				TableCell arrCell = new TableCell();
				
				arrCell.VerticalAlign =VerticalAlign.Top;
				arrCell.Style.Add("padding-left","0px");
				arrCell.Style.Add("padding-right","0px");
				Label lblArrSpace = new Label();
				lblArrSpace.Text =" ";
				arrCell.Controls.Add(lblArrSpace);

				arrCell.Controls.Add(arr);
				parentRow.Cells.Add(arrCell);
				
				TableCell pageCell = new TableCell();

				pageCell.ID = "TD"+nodeKey;
				pageCell.Attributes.Add("nowrap","nowrap");
				pageCell.Controls.Add(pageImg);

				Label lablCell = new Label();
				lablCell.Text =" "+nodeName;
				pageCell.Controls.Add(lablCell);

				parentRow.Cells.Add(pageCell);
			}
			else
			{
				TableCell spaceCell = new TableCell();
				spaceCell.Text ="   ";
				parentRow.Cells.Add(spaceCell);
				
				TableCell pageCell = new TableCell();
				pageCell.ID=nodeKey;
				pageCell.Attributes.Add("onmouseover","return node_onmouseover();");
				pageCell.Attributes.Add("ondblclick","return node_dblclick();");
				pageCell.Attributes.Add("onmouseout","return node_onmouseout();");

				Label lablCell = new Label();
				lablCell.Text =" "+nodeName;
				pageCell.Controls.Add(pageImg);
				pageCell.Controls.Add(lablCell);
				
				parentRow.Cells.Add(pageCell);
			}
		
			return parentRow;
		}
		
		/// <summary>
		/// Builds the hidden child table for docId by scanning every row for fldParent equal to
		/// docId, recursing into each child whose fldChildren is "1".
		/// </summary>
		private Table GetSubNode(string docId)
		{
			Table newTable = new Table();
			
			newTable.ID="CH"+docId;
			newTable.CssClass="universalClass";
			// Child tables start hidden; only a style change on the client makes them visible.
			newTable.Style.Add("display","none");
			newTable.Style.Add("font-size","11px" );
			newTable.Attributes.Add("border","0");
			newTable.CellPadding =1;
			newTable.CellSpacing =0;

			for (int i=0; i<ds.Tables[0].Rows.Count; i++)
			{
				// Substring(2) strips the "CH" prefix, so for ID "CH15" rows with fldParent "15"
				// match.
				if (ds.Tables[0].Rows[i]["fldParent"].ToString() == newTable.ID.Substring(2))
				{
					newTable.Rows.Add(GetNode(ds.Tables[0].Rows[i]));
					if (ds.Tables[0].Rows[i]["fldChildren"].ToString()=="1")
					{
						TableRow row = new TableRow();
						TableCell cell = new TableCell();
						cell.Text = "   ";
						row.Cells.Add(cell);
						cell = new TableCell();
						cell.Controls.Add(GetSubNode(ds.Tables[0].Rows[i]["fldNumber"].ToString()));
						row.Cells.Add(cell);
						newTable.Rows.Add(row);
					}
				}
			}
			return newTable;
		}
		/// <summary>
		/// Makes a cell that is hidden with display none, used to carry node data in the rendered
		/// row.
		/// </summary>
		private TableCell CreateCell(string text)
		{
			TableCell cell=new TableCell();
			cell.Text=text;
			cell.Style.Add("display","none");
			return cell;
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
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
	}
}
