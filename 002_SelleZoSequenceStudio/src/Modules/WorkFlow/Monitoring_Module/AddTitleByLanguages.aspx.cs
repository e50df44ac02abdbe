/*
 * Code-behind for a wizard-style popup page that adds or edits one language's title and
 * description for a chart held in a session-stored ChartList. On first load it builds the language
 * drop-down from the spDev_GetLanguages reader, offering only cultures the chart has no text for
 * yet, plus the edited one in update mode ("up=1"). Save writes into that session ChartList, which
 * later pages read back. ChartId is set inside FillDdLnanguage and Save, so it stays null until
 * one of them runs in the current request.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Studio.BasePages;
using Resources = SelleZo.Sequence.Studio.Resources;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Monitoring_Module
{
    public partial class AddTitleByLanguages : MonitoringBasePage
    {
        private ChartList chartList;
        object ChartId;
        string select;
        private AuthenticatedUser sequenceAuthenticated;

        protected void Page_Load(object sender, EventArgs e)
        {
            sequenceAuthenticated = System.Web.HttpContext.Current.Session["AuthenticatedUser"] as AuthenticatedUser;

            RegisterJSVariables();
            chartList = (ChartList)Session["chartList"];           

            // Both buttons call the client function first; returning false from an onclick handler
            // stops the postback, so the server click only runs when that script allows it.
            btnSave.Attributes["onclick"] = "return btnAdd_onclick()";
            btnSaveAndNew.Attributes["onclick"] = "return btnAdd_onclick()";
            tblMain.Style["dir"] = sequenceAuthenticated.CurrentUserInfo.Ltr ? "ltr" : "rtl";

            var image = GlobalizationInfo.Current.IsLeftToRight ? "WizardLogo.jpg" : "WizardLogoHe_IL.jpg";
            titleTop.Style["background-image"] = "url(../../../images/Wizard/" + image + ")";
            titleTop.Style["background-position"] = GlobalizationInfo.Current.IsLeftToRight ? "top right" : "top left";

            if (!IsPostBack)
            {
                body.Attributes["dir"] = sequenceAuthenticated.CurrentUserInfo.Ltr ? "ltr" : "rtl";

                FillDdLnanguage();             
                if(Request.QueryString["up"] == "1")
                {
                    var lng = Request.QueryString["lngId"];
                    // In update mode the fields are prefilled from the existing entry for lngId,
                    // and Save and New is hidden because this page then edits only that one entry.
                    txtTitle.Text = chartList[ChartId].TextList[lng].Title;
                    txtDescription.Value = chartList[ChartId].TextList[lng].Description;
                    btnSaveAndNew.Visible = false;
                }
            }

            FillText();
        }

        protected override void OnPreInit(EventArgs e)
        {
            // Page.Theme can only be set during PreInit or earlier, so the theme is chosen here by
            // text direction.
            Page.Theme = GlobalizationInfo.Current.IsLeftToRight ? "ClassicWizard" : "ClassicWizard.he_IL";
            base.OnPreInit(e);
        }

        private void FillText()
        {
            lblLanguages.Text = Resources.RsFieldLabels.Language;
            lblTitle.Text = Resources.RsFieldLabels.Title;
            lblDesc.Text = Resources.RsFieldLabels.Description;

            titleTop.InnerHtml = Resources.RsFieldLabels.AddTitleAndDescToChart;

            btnSave.Text = Resources.RsButtons.Save;
            btnSaveAndNew.Text = Resources.RsButtons.SaveAndAddNew;
            btnCancel.Value = Resources.RsButtons.Cancel;

            // Exposes the localized "required fields" message as a global script variable named
            // messageRequierd for client-side validation.
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "alert", "var messageRequierd='" + Resources.RsAlerts.NotAllRequiredFilled + "';", true);
        }

        private void FillDdLnanguage()
        {                        
            SqlDataReader sqlDataReader = Util.GetDataReader("spDev_GetLanguages");
            ChartId = Request["ChartId"];
            var lng = Request.QueryString["lngId"];
            select = string.Empty;
            while (sqlDataReader.Read())
            {
                var i = 0;
                // Scans the chart's existing texts for this culture; leaving the loop with i equal
                // to Count means no match, e.g. texts for en-US and he-IL with row fr-FR runs i
                // through 0, 1, 2, so fr-FR is offered.
                while (i < chartList[ChartId].TextList.Count)
                {
                    if (chartList[ChartId].TextList[i].Language.ToString() != sqlDataReader["fldCulture"].ToString())
                    {
                        // The inner loop also stops early when this culture is already the
                        // drop-down's selected value, so that culture is not added again.
                        if (ddLng.SelectedValue == sqlDataReader["fldCulture"].ToString())
                        { break; }
                        i++;
                    }
                    else
                    {
                        // A culture that already has text is normally skipped, except the one
                        // being edited, which is added and remembered for selection.
                        if ((Request.QueryString["up"] == "1") && (lng == sqlDataReader["fldCulture"].ToString()))
                        {
                            ListItem item = new ListItem(sqlDataReader["fldName"].ToString(), sqlDataReader["fldCulture"].ToString());
                            ddLng.Items.Add(item);
                            select = sqlDataReader["fldCulture"].ToString();
                        }
                        break;
                    }
                }
                if (i == chartList[ChartId].TextList.Count)
                {
                    ListItem item = new ListItem(sqlDataReader["fldName"].ToString(), sqlDataReader["fldCulture"].ToString());
                    ddLng.Items.Add(item);
                }                
            }
            sqlDataReader.Close();
            if (select != string.Empty)
            { ddLng.SelectedValue = select; }
            // When only one language can be chosen, Save and New is hidden.
            if (ddLng.Items.Count == 1)
            { btnSaveAndNew.Visible = false; }
        }

        private void RegisterJSVariables()
        {
            // JavaScriptStringEncode escapes the query value so it can sit inside the quoted
            // script literal.
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "script", "var ChartId = \"" + HttpUtility.JavaScriptStringEncode(Request["ChartId"]) + "\";", true);
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            Save();
            Response.Redirect("ShowTitlesByLanguages.aspx?ChartId=" + ChartId);
        }

        protected void btnSaveAndNew_Click(object sender, EventArgs e)
        {
            Save();
            txtTitle.Text = string.Empty;
            txtDescription.Value = string.Empty;
            // Items are cleared before refilling so the rebuilt list is not appended to the old
            // one, and the language just saved now has text and drops out.
            ddLng.Items.Clear();
            FillDdLnanguage();
        }

        private void Save()
        {
            ChartId = Request["ChartId"];
            var lng = ddLng.SelectedValue;
            if (Request.QueryString["up"] == "1")
            {
                // Update mode locates the entry by its original lngId and may move it to the newly
                // selected language; add mode appends a new entry instead.
                chartList[ChartId].TextList[Request.QueryString["lngId"]].Title = txtTitle.Text;
                chartList[ChartId].TextList[Request.QueryString["lngId"]].Description = txtDescription.Value;
                chartList[ChartId].TextList[Request.QueryString["lngId"]].Language = lng;
            }
            else
            {
                chartList[ChartId].TextList.Add(txtTitle.Text, txtDescription.Value, lng);                
            }
            // The ChartList is written back to session so later pages read the changes.
            Session["chartList"] = chartList;
        }
    }
}
