/*
 * Renders the organization chart for the current user as rows of the server table CH0, and passes
 * the client script the node key to open. Page_Load sets the layout direction from the user's ltr
 * flag. On the first request it calls BuildTree and then picks the key. RegisterJSVariables runs
 * on every request. BuildTree streams rows from a stored procedure and hands each one to GetNode,
 * which appends a table row made of hidden data cells (built by CreateCell) and two visible cells
 * carrying the client event handlers.
 */
namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using BasePages;

    /// <summary>
    /// 表示Company Chart的图形化显示与维护界面。
    /// </summary>
    public class IorgTree : ObsSecuredPage
    {
        #region Fields

        /// <summary>
        /// Node key written to the client as the JavaScript variable Key; it is set only on the
        /// first request, so on a postback it is still null and JavaScriptStringEncode emits it as
        /// an empty string.
        /// </summary>
        private string oKey;

        #endregion

        #region 窗体控件声明

        /// <summary>
        /// 用来在js中修改该table的均属性
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl body;

        /// <summary>
        /// 最基层的Form
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm Form1;

        /// <summary>
        /// 页面布局所使用的table控件
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlTable mainFrame;

        /// <summary>
        /// 用来展示组织图的控件
        /// </summary>
        protected System.Web.UI.WebControls.Table CH0;

        #endregion

        #region Protected Methods

        #region Event Handlers

        #region Protected Event Handlers

        /// <summary>
        /// 初始化加载页面
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Right-to-left users get the frame anchored 10px from the right instead of the left,
            // plus the scroll attribute on body.
            if (CurrentUser.CurrentUserInfo.Ltr)
            {
                this.mainFrame.Style["left"] = "10px";
                this.body.Attributes["dir"] = "ltr";
            }
            else
            {
                this.mainFrame.Style["right"] = "10px";
                this.body.Attributes["dir"] = "rtl";
                this.body.Attributes["scroll"] = "yes";
            }

            // 将现在的Key定义为Ixpath,当用户是第一次进入该页面的时候为""
            if (!IsPostBack)
            {
                // When the page is loaded at top level rather than inside a frame, the client
                // script navigates to Main.aspx, so the page only stays open inside a parent
                // frame.
                this.ClientScript.RegisterClientScriptBlock(typeof(Page), "frama", "<script type='text/javascript'>if(window.parent.location == window.location){window.navigate(Application['GlobalVirtualPath']+'Main.aspx');} </script>");
                this.BuildTree();
                this.oKey = string.Empty;
                // With Delete=yes the key stays empty; otherwise the first non-empty source wins:
                // MyKey, then Key, then the DocKeyCookie cookie, which is also consulted when the
                // value so far is "stam". Example: ?Key=stam with a cookie value of 12 gives oKey
                // "12"; with no cookie, "stam" itself is kept.
                if (Request["Delete"] != "yes")
                {
                    // 因为考虑到存储在cookie中的东西不能中文的问题就不采用它的方法来做。
                    string mFormKey = Request["MyKey"];
                    if (mFormKey == null || mFormKey.Length == 0)
                    {
                        mFormKey = Request["Key"];
                    }

                    if (mFormKey == null || mFormKey.Length == 0 || mFormKey == "stam")
                    {
                        if (Request.Cookies["DocKeyCookie"] != null)
                        {
                            mFormKey = Request.Cookies["DocKeyCookie"].Value;
                        }
                    }

                    this.oKey = mFormKey == null ? string.Empty : mFormKey;
                }
            }

            // Set on every request, so the client's window_onload also runs after postbacks.
            this.body.Attributes["onload"] = "window_onload()";
            // Runs on postbacks as well; because Response.Write is called during Page_Load, the
            // script lands ahead of the page's rendered markup.
            this.RegisterJSVariables();
        }

        #region Web 窗体设计器生成的代码

        /// <summary>
        /// 引发 OnInit 事件。
        /// </summary>
        /// <param name="e">包含事件数据的 <see cref="System.EventArgs"/>。</param>
        protected override void OnInit(System.EventArgs e)
        {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            this.InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
        }

        #endregion

        #endregion Protected Event Handlers

        #endregion Event Handlers

        /// <summary>
        /// 循环从数据库条出树节点的数据最终生成组织图
        /// </summary>
        protected void BuildTree()
        {
            // The procedure receives the signed-in user's id as @EmpId and the text "TOP" as
            // @Parent.
            SqlDataReader oReader = null;
            SqlParameter[] sqlParams = new SqlParameter[2];
            sqlParams[0] = new SqlParameter("@EmpId", DbType.Int32);
            sqlParams[0].Value = CurrentUser.UserId;
            sqlParams[1] = new SqlParameter("@Parent", DbType.String);
            sqlParams[1].Value = "TOP";

            try
            {
                // 取出所有的节点，循环生成NODE等添加到CH0中
                string mParentKey = string.Empty;
                string mNodeKey = string.Empty;
                string mOldNodeKey = string.Empty;

                // Rows are appended to CH0 in the order the procedure returns them, so that order
                // is the display order; no sorting or parent lookup happens here.
                oReader = Util.GetDataReader("spOrgAndEmpNuggets", sqlParams);
                while (oReader.Read())
                {
                    string mParentId = string.Empty;
                    string mIconKey = string.Empty;
                    string mDocFormat = string.Empty;
                    string mStatus = string.Empty;
                    string mChildNodes = string.Empty;

                    // Flags become numbers for the hidden cells: a true fldChildren gives 1, else
                    // 0, and a true fldAdmin gives 3, else 0.
                    int haschild = Util.NVL(oReader["fldChildren"], false) ? 1 : 0; // 是否有子节点
                    int permcode = 3 * Math.Abs(Util.NVL(oReader["fldAdmin"], false) ? 1 : 0); // 该节点的权限状态
                    string nikey = Util.NVL(oReader["fldNumber"], string.Empty);
                    // The name is HTML-encoded in both copies: nname, with a trailing &nbsp;,
                    // becomes the visible label and dname goes into a hidden data cell.
                    string nname = Server.HtmlEncode(Util.NVL(oReader["fldName"], string.Empty)) + "&nbsp;";
                    string docid = Util.NVL(oReader["ID"], "0");
                    string dname = Server.HtmlEncode(Util.NVL(oReader["fldName"], string.Empty));
                    // fldIcon is read twice: as an int for the type code cell, and as text that
                    // names the icon .gif in GetNode.
                    int datatype = Util.NVL(oReader["fldIcon"], 0);
                    string parentnode = Util.NVL(oReader["fldParent"], string.Empty);
                    string leader = Util.NVL(oReader["fldIcon"], string.Empty);
                    this.GetNode(this.CH0, nikey, parentnode, haschild, permcode, datatype, docid, dname, nname, leader);
                }

                // The finally block still closes the reader after this return.
                return;
            }
            catch (System.Exception ex)
            {
                // Errors are logged and swallowed, so a failure partway through the read keeps the
                // rows already added and the page still renders.
                Util.LogError(ex, "Tables/OrgTree/OrgTreeViewContent.aspx", "BuildTree");
            }
            finally
            {
                if (oReader != null)
                {
                    oReader.Close();
                }
            }
        }

        /// <summary>
        /// 生成树上的单个节点
        /// </summary>
        /// <param name="table">节点所在的表格内的表格行元素</param>
        /// <param name="NodeKey">该节点的Key</param>
        /// <param name="ParentId">节点的父节点键</param>
        /// <param name="Children">该节点是否有子结点，有的话加上“+”</param>
        /// <param name="PermCode">当前用户是否有添加子节点的权利，有的话增加ICON的样式：加图章</param>
        /// <param name="TypeCode">节点类型:假如是部门(4)或者为单位(5)的话可以加子节点反之则不能</param>
        /// <param name="DocID">是否要对应一个单据，假如有的话就是对应ZXDocs中对应表单的ID</param>
        /// <param name="DocName">该节点的名称，用来在MouseOver的时候出现文字标识</param>
        /// <param name="NodeName">要显示的节点的名称</param>
        /// <param name="IconKey">是否为“负责人”，以便在节点Icon上显示出来</param>
        protected void GetNode(Table table, string NodeKey, string ParentId, int Children, int PermCode, int TypeCode, string DocID, string DocName, string NodeName, string IconKey)
        {
            string mDocFormat = string.Empty;
            string mStatus = string.Empty;
            string mChildNodes = string.Empty;

            // Each node is one row: seven hidden cells hold its data in a fixed order (key,
            // parent, children flag, permission code, type code, document id, hidden name),
            // followed by an expander cell and a label cell. Element ids are built from NodeKey,
            // so duplicate keys give duplicate ids.
            TableRow tr = new TableRow();
            tr.ID = "TR" + NodeKey;
            tr.Style["display"] = "block";
            tr.CssClass = "universalClass";
            tr.Style["font-size"] = "11px";
            tr.Style["font-weight"] = "normal";
            table.Rows.Add(tr);
            tr.Cells.Add(this.CreateCell(NodeKey));
            tr.Cells.Add(this.CreateCell(ParentId));
            tr.Cells.Add(this.CreateCell(Children.ToString()));
            tr.Cells.Add(this.CreateCell(PermCode.ToString()));
            tr.Cells.Add(this.CreateCell(TypeCode.ToString()));

            tr.Cells.Add(this.CreateCell(DocID.ToString()));
            tr.Cells.Add(this.CreateCell(DocName.ToString()));
            // The icon file is IconKey plus ".gif" under ImgOrg, so an empty IconKey points at a
            // file named ".gif".
            HtmlImage icon = new HtmlImage();
            icon.ID = "ico" + NodeKey;
            icon.Src = "../../images/TreeImg/ImgOrg/" + IconKey + ".gif";
            icon.Attributes["onmousedown"] = "return node_onmousedown()";
            icon.Style["height"] = "16px";
            icon.Style["width"] = "16px";
            icon.Style["vertical-align"] = "top";

            // 用来显示节点标识等
            HtmlGenericControl span = new HtmlGenericControl("span");
            span.ID = "Sp" + NodeKey;
            TableCell td;
            HtmlGenericControl div;
            // Only nodes with Children == 1 get the 9x9 plus image wired to img_onmousedown; the
            // others get three spaces in its place.
            if (Children == 1)
            {
                HtmlImage btn = new HtmlImage();
                btn.ID = "img" + NodeKey;
                btn.Attributes["onmousedown"] = "return img_onmousedown()";
                btn.Style["cursor"] = "hand";
                btn.Style["position"] = "relative";
                btn.Style["top"] = "2px";
                btn.Width = 9;
                btn.Height = 9;
                btn.Src = "../../images/TreeImg/plus.gif";
                td = new TableCell();
                td.VerticalAlign = VerticalAlign.Top;
                td.Controls.Add(new LiteralControl("&nbsp;"));
                td.Controls.Add(btn);
            }
            else
            {
                td = new TableCell();
                td.Controls.Add(new LiteralControl("&nbsp;&nbsp;&nbsp;"));
            }

            tr.Cells.Add(td);
            // Label cell: the icon and NodeName are wrapped in a div, followed by the empty span
            // Sp+key. NodeName goes in through a LiteralControl as raw markup, so it must already
            // be encoded.
            div = new HtmlGenericControl("div");
            div.Controls.Add(new LiteralControl("&nbsp;"));
            div.Controls.Add(icon);
            div.Controls.Add(new LiteralControl("&nbsp;" + NodeName));
            td = new TableCell();
            td.ID = "TD" + NodeKey;
            td.Wrap = false;
            td.Attributes["onmousedown"] = "return node_onmousedown()";
            td.Attributes["onmouseover"] = "return node_onmouseover()";
            td.Attributes["onmouseout"] = "return node_onmouseout()";
            td.Controls.Add(div);
            td.Controls.Add(span);
            tr.Cells.Add(td);
        }

        /// <summary>
        /// 注册html中要使用到的javascript变量
        /// </summary>
        protected void RegisterJSVariables()
        {
            // 输出数据方法
            StringBuilder temp = new StringBuilder();
            // Key goes through JavaScriptStringEncode, so quotes in it cannot end the string
            // literal.
            temp.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
            temp.AppendFormat("var Key = \"{0}\";\n\t", HttpUtility.JavaScriptStringEncode(this.oKey));
            // EmpLng is inserted unquoted and lowercased, so a boolean session value becomes the
            // JavaScript literal true or false; a missing session entry makes ToString throw.
            temp.AppendFormat("var EmpLng = {0};\n", Session["EmpLng"].ToString().ToLower());
            temp.Append("//-->\n</script>\n");
            Response.Write(temp.ToString());
        }

        /// <summary>
        /// Builds a hidden cell; TableCell.Text is rendered without encoding, so the text goes out
        /// exactly as given.
        /// </summary>
        private TableCell CreateCell(string text)
        {
            TableCell cell = new TableCell();
            cell.Style["display"] = "none";
            cell.Text = text;
            return cell;
        }

        #endregion Protected Methods
    }
}
