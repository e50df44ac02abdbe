/*
 * Runs a dialog page that picks a monitoring stored procedure for one chart and edits how each of
 * its parameters is shown: control type, default value, visibility and captions. The chart list
 * lives in session under "chartList" and is indexed by the ChartId request value. On first load,
 * captions passed in the query string are copied onto that chart's parameters. The procedure list
 * and parameter grid are then filled, and each grid row is built from the chart's stored settings.
 * Validate runs the procedure with the values the client posts back. Next rebuilds the chart's
 * parameters from hidden fields, saves the list to session, updates the opener window and closes
 * the dialog.
 */
namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Monitoring_Module
{
	using Util = SelleZo.Sequence.Studio.Util; // the Studio's own helpers
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Data.SqlClient;
    using System.Text;
    using System.IO;
    using System.Xml;
    using SelleZo.Sequence.Monitoring;
    using SelleZo.Security;
    using SelleZo.Sequence.Security;
    using Globalization;
    using Studio.Resources;
    using Studio.BasePages;
    // using Studio.Global.Controls; -- no such namespace: Global is the application class in SelleZo.Sequence.Studio
    using Studio.Modules.WorkFlow.Wizard.FormEditor.Controls;
    using Web.Security;


    public partial class AddMonitoringParams : MonitoringBasePage
    {
        /// <summary>
        /// Set as an out value by CommandBuilder.BuildCommand when the grid is filled for a
        /// recognised procedure.
        /// </summary>
        protected XmlDocument doc;
        /// <summary>
        /// Counts data rows as gvParameters_OnRowDataBound runs, and puts that count into each
        /// caption button's nameCaption argument.
        /// </summary>
        int i;
        /// <summary>
        /// Taken from session on every request, and written back only by btnNext_Click.
        /// </summary>
        ChartList chartList;
        /// <summary>
        /// Raw ChartId request value, used as the key into chartList in every handler.
        /// </summary>
        object chartId;
        bool addWfId;
        int tmp;
        AuthenticatedUser sequenceAuthenticated;
        /// <summary>
        /// Zero until the first caption segment is written to captionHiddenField; later rows append
        /// with a "~~~" separator.
        /// </summary>
        int firstIndex;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The current user is read on every request because the text direction and alignment
            // below depend on it.
            this.sequenceAuthenticated = this.CurrentUser;
            addWfId = false;
            chartList = (ChartList)Session["chartList"];
            // Request[] looks in the query string and then in posted form values, so the key stays
            // valid on postbacks.
            chartId = Request["ChartId"];

            FillText();

            // Caption import, layout, procedure list and grid binding run only on the first
            // request; postbacks rely on view state.
            if (!IsPostBack) 
            {
                object tmpchart = Request.QueryString["ChartId"];
                // xmlCaption must be in the query string. btnNext_Click builds it with a leading
                // comma, so element 0 is empty and parameter j reads element j+1. For example
                // ",<a>,<b>" splits to ["", "<a>", "<b>"].
                string[] xmlparamCap = Request.QueryString["xmlCaption"].Split(',');


                if ((xmlparamCap.Length!=0))
                {
                    for (int j = 0; j<chartList[tmpchart].SPParameters.Count; j++)
                    {
                        // Every parameter's captions are cleared first, so a parameter with no
                        // segment in the list ends up with no captions.
                        chartList[tmpchart].SPParameters[j].Caption.Clear();
                        if (j + 1 < xmlparamCap.Length)
                        {
                            // "^%$^%$" stands in for commas inside one caption XML, so the outer
                            // list can be split on commas; here it is turned back into commas.
                            string tmpCap = xmlparamCap[j + 1].Replace("^%$^%$", ",");
                            chartList[tmpchart].SPParameters[j].Caption.CovertXmlToCaptionParameterList(tmpCap);
                        }                                                  
                    }
                }

                btnValidation.Attributes["onClick"] = "return btnValidationClick()";

                body.Attributes["dir"] = (this.sequenceAuthenticated.CurrentUserInfo.Ltr ? "ltr" : "rtl");
                if (this.sequenceAuthenticated.CurrentUserInfo.Ltr)
                    this.ExprErr.Align = "left";
                else
                    this.ExprErr.Align = "right";

                body.Attributes.Add("onload", "load()");
                FillSPList();

                // Binding the grid triggers gvParameters_OnRowDataBound for each parameter, and
                // that handler reads chartList, chartId and addWfId set above. Validation is
                // enabled only when a procedure name was passed.
                FillParametersGrid(Request["SPName"]);
                if (Request["SPName"] != null && Request["SPName"].Length > 0)
                    this.btnValidation.Enabled = true;


                // For right-to-left cultures the first two columns align right and the first and
                // last headers get their own CSS classes.
                if (GlobalizationInfo.Current.IsRightToLeft)
                {
                    this.gvParameters.Columns[0].HeaderStyle.CssClass = "lockedWithBorder";
                    this.gvParameters.Columns[0].ItemStyle.HorizontalAlign = HorizontalAlign.Right;
                    this.gvParameters.Columns[1].ItemStyle.HorizontalAlign = HorizontalAlign.Right;
                    this.gvParameters.Columns[7].HeaderStyle.CssClass = "locked";
                }
                var imgName = (GlobalizationInfo.Current.IsLeftToRight) ? "WizardLogo.jpg" : "WizardLogoHe_IL.jpg";
                this.spSetting.Style["background-image"] = "url(../../../images/Wizard/" + imgName + ")";
                this.spSetting.Style["background-position"] = (GlobalizationInfo.Current.IsLeftToRight) ? "top right" : "top left";
            }// end if !IsPostBack
            // These client handlers and the script variables are set on every request, including
            // postbacks.
            btnNext.Attributes["onclick"] = "return btnNext_click()";
            lstStoredProcedures.Attributes["onchange"] = "lstStoredProcedures_onchange('" + AntiXss.JavaScriptEncode(Request["SPName"], false) + "')";
            SetJavascriptParameters();
        }

        protected override void OnPreInit(EventArgs e)
        {
            // The theme must be set in PreInit, before controls are created; the right-to-left
            // culture uses a separate theme.
            Page.Theme = GlobalizationInfo.Current.IsLeftToRight ? "ClassicWizard" : "ClassicWizard.he_IL";
            base.OnPreInit(e);
        }

        private void FillText() {
            // GetGlobalPageTexts receives these arrays together with the culture and page name,
            // and the texts are then read back from the same arrays. Entries 0 to 2 go to the
            // labels and entries 3 onward go to the grid headers.
            string[] strPageTxt = { "3005171", "3005172", "3005173", "140", "819", "3005174", "3005175", "3005176", "3005177", "3005178", "6005131" };
            string[] buttonsTxt = { "131", "23", "121", "8" };
            AdministrationService.GetGlobalPageTexts(strPageTxt, buttonsTxt, null, GlobalizationInfo.Current.UICulture.Name, "AddMonitoringParams.aspx");
            this.spSetting.InnerText = strPageTxt[0];
            this.selectSp.InnerText = strPageTxt[1];
            this.prmSp.InnerText = strPageTxt[2];

            // Column i takes entry i+3, so the grid can have at most eight columns before the
            // index goes past the eleven entries.
            for (int i = 0; i < gvParameters.Columns.Count; i++) {
                gvParameters.Columns[i].HeaderText = strPageTxt[i+3];
            }

            btnValidation.Text = buttonsTxt[0];
            btnCancel.Value = buttonsTxt[1];
            btnNext.Text = buttonsTxt[2];
            btnRef.Value = buttonsTxt[3];
        }

        #region Inner functions

        private void SetJavascriptParameters()
        {
            bool status = false;
            // showWf is required and must parse as a boolean; any other value sends the user to
            // the error page.
            if (!bool.TryParse(Request["showWf"], out status))
            {
                RedirectToErrorPage(string.Format("Cannot convert '{0}' to boolean.", Request["showWf"]));
            }
            
            var sb = new StringBuilder();
            sb.Append(@"<script type=""text/javascript"">
<!--
	");
            sb.AppendFormat("var ChartId = \"{0}\";\n\t", AntiXss.JavaScriptEncode(Request["ChartId"], false));
            sb.AppendFormat("var SPName = \"{0}\";\n\t", AntiXss.JavaScriptEncode(Request["SPName"], false));
            // showWf is emitted lower-case and without quotes, so the script sees a boolean
            // literal rather than a string.
            sb.AppendFormat("var showWf = {0};\n\t", AntiXss.JavaScriptEncode(Request["showWf"].ToLower(), false));
            sb.AppendFormat("var wfId = \"{0}\";\n\t", AntiXss.JavaScriptEncode(Request["wfId"], false));
            // Rebuilds this page's URL from the current query string with reload=1 appended, for
            // the client script to reload with.
            sb.AppendFormat("var querystr = \"AddMonitoringParams.aspx?{0}&reload=1\";\n\t"
                , AntiXss.JavaScriptEncode(Request.QueryString.ToString(), false));
            sb.AppendFormat("var successValidationMessage = \"{0}\";\n", Resources.RsAlerts.StoredProcedureValid);
            sb.Append(@"//-->
</script>
");
            // The variables are registered as a client script block, so they are defined before
            // script that runs at startup.
            ClientScript.RegisterClientScriptBlock(typeof(Page),
                "variables", sb.ToString());

        }

        private void FillParametersGrid(string SPName)
        {
            SqlCommand cmd = null;
            string strParamXML = null;
            try
            {
                // Only names starting with "spm" or "spcharts_" (any case) are described by
                // CommandBuilder; any other name, or none, gives an empty parameter XML and a
                // command with no parameters.
                if (SPName != null && SPName.Length > 0 && (SPName.ToLower().StartsWith("spm") || SPName.ToLower().StartsWith("spcharts_")))
                {
                    cmd = CommandBuilder.BuildCommand(SPName, out strParamXML, out doc);
                    string errMessage = string.Empty;
                    // Sets the client NotValidSPMessage variable to an empty string once the
                    // command has been built.
                    ErrorMessageScript(errMessage);
                    hParameters.Value = strParamXML;
                }
                else
                {
                    hParameters.Value = "<Parameters></Parameters>";
                    cmd = new SqlCommand("");
                }
                // When workflows are shown, the grid must contain "@twfguid". The loop searches
                // case-insensitively and stops at the first match, so j equals Count only when it
                // is missing.
                if (Request["showWf"].ToLower() == "true")
                {
                    int j = 0;
                    for (; j < cmd.Parameters.Count; j++)
                    {
                        if (cmd.Parameters[j].ParameterName.ToLower() == "@twfguid")
                            break;
                    }
                    if (j == cmd.Parameters.Count)
                    {
                        // The new parameter is added last, and its type and name are saved before
                        // the shift overwrites them.
                        cmd.Parameters.Add("@twfGuId", SqlDbType.UniqueIdentifier);
                        SqlDbType type = cmd.Parameters[cmd.Parameters.Count - 1].SqlDbType;
                        string name = cmd.Parameters[cmd.Parameters.Count - 1].ParameterName;
                        // Copies each type and name one position down, then puts the saved ones at
                        // index 0, so the workflow parameter becomes the first row. For example,
                        // [@a, @b] plus @twfGuId becomes [@twfGuId, @a, @b]. Only SqlDbType and
                        // ParameterName move. tmp becomes 1 only if the loop runs, which means at
                        // least one parameter existed before.
                        for (j = cmd.Parameters.Count - 1; j > 0; j--)
                        {
                            cmd.Parameters[j].SqlDbType = cmd.Parameters[j - 1].SqlDbType;
                            cmd.Parameters[j].ParameterName = cmd.Parameters[j - 1].ParameterName;
                            tmp = 1;
                        }
                        cmd.Parameters[0].SqlDbType = type;
                        cmd.Parameters[0].ParameterName = name;
                    }
                    // Set whether the parameter was found or added, so the row handler always
                    // treats "@twfguid" as the workflow row.
                    addWfId = true;
                }

                gvParameters.DataSource = cmd.Parameters;
                gvParameters.DataBind();
            }
            catch (Exception ex)
            {
                // On any failure the grid is bound to an empty parameter collection, so the page
                // still renders with no rows.
                cmd = new SqlCommand("");
                gvParameters.DataSource = cmd.Parameters;
                gvParameters.DataBind();
                Util.LogError(ex, "Modules/Workflow/Wizard/FormEditor/Controls/AddMonitoringParams.aspx", "FillParametersGrid()");
            }
        }

        private void FillSPList()
        {
            SqlDataReader dr = null;

            try
            {
                // The list takes its value from the "id" column and its text from the "name"
                // column of the procedure's result. The reader is closed in finally, even if
                // binding fails.
                dr = Util.GetDataReader("spDev_GetSourceSPMonitor");

                this.lstStoredProcedures.DataValueField = "id";
                this.lstStoredProcedures.DataTextField = "name";
                this.lstStoredProcedures.DataSource = dr;
                this.lstStoredProcedures.DataBind();

                string spName = Request["SPName"];

                if (spName != null && spName.Length > 0)
                {
                    // Selecting the requested procedure can throw if its name is not in the list;
                    // the error is ignored and nothing is selected.
                    try
                    {
                        this.lstStoredProcedures.SelectedValue = spName;
                    }
                    catch { }
                }

            }
            catch (Exception ex)
            {
                Util.LogError(ex, "Modules/Workflow/Wizard/FormEditor/Controls/AddMonitoringParams.aspx", "FillSPList");
            }
            finally
            {
                if (dr != null)
                    dr.Close();
            }
        }

        #endregion

        #region Event Handlers

        protected void btnNext_Click(object sender, EventArgs e)
        {
            string[] separator = new string[] { "~~~" };
            // captionHiddenField holds one caption XML per grid row, joined with "~~~" as
            // gvParameters_OnRowDataBound built it, so segment i belongs to parameter i.
            string[] xmlCaption = captionHiddenField.Value.Split(separator, StringSplitOptions.None);


            XmlDocument XmlDoc = new XmlDocument();
            // hParam carries the edited parameters as XML. Each spParameter element has child
            // nodes in a fixed order: name, type, size, source, display fields, default and show.
            using (var xmlReader = Sequence.Utility.XmlReaderUtil.CreateSafeXmlReader(new StringReader(hParam.Value)))
            {
                XmlDoc.Load(xmlReader);
            }
            XmlNodeList NodeList = XmlDoc.SelectNodes("//spParameter");

            for (int i = 0; i < xmlCaption.Length; i++)
            {
                xmlCaption[i] = xmlCaption[i].Replace("^%$^%$", ",");
            }

            chartList[chartId].SpName = lstStoredProcedures.Text;

            // Parameters are added to the chart's list in the order of the XML nodes. A size that
            // fails to parse becomes 0. The type must be a DbType name (any case) and show must be
            // "true" or "false", or the parse throws.
            for (int i = 0; i<NodeList.Count; i++)
            {
                string paramName = NodeList[i].ChildNodes[0].InnerText;
                string dbType = NodeList.Item(i).ChildNodes[1].InnerText;
                int size;
                int.TryParse(NodeList[i].ChildNodes[2].InnerText, out size);
                string source = NodeList.Item(i).ChildNodes[3].InnerText;
                string displayFields = NodeList[i].ChildNodes[4].InnerText;
                string ddDefault = NodeList[i].ChildNodes[5].InnerText;
                bool show = Convert.ToBoolean(NodeList[i].ChildNodes[6].InnerText);
                CaptionParameterList captionList = new CaptionParameterList();

                DbType dbtype = (DbType)Enum.Parse(typeof(DbType), dbType, true); ;
                // Parameters beyond the caption segments get an empty caption list.
                if (xmlCaption.Length > i)
                {
                    captionList.CovertXmlToCaptionParameterList(xmlCaption[i]);
                }

                if (dbtype == DbType.Date
                    || dbtype == DbType.DateTime
                    || dbtype == DbType.DateTime2
                    || dbtype == DbType.DateTimeOffset)
                {

                    // A date-type parameter with a default has its size forced to 10 and its
                    // default read in the current culture, then stored as "yyyy-MM-dd". A failed
                    // parse leaves 0001-01-01, stored as "0001-01-01". Date types with an empty
                    // default fall through to the general Add below.
                    if (ddDefault != string.Empty)
                    {
                        size = 10;
                        DateTime dtDate = new DateTime(1, 1, 1);
                        DateTime.TryParse(ddDefault, GlobalizationInfo.Current.Culture, System.Globalization.DateTimeStyles.None, out dtDate);
                        chartList[chartId].SPParameters.Add(paramName, dbType, dtDate.ToString("yyyy-MM-dd"), size, source, displayFields, show, captionList);
                        continue;
                    }
                }


                

                chartList[chartId].SPParameters.Add(paramName, dbType, ddDefault, size, source, displayFields, show, captionList);
            }

            // The updated list is written back so the opener window and later requests see the new
            // parameters.
            Session["chartList"] = chartList;

            string toClose = "top.closeDialog(window)";
            string changeSP = "ChaneParentPage('" + AntiXss.JavaScriptEncode(chartList[chartId].SpName, false) + "');";

            // Builds the caption list that Page_Load reads. Each parameter adds a leading comma
            // and its caption XML, with inner commas replaced by "^%$^%$". A null caption XML adds
            // just the comma, so positions still match parameters.
            string tmpXmlCap = string.Empty;
            for (int j = 0; j<chartList[chartId].SPParameters.Count; j++)
            {
                if (chartList[chartId].SPParameters[j].Caption.ConvertCaptionParameterToXml() != null)
                {
                    tmpXmlCap = tmpXmlCap + "," + chartList[chartId].SPParameters[j].Caption.ConvertCaptionParameterToXml().Replace(",", "^%$^%$");
                }
                else
                {
                    tmpXmlCap = tmpXmlCap + ",";
                }
            }
            // The three blocks run in the order they are registered: set the opener's xmlCaption
            // field, call ChaneParentPage with the procedure name, then close the dialog.
            ClientScript.RegisterClientScriptBlock(typeof(Page), "xmlCAP",
                "window.opener.document.getElementById('xmlCaption').value='" + AntiXss.JavaScriptEncode(tmpXmlCap, false) + "';", true);
            ClientScript.RegisterClientScriptBlock(typeof(Page), "returnSp", changeSP, true);
            ClientScript.RegisterClientScriptBlock(typeof(Page), "return", toClose, true);
        }

        private void FillDD(string cName, string displayValue, DropDownList ddDefault, string defaultSelect, DbType dbType)
        {
            string sqlCmd = "spDev_GetAllFromSelectedTable";
            SqlDataReader dr = null;
            // The procedure named by sqlCmd receives cName as @tableName, a 50-character NVarChar,
            // and returns the rows offered in the dropdown.
            SqlParameter[] par = new SqlParameter[1];
            par[0] = new SqlParameter("@tableName", SqlDbType.NVarChar, 50);
            par[0].Value = cName;

            dr = Util.GetDataReader(sqlCmd, par);

            int tmpselect = 0;

            // The first, blank item gets a value that fits the parameter type: "0" for Int32, the
            // all-zero Guid text for Guid, and an empty string otherwise.
            ListItem tmpli = new ListItem(string.Empty);
            switch (dbType.ToString().ToLower())
            {
                case "int32":
                    tmpli.Value = "0";
                    break;
                case "guid":
                    tmpli.Value = @"00000000-0000-0000-0000-000000000000";
                    break;
                default:
                    tmpli.Value = "";
                    break;
            }
            ddDefault.Items.Add(tmpli);

            try
            {
                // Each row's text comes from the displayValue column. Its value comes from the
                // first column named "fldid" (any case), or from the display text when there is no
                // such column.
                while (dr.Read())
                {
                    ListItem tmp = new ListItem(dr[displayValue].ToString());
                    ddDefault.Items.Add(tmp);


                    int i = 0;
                    for (; i < dr.FieldCount; i++)
                    {
                        if (dr.GetName(i).ToLower() == "fldid")
                        {
                            tmp.Value = dr[i].ToString();
                            break;
                        }
                    }
                    if (i == dr.FieldCount) 
                    {
                        tmp.Value = dr[displayValue].ToString();
                    }
                    // Only the first item whose value equals defaultSelect is selected; tmpselect
                    // stops later duplicates from being selected too.
                    if (tmp.Value == defaultSelect && tmpselect == 0)
                    {
                        tmp.Selected = true;
                        tmpselect = 1;
                    }
                }
            }
            finally
            {
                if (dr != null)
                    dr.Close();
            }
        }

        private void ErrorMessageScript(string Message)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(@"
<script type=""text/javascript"">
<!--
	");
            // Carriage returns and line feeds are turned into \r and \n escapes before encoding,
            // so a multi-line message stays on one line of the script.
            sb.AppendFormat("NotValidSPMessage = \"{0}\";\n", AntiXss.JavaScriptEncode(Message.Replace("\r", "\\r").Replace("\n", "\\n"), false));
            sb.Append(@"//-->
</script>
");
            ClientScript.RegisterStartupScript(typeof(Page),
                "NotValidSPMessage", sb.ToString());

        }

        protected void btnValidation_Click(object sender, EventArgs e)
        {
            ValidateStoredProcedure();
        }

        private bool ValidateStoredProcedure()
        {
            // hvalid, hTypeVal and hParam are comma-separated lists filled by client script.
            // hvalid starts with an extra leading element, so parameter i takes its value from
            // element i+1 and the count is its length minus one. For example ",5,abc" gives two
            // parameters with values "5" and "abc".
            string[] errors = hvalid.Value.Split(',');
            string[] typeVal = hTypeVal.Value.Split(',');

            int countPar = errors.Length - 1;
            SqlParameter[] par = new SqlParameter[countPar];

            string[] paramString = hParam.Value.Split(',');

            bool result = false;

            for (int i = 0; i < errors.Length - 1; i++)
            {
                int tmpType = 0;
                int.TryParse(typeVal[i], out tmpType);
                // Type code 10 marks a date field, as in the grid's control-type dropdown. Its
                // value is parsed in the current culture, and anything that does not parse is sent
                // as DBNull. Other values are sent as strings.
                if (tmpType != 10)
                {
                    par[i] = new SqlParameter(paramString[i], errors[i + 1]);
                }
                else
                {
                    DateTime tmpDate = DateTime.MinValue;
                    DateTime.TryParse(errors[i + 1], GlobalizationInfo.Current.Culture, System.Globalization.DateTimeStyles.None, out tmpDate);
                    if (tmpDate == DateTime.MinValue)
                    {
                        par[i] = new SqlParameter(paramString[i], DBNull.Value);
                    }
                    else
                    {
                        par[i] = new SqlParameter(paramString[i], tmpDate);
                    }
                }
            }
            string SPName = lstStoredProcedures.SelectedValue;

            try
            {
                // The procedure actually runs with these values. If it finishes without an
                // exception, the client Next button is enabled.
                Util.GetDataNonQuery(SPName, par);
                this.Page.ClientScript.RegisterStartupScript(typeof(Page), "next", "document.getElementById('btnNext').disabled=false ;", true);
                result = true;
            }
            catch (Exception ex)
            {
                // On failure the exception message is shown in an alert and the grid is rebuilt
                // for the selected procedure, so its rows render again after the postback.
                this.Page.ClientScript.RegisterStartupScript(typeof(Page), "validtion", "alert(\"" + AntiXss.JavaScriptEncode(ex.Message, false) + "\")", true);
                FillParametersGrid(SPName);
                result = false;
            }
            return result;

        }

        #endregion

        #region Initialize DropDown
        
        protected void gvParameters_OnRowDataBound(object sender, GridViewRowEventArgs e)
        { 
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                SqlParameter data = (SqlParameter)e.Row.DataItem;

                Label lblName = (Label)e.Row.FindControl("lblName");
                Label lblType = (Label)e.Row.FindControl("lblType");
                DropDownList ddFieldType = (DropDownList)e.Row.FindControl("ddFieldType");
                Label lblSource = (Label)e.Row.FindControl("lblSource");
                Label lblDisplay = (Label)e.Row.FindControl("lblDisplay");
                TextBox txtDefault = (TextBox)e.Row.FindControl("txtDefault");
                DropDownList ddDefault = (DropDownList)e.Row.FindControl("ddDefault");
                CheckBox chkDefault = (CheckBox)e.Row.FindControl("chkDefault");
                CheckBox chkShow = (CheckBox)e.Row.FindControl("chkShow");
                TextBox txtCaption = (TextBox)e.Row.FindControl("txtCaption");
                HtmlInputButton btnCaption = (HtmlInputButton)e.Row.FindControl("btnCaption");
                HtmlInputButton btnChangeSource = (HtmlInputButton)e.Row.FindControl("btnChangeSource");
                lblName.Text = data.ParameterName;
                lblName.ToolTip = data.ParameterName;
                lblType.Text = data.DbType.ToString().ToLower();
                lblType.ToolTip = data.DbType.ToString().ToLower();

                // SqlParameter.ToString returns the parameter name. The workflow row is disabled,
                // shows the wfId request value as its default, and clears addWfId, so only the
                // first matching row is treated this way.
                if (data.ToString().ToLower() == "@twfguid" && addWfId)
                {
                    ddFieldType.SelectedIndex = -1;
                    ddFieldType.Enabled = false;
                    txtDefault.Enabled = false;
                    txtDefault.Text = Request["wfId"];
                    addWfId = false;
                    chkShow.Checked = false;
                    string xmlCap = string.Empty;
                    try
                    {
                        // A parameter with no stored entry or no caption for the current UI
                        // culture throws here; the empty catch leaves the caption blank and the
                        // caption XML empty.
                        txtCaption.Text = chartList[chartId].SPParameters[data.ParameterName].Caption[GlobalizationInfo.Current.UICulture.Name].Caption;
                        if (chartList[chartId].SPParameters[data.ParameterName].Caption.ConvertCaptionParameterToXml() != null)
                        {
                            xmlCap = chartList[chartId].SPParameters[data.ParameterName].Caption.ConvertCaptionParameterToXml().Replace(",", "^%$^%$");
                        }
                    }
                    catch
                    { }

                    // This row's caption XML is added to captionHiddenField in row order, which is
                    // the order btnNext_Click uses to match segments to parameters.
                    if (firstIndex == 0)
                    {
                        captionHiddenField.Value = xmlCap;
                        firstIndex++;
                    }
                    else
                    {
                        captionHiddenField.Value = captionHiddenField.Value + "~~~" + xmlCap;
                    }
                    btnCaption.Attributes.Add("onclick", "window.open('ShowCaptionOfSPParameter.aspx?ChartId=" + AntiXss.JavaScriptEncode(chartId.ToString(), false) + "&indexParam=" + AntiXss.JavaScriptEncode(data.ParameterName, false) + "&nameCaption=captionHiddenField" + AntiXss.JavaScriptEncode(i.ToString(), false) + "','','toolbar=no,location=no,directories=no,status=no,menubar=no,scrollbars=yes,resizable=yes,copyhistory=no,width=700,height=520');");
                    chkShow.Checked = true;

                    // When the workflow parameter was moved to the front, this return skips the
                    // i++ below, so the next row gets the same index.
                    if (tmp == 1)
                        return;
                }

                else if (chartList[chartId].SPParameters[data.ParameterName] != null)
                {
                    ddFieldType.SelectedValue = chartList[chartId].SPParameters[data.ParameterName].ControlType.ToString();

                    string csource = chartList[chartId].SPParameters[data.ParameterName].Source;
                    string cdisplay = chartList[chartId].SPParameters[data.ParameterName].DisplayField;

                    // Long values are cut to 10 characters for the source and 13 for the display
                    // field, with "..." added; the tooltip keeps the full text.
                    lblSource.Text = (csource == null || csource.Length <= 10) ? csource : csource.Substring(0, 10) + "...";
                    lblSource.ToolTip = csource;
                    lblDisplay.Text = (cdisplay == null || cdisplay.Length <= 13) ? cdisplay : cdisplay.Substring(0, 13) + "...";
                    lblDisplay.ToolTip = cdisplay;

                    btnChangeSource.Attributes["onclick"] = "ChangeType();";

                    // Control type "1" shows a dropdown filled by FillDD, "9" a checkbox, "10" a
                    // date textbox, and any other value a plain textbox. Only one of the three
                    // default inputs is made visible.
                    if (ddFieldType.SelectedValue == "1")
                    {
                        ddDefault.Style["display"] = "block";
                        txtDefault.Style["display"] = "none";
                        chkDefault.Style["display"] = "none";
                        string dddefault = chartList[chartId].SPParameters[data.ParameterName].DefaultValue.ToString();
                        FillDD(lblSource.Text, lblDisplay.Text, ddDefault, dddefault, data.DbType);
                        btnChangeSource.Style["display"] = "block";
                    }
                    else if (ddFieldType.SelectedValue == "9")
                    {
                        ddDefault.Style["display"] = "none";
                        txtDefault.Style["display"] = "none";
                        chkDefault.Style["display"] = "block";
                        string cddefault = chartList[chartId].SPParameters[data.ParameterName].DefaultValue.ToString();
                        // Only the exact lower-case string "true" checks the box.
                        if (cddefault == "true")
                        {
                            chkDefault.Checked = true;
                        }
                        else
                        {
                            chkDefault.Checked = false;
                        }
                    }
                    else if (ddFieldType.SelectedValue == "10")
                    {
                        ddDefault.Style["display"] = "none";
                        txtDefault.Style["display"] = "block";
                        chkDefault.Style["display"] = "none";
                        string dtDefault = chartList[chartId].SPParameters[data.ParameterName].DefaultValue.ToString();
                        // A stored date default is parsed without a culture argument and shown in
                        // the current culture's date format; an empty default shows blank.
                        txtDefault.Text = string.IsNullOrEmpty(dtDefault) ? string.Empty : DateTime.Parse(dtDefault).ToString(GlobalizationInfo.Current.DateFormat);
                    }
                    else
                    {
                        ddDefault.Style["display"] = "none";
                        txtDefault.Style["display"] = "block";
                        chkDefault.Style["display"] = "none";
                        txtDefault.Text = chartList[chartId].SPParameters[data.ParameterName].DefaultValue.ToString();
                    }

                    chkShow.Checked = chartList[chartId].SPParameters[data.ParameterName].Show;
                    string xmlCaption = string.Empty;
                    try
                    {
                        txtCaption.Text = chartList[chartId].SPParameters[data.ParameterName].Caption[GlobalizationInfo.Current.UICulture.Name].Caption;
                        if (chartList[chartId].SPParameters[data.ParameterName].Caption.ConvertCaptionParameterToXml() != null)
                        {
                            xmlCaption = chartList[chartId].SPParameters[data.ParameterName].Caption.ConvertCaptionParameterToXml().Replace(",", "^%$^%$");
                        }
                    }
                    catch
                    { }

                    if (firstIndex == 0)
                    {
                        captionHiddenField.Value = xmlCaption;
                        firstIndex++;
                    }
                    else
                    {
                        captionHiddenField.Value = captionHiddenField.Value + "~~~" + xmlCaption;
                    }
                    btnCaption.Attributes.Add("onclick", "window.open('ShowCaptionOfSPParameter.aspx?ChartId=" + AntiXss.JavaScriptEncode(chartId.ToString(), false) + "&indexParam=" + AntiXss.JavaScriptEncode(data.ParameterName, false) + "&nameCaption=captionHiddenField" + AntiXss.JavaScriptEncode(i.ToString(), false) + "','','toolbar=no,location=no,directories=no,status=no,menubar=no,scrollbars=yes,resizable=yes,copyhistory=no,width=700,height=520');");
                }
                else
                {
                    chkShow.Checked = true;
                }
                // Counts every data row except the moved workflow row, which returned earlier.
                i++;
            }
        }

        #endregion

    }
}
