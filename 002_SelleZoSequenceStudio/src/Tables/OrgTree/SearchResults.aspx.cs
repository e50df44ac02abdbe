/*
 * Shows paged group search results in a grid. An ObjectDataSource builds a nested
 * SearchResultsDataSource with this page as its service provider. That object calls the group
 * search service one page at a time and keeps the total row count for paging. Each row becomes a
 * link showing the group path; its client click calls open_node with the group's number path.
 * Search failures are reported through IUIService and give an empty page.
 */
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Obs.Views.Groups;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using static SelleZo.Sequence.Studio.Util;
using SelleZo.Sequence.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using UIResources = SelleZo.Sequence.Studio.Resources;

namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
    public class SearchResults : ObsSecuredPage
    {
        protected System.Web.UI.HtmlControls.HtmlForm frmLinks;
        protected Label lblTitle;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.GridView gvGroupLinks;
        /// <summary>
        /// Holds the row count from the last fetch, so GetRowsCount returns a real total only when
        /// called on the same instance after GetView.
        /// </summary>
        private class SearchResultsDataSource
        {
            private IServiceProviderEx provider;
            private int rowsCount;

            public SearchResultsDataSource(IServiceProviderEx provider)
            {
                this.provider = provider;
            }

            /// <summary>
            /// Converts the grid's start index to a 1-based page number, for example startIndex 40
            /// with pageSize 20 gives page 3. Mode 1 searches by path and any other mode by name.
            /// Records are copied into a list so the reader can be disposed before binding; a
            /// pageSize of 0 throws on the division.
            /// </summary>
            public IEnumerable GetView(string search, int mode, int startIndex, int pageSize)
            {
                int pageNum = startIndex / pageSize + 1;
                var searchService = this.provider.GetService<IGroupSearchService>();
                var viewSettings = (GroupSearchViewSettings)searchService.CreateViewSettings();
                ObjectDataReader reader = null;
                var records = new List<ObjectDataRecord>();
                viewSettings.SearchCriteria = this.SafeSqlLikeClauseLiteral(search);
                viewSettings.PageNum = pageNum;
                viewSettings.PageSize = pageSize;
                viewSettings.SearchMode = 1 == mode ? GroupSearchMode.ByPath : GroupSearchMode.ByName;
                try
                {
                    reader = searchService.GetView(viewSettings);
                    foreach (ObjectDataRecord record in reader)
                    {
                        records.Add(record);
                    }
                }
                catch (Exception ex)
                {
                    // On failure the error goes to the UI service and the records gathered so far
                    // are still returned.
                    var uiService = this.provider.GetService<IUIService>();
                    uiService.ShowError(ex.Message);
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Dispose();
                    }
                }

                // Read after the try block, so TotalRows is taken from the settings even when the
                // search failed.
                this.rowsCount = viewSettings.TotalRows;
                return records;
            }

            /// <summary>
            /// Ignores its arguments and returns the count stored by the most recent GetView call.
            /// </summary>
            public int GetRowsCount(string search, int mode)
            {
                return this.rowsCount;
            }

            /// <summary>
            /// Escapes text for a SQL LIKE pattern: quotes are doubled and [, % and _ are wrapped
            /// in brackets so they match literally. [ is handled first so the brackets added later
            /// are not escaped again; for example 50%_a'b becomes 50[%][_]a''b. A null search
            /// throws here.
            /// </summary>
            private string SafeSqlLikeClauseLiteral(string inputSQL)
            {
                string outPutSql = inputSQL;
                outPutSql = inputSQL.Replace(@"'", @"''");
                outPutSql = outPutSql.Replace(@"[", @"[[]");
                outPutSql = outPutSql.Replace(@"%", @"[%]");
                outPutSql = outPutSql.Replace(@"_", @"[_]");

                return outPutSql;
            }
        }

        protected System.Web.UI.WebControls.ObjectDataSource dataSource;
        /// <summary>
        /// Sets the title from system text, switches the body to right-to-left for RTL users and
        /// moves the pager to the left.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Set the page title
            lblTitle.Text = Util.GetSystemText(136);

            //Support right to left languages
            if (!CurrentUser.CurrentUserInfo.Ltr)
            {
                //JavaScript
                Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "", "<script>document.body.dir='rtl';</script>");

                //Pager Align
                gvGroupLinks.PagerStyle.HorizontalAlign = HorizontalAlign.Left;
            }

            // The empty-grid text is assigned on the first request only.
            if (!Page.IsPostBack)
            {
                this.gvGroupLinks.EmptyTableRowText = RsText.NoItemsInView;
            }
        }

        /// <summary>
        /// Passes this page as the IServiceProviderEx, so the data source reaches the search and UI
        /// services through the page.
        /// </summary>
        protected void dataSource_ObjectCreating(object sender, ObjectDataSourceEventArgs e)
        {
            e.ObjectInstance = new SearchResultsDataSource(this);
        }

        protected void gvGroupLinks_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            switch (e.Row.RowType)
            {
                case DataControlRowType.DataRow:
                    var record = (ObjectDataRecord)e.Row.DataItem;
                    var linkButton = (LinkButton)e.Row.FindControl("lbtnGoToGroup");
                    // The path is HTML-encoded for display, while fldNumberPath is inserted inside
                    // double quotes in the open_node call; missing values become empty strings.
                    linkButton.Text = this.Server.HtmlEncode(Util.NVL(record["fldPath"], ""));
                    linkButton.OnClientClick = string.Format("return open_node(\"{0}\")", Util.NVL(record["fldNumberPath"], ""));
                    break;
            }
        }

        /// <summary>
        /// Sets the new page index so the grid binds the requested page.
        /// </summary>
        protected void gvGroupLinks_PagerIndexChanging(object sebder, GridViewPageEventArgs e)
        {
            this.gvGroupLinks.PageIndex = e.NewPageIndex;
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

        private void InitializeComponent()
        {
            // nothing;
        }

        protected override void InitializePermissionViolationMessage()
        {
            this.PermissionViolationMessage = "You don't have sufficient permissions to access organization structure.";
        }
    }
}
