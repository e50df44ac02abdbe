/*
 * Lets a user add or edit, per language, the caption of one stored-procedure parameter of a chart
 * kept in the session's chart list. Page_Load reads the chart list from Session["chartList"] and
 * the chart id and parameter index from the request, then applies text direction and the wizard
 * header. On first load it also fills the language list and, in edit mode (up=1), the existing
 * caption text. Save writes into that shared chart list object and stores it back in the session.
 * The Save button then redirects to the caption list page, while Save and New clears the form and
 * rebuilds the language list.
 */
using System;
using SelleZo.Sequence.Monitoring;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Monitoring_Module
{
    public class AddCaptionForParameter : Studio.BasePages.MonitoringBasePage
    {
        /// <summary>
        /// Taken from the session on every request; all reads and writes go through
        /// chartList[ChartId].SPParameters[indexParam].
        /// </summary>
        private ChartList chartList;
        private object ChartId;
        private string indexParam;
        private string select;
        private string[] texts;

        protected System.Web.UI.HtmlControls.HtmlGenericControl body;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.HtmlControls.HtmlTable tblMain;
        protected System.Web.UI.HtmlControls.HtmlTableCell titleTop;
        protected Label lblLanguages;
        protected Label lblReq1;
        protected DropDownList ddLng;
        protected Label lblTitle;
        protected Label Label2;
        protected TextBox txtTitle;
        protected System.Web.UI.HtmlControls.HtmlTableCell tableBottom;
        protected Button btnSave;
        protected Button btnSaveAndNew;
        protected System.Web.UI.HtmlControls.HtmlInputButton btnCancel;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Exposes ChartId, indexParam and nameCaption to client script as JavaScript-encoded
            // globals before any other step.
            RegisterJSVariables();

            chartList = (ChartList)Session["chartList"];
            indexParam = Util.NVL(Request.QueryString["indexParam"], string.Empty);
            ChartId = Request["ChartId"];

            tblMain.Style["dir"] = CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl";
            string wizardLogo = GlobalizationInfo.Current.IsLeftToRight ? "WizardLogo.jpg" : "WizardLogoHe_IL.jpg";
            titleTop.Style["background-image"] = "url(../../../images/Wizard/" + wizardLogo + ")";
            titleTop.Style["background-position"] = GlobalizationInfo.Current.IsLeftToRight ? "top right" : "top left";

            if (!IsPostBack)
            {
                body.Attributes["dir"] = CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl";
                FillDdLnanguage();

                if (Request.QueryString["up"] == "1")
                {
                    string lngId = Request.QueryString["lngId"];
                    txtTitle.Text = chartList[ChartId].SPParameters[indexParam].Caption[lngId].Caption;
                    btnSaveAndNew.Visible = false;
                }
            }

            // Runs on every request, postbacks included, and must come before the onclick lines
            // below because they read texts[3].
            FillText();

            btnSave.Attributes["onclick"] = "return btnAdd_onclick('" + AntiXss.JavaScriptEncode(texts[3], false) + "');";
            btnSaveAndNew.Attributes["onclick"] = "return btnAdd_onclick('" + AntiXss.JavaScriptEncode(texts[3], false) + "');";
        }

        protected override void OnPreInit(EventArgs e)
        {
            // ASP.NET only accepts a theme change during PreInit, so the theme is chosen here,
            // from the current UI direction, before the base call.
            Page.Theme = GlobalizationInfo.Current.IsLeftToRight ? "ClassicWizard" : "ClassicWizard.he_IL";
            base.OnPreInit(e);
        }

        private void FillText()
        {
            // These entries are passed as keys to GetGlobalPageTexts, and the code afterwards
            // reads the same slots as display text, so it relies on the call filling the array in
            // place; slot order decides which control gets which text.
            texts = new string[]{
                                    "3005161", 
                                    "6005131", 
                                    "6005134", 
                                    "6005135"
                                };

            string[] moduleNames = new string[] { "26", "130", "23" };

            AdministrationService.GetGlobalPageTexts(texts, moduleNames, null, GlobalizationInfo.Current.UICulture.Name
                , "AddCaption.aspx");

            lblLanguages.Text = texts[0];
            lblTitle.Text = texts[1];
            titleTop.InnerHtml = texts[2];
            btnSave.Text = RsButtons.Save;
            btnSaveAndNew.Text = RsButtons.SaveAndAddNew;
            btnCancel.Value = RsButtons.Cancel;
        }

        private void FillDdLnanguage()
        {
            SqlDataReader values = Util.GetDataReader("spDev_GetLanguages");
            string lngId = Request.QueryString["lngId"];
            select = string.Empty;

            // The using disposes the reader once the loop ends.
            using (values)
            while (values.Read())
            {
                int i = 0;
                // Scans the parameter's existing captions for this language's culture; reaching
                // Count means no caption uses it, so the language is offered below. For example,
                // with captions for en-US and he-IL and languages en-US, he-IL and fr-FR, only
                // fr-FR is added; in edit mode with lngId he-IL, he-IL is also added and
                // preselected.
                while (i < chartList[ChartId].SPParameters[indexParam].Caption.Count)
                {
                    if (chartList[ChartId].SPParameters[indexParam].Caption[i].Culture != values["fldCulture"].ToString())
                    {
                        // If the dropdown's current selection equals this culture, the scan stops
                        // early, so i stays below Count and the language is not added.
                        if (ddLng.SelectedValue == values["fldCulture"].ToString())
                            break;

                        i++;

                    }
                    else
                    {
                        // A language that already has a caption is listed only when it is the one
                        // being edited.
                        if (Request.QueryString["up"] == "1" && lngId == values["fldCulture"].ToString())
                        {
                            ListItem lng = new ListItem(values["fldName"].ToString(), values["fldCulture"].ToString());
                            ddLng.Items.Add(lng);
                            select = values["fldCulture"].ToString();
                        }
                        break;
                    }
                }

                // With no captions at all the inner loop never runs, so i is 0 and every language
                // is added.
                if (i == chartList[ChartId].SPParameters[indexParam].Caption.Count)
                {
                    ListItem lng = new ListItem(values["fldName"].ToString(), values["fldCulture"].ToString());
                    ddLng.Items.Add(lng);
                }
            }

            if (select != string.Empty)
            {
                ddLng.SelectedValue = select;
            }

            // With a single language left, saving would use it up, so Save and New is hidden.
            if (ddLng.Items.Count == 1)
                btnSaveAndNew.Visible = false;

        }

        private void RegisterJSVariables()
        {
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "script",
                      "var ChartId = \"" + AntiXss.JavaScriptEncode(Request["ChartId"], false) + "\";" +
                      " var indexParam='" + AntiXss.JavaScriptEncode(Request["indexParam"], false) + "'" +
                      "; var nameCaption='" + AntiXss.JavaScriptEncode(Request.QueryString["nameCaption"], false) + "'"
                , true);

        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            Save();
            // The chart id, parameter index and caption name are URL-encoded and carried on to the
            // caption list page.
            Response.Redirect("ShowCaptionOfSPParameter.aspx?ChartId=" + AntiXss.UrlEncode(ChartId.ToString()) +
                 "&indexParam=" + AntiXss.UrlEncode(Request["indexParam"]) + "&nameCaption=" + AntiXss.UrlEncode(Request.QueryString["nameCaption"]));

        }

        protected void btnSaveAndNew_Click(object sender, EventArgs e)
        {
            Save();
            txtTitle.Text = string.Empty;
            ddLng.Items.Clear();
            // The dropdown is rebuilt after clearing, so the language just saved drops out because
            // it now has a caption.
            FillDdLnanguage();
        }

        private void Save()
        {
            string culture = ddLng.SelectedValue;
            if (Request.QueryString["up"] == "1")
            {
                // Edit mode looks the caption up by the lngId query value and replaces both its
                // text and its culture, so picking another language moves the existing caption
                // instead of adding one.
                chartList[ChartId].SPParameters[indexParam].Caption[Request.QueryString["lngId"]].Caption = txtTitle.Text;
                chartList[ChartId].SPParameters[indexParam].Caption[Request.QueryString["lngId"]].Culture = culture;
            }
            else
            {
                chartList[ChartId].SPParameters[indexParam].Caption.Add(txtTitle.Text, culture);
            }
            // Stores the object back so the session holds the updated list.
            Session["chartList"] = chartList;
        }
    }
}
