/*
 * Renders the children of one org-tree node into a server table, then copies that table's HTML
 * into the parent window. It passes the session's employee id, the requested Key and a read-only
 * flag to spOrgAndEmpNuggets and builds one row per record through GetNode. A startup script then
 * replaces the parent's Sp+key element with the table's outerHTML, or clears it when no rows came
 * back. Each new row holds its own empty Sp+NodeKey span, which the same script fills when that
 * node is loaded later. Errors are logged and no script is sent, so the parent keeps its old
 * content.
 */
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Studio.BasePages;
using static SelleZo.Sequence.Studio.Util;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
    public class TreeAction : ObsSecuredPage
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Table table;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The session is validated before BuildTree, which reads Session["EmpId"].
            base.ValidateSession();
            this.BuildTree();
        }

        #region Boilerplate

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            this.InitializeComponent();
            base.OnInit(e);
        }

        #endregion

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        protected void BuildTree()
        {
            SqlDataReader reader = null;
            // The encoded key is used only for ids and script text; the stored procedure receives
            // the raw Request["Key"]. Request[] also reads form, cookie and server variables, not
            // just the query string.
            string key = this.Server.HtmlEncode(Request["Key"]);

            table.ID = string.Format("CH{0}", key);

            try
            {
                // Preparing data reader
                var objSqlParamEmpId = new SqlParameter("@EmpId", SqlDbType.Int);
                var objSqlParamParent = new SqlParameter("@Parent", SqlDbType.NVarChar, 500);
                var objSqlParamReadOnly = new SqlParameter("@ReadOnly", SqlDbType.Bit);
                objSqlParamEmpId.Value = Session["EmpId"];
                objSqlParamParent.Value = Request["Key"];
                // Only the exact value "1" requests read-only data; anything else, including a
                // missing value, sends 0.
                if (Request["ReadOnly"] == "1")
                {
                    objSqlParamReadOnly.Value = 1;
                }
                else
                {
                    objSqlParamReadOnly.Value = 0;
                }

                string ParentID = string.Empty;
                string ParentIcon = string.Empty;
                string Permitions = string.Empty;
                bool HasResultsFlag = false;

                reader = Util.GetDataReader("spOrgAndEmpNuggets", objSqlParamEmpId, objSqlParamParent, objSqlParamReadOnly);
                while (reader.Read())
                {
                    HasResultsFlag = true;

                    int Children = 1;
                    int PermCode;
                    int TypeCode;
                    string DocID;
                    string DocName;
                    string NodeKey;
                    string NodeName;

                    // PermCode is 3 when fldAdmin is true and 0 when it is false or null.
                    PermCode = 3 * System.Math.Abs(Util.NVL(reader["fldAdmin"], false) ? 1 : 0);
                    NodeKey = Util.NVL(reader["fldNumber"], string.Empty);
                    NodeName = this.Server.HtmlEncode(Util.NVL(reader["fldName"], string.Empty));
                    // Nodes below level 25 get an expand image: fldLevel 24 gives Children=1, 25
                    // gives 0 (a leaf), and a null level counts as 0, so it can expand.
                    if (Util.NVL(reader["fldLevel"], 0) < 25)
                    {
                        Children = 1;
                    }
                    else
                    {
                        Children = 0;
                    }
                    // Records without an ID get "0".
                    DocID = Util.NVL(reader["ID"], "0");
                    DocName = this.Server.HtmlEncode(Util.NVL(reader["fldName"], string.Empty));
                    TypeCode = Util.NVL(reader["fldIcon"], 0);
                    // fldIcon is read twice: as an int for the hidden type cell and as a string
                    // used as the icon file name. ParentID and ParentIcon are overwritten on every
                    // record.
                    ParentID = Util.NVL(reader["fldParent"], string.Empty);
                    ParentIcon = Util.NVL(reader["fldIcon"], string.Empty);

                    this.GetNode(table, NodeKey, ParentID, Children, PermCode, TypeCode, DocID, DocName, NodeName, ParentIcon);
                }

                StringBuilder sb = new StringBuilder();
                sb.Append(@"
<script type=""text/javascript"">
<!--
	");
                sb.Append(@"try
	{
		");
                // Key and table id are JavaScript-string-encoded. The script is wrapped in
                // try/catch, so a missing parent window or span is ignored silently.
                if (HasResultsFlag == true)
                {
                    sb.AppendFormat(@"window.parent[""Sp{0}""].innerHTML = document.getElementById(""{1}"").outerHTML;
	", System.Web.HttpUtility.JavaScriptStringEncode(key), System.Web.HttpUtility.JavaScriptStringEncode(table.ID));
                }
                else
                {
                    sb.AppendFormat(@"window.parent[""Sp{0}""].innerHTML = """";
	", System.Web.HttpUtility.JavaScriptStringEncode(key));
                }
                sb.Append(@"}
	catch(Err){}
");
                sb.Append(@"//-->
</script>
");
                // write down the script to the parent
                Page.ClientScript.RegisterStartupScript(typeof(Page), "Table", sb.ToString());
            }
            catch (Exception ex)
            {
                // An exception before the script is registered leaves the parent span unchanged.
                Util.LogError(ex, "Tables/OrgTree/OrgTreeContent.aspx", "BuildTree");
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Appends one row made of eight hidden data cells in fixed order (NodeKey, ParentId,
        /// Children, PermCode, TypeCode, DocID, DocName, IsLoaded), followed by an expander cell
        /// and the visible name cell. Anything that reads these cells by index depends on that
        /// order.
        /// </summary>
        protected void GetNode(
                                              Table table,
                                              string NodeKey,
                                              string ParentId,
                                              int Children,
                                              int PermCode,
                                              int TypeCode,
                                              string DocID,
                                              string DocName,
                                              string NodeName,
                                              string IconKey)
        {
            // ParentId - Parent Nugget  //
            // Children - "1"-לא הגעתי לעבלה תחתונה "0"-זו עלה //

            string strRowID = string.Empty;
            string strCellID = string.Empty;
            string script = string.Empty;

            var row = new TableRow();
            row.ID = "TR" + NodeKey;
            row.Style["display"] = "block";
            row.CssClass = "universalClass";
            row.Style["font-size"] = "11px";
            row.Style["font-weight"] = "normal";

            // ### Add columns to invisible data row ###
            table.Rows.Add(row);

            var cell = new TableCell();

            cell.Style["display"] = "none";
            cell.Text = NodeKey;
            row.Cells.Add(cell);

            cell = new TableCell();
            cell.Style["display"] = "none";
            cell.Text = ParentId;
            row.Cells.Add(cell);

            cell = new TableCell();
            cell.Style["display"] = "none";
            cell.Text = Children.ToString();
            row.Cells.Add(cell);

            cell = new TableCell();
            cell.Style["display"] = "none";
            cell.Text = PermCode.ToString();
            row.Cells.Add(cell);

            cell = new TableCell();
            cell.Style["display"] = "none";

            cell.Text = TypeCode.ToString();
            row.Cells.Add(cell);

            cell = new TableCell();
            cell.Style["display"] = "none";
            cell.Text = DocID.ToString();
            row.Cells.Add(cell);

            cell = new TableCell();
            cell.Style["display"] = "none";
            cell.Text = DocName;
            row.Cells.Add(cell);

            //IsLoaded
            cell = new TableCell();
            cell.Style["display"] = "none";
            // IsLoaded starts at "0" for every new node.
            cell.Text = "0";
            row.Cells.Add(cell);

            //Icon
            HtmlImage icon = new HtmlImage();
            icon.ID = "ico" + NodeKey;
            // The icon file is named after IconKey, so IconKey "5" loads
            // ../../images/TreeImg/ImgOrg/5.gif.
            icon.Src = "../../images/TreeImg/ImgOrg/" + IconKey + ".gif";
            icon.Attributes["onmousedown"] = "return node_onmousedown()";
            icon.Style["height"] = "16px";
            icon.Style["width"] = "16px";
            icon.Style["vertical-align"] = "top";

            //Span
            HtmlGenericControl span = new HtmlGenericControl("span");
            // This empty span is the element the load script fills with this node's children.
            span.ID = "Sp" + NodeKey;

            //Div <&nbsp;><icon>&nbsp;DisplayText</div>
            HtmlGenericControl div = new HtmlGenericControl("div");
            div.Controls.Add(new LiteralControl("&nbsp;"));
            div.Controls.Add(icon);
            div.Controls.Add(new LiteralControl("&nbsp;" + NodeName));

            //image
            cell = new TableCell();
            // Expandable nodes get the plus image; leaves get three non-breaking spaces in place
            // of it.
            if (Children == 1) // there are subordinates
            {
                HtmlImage img = new HtmlImage();
                img.ID = "img" + NodeKey;
                img.Attributes["onmousedown"] = "return img_onmousedown()";
                img.Style["cursor"] = "hand";
                img.Style["position"] = "relative";
                img.Style["top"] = "2px";
                img.Width = 9;
                img.Height = 9;
                img.Src = "../../images/TreeImg/plus.gif";

                cell.VerticalAlign = VerticalAlign.Top;
                cell.Controls.Add(new LiteralControl("&nbsp;"));
                cell.Controls.Add(img);
            }
            else // this is a leaf in the intuitive tree.
            {
                cell.Controls.Add(new LiteralControl("&nbsp;&nbsp;&nbsp;"));
            }

            row.Cells.Add(cell);

            cell = new TableCell();
            cell.ID = "TD" + NodeKey;
            cell.Wrap = false;
            cell.Attributes["onmousedown"] = "return node_onmousedown()";
            cell.Attributes["onmouseover"] = "return node_onmouseover()";
            cell.Attributes["onmouseout"] = "return node_onmouseout()";
            cell.Controls.Add(div);
            cell.Controls.Add(span);

            row.Cells.Add(cell);
        }

        protected override void InitializePermissionViolationMessage()
        {
            this.PermissionViolationMessage = "You don't have sufficient permissions to access organization structure.";
        }

    }
}
