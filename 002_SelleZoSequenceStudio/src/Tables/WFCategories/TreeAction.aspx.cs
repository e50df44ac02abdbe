/*
 * Builds one level of the workflow category tree below the node whose Guid arrives in Key and
 * pushes it into the parent window. BuildTree reads child rows for the current user from
 * AdministrationService.GetCategorySubTree, and GetNode turns each row into a table row. A startup
 * script then copies the table into the parent window's Sp<parent> span. Each new row holds its
 * own empty Sp<node> span, which receives the next level.
 */
namespace SelleZo.Sequence.Studio.Tables.WFCategories
{
	using System;
	using System.Data;
	using System.Text;
	using SelleZo.Sequence.Studio.Resources;
	using SelleZo.Sequence.Studio.BasePages;

	public class TreeAction : AdministrationSecuredPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.Table table;

		override protected void InitializePermissionViolationMessage()
		{
			this.PermissionViolationMessage = "You don't have sufficient permissions to manage workflow categories.";
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			BuildTree();
		}

		protected void BuildTree()
		{
			IDataReader dr = null;
			// Key is parsed before the try block, so a missing or malformed value throws out of
			// the page without reaching the log call below.
			Guid parentID = new Guid(Request["Key"]);
			bool readOnly = true;

			// The table id is CH plus the parent Guid in N format, e.g.
			// 1b4e28ba-2fa1-11d2-883f-0016d3cca427 gives CH1b4e28ba2fa111d2883f0016d3cca427. The
			// startup script finds the table by this id.
			table.ID = string.Format("CH{0:N}",parentID);
			try
			{
				// readOnly stays true only when ReadOnly is exactly "1"; an absent value gives
				// false.
				if (Request["ReadOnly"] != "1")
				{
					readOnly = false;
				}

				bool Exist = false;
			
				dr = AdministrationService.GetCategorySubTree(CurrentUser.UserId, parentID, readOnly);

				while ( dr.Read() )
				{
					Exist = true;
					int icoTyp = 1;
					// The permission code is three times the absolute fldAdmin value, with null
					// read as 0: fldAdmin -1 gives 3, and 0 gives 0.
					int AbsPermissionId = 3 * Math.Abs(Util.NVL(dr["fldAdmin"],0));
					Guid nextParentId = Util.NVL(dr["fldNumber"],Guid.Empty);
					string alt    = Server.HtmlEncode(Util.NVL(dr["fldName"],String.Empty));

					// Levels below 25, including a null level read as 0, pass 1 as the children
					// argument. Levels of 25 and up pass 0, which rules out the expander in
					// GetNode.
					if(Util.NVL(dr["fldLevel"],0) < 25 )
					{
						icoTyp = 1;
					}
					else
					{
						icoTyp = 0;
					}
				
					// fldNumber becomes the node key, and fldIcon is read twice, as the numeric
					// type code and as the icon file name. The HTML-encoded name serves as both
					// docName and nodeName.
					GetNode(table,nextParentId, 
						Util.NVL(dr["fldParent"],Guid.Empty.ToString()),
						icoTyp, 
						AbsPermissionId,
						Util.NVL(dr["fldIcon"],0),
						Util.NVL(dr["Id"],Guid.Empty.ToString()),
						Server.HtmlEncode(Util.NVL(dr["fldName"],String.Empty)),
						alt,Util.NVL(dr["fldIcon"],String.Empty));				
				}
				StringBuilder script = new StringBuilder();
				script.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
				script.Append("try\n\t{\n\t\t");
		
				// When rows exist, the parent's Sp span receives this table's outerHTML; otherwise
				// it is emptied. The surrounding client try/catch hides errors such as a missing
				// span.
				if (Exist)
				{
					script.AppendFormat("window.parent.Sp{0:N}.innerHTML = document.getElementById(\"{1}\").outerHTML;\n\t",parentID,table.ID);
				}
				else 
				{	 
					script.AppendFormat("window.parent.Sp{0:N}.innerHTML = \"\";\n\t",parentID);
				}
				script.Append("}\n\tcatch(Err){}\n");
				script.Append("//-->\n</script>\n");
				// The script is registered inside the try, so a failure while reading rows emits
				// no script and leaves the parent span unchanged.
				RegisterStartupScript("Table", script.ToString());
				
			}
			catch(Exception ex) 
			{
				Util.LogError(ex,"Tables/WFCategories/TreeAction.aspx","BuildTree");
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
		/// Appends one row per node. It holds eight hidden cells in fixed order: key, parent id,
		/// children flag, permission code, type code, doc id, doc name and a constant "0". An
		/// expander cell and a label cell follow. Element ids combine a prefix with the node key in
		/// N format.
		/// </summary>
		protected void GetNode(System.Web.UI.WebControls.Table table, Guid nodeKey, 
			String parentId, // Hierarchical parent node id
			Int32 children,	// Has Child or Not
			Int32 permCode,	// Permission Code
			Int32 typeCode,	//Type Code
			String docId,		// Button \File Id 
			String docName,		// More Info
			String nodeName,		// Node Display as
			String iconKey) 
		{
			System.Web.UI.WebControls.TableRow row = new System.Web.UI.WebControls.TableRow();
			row.ID = string.Format("TR{0:N}",nodeKey);
			row.Style["display"] = "block";
			row.CssClass = "universalClass";
			row.Style["font-size"] = "11px";
			row.Style["font-weight"] = "normal";					
			
			table.Rows.Add(row);

			System.Web.UI.WebControls.TableCell cell;
			cell = new System.Web.UI.WebControls.TableCell();
			cell.Style["display"] = "none";
			cell.Text = nodeKey.ToString();
			row.Cells.Add(cell);

			cell = new System.Web.UI.WebControls.TableCell();
			cell.Style["display"] = "none";
			cell.Text = parentId;
			row.Cells.Add(cell);

			cell = new System.Web.UI.WebControls.TableCell();
			cell.Style["display"] = "none";
			cell.Text = children.ToString();
			row.Cells.Add(cell);
			
			cell = new System.Web.UI.WebControls.TableCell();
			cell.Style["display"] = "none";
			cell.Text = permCode.ToString();
			row.Cells.Add(cell);
			
			cell = new System.Web.UI.WebControls.TableCell();
			cell.Style["display"] = "none";
			cell.Text = typeCode.ToString();
			row.Cells.Add(cell);
			
			cell = new System.Web.UI.WebControls.TableCell();
			cell.Style["display"] = "none";
			cell.Text = docId.ToString();
			row.Cells.Add(cell);

			cell = new System.Web.UI.WebControls.TableCell();
			cell.Style["display"] = "none";
			cell.Text = docName;
			row.Cells.Add(cell);

			cell = new System.Web.UI.WebControls.TableCell();
			cell.Style["display"] = "none";
			cell.Text = "0";
			row.Cells.Add(cell);

			System.Web.UI.HtmlControls.HtmlImage image = new System.Web.UI.HtmlControls.HtmlImage();
			image.ID = string.Format("ico{0:N}",nodeKey);
			
			image.Src = "../../images/TreeImg/ImgOrg/" + iconKey +".gif";

			image.Attributes["onmousedown"] = "return node_onmousedown()";
			image.Style["height"] = "16px";
			image.Style["width"] = "16px";
			image.Style["vertical-align"] = "top";

			System.Web.UI.HtmlControls.HtmlGenericControl sp = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
			// This span's id follows the same Sp<Guid N> pattern that the startup script fills, so
			// a later request with this node as Key puts its children here.
			sp.ID = string.Format("Sp{0:N}",nodeKey);

			System.Web.UI.HtmlControls.HtmlGenericControl d = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			d.Controls.Add(new System.Web.UI.LiteralControl("&nbsp;"));
			d.Controls.Add(image);
			d.Controls.Add(new System.Web.UI.LiteralControl("&nbsp;"+nodeName));

			cell = new System.Web.UI.WebControls.TableCell();
			// The plus image appears only when children is 1 and typeCode is below 6, e.g. level
			// 10 with icon 3. Otherwise the cell holds three non-breaking spaces.
			if(children == 1 && typeCode<6) 
			{
				System.Web.UI.HtmlControls.HtmlImage img = new System.Web.UI.HtmlControls.HtmlImage();
				img.ID = string.Format("img{0:N}",nodeKey);
				img.Attributes["onmousedown"] = "return img_onmousedown()";
				img.Style["cursor"] = "hand";
				img.Style["position"] = "relative";
				img.Style["top"] = "2px";
				img.Width = 9;
				img.Height = 9;
				img.Src = "../../images/TreeImg/plus.gif";
				cell.VerticalAlign = System.Web.UI.WebControls.VerticalAlign.Top;
				cell.Controls.Add(new System.Web.UI.LiteralControl("&nbsp;"));
				cell.Controls.Add(img);
			} 
			else 
			{
				cell.Controls.Add(new System.Web.UI.LiteralControl("&nbsp;&nbsp;&nbsp;"));
				
			}
			
			row.Cells.Add(cell);
			
			cell = new System.Web.UI.WebControls.TableCell();
			cell.ID = string.Format("TD{0:N}",nodeKey);
			cell.Wrap = false;
			cell.Attributes["onmousedown"] = "return node_onmousedown()";
			cell.Attributes["onmouseover"] = "return node_onmouseover()";
			cell.Attributes["onmouseout"] = "return node_onmouseout()";			
			cell.Controls.Add(d);
			cell.Controls.Add(sp);
			row.Cells.Add(cell);
		}
	}
}
