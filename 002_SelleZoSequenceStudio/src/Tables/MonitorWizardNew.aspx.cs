/*
 * Edits or creates a monitoring chart through a wizard form whose working copy lives in the
 * session. On the first request the page drops any earlier session copy, picks the chart id from
 * the query string (or creates a chart), fills labels and lookup lists, and, in update mode,
 * copies the chart's fields into the controls. Client script gets its state from variables and
 * hidden fields written here. GetMonitorWizardCombos reads and changes the same session
 * "chartList" between postbacks. On Save, the form values and hidden fields are copied back into
 * the chart, and ToBack sends the whole list to the monitoring service, clears the session entry
 * and registers navigation script.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Client.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Management;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Studio.Tables
{
    public partial class MonitorWizardNew : EntityQueryPage
    {
        #region Fields
        /// <summary>
        /// Filled only by LoadPageText on the first request. LoadDdlType reads it, so LoadPageText
        /// must run before LoadDdlType, which Page_Load keeps.
        /// </summary>
        private string[] texts;
        private string xmlTextList;
        /// <summary>
        /// A per-request cache of the session object that the ChartList property fills.
        /// </summary>
        private ChartList chartList;
        #endregion

        #region Properties
        /// <summary>
        /// On first use in a request, this takes the session "chartList" and creates one bound to
        /// Global.Engine if none exists. Every ChartList[ChartId] in the request then reaches the
        /// same object.
        /// </summary>
        private ChartList ChartList
        {
            get
            {
                if (null == this.chartList)
                {
                    if (Session["chartList"] == null)
                    {
                        Session["chartList"] = new ChartList(Global.Engine);
                    }
                    this.chartList = (ChartList)Session["chartList"];
                }
                return this.chartList;
            }
        }

        /// <summary>
        /// Kept in ViewState so that it survives postbacks. It stays Guid.Empty when the query
        /// string has neither a valid ID nor CreateNew=1.
        /// </summary>
        private Guid ChartId
        {
            get
            {
                return ViewState.Get<Guid>("ChartId", Guid.Empty);
            }
            set
            {
                ViewState.Set<Guid>("ChartId", value);
            }
        }

        private bool PageStandAlone
        {
            get { return Request.QueryString["StandAlone"] == "1"; }
        }
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Both the cached field and the session entry are dropped, so a chart list left
                // over from an earlier visit is not reused. The next ChartList access builds a
                // fresh one.
                this.chartList = null;
                Session["chartList"] = null;

                // Get Chart GUID.
                if (GuidUtil.TryParse(Request.QueryString["ID"], out var idId))
                {
                    ChartId = idId;
                }
                else if (Request.QueryString["CreateNew"] == "1")
                {
                    // A new chart is made in the fresh list, and its id becomes the id for this
                    // and later postbacks.
                    var newChart = ChartList.Create();
                    ChartId = newChart.Id;
                }
            }

            // These run on every request, postbacks included. RegisterJSVariables reads
            // ChartList[ChartId].Type, so ChartId must already be set.
            RegisterJSVariables();
            Attributes();
            if (!Page.IsPostBack)
            {
                if (this.CurrentUser.CurrentUserInfo.Ltr)
                {
                    this.body.Attributes["dir"] = "ltr";
                }
                else
                {
                    this.body.Attributes["dir"] = "rtl";
                }
                LoadPageText();
                // Existing data is loaded only in update mode with write permission. Otherwise the
                // form starts with stored-procedure chart types (source type 1) and the statistics
                // list disabled.
                if (Request.QueryString["Upd"] == "1" && Permission == TablePermissionAccess.Write)
                {
                    LoadExistingData();
                }
                else
                {
                    LoadDdlType(1);
                    lbxStatistics.Enabled = false;
                }

                // Builds one comma-prefixed entry per stored-procedure parameter, left empty when
                // its caption converts to null. Commas inside the caption XML are replaced with a
                // marker so the client can split on commas. For example, two parameters where only
                // the first has a caption give ",<xml1>,".
                for (var i = 0; i < ChartList[ChartId].SPParameters.Count; i++)
                {
                    if (ChartList[ChartId].SPParameters[i].Caption.ConvertCaptionParameterToXml() != null)
                    {
                        xmlCaption.Value = xmlCaption.Value + "," + ChartList[ChartId].SPParameters[i].Caption.ConvertCaptionParameterToXml().Replace(",", "^%$^%$");
                    }
                    else
                    {
                        xmlCaption.Value = xmlCaption.Value + ",";
                    }
                }

                // This exposes the initially selected workflow space value to client script as
                // ddlVal.
                this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "wfId", "var ddlVal='" + ddlMonitor.SelectedValue + "'", true);
            }

            if (Permission != TablePermissionAccess.Write)
            {
                // These buttons are hidden on every request, postbacks included, unless the user
                // has write permission.
                this.btnCreate.Visible = this.btnReset.Visible = false;
            }
        }

        /// <summary>
        /// Each step is wrapped in its own try, so one bad field is logged and the rest of the form
        /// still loads.
        /// </summary>
        private void LoadExistingData()
        {
            try
            {
                var cultureName = GlobalizationInfo.Current.UICulture.Name;
                try
                {
                    // This throws when the stored workflow id is not among the spaces that
                    // LoadPageText added. The error is logged and the placeholder stays selected.
                    ddlMonitor.SelectedValue = ChartList[ChartId].WorkflowId.ToString();
                }
                catch (Exception ex)
                {
                    Util.LogError(ex, "Tables/MonitorWizardNew.aspx", "Page_Load");
                }

                // The title and description come from the text-list entry for the current UI
                // culture.
                txtName.Text = ChartList[ChartId].TextList[cultureName].Title;
                txtdesc.InnerText = ChartList[ChartId].TextList[cultureName].Description;
                CkbShowDesc.Checked = ChartList[ChartId].ShowDesc;
                try
                {
                    // This must follow setting ddlMonitor, because LoadStatistics reads that
                    // selection.
                    LoadStatistics();
                    ddlPalettes.SelectedValue = ChartList[ChartId].PaletteId.ToString();
                    // An empty procedure name together with a workflow means the chart is fed by a
                    // statistic, which is source type 2. Anything else is treated as a
                    // stored-procedure source, which is type 1. LoadDdlType runs first in each
                    // branch so that ddlType holds the options for the matching source.
                    if (ChartList[ChartId].SpName == string.Empty && ChartList[ChartId].WorkflowId != Guid.Empty)
                    {
                        LoadDdlType(2);
                        lbxStatistics.SelectedValue = ChartList[ChartId].StatisticId.ToString();
                        ddlIndicators.SelectedValue = ChartList[ChartId].IndicatorId.ToString();
                        txtSPName.Text = string.Empty;
                        txtSPName.Enabled = true;
                        lbxStatistics.Enabled = true;
                        btnChooseSP.Disabled = true;
                        btnChooseSP.Style.Add("filter", "#D4D0C8");
                        btnChooseSP.Style.Add("border", "solid 1px #c9c7ba");
                        btnChooseSP.Style.Add("cursor", "default");
                        rbStoredProcedure.Checked = false;
                        rbStatistics.Checked = true;
                    }
                    else
                    {
                        lbxStatistics.Enabled = false;
                        lbxStatistics.SelectedIndex = 0;
                        txtSPName.Text = ChartList[ChartId].SpName;
                        ddlIndicators.SelectedValue = ChartList[ChartId].IndicatorId.ToString();
                        rbStoredProcedure.Checked = true;
                        rbStatistics.Checked = false;
                        txtSPName.Enabled = true;
                        LoadDdlType(1);
                    }
                    var type = ChartList[ChartId].Type;
                    // This maps the enum name to its numeric text ("D" format), which is how
                    // LoadDdlType stores item values. Unrecognised names fall back to Angular. The
                    // selected value must exist in the list that LoadDdlType just filled.
                    switch (type.ToString())
                    {
                        case "AdvancedAngular":
                            this.ddlType.SelectedValue = ChartType.AdvancedAngular.ToString("D");
                            break;
                        case "Angular":
                            this.ddlType.SelectedValue = ChartType.Angular.ToString("D");
                            break;
                        case "Bars":
                            this.ddlType.SelectedValue = ChartType.Bars.ToString("D");
                            break;
                        case "Doughnut":
                            this.ddlType.SelectedValue = ChartType.Doughnut.ToString("D");
                            break;
                        case "Linear":
                            this.ddlType.SelectedValue = ChartType.Linear.ToString("D");
                            break;
                        case "Lines":
                            this.ddlType.SelectedValue = ChartType.Lines.ToString("D");
                            break;
                        case "Pie":
                            this.ddlType.SelectedValue = ChartType.Pie.ToString("D");
                            break;
                        case "Stacked":
                            this.ddlType.SelectedValue = ChartType.Stacked.ToString("D");
                            break;
                        default:
                            this.ddlType.SelectedValue = ChartType.Angular.ToString("D");
                            break;
                    }
                    txtInvestigate.Text = ChartList[ChartId].InvetigateLink;
                    txtTrends.Text = ChartList[ChartId].TrendLink;
                    txtDrillDown.Text = ChartList[ChartId].DrillDownLink;

                    xmlTextList = ChartList[ChartId].TextList.ConvertTextListToXml();

                    // The chart's text list, as XML, is handed to client script as a
                    // JavaScript-encoded string.
                    ClientScript.RegisterClientScriptBlock(typeof(Page), "xmlText", "xmlTextList='" + HttpUtility.JavaScriptStringEncode(xmlTextList) + "';", true);
                }
                catch (Exception ex)
                {
                    Util.LogError(ex, "Tables/MonitorWizardNew.aspx", "Page_Load");
                }
            }
            catch (Exception ex)
            {
                Util.LogError(ex, "Tables/MonitorWizardNew.aspx", "Page_Load");
            }
        }

        private void LoadStatistics()
        {
            ListItem li = null;
            try
            {
                Guid id = new Guid(ddlMonitor.SelectedValue);

                WorkflowSpace workflowSpace = null;
                // An empty id skips the rebuild, so any items already in the list stay there.
                if (id != Guid.Empty)
                {
                    workflowSpace = DefinitionService.GetWorkflowSpace(id);
                    var items = workflowSpace.Workflows.SelectMany(workflow => workflow.Statistics.StatisticItems).OrderBy(stItem => stItem.Name);

                    lbxStatistics.Items.Clear();

                    foreach (var statistic in items)
                    {
                        li = new ListItem(statistic.Name, statistic.Id.ToString());
                        lbxStatistics.Items.Add(li);
                    }
                }
            }
            catch (Exception ex)
            {
                Util.LogError(ex, "Tables/MonitorWizardNew.aspx", "LoadStatistics");
            }
            // A blank item with an empty Guid is always inserted at the top, even after an error
            // or an empty selection.
            var liSelect = string.Empty;
            Guid selectVal = Guid.Empty;
            li = new ListItem(liSelect, selectVal.ToString());
            lbxStatistics.Items.Insert(0, li);
        }

        /// <summary>
        /// This wires the controls to client-side handlers defined in the page's script.
        /// </summary>
        private void Attributes()
        {
            this.btnCreate.Attributes["onclick"] = "return btnCreate_onclick()";
            this.rbStatistics.Attributes.Add("onchange", "dataSourceChange(this)");
            this.rbStatistics.Attributes["onclick"] = "dataSourceChange(this)";
            this.rbStoredProcedure.Attributes["onclick"] = "dataSourceChange(this)";
            this.ddlMonitor.Attributes["onchange"] = "ddlMonitor_onchange()";
            this.body.Attributes["onload"] = "body_onload()";
            this.body.Attributes["onunload"] = "body_onunload()";
            this.ckShowWf.Attributes["onclick"] = "ckShowWf_onchange()";
        }

        /// <summary>
        /// Written straight to the response, so this script comes before the rendered markup. RecID
        /// carries the chart's Guid, and chartType carries the enum's numeric value.
        /// </summary>
        private void RegisterJSVariables()
        {
            var html = new StringBuilder("\n<script type=\"text/javascript\">\n<!--\n\t");
            html.AppendFormat("var tableId = \"{0}\";\n\t", TableId);
            html.AppendFormat("var RecID = \"{0}\";\n\t", ChartId);
            var chartType = (int)ChartList[ChartId].Type;
            html.AppendFormat("var chartType = {0};\n\t", chartType.ToString());
            html.AppendFormat("var showWf = \"{0}\";\n\t", ckShowWf.Checked.ToString());
            html.AppendFormat("var monitorTitleEmpty = \"{0}\";\n\t", RsAlerts.ChartTitleEmpty);
            html.AppendFormat("var statisticsEmpty = \"{0}\";\n\t", RsAlerts.StatisticsEmpty);
            html.AppendFormat("var storedProcedureEmpty = \"{0}\";\n\t", RsAlerts.StoredProcedureEmpty);
            html.AppendFormat("var reportURLMustStart = \"{0}\";\n", RsAlerts.ReportURLMustStart);
            html.AppendFormat("var pageStandAlone = {0};\n", PageStandAlone ? 1 : 0);
            html.AppendFormat("var queryPath = \"{0}\";\n", HttpUtility.JavaScriptStringEncode(Convert.ToString(QueryPath)));
            html.Append("//-->\n</script>\n");
            Response.Write(html.ToString());
        }

        private void LoadDdlType(int sourceType)
        {
            // The registration key is an empty string, so only the first call in a request emits
            // typeS. Later calls with the same key are ignored.
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "", "typeS = '" + sourceType + "';", true);
            try
            {
                IMonitoringService monitoringService = GetService<IMonitoringService>();

                var charts = monitoringService.GetChartTypes(sourceType);

                this.ddlType.Items.Clear();
                foreach (var type in charts)
                {
                    // texts[type + 14] maps chart type 1 to index 15. Entries 15 to 22 of
                    // LoadPageText's array repeat the eight codes GetMonitorWizardCombos uses, so
                    // both label a type the same way.
                    this.ddlType.Items.Add(new ListItem(this.texts[type + 14], type.ToString()));
                }
            }
            catch (Exception ex)
            {
                Util.LogError(ex, "Tables/MonitorWizardNew.aspx", "LoadDdlType");
            }
        }

        private void LoadPageText()
        {
            // This array holds 24 codes. Labels, the chart-type names (15 to 22) and the workflow
            // placeholder (23) are read by index below, so inserting an entry shifts them all.
            texts = new string[] { "3005022", "3005003", "3005150", "3005151", "30043", "3005006", "3005004", "3005005", "3005014", "3005154", "3005009", "3005010", "3005026", "3005027", "3005023", "3005019", "3005030", "3005021", "3005029", "3005018", "3005028", "3005020", "6005169", "3005017" };
            ListItem li;
            var tableIDs = new string[] { "23", "1", "21", "8", "2" };
            var forms = new string[] { "3" };
            AdministrationService.GetGlobalPageTexts(texts, tableIDs, forms, GlobalizationInfo.Current.UICulture.Name, "MonitorWizardNew.aspx");
            if (Request.QueryString["Upd"] == "1")
            {
                lblHeader.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.Charts);
            }
            else
            {
                lblHeader.Text = string.Format("{0}: {1}", RsFieldLabels.AddRecordTo, RsTableNames.Charts);
            }
            lblName.Text = texts[1];
            lblMonitorDes.Text = texts[2];
            lblShowdesc.Text = texts[3];
            this.LabelWFTemplate.Text = texts[4];
            this.lblShowWorkflow.Text = texts[5];
            LabelSPName.Text = texts[6];
            lblStatistics.Text = texts[7];
            lblStoredProcedure.Text = texts[8];
            lblType.Text = texts[10];
            lblIndicators.Text = texts[11];
            lblInvestigate.Text = texts[12];
            lblTrends.Text = texts[13];
            lblDrillDown.Text = RsFieldLabels.DrillDownLink;
            lblPalette.Text = RsFieldLabels.Palette;

            if (Request.QueryString["Upd"] == "1")
            {
                btnCreate.Text = RsButtons.Update;
                btnCancel.Value = RsButtons.Close;
            }
            else
            {
                btnCreate.Text = RsButtons.Add;
                btnCancel.Value = RsButtons.Cancel;
            }
            btnReset.Value = RsButtons.Reset;

            try
            {
                IMonitoringService monitoringService = GetService<IMonitoringService>();
                IndicatorCollection indicators = monitoringService.GetIndicators();

                foreach (var indicator in indicators)
                {
                    li = new ListItem(indicator.Name, indicator.Id.ToString("D"));
                    ddlIndicators.Items.Add(li);
                }
            }
            catch (Exception ex)
            {
                Util.LogError(ex, "Tables/MonitorWizardNew.aspx", "LoadPageText");
            }

            // Every workflow space is listed, and a placeholder with an empty Guid goes at index
            // 0. LoadStatistics and Save read that empty Guid as "no workflow".
            foreach (WorkflowSpace workflowSpace in DefinitionService.WorkflowSpaces)
            {
                li = new ListItem(workflowSpace.Name, workflowSpace.Id.ToString());
                ddlMonitor.Items.Add(li);
            }
            string liSelectDef = texts[23];
            Guid selectValDef = Guid.Empty;
            li = new ListItem(liSelectDef, selectValDef.ToString());
            ddlMonitor.Items.Insert(0, li);

            string liInd = "None";
            Guid selectValInd = Guid.Empty;
            // "None" carries an empty Guid, which Save stores as the indicator id when no
            // indicator is chosen.
            li = new ListItem(liInd, selectValInd.ToString("D"));
            ddlIndicators.Items.Insert(0, li);

            this.ddlPalettes.DataSource = Engine.GetService<IMonitoringService>().GetPalettes();
            this.ddlPalettes.DataBind();
        }

        /// <summary>
        /// Copies the form into the session chart. hiddenRbstatistic, hStatistic and hType are
        /// hidden fields filled by client script. A statistics source clears SpName.
        /// </summary>
        protected void Save(object sender, System.EventArgs e)
        {
            if (hiddenRbstatistic.Value == "1")
            {
                ChartList[ChartId].SpName = string.Empty;
            }
            int intType = 0;
            Guid indicatorId = Guid.Empty;
            GuidUtil.TryParse(ddlIndicators.SelectedValue, out indicatorId);
            ChartList[ChartId].IndicatorId = indicatorId;
            ChartList[ChartId].InvetigateLink = txtInvestigate.Text;
            ChartList[ChartId].ShowDesc = CkbShowDesc.Checked;
            // An hStatistic value that is not Guid text makes the constructor throw, before
            // anything is persisted.
            ChartList[ChartId].StatisticId = new Guid(hStatistic.Value);
            ChartList[ChartId].TrendLink = txtTrends.Text;
            ChartList[ChartId].DrillDownLink = txtDrillDown.Text;
            GuidUtil.TryParse(ddlPalettes.SelectedValue, out var paletteId);
            ChartList[ChartId].PaletteId = paletteId;
            Guid workflowId = new Guid(ddlMonitor.SelectedValue);
            ChartList[ChartId].WorkflowId = workflowId;
            // Only numbers defined in ChartType are accepted. Any other value throws here, so
            // ToBack never runs and nothing is saved.
            if (int.TryParse(hType.Value, out intType) && Enum.IsDefined(typeof(ChartType), intType))
            {
                ChartList[ChartId].Type = (ChartType)intType;
            }
            else
            {
                throw new InvalidCastException("Can't cast value {0} to " + typeof(ChartType).FullName, intType);
            }
            this.ToBack();
        }

        /// <summary>
        /// For a stored-procedure source, this runs the procedure once with each parameter's
        /// default value. Any exception shows its message in a client alert and returns false. For
        /// a statistics source it clears SpName and returns true.
        /// </summary>
        protected bool ValidSpParams(object RecID)
        {
            if (!rbStatistics.Checked)
            {
                string procedureName = ChartList[RecID].SpName;
                SqlParameter[] parameters = new SqlParameter[ChartList[RecID].SPParameters.Count];
                for (int i = 0; i < ChartList[RecID].SPParameters.Count; i++)
                {
                    parameters[i] = new SqlParameter(ChartList[RecID].SPParameters[i].Name, ChartList[RecID].SPParameters[i].DefaultValue);
                }
                try
                {
                    int ret = Util.GetDataNonQuery(procedureName, parameters);
                }
                catch (Exception ex)
                {
                    this.Page.ClientScript.RegisterStartupScript(typeof(Page), "validtion", "alert(\"" + ex.Message.ToString() + "\")", true);
                    return false;
                }
            }
            else
            {
                ChartList[RecID].SpName = string.Empty;
            }
            return true;
        }

        private void ToBack()
        {
            IMonitoringService monitoringService = Engine.GetService<IMonitoringService>();
            // The whole session list is passed to UpdateCharts, not just the edited chart.
            monitoringService.UpdateCharts(ChartList);
            string redirect = string.Empty;
            if (PageStandAlone)
            {
                // When opened stand-alone, the page closes its dialog. Otherwise it goes back to
                // QueryDataView with queryPath URL-encoded and then JavaScript-encoded.
                redirect = "top.closeDialog(window);";
            }
            else
            {
                redirect = @"window.location.href = 'QueryDataView.aspx?queryPath=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(Request["queryPath"] ?? string.Empty)) + "'";
            }
            // Removing the session entry makes sure the next wizard visit starts from a fresh
            // list.
            Session.Remove("chartList");
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "return", redirect, true);
        }
    }
}
