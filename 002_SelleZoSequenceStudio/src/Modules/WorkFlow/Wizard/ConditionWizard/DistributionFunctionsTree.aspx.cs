/*
 * Renders the distribution functions as a tree built from nested HTML tables. On each load,
 * BuildTree reads rows in order from a stored procedure. For each row it calls GetNode, which
 * appends a table row with hidden data cells, an expander cell and an icon-and-name cell to the
 * current parent table. When the node has children, GetNode also returns a hidden child table, and
 * that table becomes the parent for the rows that follow. Level-0 rows, and rows whose level drops
 * below the previous row's, go back to the root table CH0; read errors are logged and the reader
 * is closed either way.
 */
namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ConditionWizard
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web.UI.Administration;

    /// <summary>
    /// Summary description for DistributionFunctionsTree.
    /// </summary>
    public class DistributionFunctionsTree : AdministrationSecuredPage
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        /// <summary>
        /// Root table of the tree, declared in the markup; its id follows the same "CH" plus key
        /// pattern that GetNode gives child tables.
        /// </summary>
        protected System.Web.UI.WebControls.Table CH0;

        /// <summary>
        /// The tree is rebuilt on every request, postbacks included, because rows added in code are
        /// not recreated by the page between requests.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Build tree
            // ----------
            BuildTree();
        }
        #region Web Form Designer generated code

        protected override void OnInit(EventArgs e)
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
        { }
       
        #endregion
        /// <summary>
        /// BuildTree
        /// </summary>
        protected void BuildTree()
        {
            // Build fields tree
            // -----------------

            SqlDataReader dr = null;

            // Any exception from the stored procedure or from building nodes is caught below and
            // logged, so the page still shows the rows added before the failure.
            try
            {

                // Table that receives the next node: it moves into a level-0 node's child table
                // after that node is added and resets to CH0 under the condition below.
                System.Web.UI.WebControls.Table tableParent = CH0;
                // Level of the previous row, starting at 0 so that the first row is compared with
                // root level.
                int oldLevel = 0;
                string oldTitleName = string.Empty;
                string oldTitleDesc = string.Empty;
                string oldParentId = string.Empty;
                string oldType = string.Empty;


                // Rows must arrive in tree order, with each parent directly followed by its
                // children, because every row is placed only relative to the row before it; no
                // parameters are passed.
                dr = Util.GetDataReader("SPTreeDistibutionsFunctionsList", CommandType.StoredProcedure, null);

                while (dr.Read())
                {
                    // Read data
                    // ---------

                    string titleName = string.Empty;
                    string titleDesc = string.Empty;
                    string parentId = string.Empty;
                    string titleType = string.Empty;
                    string docId = string.Empty;
                    int hasChildren = 0;
                    string iconKey = string.Empty;
                    // This name is the node key: it goes into hidden cell 0 and into the ids of
                    // the row, icon, expander and child table.
                    string FunctionName = Util.NVL(dr["fldFunctionName"], string.Empty);
                    // The non-breaking space is appended before the null check, so the description
                    // is never empty and a null column yields just "&nbsp;".
                    string FunctionDesc = Util.NVL(dr["fldFunctionDesc"] + "&nbsp;", string.Empty);
                    // Stored levels become zero-based here; a null level defaults to 1 and so
                    // becomes 0, a root node, and a stored 2 becomes 1.
                    int FunctionLevel = Util.NVL(dr["fldFunctionLevel"], 1) - 1;
                    int FieldLevel = FunctionLevel;

                    // Only root rows get an expander and a child table (icon 5); every deeper row
                    // is a leaf with icon 8, whatever its stored level.
                    if (FunctionLevel == 0)
                    {
                        hasChildren = 1;
                        iconKey = "5";
                    }
                    else
                    {
                        hasChildren = 0;
                        iconKey = "8";
                    }

                    
                    // fieldId repeats the function name and goes to hidden cell 4; fieldName is
                    // the raw description without the appended space and goes to cell 5, while
                    // FunctionDesc is the visible label.
                    string fieldId = Util.NVL(dr["fldFunctionName"], string.Empty);
                    string fieldName = Util.NVL(dr["fldFunctionDesc"], string.Empty);
                    
                    // Create Node
                    // -----------
                    if (oldLevel > FunctionLevel || FunctionLevel == 0)
                    {
                        // With no stack, every level-0 row goes back to the root table.
                        tableParent = CH0;
                    }
                    // A drop in level resets to CH0, not to an ancestor, because leaves never move
                    // tableParent; with levels 0, 1, 2, 1 the last row lands in the root table.
                    System.Web.UI.WebControls.Table table = GetNode(tableParent,
                        FunctionName,
                        hasChildren,
                        fieldId,
                        fieldName,
                        FunctionDesc,
                        iconKey,
                        FunctionLevel.ToString(),
                        oldLevel.ToString());

                    // Add children table if has children
                    // ----------------------------------

                    if (table != null) tableParent = table;

                    // Store old data
                    // --------------

                    oldLevel = FunctionLevel;
                }

                return;
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so the page still renders.
                Util.LogError(ex, "Modules/Workflow/Wizard/ConditionWizard/DistibutionFunctionsTree.aspx", "BuildTree");
                return;
            }
            finally
            {
                // dr is still null if GetDataReader threw, hence the check; the close runs on
                // success and on failure alike.
                if (dr != null)
                    dr.Close();
            }
        }

        /// <summary>
        /// Appends one node row to the given table and returns the child table created for it, or
        /// null when Children is not 1; BuildTree uses that return value to decide where the next
        /// rows go. The six hidden cells come first, so they keep indexes 0 to 5, and are followed
        /// by the expander cell and the label cell. NodeKey, prefixed with TR, ico, img, TD or CH,
        /// forms the ids of the row and its parts.
        /// </summary>
        protected System.Web.UI.WebControls.Table GetNode(System.Web.UI.WebControls.Table table,
            string NodeKey,
            int Children,
            string DocId,
            string DocName,
            string NodeName,
            string IconKey,
            string LevelId,
            string PrevLevelId)
        {

            string strBtn = string.Empty;
            string strIcon = string.Empty;
            string fieldstype = string.Empty;
            string strParentTable = string.Empty;
            string FieldTypeID = string.Empty;

            System.Web.UI.WebControls.Table tableReturn = null;


            System.Web.UI.WebControls.TableRow row = new TableRow();
            row.ID = "TR" + NodeKey;
            row.Style["display"] = "block";
            row.CssClass = "universalClass";
            row.Style["font-size"] = "11px";
            row.Style["font-weight"] = "normal";
            table.Rows.Add(row);

            // Cell 0 : fldFieldId
            TableCell cell = new TableCell();
            cell.Style["display"] = "none";
            cell.Text = NodeKey;
            row.Cells.Add(cell);

            // Cell 1 : fldFieldName
            cell = new TableCell();
            cell.Style["display"] = "none";
            cell.Text = string.Empty;
            row.Cells.Add(cell);

            // Cell 2 : Level Children
            cell = new TableCell();
            cell.Style["display"] = "none";
            // Holds "1" or "0", which matches whether an expander and a child table are created
            // below.
            cell.Text = Children.ToString();
            row.Cells.Add(cell);

            // Cell 3 : Level Prev. Children
            cell = new TableCell();
            cell.Style["display"] = "none";
            cell.Text = string.Empty;
            row.Cells.Add(cell);

            // Cell 4 : Level Selected
            cell = new TableCell();
            cell.Style["display"] = "none";
            // Cell 4 gets DocId and cell 5 gets DocName, which BuildTree passes as the function
            // name and the raw description.
            cell.Text = DocId;
            row.Cells.Add(cell);

            // Cell 5 : fldFieldType
            cell = new TableCell();
            cell.Style["display"] = "none";
            cell.Text = DocName;
            row.Cells.Add(cell);

            // Icon
            HtmlImage icon = new HtmlImage();
            icon.ID = "ico" + NodeKey;
            // The icon path is relative, four folders up from this page, with IconKey as the file
            // name, so BuildTree's keys 5 and 8 select 5.gif and 8.gif.
            icon.Src = "../../../../images/TreeImg/ImgOrg/" + IconKey + ".gif";
            icon.Style["height"] = "16px";
            icon.Style["width"] = "16px";
            icon.Style["vertical-align"] = "top";

            HtmlGenericControl div = new HtmlGenericControl("div");
            div.Controls.Add(new LiteralControl("&nbsp;"));
            div.Controls.Add(icon);
            // NodeName goes out as markup through a LiteralControl, which is how the appended
            // &nbsp; renders as a space after the name.
            div.Controls.Add(new LiteralControl("&nbsp;" + NodeName));

            // Button Plus/Minus
            cell = new TableCell();
            // Nodes with children get a 9-pixel plus image whose click calls the page script
            // img_onmousedown; leaves get three non-breaking spaces in its place.
            if (Children == 1)
            {
                HtmlImage img = new HtmlImage();
                img.ID = "img" + NodeKey;
                img.Attributes["onclick"] = "return img_onmousedown()";
                img.Style["cursor"] = "hand";
                img.Style["position"] = "relative";
                img.Style["top"] = "2px";
                img.Width = 9;
                img.Height = 9;
                img.Src = "../../../../images/TreeImg/plus.gif";

                cell.VerticalAlign = VerticalAlign.Top;
                cell.Controls.Add(new LiteralControl("&nbsp;"));
                cell.Controls.Add(img);
            }
            else
            {
                cell.Controls.Add(new LiteralControl("&nbsp;&nbsp;&nbsp;"));
            }
            row.Cells.Add(cell);

            // Icon & Name
            cell = new TableCell();
            // The label cell's id is "TD" plus the key, and its double-click and hover attributes
            // call page script functions.
            cell.ID = "TD" + NodeKey;
            cell.Wrap = false;
            cell.Attributes["ondblclick"] = "return node_dblclick()";
            cell.Attributes["onmouseover"] = "return node_onmouseover()";
            cell.Attributes["onmouseout"] = "return node_onmouseout()";
            cell.Controls.Add(div);
            row.Cells.Add(cell);

            // Children Table
            if (Children == 1)
            {
                // The child table starts hidden and is nested inside the label cell rather than in
                // a new row, so it renders under the node's label in the same cell.
                tableReturn = new System.Web.UI.WebControls.Table();
                tableReturn.ID = "CH" + NodeKey;
                tableReturn.CssClass = "universalClass";
                tableReturn.Style["display"] = "none";
                tableReturn.Style["font-size"] = "11px";
                tableReturn.BorderWidth = 0;
                tableReturn.CellPadding = 1;
                tableReturn.CellSpacing = 0;
                cell.Controls.Add(tableReturn);
            }

            return tableReturn;
        }
    }
}
