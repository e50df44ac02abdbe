using System;
using System.Collections;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Masters;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using Label = System.Web.UI.WebControls.Label;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Obs.Views.Groups;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    /// <summary>
    /// Class ObsSearchResults.
    /// </summary>
    public class ObsSearchResults : ObsSecuredPage
    {
        protected SelleZo.Sequence.Forms.Web.UI.Controls.Grid SearchResultsGrid;
        protected System.Web.UI.WebControls.ObjectDataSource dataSource;

        /// <summary>
        /// Gets the string value formatted to represent a error message.
        /// </summary>
        /// <returns>The permission violation message.</returns>
        protected override string GetPermissionViolationMessage()
        {
            return "You don't have sufficient permissions to access organization structure.";
        }

        /// <summary>
        /// Raises the <see cref="E:PreRender" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            ((ObsMaster)Master).PageTitle = RsText.SearchResults;
        }

        /// <summary>
        /// Supplies the search results data source instance to the object data source.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        protected void dataSource_ObjectCreating(object sender, ObjectDataSourceEventArgs e)
        {
            e.ObjectInstance = new ObsSearchResultsDataSource(this);
        }

        /// <summary>
        /// Obs search results data source class.
        /// </summary>
        private class ObsSearchResultsDataSource
        {
            /// <summary>
            /// The ObsSearchResultsDataSource is responsible for reading the search result data.
            /// </summary>
            public ObsSearchResultsDataSource(IServiceProviderEx provider)
            {
                this.provider = provider;
            }

            /// <summary>
            /// Gets the view.
            /// </summary>
            /// <param name="search">Search parameter.</param>
            /// <param name="mode">Search mode.</param>
            /// <param name="startIndex">Index to start seaching at.</param>
            /// <param name="pageSize">Size of resault page.</param>
            public IEnumerable GetView(string search, int mode, int startIndex, int pageSize)
            {
                // Turns the grid's zero-based row offset into a one-based page number. For
                // example, startIndex 20 and pageSize 10 give page 3. A pageSize of 0 throws
                // DivideByZeroException.
                var pageIndex = (startIndex / pageSize) + 1;
                var service = provider.GetService<IGroupSearchService>();
                var settings = (GroupSearchViewSettings)service.CreateViewSettings();
                ObjectDataReader reader = null;
                List<ObjectDataRecord> list = new List<ObjectDataRecord>();
                settings.SearchCriteria = SafeSqlLikeClauseLiteral(search);
                settings.PageNum = pageIndex;
                settings.PageSize = pageSize;
                // Any mode other than Exact falls back to Any.
                settings.SearchMode = (mode != (int)GroupSearchMode.Exact ? GroupSearchMode.Any : GroupSearchMode.Exact);

                try
                {
                    reader = service.GetView(settings);
                    // The records are copied into a list so the reader can be disposed before the
                    // grid binds.
                    foreach (var record in reader)
                    {
                        list.Add(record);
                    }
                }
                catch (Exception ex)
                {
                    // Search errors are shown through the UI service and not thrown, so the grid
                    // gets whatever rows were read before the failure.
                    this.provider.GetService<IUIService>().ShowError(ex.Message);
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Dispose();
                    }
                }

                // The total is saved here for GetRowsCount, which the data source calls
                // separately. It relies on GetView having run first on the same instance, and it
                // ignores its own arguments.
                rowsCount = settings.TotalRows;

                return list;
            }

            /// <summary>
            /// Gets the rows count.
            /// </summary>
            /// <param name="search">Search parameter.</param>
            /// <param name="mode">Search mode.</param>
            public int GetRowsCount(string search, int mode)
            {
                return rowsCount;
            }

            private IServiceProviderEx provider;
            private int rowsCount;

            /// <summary>
            /// Filter against sql injections
            /// </summary>
            private string SafeSqlLikeClauseLiteral(string inputSQL)
            {
                // Escapes quotes and LIKE wildcards so they match literally. "[" must be escaped
                // before "%" and "_", because their replacements add brackets of their own. For
                // example, "a_%" becomes "a[_][%]".
                var cleanSQL = inputSQL;
                if (cleanSQL != null)
                {
                    cleanSQL = inputSQL.Replace("'", "''");
                    cleanSQL = cleanSQL.Replace("[", "[[]");
                    cleanSQL = cleanSQL.Replace("%", "[%]");
                    cleanSQL = cleanSQL.Replace("_", "[_]");
                }
                return cleanSQL;
            }
        }

        /// <summary>
        /// Handles the ItemCreated event of the SearchResultsGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Rad.Web.UI.GridItemEventArgs"/> instance containing the event data.</param>
        protected void SearchResultsGrid_ItemCreated(object sender, GridItemEventArgs e)
        {
            if (e.Item.ItemType == GridItemType.NoRecordsItem)
            {
                var label = (Label)e.Item.FindControl("lblNoRecords");
                label.Text = RsText.NoItemsInView;
            }
        }

        /// <summary>
        /// Handles the ItemDataBound event of the SearchResultsGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Rad.Web.UI.GridItemEventArgs"/> instance containing the event data.</param>
        protected void SearchResultsGrid_ItemDataBound(object sender, GridItemEventArgs e)
        {
            switch (e.Item.ItemType)
            {
                case GridItemType.Item:
                case GridItemType.AlternatingItem:
                    {
                        var record = (ObjectDataRecord)e.Item.DataItem;
                        var lbtnGoToGroup = (LinkButton)e.Item.FindControl("lbtnGoToGroup");
                        // The path is HTML-encoded because the LinkButton renders its text as
                        // markup.
                        lbtnGoToGroup.Text = Server.HtmlEncode(record["fldPath"]?.ToString() ?? "");
                        // The number path goes into the open_node call unencoded.
                        lbtnGoToGroup.OnClientClick = string.Format("return open_node(\"{0}\")", record["fldNumberPath"]?.ToString() ?? "");
                        break;
                    }

                case GridItemType.NoRecordsItem:
                    var label = (Label)e.Item.FindControl("lblNoRecords");
                    label.Text = RsText.NoItemsInView;
                    break;
                default:
                    break;
            }
        }
    }
}
