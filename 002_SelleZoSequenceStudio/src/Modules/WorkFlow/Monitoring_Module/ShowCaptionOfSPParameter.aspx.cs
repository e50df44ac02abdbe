/*
 * Lists, adds and deletes the per-language captions of one stored-procedure parameter of a chart
 * kept in the session "chartList" object, which is keyed by the ChartId and indexParam
 * query-string values. On first load it sets text direction and banner, fills the grid from the
 * parameter's caption list through LoadGrid, and hides the add button once every language has a
 * caption. A postback whose hidden txtMethod is "Delete" removes the caption whose culture is in
 * txtLng, saves the list back to the session and rebuilds the grid. Clicking a row opens
 * AddCaptionForParameter.aspx for that culture. Closing serializes all captions to XML and hands
 * them, with the current-culture caption, to client script.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Web.Extensions;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Monitoring_Module
{
    public partial class ShowCaptionOfSPParameter : MonitoringBasePage
    {
        /// <summary>
        /// Raw query-string value used as the key into ChartList and echoed into client script.
        /// </summary>
        private object ChartId;
        private ChartList chartList;
        /// <summary>
        /// Key into the chart's SPParameters, or empty when the query string lacks it.
        /// </summary>
        private string indexParam;
        /// <summary>
        /// Filled by SetTitles; message[0] is the confirmation text given to confirmDelete for each
        /// row.
        /// </summary>
        private string[] message;
        protected HtmlGenericControl body;
        protected HtmlForm form1;
        protected HtmlTableCell topTableTdLeft;
        protected DataGrid dgData;
        protected HtmlGenericControl noItemsDiv;
        protected Label lblNoItems;
        protected HtmlTableCell tableBottom;
        protected HtmlInputButton BtnAddNew;
        protected Button btnClose;
        /// <summary>
        /// Read on postback as the culture code of the caption to delete.
        /// </summary>
        protected HtmlInputHidden txtLng;
        /// <summary>
        /// Selects the postback action; only "Delete" is handled and any other value does nothing
        /// here.
        /// </summary>
        protected HtmlInputHidden txtMethod;

        protected void Page_Load(object sender, EventArgs e)
        {
            ChartId = this.Request.QueryString["ChartId"];
            indexParam = Util.NVL(this.Request.QueryString["indexParam"], string.Empty);
            // Grid page to load, 0 when PageNum is absent.
            int currPage = Util.NVL(this.Request.QueryString["PageNum"], 0);
            if (IsPostBack)
            {
                switch (txtMethod.Value)
                {
                    case "Delete":
                        // Deletion runs before LoadGrid so the rebuilt grid no longer shows the
                        // removed caption.
                        DeleteTitleByLng();
                        LoadGrid(currPage);
                        break;
                }                
            }
            else
            {
                body.Attributes["dir"] = CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl";
                // Number of languages the system knows, or 0 when the procedure returns null.
                int cc = Util.NVL(Util.GetDataScalar("spDev_GetCountLanguages"), 0);
                LoadGrid(currPage);
                string image = GlobalizationInfo.Current.IsLeftToRight ? "WizardLogo.jpg" : "WizardLogoHe_IL.jpg";
                topTableTdLeft.Style["background-image"] = "url(../../../images/Wizard/" + image + ")";
                topTableTdLeft.Style["background-position"] = GlobalizationInfo.Current.IsLeftToRight ? "top right" : "top left";
                // One row per language means each language already has a caption, so adding is
                // hidden; for example 3 languages and 3 grid rows hide the button.
                if (dgData.Items.Count == cc)
                {
                          BtnAddNew.Visible = false;
                }

            }
            // Emitted on every request, postbacks included, with each query-string value
            // JavaScript-encoded before it enters the script.
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "script", string.Format("var ChartId = \"{0}\";\nvar indexParam = \"{1}\";\nvar nameCaption = \"{2}\";\n", new object[]{AntiXss.JavaScriptEncode(ChartId.ToString()), AntiXss.JavaScriptEncode(indexParam), AntiXss.JavaScriptEncode(Request.QueryString["nameCaption"])}), true);
        }

        protected override void OnPreInit(EventArgs e)
        {
            // ASP.NET accepts Page.Theme only during PreInit, so the theme for the current text
            // direction is chosen here.
            Page.Theme = GlobalizationInfo.Current.IsLeftToRight ? "ClassicWizard" : "ClassicWizard.he_IL";
            base.OnPreInit(e);
        }

        /// <summary>
        /// this function load the data grid.
        /// </summary>
        /// <param name="CurrPage">the current selected page.</param>
        /// <returns>void</returns>
        private void LoadGrid(int CurrPage)
        {
            // Works on the session ChartList object itself, so changes made through it persist
            // across requests.
            chartList = (ChartList)Session["chartList"];

            DataTable myTable = new DataTable("CaptionByLanguages");
            // Cells are later written by position 0 to 3, so this order must match those writes;
            // fldId is the grid's data key.
            string[] columnHeaders = {"fldId","Caption","Languages","codeLng"};
            for (int i = 0; i < columnHeaders.Length; i++)
            {
                DataColumn myColumn = new DataColumn(columnHeaders[i]);
                
                myTable.Columns.Add(myColumn);
            }

            // An unknown parameter gets a new entry typed as lowercase "string" with an empty
            // caption list, so later pages can find it; the grid stays empty.
            if (chartList[ChartId].SPParameters[indexParam] == null)
            {
                dgData.PagerStyle.Visible = false;
                chartList[ChartId].SPParameters.Add(indexParam, DbType.String.ToString().ToLower(), string.Empty, 0, string.Empty, string.Empty, true, new CaptionParameterList());
            }
            else
            {
                // With no captions the pager is hidden and the no-items message stays visible;
                // otherwise the message is hidden.
                if (chartList[ChartId].SPParameters[indexParam].Caption == null || chartList[ChartId].SPParameters[indexParam].Caption.Count == 0)
                {
                    dgData.PagerStyle.Visible = false;
                }
                else
                {
                    noItemsDiv.Style.Add("display", "none");
                }

                for (int i = 0; chartList[ChartId].SPParameters[indexParam].Caption != null && i < chartList[ChartId].SPParameters[indexParam].Caption.Count; i++)
                {
                    myTable.Rows.Add(myTable.NewRow());

                    // fldId is the caption's position in the list, not an id stored with it.
                    myTable.Rows[i][0] = i;
                    // Each cell is filled in its own try block, so a failure leaves only that cell
                    // empty and the row is still shown; the error is logged.
                    try
                    {
                        myTable.Rows[i][1] = (chartList[ChartId].SPParameters[indexParam].Caption[i].Caption);
                    }
                    catch (Exception error)
                    {
                        Util.LogError(error, "ShowTitlesByLanguages.aspx", "LoadGrid()");
                    }
                    try
                    {
                        SqlParameter[] param = new SqlParameter[1];
                        param[0] = new SqlParameter("@culture", DbType.String);
                        param[0].Value = chartList[ChartId].SPParameters[indexParam].Caption[i].Culture;
                        // One database call per caption turns its culture code into a language
                        // name.
                        object name = Util.GetDataScalar("spDev_GetLanguageName", param);
                        myTable.Rows[i][2] = name.ToString();
                    }
                    catch (Exception error)
                    {
                        Util.LogError(error, "ShowTitlesByLanguages.aspx", "LoadGrid()");
                    }
                    try
                    {
                        myTable.Rows[i][3] = chartList[ChartId].SPParameters[indexParam].Caption[i].Culture;
                    }
                    catch (Exception error)
                    {
                        Util.LogError(error, "ShowTitlesByLanguages.aspx", "LoadGrid()");
                    }
                }
            }
            
            // SetTitles runs before DataBind so headers and message[0] are ready when
            // ItemDataBound reads them.
            SetTitles();
            TableItemStyle sty1 = dgData.Columns[1].HeaderStyle;
            TableItemStyle sty2 = dgData.Columns[2].HeaderStyle;
            TableItemStyle sty3 = dgData.ItemStyle;
            // Headers and items align to the left for left-to-right cultures and to the right
            // otherwise.
            HorizontalAlign horAlign = GlobalizationInfo.Current.IsLeftToRight ? HorizontalAlign.Left : HorizontalAlign.Right;
            sty3.HorizontalAlign = horAlign;
            sty2.HorizontalAlign = horAlign;
            sty1.HorizontalAlign = horAlign;
            dgData.DataSource = myTable;
            dgData.DataKeyField = "fldId";
            dgData.DataBind();

        }

        /// <summary>
        /// Removes the caption keyed by the posted culture and stores the list back in the session;
        /// the add button reappears because at least one language now lacks a caption.
        /// </summary>
        private void DeleteTitleByLng()
        {
            chartList = (ChartList)Session["chartList"];
            string lng = txtLng.Value.Trim();
            chartList[ChartId].SPParameters[indexParam].Caption.Remove(lng);
            Session["chartList"] = chartList;
            BtnAddNew.Visible = true;


        }
        /// <summary>
        /// this function set titles to lacalization.
        /// </summary>
        /// <returns>void</returns>
        private void SetTitles()
        {
            // The code reads these array slots back as display text, so GetGlobalPageTexts is
            // expected to replace each key with its localized text in place.
            string[] Texts = { "6005131", "3005161", "6005133", "6005136" };
            message = new string[] { "3" };
            string[] Texts2 = {"1", "22" };

            AdministrationService.GetGlobalPageTexts(Texts, Texts2, message, GlobalizationInfo.Current.UICulture.Name, "ShowTitlesByLanguages.aspx");

            dgData.Columns[1].HeaderText = Texts[0];
            dgData.Columns[2].HeaderText = Texts[1];
            // Texts[3] goes to column 4; column 3 keeps its markup header.
            dgData.Columns[4].HeaderText = Texts[3];
            topTableTdLeft.InnerText = Texts[2];

            BtnAddNew.Value = Texts2[0];
            btnClose.Text = Texts2[1];
        }

        protected void dgData_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
        {
            // Only data rows get the handlers; header, footer and pager rows are skipped.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                string lngId = e.Item.Cells[3].Text;
                string fldId = dgData.DataKeys[e.Item.ItemIndex].ToString();
                // A row click opens the edit page with Up=1 and the row's culture, every value
                // JavaScript-encoded.
                e.Item.Attributes.Add("onclick", "window.location.href = 'AddCaptionForParameter.aspx?Up=1&lngId=" + AntiXss.JavaScriptEncode(lngId) + "&ChartId=" + AntiXss.JavaScriptEncode(ChartId.ToString()) + "&indexParam=" + AntiXss.JavaScriptEncode(indexParam) + "&nameCaption=" + AntiXss.JavaScriptEncode(this.Request.QueryString["nameCaption"]) + "';");
                e.Item.Attributes.Add("onmouseover", "this.style.backgroundColor='lightgrey';this.style.cursor='hand';");
                e.Item.Attributes.Add("onmouseout", "this.style.backgroundColor='#ffffff'");
                ImageButton deleteButton = (ImageButton)e.Item.FindControl("btnDelete");
                // cancelBubble keeps the row's own onclick from navigating when delete is clicked,
                // and returning confirmDelete's result lets a false answer stop the button's
                // postback.
                deleteButton.Attributes.Remove("onclick");
               
                deleteButton.Attributes.Add("onclick", "{event.cancelBubble=true;return confirmDelete('" + AntiXss.JavaScriptEncode(lngId) + "','" + AntiXss.JavaScriptEncode(message[0]) + "')}");
            }
        }
        protected void dgData_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
        {
            // The new page index is set before the data source is rebuilt and bound.
            dgData.CurrentPageIndex = e.NewPageIndex;
            LoadGrid(e.NewPageIndex);
        }

        protected void btnClose_Click(object sender, System.EventArgs e)
        {
            chartList = (ChartList)Session["chartList"];
            // Title is the caption for the current UI culture when any captions exist, otherwise
            // empty.
            string title = chartList[ChartId].SPParameters[indexParam].Caption.Count > 0 ? chartList[ChartId].SPParameters[indexParam].Caption[GlobalizationInfo.Current.UICulture.Name].Caption : string.Empty;
            string xmlCaption = chartList[ChartId].SPParameters[indexParam].Caption.ConvertCaptionParameterToXml();

            // The script sets title and xml, then calls the client Close function with the encoded
            // nameCaption.
            ClientScript.RegisterClientScriptBlock(typeof(Page), "", "  var title = '" + AntiXss.JavaScriptEncode(title) + "';\nvar xml='" + AntiXss.JavaScriptEncode(xmlCaption) + "';\nClose('" + AntiXss.JavaScriptEncode(Request.QueryString["nameCaption"]) + "');", true);
        }
    }
}
