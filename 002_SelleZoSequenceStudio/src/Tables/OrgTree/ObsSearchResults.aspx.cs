/*
 * Shows organization-group search results in a paged grid. An ObjectDataSource gets an
 * ObsSearchResultsDataSource through dataSource_ObjectCreating. Its GetView escapes the search
 * text, asks IGroupSearchService for one page and records the total row count, which GetRowsCount
 * then returns. The grid handlers fill the no-records text and turn each row into a link that
 * opens the group's node on the client.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Obs.Views.Groups;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
	public partial class ObsSearchResults : BasePages.ObsSecuredPage
	{
		protected override void InitializePermissionViolationMessage() 
		{
			PermissionViolationMessage = "You don't have sufficient permissions to access organization structure.";
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			
			(Master as ObsMaster).PageTitle = RsText.SearchResults;
		}

		#region DataSource

		private class ObsSearchResultsDataSource
		{
			public ObsSearchResultsDataSource(IServiceProviderEx provider)
			{
				this.provider = provider;
			}

			private IServiceProviderEx provider;
		
			public IEnumerable GetView(string search, int mode, int startIndex, int pageSize)
			{
				// Converts the zero-based start row into a one-based page number, e.g. startIndex
				// 40 with pageSize 20 gives page 3; pageSize must not be 0.
				int pageIndex = startIndex / pageSize + 1;
				IGroupSearchService searchService = provider.GetService<IGroupSearchService>();
				GroupSearchViewSettings settings = (GroupSearchViewSettings)searchService.CreateViewSettings();
				ObjectDataReader reader = null;

				List<ObjectDataRecord> list = new List<ObjectDataRecord>();
				settings.SearchCriteria = SafeSqlLikeClauseLiteral(search);
				settings.PageNum = pageIndex;
				settings.PageSize = pageSize;
				// Mode 1 searches cost centers; any other value searches display names.
				settings.SearchMode = (mode == 1) ? GroupSearchMode.CostCenter : GroupSearchMode.DisplayName;				
				try
				{
					reader = searchService.GetView(settings);
					foreach (ObjectDataRecord row in reader)
					{
						list.Add(row);
					}
				}
				catch (Exception ex)
				{
					// Errors are shown through IUIService, and the rows read so far are still
					// returned.
					IUIService uiService = provider.GetService<IUIService>();
					uiService.ShowError(ex.Message);
				}
				finally
				{
					if (reader != null)
						reader.Dispose();
				}

				// TotalRows is read from the settings after the search has run.
				this.rowsCount = settings.TotalRows;
				return list;
			}

			/// <summary>
			/// GetRowsCount returns only this stored total, so GetView must have run first on the
			/// same instance.
			/// </summary>
			private int rowsCount;

			public int GetRowsCount(string search, int mode)
			{
				return rowsCount;
			}

			/// <summary>
			/// Escapes text for a SQL LIKE pattern: quotes are doubled and [, % and _ are wrapped
			/// in brackets so they match literally. "[" is replaced first, so brackets added by the
			/// later steps are not escaped again; e.g. "50%_a" becomes "50[%][_]a". Null is
			/// returned unchanged.
			/// </summary>
			private string SafeSqlLikeClauseLiteral(string inputSQL)
			{
				string s = inputSQL;
				if (s != null)
				{
					s = inputSQL.Replace("'", "''");
					s = s.Replace("[", "[[]");
					s = s.Replace("%", "[%]");
					s = s.Replace("_", "[_]");
				}

				return s;
			}
		}
		
		#endregion

		protected void dataSource_ObjectCreating(object sender, ObjectDataSourceEventArgs e)
		{
			// The page itself is the service provider that the data source resolves its services
			// from.
			e.ObjectInstance = new ObsSearchResultsDataSource(this);
		}

		#region SearchResultsGrid

		protected void SearchResultsGrid_ItemCreated(object sender, GridItemEventArgs e)
		{
			switch (e.Item.ItemType)
			{
				case GridItemType.NoRecordsItem:
					Label noRecords = (Label)e.Item.FindControl("lblNoRecords");
					noRecords.Text = RsText.NoItemsInView;
					break;
			}
		}
		
		protected void SearchResultsGrid_ItemDataBound(object sender, GridItemEventArgs e)
		{
			switch (e.Item.ItemType)
			{
				case GridItemType.Item:
				case GridItemType.AlternatingItem:
					ObjectDataRecord rowView = (ObjectDataRecord)e.Item.DataItem;
					LinkButton lbPath = (LinkButton)e.Item.FindControl("lbtnGoToGroup");
					// The path text is HTML-encoded, and a null path or number path becomes empty.
					lbPath.Text = Server.HtmlEncode(Util.NVL(rowView["fldPath"], ""));
					// Clicking calls the client open_node with the row's number path, and its
					// return value decides whether the postback happens.
					lbPath.OnClientClick = string.Format("return open_node(\"{0}\")", Util.NVL(rowView["fldNumberPath"], ""));
					break;

				case GridItemType.NoRecordsItem:
					Label noRecordsLbl = (Label)e.Item.FindControl("lblNoRecords");
					noRecordsLbl.Text = RsText.NoItemsInView;
					break;
			}
		}

		#endregion


	}
}
