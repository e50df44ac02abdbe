/*
 * Lists the per-language titles and descriptions of one monitoring chart in a paged data grid on
 * the first wizard page. The chart comes from the session-stored chart list, keyed by the ChartId
 * query-string value. On first load the grid is built, and the Add button is hidden when the grid
 * already has as many rows as the database reports languages. On a postback whose hidden txtMethod
 * field reads "Delete", the entry for the language code in txtLng is removed from the session list
 * and the grid is rebuilt. Clicking a row opens the edit page for that language, and Close copies
 * the current UI culture's title and description into hidden fields before running the client
 * Close() script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;

using Globalization = SelleZo.Sequence.Globalization.GlobalizationInfo;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Monitoring_Module
{
    public class ShowTitlesByLanguages : BasePages.MonitoringBasePage
    {
        /// <summary>
        /// Raw ChartId query-string value, used as the key into the session chart list and written
        /// to the client as a JavaScript string.
        /// </summary>
        object ChartId;

        Monitoring.ChartList chartList;

        Security.AuthenticatedUser sequenceAuthenticated;

        protected Design.Web.UI.WebControls.WizardForm WizardForm;
        protected Design.Web.UI.WebControls.WizardTemplatedPage ShowTitleByLanguagePage;

        /// <summary>
        /// Every control this page uses is looked up inside the first wizard page, so that page's
        /// template must contain all of them.
        /// </summary>
        Design.Web.UI.WebControls.WizardPage WizradPage
        {
            get
            {
                return WizardForm.WizardPages[0];
            }
        }

        DataGrid dgData
        {
            get
            {
                return GetControl<DataGrid>("dgData");
            }
        }

        Button AddButton
        {
            get
            {
                return GetControl<Button>("BtnAddNew");
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.ValidateSession();
            
            sequenceAuthenticated = HttpContext.Current.Session["AuthenticatedUser"] as Security.AuthenticatedUser;

            ChartId = Request.QueryString["ChartId"];
            int pageNum = Util.NVL(Request.QueryString["PageNum"], 0);

            if (IsPostBack)
            {
                // The client sets txtMethod to "Delete" before posting back, and the grid is
                // rebound right away so the removed entry is gone from the same response.
                if (GetControl<HtmlInputHidden>("txtMethod").Value == "Delete")
                {
                    DeleteTitleByLng();
                    LoadGrid(pageNum);
                }
            }
            else
            {
                // If the grid already has a row for every language the database knows, there is
                // nothing left to add. For example, 3 languages and 3 bound rows hide the Add
                // button, while 2 rows leave it shown.
                int count = Util.NVL(Util.GetDataScalar("spDev_GetCountLanguages"), 0);

                LoadGrid(pageNum);
                if (dgData.Items.Count == count)
                    AddButton.Visible = false;
            }

            // The hidden fields are exposed to client script so it can read the values that
            // btnClose_Click writes into them.
            Design.Web.UI.UIExtensions.RegisterControlOnClient(this, GetControl<HtmlInputHidden>("hdTitle"));
            Design.Web.UI.UIExtensions.RegisterControlOnClient(this, GetControl<HtmlInputHidden>("hdDescription"));

            // With the quote flag set, JavaScriptStringEncode emits a quoted literal. A missing
            // ChartId goes through Convert.ToString and becomes an empty string literal.
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "script", "var ChartId = " + HttpUtility.JavaScriptStringEncode(Convert.ToString(ChartId), true) + ";", true);
        }

        protected override void OnPreInit(EventArgs e)
        {
            // The theme can only be set in PreInit, before the base call. Left-to-right cultures
            // get ClassicWizard, and all others get the he_IL variant.
            Page.Theme = Sequence.Globalization.GlobalizationInfo.Current.IsLeftToRight ? "ClassicWizard" : "ClassicWizard.he_IL";
            base.OnPreInit(e);
        }

        private T GetControl<T>(string controlId)
            where T : Control
        {
            return WizradPage.FindControl<T>(controlId);
        }

        //// Deletes the language and title record from the chart
        private void DeleteTitleByLng()
        {
            // The list is read from the session, changed in place and stored back under the same
            // key.
            chartList = (Monitoring.ChartList)Session["chartList"];

            // The trimmed language code written by the client into txtLng is the TextList key that
            // gets removed.
            string LngString = GetControl<HtmlInputHidden>("txtLng").Value.Trim();

            chartList[ChartId].TextList.Remove(LngString);
            Session["chartList"] = chartList;

            // After a removal at least one language has no entry, so adding becomes possible
            // again.
            AddButton.Visible = true;
        }

        //// Creates a DataSet that will load all data into DataRowView to allow to add logic while data is bound
        private void LoadGrid(int Page)
        {
            // Builds an untyped five-column table from the chart's text entries and binds it. Each
            // row holds the chart Id, the language display name, the title, the description and
            // the raw language code.
            chartList = (Monitoring.ChartList)Session["chartList"];

            DataSet ds = new DataSet("TitlesByLanguages");
            DataTable dt = new DataTable("TitlesByLanguages");
            string[] arrCoulmns = new string[] { "fldId", "Languages", "Title", "Description", "codeLng" };

            for (int i = 0; i < arrCoulmns.Length; i++)
            {
                DataColumn dc = new DataColumn(arrCoulmns[i]);
                dt.Columns.Add(dc);
            }

            // A chart with no text entries has nothing to page through, so the pager is hidden.
            if (chartList[ChartId].TextList.Count == 0)
                dgData.PagerStyle.Visible = false;

            for (int i = 0; i < chartList[ChartId].TextList.Count; i++)
            {
                dt.Rows.Add(dt.NewRow());
                // fldId receives the chart's own Id in every row. Because it is the DataKeyField,
                // each row's data key is the chart Id, not a per-language id.
                dt.Rows[i][0] = chartList[ChartId].Id;

                //// Find Languages name by the code 
                try
                {
                    // The entry's culture code is turned into a display name through
                    // spAdmin_GetLanguageName. Any failure, including a null result, is logged and
                    // leaves the Languages cell empty while the loop goes on.
                    SqlParameter[] parametar = new SqlParameter[1];
                    parametar[0] = new SqlParameter("@cultureLng", (object)DbType.String);
                    parametar[0].Value = chartList[ChartId].TextList[i].Language;
                    object objlng = Util.GetDataScalar("spAdmin_GetLanguageName", parametar);
                    dt.Rows[i][1] = objlng.ToString();
                }
                catch (Exception exp)
                {
                    Util.LogError(exp, "ShowTitlesByLanguages.aspx", "LoadGrid()");
                }

                try
                {
                    // Each field is copied in its own try block, so one failing value blanks only
                    // its own cell.
                    dt.Rows[i][2] = chartList[ChartId].TextList[i].Title;
                }
                catch (Exception exp)
                {
                    Util.LogError(exp, "ShowTitlesByLanguages.aspx", "LoadGrid()");
                }
                try
                {
                    dt.Rows[i][3] = chartList[ChartId].TextList[i].Description;
                }
                catch (Exception exp)
                {
                    Util.LogError(exp, "ShowTitlesByLanguages.aspx", "LoadGrid()");
                }
                try
                {
                    // codeLng keeps the raw culture code next to the display name.
                    dt.Rows[i][4] = chartList[ChartId].TextList[i].Language;
                }
                catch (Exception exp)
                {
                    Util.LogError(exp, "ShowTitlesByLanguages.aspx", "LoadGrid()");
                }

            }
            ds.Tables.Add(dt);

            // Headers and alignment are set before DataBind so they apply to the rows bound below.
            SetTitles();

            dgData.DataSource = ds.Tables["TitlesByLanguages"];
            // The key column set here is what dgData_ItemDataBound reads back through DataKeys.
            dgData.DataKeyField = "fldId";
            dgData.DataBind();
        }

        private void SetTitles()
        {
            // These arrays, the UI culture name and the page name are passed to
            // GetGlobalPageTexts. Afterwards the id elements are used as column headers and the
            // wizard title, and Dids[0] as the delete message.
            string[] id = new string[] { "3005161", "8901", "30059", "109", "3005163" };
            //Delete titles
            string[] Dids = new string[] { "34" };
            int _empLng = 0;
            int.TryParse(Session["EmpLng"]?.ToString(), out _empLng);
            string[] GsID = new string[] { "1", "22" };
            AdministrationService.GetGlobalPageTexts(id, GsID, Dids, Sequence.Globalization.GlobalizationInfo.Current.UICulture.Name, "ShowTitlesByLanguages.aspx");

            // Dids[0] is exposed to client script as the messageDelete variable.
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "alert", "var messageDelete=" + HttpUtility.JavaScriptStringEncode(Dids[0], true) + ";", true);

            dgData.Columns[1].HeaderText = id[0];
            dgData.Columns[2].HeaderText = id[1];
            dgData.Columns[3].HeaderText = id[2];
            TableItemStyle HeaderStyle00 = dgData.Columns[0].HeaderStyle;
            TableItemStyle HeaderStyle01 = dgData.Columns[1].HeaderStyle;
            TableItemStyle HeaderStyle02 = dgData.Columns[2].HeaderStyle;
            TableItemStyle HeaderStyle03 = dgData.Columns[3].HeaderStyle;
            TableItemStyle ItemStyle03 = dgData.Columns[3].ItemStyle;
            TableItemStyle ItemStyle04 = dgData.ItemStyle;

            // Left alignment is used for left-to-right cultures and Right otherwise. It is applied
            // to the headers of columns 0 to 3, the items of column 3 and the grid-wide item
            // style.
            var grideAlignment = Sequence.Globalization.GlobalizationInfo.Current.IsLeftToRight ? (int)HorizontalAlign.Left : (int)HorizontalAlign.Right;
            ItemStyle04.HorizontalAlign = (HorizontalAlign)grideAlignment;
            ItemStyle03.HorizontalAlign = HeaderStyle03.HorizontalAlign = HeaderStyle02.HorizontalAlign = HeaderStyle01.HorizontalAlign = HeaderStyle00.HorizontalAlign = (HorizontalAlign)grideAlignment ;

            dgData.Columns[5].HeaderText = id[3];
            WizradPage.Title = id[4];
            AddButton.Text = Resources.RsButtons.Add;
            GetControl<Button>("btnClose").Text = Resources.RsButtons.Close;
        }

        /// <summary>
        /// Actions to perform when a dgData event is raised
        /// </summary>
        protected void dgData_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            // Only data rows are changed; header, footer and pager rows are skipped.
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
                DataRowView drv = (DataRowView)e.Item.DataItem;
                // The fifth cell's text is read before cells 1 to 3 are rewritten. It serves as
                // the language key in both the edit link and the delete confirmation.
                string id = e.Item.Cells[4].Text;
                // Values are HTML-encoded, so markup in titles or descriptions shows as text.
                e.Item.Cells[1].Text = Server.HtmlEncode(Convert.ToString(drv["Languages"]));
                e.Item.Cells[2].Text = Server.HtmlEncode(Convert.ToString(drv["Title"]));
                e.Item.Cells[3].Text = Server.HtmlEncode(Convert.ToString(drv["Description"]));
                string chartId = dgData.DataKeys[e.Item.ItemIndex].ToString();

                // Clicking anywhere on the row opens AddTitleByLanguages.aspx in update mode
                // (Up=1) for this language and chart.
                e.Item.Attributes.Add("onclick", "window.location.href = 'AddTitleByLanguages.aspx?Up=1&lngId=" + id + "&ChartId=" + chartId + "';");
                e.Item.Attributes.Add("onmouseover", "this.style.backgroundColor='lightgrey';this.style.cursor='hand';");
                e.Item.Attributes.Add("onmouseout", "this.style.backgroundColor='#ffffff'");

                ImageButton ibDelete = (ImageButton)e.Item.FindControl("btnDelete");
                // Removing the existing onclick leaves confirmDelete as the button's only client
                // handler. When it returns false, the browser cancels the click and no postback
                // happens.
                ibDelete.Attributes.Remove("onclick");
                ibDelete.Attributes.Add("onclick", "{return confirmDelete('" + id + "')}");
                ibDelete.Click += new ImageClickEventHandler(btnDelete_Click);
            }
        }

        private void btnDelete_Click(object sender, ImageClickEventArgs e)
        {
            DeleteTitleByLng();
        }

        /// <summary>
        /// Handles the PageIndexChanged event of the dgData control.
        /// </summary>
        protected void dgData_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
        {
            // The page index must be set before LoadGrid so that DataBind renders the newly chosen
            // page.
            dgData.CurrentPageIndex = e.NewPageIndex;
            LoadGrid(e.NewPageIndex);
        }

        /// <summary>
        /// Handles the Click event of the btnClose control.
        /// </summary>
        protected void btnClose_Click(object sender, EventArgs e)
        {
            chartList = (Monitoring.ChartList)Session["chartList"];
            // When the chart has entries, the one keyed by the current UI culture name supplies
            // the title and description. With no entries, both are empty strings.
            string title = chartList[ChartId].TextList.Count > 0 ? chartList[ChartId].TextList[Sequence.Globalization.GlobalizationInfo.Current.UICulture.Name].Title : string.Empty;
            string description = chartList[ChartId].TextList.Count > 0 ? chartList[ChartId].TextList[Sequence.Globalization.GlobalizationInfo.Current.UICulture.Name].Description : string.Empty;
            GetControl<HtmlInputHidden>("hdTitle").Value = title;
            GetControl<HtmlInputHidden>("hdDescription").Value = description;
            // The startup script runs Close() after the hidden fields holding the title and
            // description have been rendered.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "cancel" + this.UniqueID, "Close();", true);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Registering txtLng and txtMethod for the client lets script fill them before a
            // delete postback.
            Design.Web.UI.UIExtensions.RegisterControlOnClient(this, GetControl<HtmlInputHidden>("txtLng"));
            Design.Web.UI.UIExtensions.RegisterControlOnClient(this, GetControl<HtmlInputHidden>("txtMethod"));
        }
    }
}
