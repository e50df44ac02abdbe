/*
 * Renders a workflow's fields as a tree of nested HTML tables and writes the workflow id into a
 * script variable. Page_Load writes the script, calls an empty metadata step, then runs BuildTree.
 * BuildTree reads rows in tree order from a stored procedure for the WFID template and the session
 * language. For each row, GetNode adds a table row to the current parent table; when the row has
 * children or is an Activity, it also returns a hidden child table. A stack of parent tables lets
 * BuildTree climb back up any number of levels when the level drops, and errors are logged while
 * the reader is closed on every path.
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
    using System.Text;
    using SelleZo.Sequence.Design.Web.UI.Administration;

    /// <summary>
    /// Summary description for StepSimulationActsTree.
    /// </summary>
    public class StepSimulationActsTree : AdministrationSecuredPage
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        /// <summary>
        /// Root table and the bottom of the parent stack, so a chain of pops that reaches the
        /// bottom ends here.
        /// </summary>
        protected System.Web.UI.WebControls.Table CH0;

        /// <summary>
        /// Runs on every request, since the tree rows are added in code and not restored on
        /// postback; the script block is written with Response.Write, so it goes out ahead of the
        /// page markup.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Include JavaScript variables
            // -----------------------------
            RegisterJSVariables();

            // Build activity metadata
            // -----------------------
            BuildWorkflowMetadata();

            // Build WF full metadata tree
            // ---------------------------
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
        /// RegisterJSVariables
        /// </summary>
        protected void RegisterJSVariables()
        {
            // Write JS code for global variables
            // ----------------------------------
            
            StringBuilder sb = new StringBuilder();
            sb.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
            // The WFID request value is escaped for a JavaScript string literal; a missing value
            // is written as an empty string.
            sb.AppendFormat("var WFID = \"{0}\";\n", HttpUtility.JavaScriptStringEncode(Request["WFID"]));
            sb.Append("//-->\n</script>\n");
            Response.Write(sb.ToString());
        }
        protected void BuildTree()
        {

            SqlDataReader dr = null;

            // Holds the parent table of each open node that has children, innermost on top;
            // BuildTree pushes when it moves into a child table and pops when the level falls.
            System.Collections.Stack st = new System.Collections.Stack();
            
            // Including fields
            // ----------------
            try
            {
                SqlParameter TemplateId = new SqlParameter("@TemplateId", SqlDbType.Int);
                SqlParameter LangCode = new SqlParameter("@LangCode", SqlDbType.Int);
                SqlParameter ShowStatistics = new SqlParameter("@ShowStatistics", SqlDbType.Bit);
                // WFID and the session language are passed as raw values and converted to int when
                // the command runs; a value that does not convert throws and is logged below.
                TemplateId.Value = Request["WFID"];
                LangCode.Value = Session["EmpLng"];
                ShowStatistics.Value = true;

                System.Web.UI.WebControls.Table tableParent = CH0;
                // Level of the previous row, starting at 0; each new row's level is compared with
                // it to decide how far to climb the stack.
                int oldLevel = 0;
                string oldTitleName = string.Empty;
                string oldTitleDesc = string.Empty;
                string oldParentId = string.Empty;
                string oldType = string.Empty;

                // Build fields tree from root stored procedure
                // --------------------------------------------
                dr = Util.GetDataReader("spWZClientFieldsTree", new SqlParameter[] { TemplateId, LangCode, ShowStatistics });

                while (dr.Read())
                {
                    // Read data
                    // ---------
                    
                    string titleName = string.Empty;
                    string titleDesc = string.Empty;
                    string parentId = string.Empty;
                    string titleType = string.Empty;
                    string docId = string.Empty;
                    // fldChildren decides whether the node gets an expander, a null value counting
                    // as 0, unless the row is an Activity, which is forced below to have children.
                    int hasChildren = Util.NVL(dr["fldChildren"], 0);
                    // Builds a path such as {Order}.[Total] from parent Order and name Total, with
                    // double quotes turned into single quotes; the braces are passed as arguments
                    // because literal braces in a format string would need escaping. This value is
                    // the node key, so it also forms the row and child table ids.
                    string docName = string.Format("{0}{1}{2}.[{3}]", "{", Util.NVL(dr["fldParentName"], string.Empty), "}", Util.NVL(dr["fldName"], string.Empty)).Replace("\"", "'");
                    // The &nbsp; is added before the null check, so a null name yields a blank
                    // label rather than an empty string.
                    string displayName = Util.NVL(dr["fldName"] + "&nbsp;", string.Empty);
                    // Levels are used as stored, already zero-based, and a null level counts as
                    // root.
                    int level = Util.NVL(dr["fldLevel"], 0);
                    int fieldLevel = level;
                    string fieldType = Util.NVL(dr["fldType"], string.Empty);
                    string iconKey = string.Empty;

                    // Activities always get an expander and a child table, even when fldChildren
                    // is 0, so the rows after them can nest beneath them.
                    if (fieldType == "Activity")
                        hasChildren = 1;

                    // Icon 2 goes to any node with children or at level 0, and icon 4 to every
                    // other leaf.
                    if (hasChildren == 1)
                    {
                        iconKey = "2";
                    }
                    else if (level == 0)
                    { 
                        iconKey = "2";
                    }
                    else
                    {
                        iconKey = "4";
                    }

                    
                    // fieldId goes to hidden cell 4, fieldName to cell 5 and the fldParent value
                    // to cell 1.
                    string fieldId = Util.NVL(dr["fldFieldId"], string.Empty);
                    string fieldName = Util.NVL(dr["fldName"], string.Empty);
                    string parentField = Util.NVL(dr["fldParent"], string.Empty);
                    
                    // Create Node
                    // -----------
                    if (oldLevel > level || fieldType == "Activity" && oldLevel == level && st.Count > 0)
                    {
                        // On a level drop, or on an Activity at the same level as the previous row
                        // while a parent is open, the stack is popped once, plus once more for
                        // each level skipped. Example: with nodes with children at levels 0, 1 and
                        // 2 and a leaf at 3, a row at level 1 pops back to level 2's parent and
                        // then, for i = 2, pops again, landing in the table that holds the level-1
                        // nodes.
                        tableParent = (System.Web.UI.WebControls.Table)st.Pop();
                        for (int i = level + 1; i < oldLevel; i++)
                            tableParent = (System.Web.UI.WebControls.Table)st.Pop();
                    }
                    System.Web.UI.WebControls.Table table = GetNode(tableParent,
                        docName,
                        parentField,
                        hasChildren,
                        fieldId,
                        fieldName,
                        displayName,
                        iconKey,
                        level.ToString(),
                        oldLevel.ToString(),
                        fieldType);

                    // Add children table if has children
                    // ----------------------------------

                    if (table != null)
                    {
                        // The current parent is saved before moving into the new child table, so a
                        // later pop returns to the table that this node sits in.
                        st.Push(tableParent);
                        tableParent = table;
                    }

                    // Store old data
                    // --------------

                    oldLevel = level;
                }

                return;
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, so the page renders with the rows added so
                // far.
                Util.LogError(ex, "Tables/ATreeContent.aspx", "BuildTree");
                return;
            }
            finally
            {
                if (dr != null)
                    dr.Close();
            }
        }

        /// <summary>
        /// Uses the same row layout as DistributionFunctionsTree but with eight hidden cells: key,
        /// parent, children flag, an empty cell, field id, field name, field type and the level
        /// pair. It returns the new hidden child table when Children is 1 and null otherwise, which
        /// tells BuildTree whether to push.
        /// </summary>
        protected System.Web.UI.WebControls.Table GetNode(System.Web.UI.WebControls.Table table,
            string NodeKey,
            string ParentId,
            int Children,
            string DocId,
            string DocName,
            string NodeName,
            string IconKey,
            string LevelId,
            string PrevLevelId,
            string FieldType)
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
            // Cell 1 carries the fldParent value, not a field name.
            cell.Text = ParentId;
            row.Cells.Add(cell);

            // Cell 2 : Level Children
            cell = new TableCell();
            cell.Style["display"] = "none";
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
            cell.Text = DocId;
            row.Cells.Add(cell);

            // Cell 5 : fldFieldType
            cell = new TableCell();
            cell.Style["display"] = "none";
            cell.Text = DocName;
            row.Cells.Add(cell);

            // Cell 6 : fldFieldTypeId
            cell = new TableCell();
            cell.Style["display"] = "none";
            // Cell 6 holds the field type text, such as Activity, which BuildTree also uses to
            // force children.
            cell.Text = FieldType;
            row.Cells.Add(cell);

            // Cell 7 : fldFieldHierarchy
            cell = new TableCell();
            cell.Style["display"] = "none";
            // Joins the current and previous level with a space, so a level-2 row after a level-1
            // row stores "2 1".
            cell.Text = LevelId + " " + PrevLevelId;
            row.Cells.Add(cell);

            // Icon
            HtmlImage icon = new HtmlImage();
            icon.ID = "ico" + NodeKey;
            // Icons come from the ImgAdministration folder, so keys 2 and 4 select 2.gif and 4.gif
            // there.
            icon.Src = "../../../../images/TreeImg/ImgAdministration/" + IconKey + ".gif";
            icon.Style["height"] = "16px";
            icon.Style["width"] = "16px";
            icon.Style["vertical-align"] = "top";

            HtmlGenericControl div = new HtmlGenericControl("div");
            div.Controls.Add(new LiteralControl("&nbsp;"));
            div.Controls.Add(icon);
            div.Controls.Add(new LiteralControl("&nbsp;" + NodeName));

            // Button Plus/Minus
            cell = new TableCell();
            // Nodes with children get a 9-pixel plus image that calls img_onmousedown on click;
            // leaves get three non-breaking spaces instead.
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
                // The child table starts hidden and is nested inside the label cell, so it renders
                // under the node's label.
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

        protected void BuildActivityMetadata(System.Web.UI.WebControls.Table table, string ParentId, string ActName)
        { }


        /// <summary>
        /// BuildWorkflowMetadata
        /// </summary>
        protected void BuildWorkflowMetadata()
        {
        }
    }
}
