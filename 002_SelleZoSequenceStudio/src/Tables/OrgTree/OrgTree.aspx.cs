/*
 * Frame host for the organization structure: Page_Load points the search iframe at Search.aspx
 * with the ReadOnly value, and points the tree iframe at either the view-only content page or the
 * editable one.
 */
namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
    using System;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using BasePages;

    /// <summary>
    /// 组织结构页面
    /// </summary>
    public class OrgTree : ObsSecuredPage
    {
        protected HtmlForm Form1;
        protected HtmlGenericControl IFrameSearch;
        protected HtmlGenericControl IFrameTree;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            this.IFrameSearch.Attributes["src"] = $"Search.aspx?ReadOnly={Request["ReadOnly"]}";
            // Only a ReadOnly value of exactly "1" selects the view page; in both cases the whole
            // query string is forwarded to the tree page.
            if (Request["ReadOnly"] == "1")
            {
                this.IFrameTree.Attributes["src"] = $"OrgTreeViewContent.aspx?{Request.QueryString}";
            }
            else
            {
                this.IFrameTree.Attributes["src"] = $"OrgTreeContent.aspx?{Request.QueryString}";
            }
        }

        #region Web 窗体设计器生成的代码
        protected override void OnInit(EventArgs e)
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

        protected override void InitializePermissionViolationMessage()
        {
            this.PermissionViolationMessage = "You don't have sufficient permissions to access organization structure.";
        }
    }
}
