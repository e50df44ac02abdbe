/*
 * Edits the form-data field mappings of one dashboard filter in a paged wizard grid. The filter is
 * loaded once by the id in the query string and then kept in ViewState. Each postback binds the
 * grid in OnPreRender to the mappings sorted by source field. Changing page and clicking Update
 * both first copy the titles and enabled flags in the visible rows back into the filter. Update
 * then stores the filter through the monitoring design service and closes the dialog.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Utility;
using GridView = SelleZo.Sequence.Design.Web.UI.Tables.GridView;

namespace SelleZo.Sequence.Studio.Tables
{
	public partial class MappingFieldsDashoboardWizard : AdministrationSecuredPage
	{
		private GridView mappingGrid;

		/// <summary>
		/// The filter is kept in ViewState, so mapping edits made on earlier pages stay in it until
		/// Update stores them.
		/// </summary>
		private DashboardFilter DashboardFilter
		{
			get { return ViewState.Get<DashboardFilter>("DashboardFilter"); }
			set { ViewState.Set("DashboardFilter", value); }
		}

		private Guid DashboardFilterId
		{
			get
			{
				Guid dashboardFilterId;
				GuidUtil.TryParse(Request.QueryString["dashboardFilterId"], out dashboardFilterId);
				return dashboardFilterId;
			}
		}

		/// <summary>
		/// All named controls are looked up inside this first wizard page, not on the page itself.
		/// </summary>
		private WizardPage WizradPage
		{
			get { return WizardForm.WizardPages[0]; }
		}

		protected override void OnPreInit(EventArgs e)
		{
			// The theme is chosen before the base call, since ASP.NET only accepts a theme change
			// during PreInit.
			Page.Theme = GlobalizationInfo.Current.IsLeftToRight ? "ClassicWizard" : "ClassicWizard.he_IL";
			base.OnPreInit(e);
		}

		/// <summary>
		/// Handles load event for wizard page
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void Page_Load(object sender, EventArgs e)
		{
			// Handlers are attached again on every load because event wiring is not kept between
			// postbacks.
			mappingGrid = this.GetControl<GridView>("mappingGrid");
			mappingGrid.RowDataBound += new GridViewRowEventHandler(mappingGrid_RowDataBound);
			mappingGrid.DataBound += new EventHandler(mappingGrid_DataBound);
			mappingGrid.PageIndexChanging += new GridViewPageEventHandler(mappingGrid_PageIndexChanging);
			// Fetch dashboardFilter by Id (only once)
			if (DashboardFilter == null)
			{
				DashboardFilter = Engine.GetService<IMonitoringService>().GetDashboardFilter(DashboardFilterId);
			}
		}

		void mappingGrid_DataBound(object sender, EventArgs e)
		{
			// There is no bottom pager row when the grid does not page, so the pager labels are
			// only set when it exists.
			var row = mappingGrid.BottomPagerRow;
			if (row == null)
			{
				return;
			}

			var lbl_pages_title = ((Label)row.Cells[0].FindControl("lblPages"));
			var lbl_current_title = ((Label)row.Cells[0].FindControl("lblCurrent"));

			lbl_pages_title.Text = mappingGrid.PageCount + " " + RsFieldLabels.Pages;

			// The page index starts at zero, so with PageIndex 1 of 3 pages the labels read "2 Of"
			// and "3 Pages".
			int current = mappingGrid.PageIndex + 1;
			lbl_current_title.Text = current + " " + RsFieldLabels.Of;

			// On the first page, First and Prev are hidden; with only one page, this block and the
			// next one hide all four buttons.
			if (this.mappingGrid.PageIndex == 0)
			{
				((LinkButton)this.mappingGrid.BottomPagerRow.FindControl("btnFirst")).Enabled = false;
				((LinkButton)this.mappingGrid.BottomPagerRow.FindControl("btnFirst")).Visible = false;
				((LinkButton)this.mappingGrid.BottomPagerRow.FindControl("btnPrev")).Enabled = false;
				((LinkButton)this.mappingGrid.BottomPagerRow.FindControl("btnPrev")).Visible = false;
			}

			if (this.mappingGrid.PageIndex + 1 == this.mappingGrid.PageCount)
			{
				((LinkButton)this.mappingGrid.BottomPagerRow.FindControl("btnLast")).Enabled = false;
				((LinkButton)this.mappingGrid.BottomPagerRow.FindControl("btnLast")).Visible = false;
				((LinkButton)this.mappingGrid.BottomPagerRow.FindControl("btnNext")).Enabled = false;
				((LinkButton)this.mappingGrid.BottomPagerRow.FindControl("btnNext")).Visible = false;
			}
		}

		void mappingGrid_PageIndexChanging(object sender, GridViewPageEventArgs e)
		{
			this.mappingGrid = this.GetControl<GridView>("mappingGrid");
			// Only the index changes here; the rebind in OnPreRender shows the new page.
			this.mappingGrid.PageIndex = e.NewPageIndex;

			// The rows still hold the old page's controls at this point, so their edits are saved
			// before the grid is rebound.
			UpdateMappings();
		}

		protected void UpdateButtonClick(object sender, EventArgs e)
		{
			// Rows on the current page are saved first; rows on other pages were saved when the
			// user left those pages.
			UpdateMappings();
			Engine.GetService<IMonitoringDesignService>().UpdateDashboardFilter(DashboardFilter);
			// The script runs in the browser once the response loads and asks the top window to
			// close this dialog.
			Page.ClientScript.RegisterStartupScript(typeof(Page), "closeWindow", "top.closeDialog(window);", true);
		}

		/// <summary>
		/// Handles RowDataBound event for mapping grid
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void mappingGrid_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				// Get controls
				var lblField = (Label)e.Row.FindControl("lblField");
				var txtTitle = (TextBox)e.Row.FindControl("txtTitle");
				var chkEnabled = (CheckBox)e.Row.FindControl("chkEnabled");
				var requiredFieldValidator = (RequiredFieldValidator)e.Row.FindControl("RequiredTitleFieldValidator");
				var mapping = (DashboardFilterFormDataMapping)e.Row.DataItem;

				// Rows mouse over effect
				e.Row.Attributes.Add("onmouseover", "this.style.backgroundColor='lightgrey';this.style.cursor='hand';");
				e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor='#ffffff'");

				// Set values
				lblField.Text = mapping.SourceDataField;
				txtTitle.Text = mapping.TargetDataField;
				chkEnabled.Checked = mapping.Enabled;
				// The message names the source field so the user can see which row has an empty
				// target.
				requiredFieldValidator.ErrorMessage = string.Format(RsAlerts.TargetDataFieldEmpty, mapping.SourceDataField);
			}
		}

		/// <summary>
		/// Handles the OnPreRender event for the page
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Translate labels and column headers
			WizradPage.Title = string.Format("{0} {1}", RsButtons.Update, RsFieldLabels.Mappings);
			this.GetControl<Button>("UpdateButton").Text = RsButtons.Update;
			this.GetControl<Button>("CancelButton").Text = RsButtons.Cancel;
			this.mappingGrid.Columns[0].HeaderText = RsFieldLabels.SourceDataField;
			this.mappingGrid.Columns[1].HeaderText = RsFieldLabels.TargetDataField;
			this.mappingGrid.Columns[2].HeaderText = RsFieldLabels.Enabled;

			// Get column headers
			var hdrFld = mappingGrid.Columns[0].HeaderStyle;
			var hdrName = mappingGrid.Columns[1].HeaderStyle;
			var hdrEnabled = mappingGrid.Columns[2].HeaderStyle;
			var rowStyle = mappingGrid.RowStyle;

			// Align text in column based on current language
			rowStyle.HorizontalAlign = hdrEnabled.HorizontalAlign = hdrName.HorizontalAlign = hdrFld.HorizontalAlign =
				GlobalizationInfo.Current.IsLeftToRight ? HorizontalAlign.Left : HorizontalAlign.Right;

			// Add datasource
			mappingGrid.DataSource =
				DashboardFilter.Mappings.OrderBy(f => f.SourceDataField).ToList();
			mappingGrid.DataBind();
		}

		private T GetControl<T>(string controlId) where T : Control
		{
			return this.WizradPage.FindControl<T>(controlId);
		}

		private void UpdateMappings()
		{
			foreach (GridViewRow row in mappingGrid.Rows)
			{
				var lblField = (Label)row.FindControl("lblField");
				var txtTitle = (TextBox)row.FindControl("txtTitle");
				var chkEnabled = (CheckBox)row.FindControl("chkEnabled");

				// A row with an empty title is skipped entirely, so its Enabled checkbox change is
				// not saved either.
				if (!String.IsNullOrEmpty(txtTitle.Text))
				{
					// The label text is used as the key into Mappings, so each source field must
					// match exactly one mapping.
					DashboardFilter.Mappings[lblField.Text].TargetDataField = txtTitle.Text;
					DashboardFilter.Mappings[lblField.Text].Enabled = chkEnabled.Checked;
				}
			}
		}
	}
}
