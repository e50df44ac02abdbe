/*
 * Renders one monitoring chart as a FusionCharts client script inside an UpdatePanel, with
 * optional title, description, drill links and a panel of stored-procedure parameter inputs.
 * Settings and generated script live in ViewState, while the chart definition, data document and
 * XML template are held in fields that last only for the current request. OnLoad rebuilds the
 * title, links and dynamic parameter inputs through SetDataOfControl. RenderChartControl then
 * reads those inputs back through SetDefaultValue, and Recalculate fetches fresh data. DrawChart
 * and CreateLegend turn that data into script stored in ViewState, which RenderChartControl wraps
 * with sizing code and registers as one startup script. The chart field must be loaded by
 * SetDataOfControl or RenderChartControl before the recalculation and XML helpers run, because
 * they all read it.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;

using SelleZo.Sequence.Monitoring;
using SelleZo.Web.UI;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime.Web.UI.Controls;
using SelleZo.Sequence.Runtime.Web.UI.Localization;
#endregion

namespace SelleZo.Sequence.Runtime.Web.UI.UserControls
{
    public partial class ChartControl : PortalBaseUserControl
    {
        #region Variables
        /// <summary>
        /// Palette cache filled on the first GetPaletteColors call of a request: the chart
        /// palette's colours followed by the default palette's. It is not kept in ViewState, so it
        /// is rebuilt on every request.
        /// </summary>
        private List<Color> colors = null;
        /// <summary>
        /// Data rows for the Create*Xml builders, one child of the document element per row.
        /// SetDataOfControl seeds it with the chart's stored data, and Recalculate replaces it with
        /// monitoring-service output.
        /// </summary>
        private XmlDocument dataOfChart = null;
        /// <summary>
        /// Working copy of the chart's XML template, replaced by every Create*Xml call.
        /// GetDisplayParameter creates new attributes through this document, so it must own the
        /// node being edited. CreateLegend reads the pie or doughnut document left here by
        /// DrawChart.
        /// </summary>
        private XmlDocument xmlStructure = null;
        /// <summary>
        /// Current chart definition, looked up by ChartId. SetDefaultValue, Recalculate,
        /// BuildDrillDownLink, GetPaletteColors and GetDisplayParameter all dereference it without
        /// loading it themselves.
        /// </summary>
        private Chart chart = null;

        /// <summary>
        /// The suffix of the chart's client variables and div ids: the unique id without
        /// "ChartControl_", with "$" as "_". For example, "Zone1$ChartControl_Main" gives
        /// "Zone1_Main", which yields myChartZone1_Main and Zone1_Main_ChartObjectDiv.
        /// </summary>
        private string ClientScriptId
        {
            get { return UniqueID.Replace("ChartControl_", "").Replace("$", "_"); }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Get or Set a current ChartId
        /// </summary>
        public Guid ChartId
        {
            // ViewState holds a Guid, which is read back as text through
            // Utility.GuidUtil.TryParse. A missing entry yields Guid.Empty, which
            // RenderChartControl treats as "no chart".
            get
            {
                if (ViewState["ChartId"] == null)
                    return Guid.Empty;
                else
                {
                    Guid guid;
                    Utility.GuidUtil.TryParse(ViewState["ChartId"].ToString(), out guid);
                    return guid;
                }
            }
            set 
            {
                // The new value is compared with the stored one before it is overwritten, so
                // ChangeChart turns true only on a real change. OnLoad clears the flag, so it
                // reflects only changes made after load in the current request.
                if (ChartId != value)
                {
                    ChangeChart = true;
                }

                ViewState["ChartId"] = value;
            }
        }

        /// <summary>
        ///  Get or set a value indicating that the Chart is changed
        /// </summary>
        public bool ChangeChart
        {
            // The flag is stored as a bool and read through ToString and bool.TryParse. A missing
            // or unparsable entry reads false. The other bool properties below follow the same
            // pattern, each with its own default.
            get
            {
                if (ViewState["ChangeChart"] == null)
                    return false;
                else
                {
                    bool changeChart;
                    bool.TryParse(ViewState["ChangeChart"].ToString(), out changeChart);
                    return changeChart;
                }
            }
            set
            {
                ViewState["ChangeChart"] = value;
            }
        }

        /// <summary>
        /// Get or Set a value indicating that the Chart is shown without title, description and parameters
        /// </summary>
        public bool ShowPlainChart
        {
            // Defaults to false. When true, RenderChartControl first hides the title, description,
            // bottom-title and parameter rows. The ShowHeader and ShowFooter assignments made
            // after that still set three of those rows.
            get
            {
                if (ViewState["ShowPlainChart"] == null)
                    return false;
                else
                {
                    bool showPlainChart;
                    bool.TryParse(ViewState["ShowPlainChart"].ToString(), out showPlainChart);
                    return showPlainChart;
                }
            }
            set 
            {
                ViewState["ShowPlainChart"] = value;
            }
        }

        /// <summary>
        /// Get Or Set a value indicating that the Control is Initialized
        /// </summary>
        public bool Initialized
        {
            get 
            {
                // Read with a direct cast rather than parsing. An unset entry reads false. OnLoad
                // sets it after its first SetDataOfControl, so RenderChartControl calls
                // SetDataOfControl itself only while no load has yet run for this control's
                // ViewState.
                return ViewState["Initialized"] != null && (bool)ViewState["Initialized"];
            }
            set 
            {
                ViewState["Initialized"] = value;
            }
        }

        /// <summary>
        /// Get Or Set a value indicating That the process is Changed
        /// </summary>
        public bool ChangeProcess
        {
            get
            {
                // Defaults to false. The WorkflowId setter sets it and OnLoad clears it.
                // Recalculate overwrites the @twfguid parameter only while it is true.
                if (ViewState["ChangeProcess"] == null)
                    return false;
                else
                {
                    bool changeProcess;
                    bool.TryParse(ViewState["ChangeProcess"].ToString(), out changeProcess);
                    return changeProcess;
                }
            }
            set
            {
                ViewState["ChangeProcess"] = value;
            }
        }

        /// <summary>
        /// Get or Set a current LanguageId
        /// </summary>
        public string LanguageId
        {
            get
            {
                // Defaults to "en-US". It is used as the key into chart.TextList and
                // parameter.Caption, so the chart needs entries for the current value.
                if (ViewState["LanguageId"] != null)
                    return ViewState["LanguageId"].ToString();
                else
                    return "en-US";
            }
            set 
            {
                ViewState["LanguageId"] = value;
            }
        }

        /// <summary>
        /// Get or Set a current dateFormat
        /// </summary>
        public string DateFormat
        {
            get
            {
                // Empty when unset. It is sent to the client as the FormatDate variable, passed to
                // CalculateDataBySP, and embedded in every IsDate check of the validation
                // function.
                return ViewState["DateFormat"] == null ? string.Empty : ViewState["DateFormat"] as string;
            }
            set 
            {
                ViewState["DateFormat"] = value;
            }
        }

        /// <summary>
        /// Get or Set A value indicating that the recalculation is shown
        /// </summary>
        public bool ShowReCalculation
        {
            get
            {
                // Defaults to true. When false, the open/close icon, the parameter table and the
                // parameter row are hidden at render.
                if (ViewState["ShowReCalculation"] == null)
                    return true;
                else
                {
                    bool showReCalculation;
                    bool.TryParse(ViewState["ShowReCalculation"].ToString(), out showReCalculation);
                    return showReCalculation;
                }
            }
            set 
            {
                ViewState["ShowReCalculation"] = value;
            }
        }

        /// <summary>
        /// Get or Set a value indicating that the header is shown
        /// </summary>
        public bool ShowHeader
        {
            get
            {
                // Defaults to true. At render it alone decides whether ChartTitleTr is visible.
                if (ViewState["ShowHeader"] == null)
                    return true;
                else
                {
                    bool showHeader;
                    bool.TryParse(ViewState["ShowHeader"].ToString(), out showHeader);
                    return showHeader;
                }
            }
            set
            {
                ViewState["ShowHeader"] = value;
            }
        }

        /// <summary>
        /// Get or Set a value indicating that the footer is shown
        /// </summary>
        public bool ShowFooter
        {
            get
            {
                // Defaults to true. At render it drives both the bottom-title row and the
                // parameter row, and a false value can add the ChartBorderBottom class.
                if (ViewState["ShowFooter"] == null)
                    return true;
                else
                {
                    bool showFooter;
                    bool.TryParse(ViewState["ShowFooter"].ToString(), out showFooter);
                    return showFooter;
                }
            }
            set
            {
                ViewState["ShowFooter"] = value;
            }
        }

        /// <summary>
        /// Get or Set a value indicating that the Description is shown
        /// </summary>
        public bool ShowDescription
        {
            get
            {
                // Defaults to true. A false value hides the description row and selects the
                // smaller height offset in the render script.
                if (ViewState["ShowDescription"] == null)
                    return true;
                else
                {
                    bool showDescription;
                    bool.TryParse(ViewState["ShowDescription"].ToString(), out showDescription);
                    return showDescription;
                }
            }
            set
            {
                ViewState["ShowDescription"] = value;
            }
        }

        /// <summary>
        /// Get or Set a value indicating that the Chart is have border
        /// </summary>
        public bool ShowBorder
        {
            get
            {
                // Defaults to true. It chooses between the ChartInternalRow and ChartNonBorder
                // classes on the chart cell, and takes part in the bottom-border rule.
                if (ViewState["ShowBorder"] == null)
                    return true;
                else
                {
                    bool showBorder;
                    bool.TryParse(ViewState["ShowBorder"].ToString(), out showBorder);
                    return showBorder;
                }
            }
            set 
            {
                ViewState["ShowBorder"] = value;
            }
        }

        /// <summary>
        /// Get or set a value that indicates that the bottom border space is removed
        /// </summary>
        public bool RemoveSpace
        {
            get
            {
                // Defaults to true. ChartBorderBottom is added only when the border is shown, the
                // footer is hidden and this flag is false.
                if (ViewState["RemoveSpace"] == null)
                    return true;
                else
                {
                    bool removeSpace;
                    bool.TryParse(ViewState["RemoveSpace"].ToString(), out removeSpace);
                    return removeSpace;
                }
            }
            set
            {
                ViewState["RemoveSpace"] = value;
            }
        }

        /// <summary>
        /// Get or Set a current workflowId
        /// </summary>
        public Guid WorkflowId
        {
            get
            {
                // Parsed with the Guid constructor, so an unparsable stored string throws a
                // FormatException instead of falling back to Guid.Empty.
                if (ViewState["WorkflowId"] == null)
                    return Guid.Empty;
                else
                    return new Guid(ViewState["WorkflowId"].ToString());
            }
            set
            {
                // Works like the ChartId setter: ChangeProcess becomes true only on a real change.
                // SetDataOfControl's seeding from the @twfguid default also goes through this
                // setter and so also sets ChangeProcess.
                if (WorkflowId != value)
                {
                    ChangeProcess = true;
                }

                ViewState["WorkflowId"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the filter data.
        /// </summary>
        /// <value>
        /// The filter data.
        /// </value>
        public IDictionary<string, object> FilterData
        {
            // Kept in ViewState so the filter survives postbacks. Recalculate matches keys against
            // parameter names minus their first character, and BuildDrillDownLink appends every
            // pair to drill-down links.
            get { return ViewState["FilterData"] as IDictionary<string, object>; }
            set { ViewState["FilterData"] = value; }
        }

        /// <summary>
        /// Provide a tds or div id
        /// </summary>
        public string IdWebPart
        {
            get
            {
                // Client element id whose offsetWidth and offsetHeight size the chart in the
                // render script. When it is empty, the fixed sizes 345 and 438 are used.
                if (ViewState["IdWebPart"] == null)
                    return string.Empty;
                else
                    return ViewState["IdWebPart"].ToString();
            }
            set 
            {
                ViewState["IdWebPart"] = value;
            }
        }

        /// <summary>
        /// Provide a userId
        /// </summary>
        public int UserID
        {
            get 
            {
                // Returns 0 when unset or unparsable. Recalculate treats 0 as "no user" and fills
                // @userid only when the value is non-zero.
                int userID = 0;

                if (ViewState["UserID"] != null)
                {
                    int.TryParse(ViewState["UserID"].ToString(), out userID);
                }

                return userID;
            }
            set 
            {
                ViewState["UserID"] = value;
            }
        }

        /// <summary>
        /// Provide a controlId
        /// </summary>
        public string TriggerControlId
        {
            // Empty when unset. OnLoad registers a non-empty value as an asynchronous trigger on
            // that control's Click event.
            get { return (ViewState["TriggerControlId"] ?? string.Empty).ToString(); }
            set { ViewState["TriggerControlId"] = value; }
        }

        /// <summary>
        /// Stored in ChartTable's inline width style, and parsed and formatted with the UI culture
        /// so that the culture's number format round-trips.
        /// </summary>
        public Unit Width
        {
            get
            {
                return Unit.Parse(ChartTable.Style["width"], GlobalizationInfo.Current.UICulture);
            }
            set
            {
                ChartTable.Style["width"] = value.ToString(GlobalizationInfo.Current.UICulture);
            }
        }

        /// <summary>
        /// Mirrors Width, using the inline height style of ChartTable.
        /// </summary>
        public Unit Height
        {
            get
            {
                return Unit.Parse(ChartTable.Style["height"], GlobalizationInfo.Current.UICulture);
            }
            set
            {
                ChartTable.Style["height"] = value.ToString(GlobalizationInfo.Current.UICulture);
            }
        }
        #endregion

        #region PageLifeCycle

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Cleared on every load, so ChartId and WorkflowId setters called later in this
            // request mark only changes made now.
            ChangeChart = false;
            ChangeProcess = false;
            ReCalcButton.Text = RsManager.GetString("Calculate");
            // Registers the global FormatDate client variable for this control's date checks.
            SetJavascriptVariables();
            // Runs on every request. The dynamic parameter inputs must exist again on postback so
            // that SetDefaultValue can find them and read the posted values.
            SetDataOfControl();
            if (!Initialized)
                Initialized = true;

            //sets the trigger
            if (TriggerControlId != string.Empty)
            {
                // The trigger makes the named control's Click refresh UpdatePanel1 asynchronously.
                // It is added on every load, and nothing is added when the id is empty.
                AsyncPostBackTrigger trigger = new AsyncPostBackTrigger();
                trigger.ControlID = TriggerControlId;
                trigger.EventName = "Click";
                UpdatePanel1.Triggers.Add(trigger);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // All CSS and script registration needs a server-side head. Without one, this method
            // registers nothing.
            if (Page.Header != null)
            {
                var sharedResourcesVirtualPath = PathUtil.SharedResourcesVirtualPath;
                var themeRelativePath = Client.Web.Utils.PathUtil.ThemePath;

                AddCssLinks(sharedResourcesVirtualPath);

                // Each include is keyed, so several chart controls on one page register every file
                // only once.
                Page.ClientScript.RegisterClientScriptInclude("jqueryminjs", Client.Web.Utils.PathUtil.SharedResourcesPath + "js/jquery/jquery.min.js");
                
                ScriptManager.RegisterClientScriptInclude(this, typeof(Page), "fusionChartsJs", string.Format("{0}Resources/Sequence/Charts/Js/FusionCharts.js", sharedResourcesVirtualPath));
                ScriptManager.RegisterClientScriptInclude(this, typeof(Page), "jquerymin", string.Format("{0}Resources/Sequence/Charts/Js/jquery.min.js", sharedResourcesVirtualPath));
                ScriptManager.RegisterClientScriptInclude(this, typeof(Page), "fusionChartpluginJs", string.Format("{0}Resources/Sequence/Charts/Js/FusionCharts.jqueryplugin.js", sharedResourcesVirtualPath));
                ScriptManager.RegisterClientScriptInclude(this, typeof(Page), "fusionChartsExportComponentJs", string.Format("{0}Resources/Sequence/Charts/Js/FusionChartsExportComponent.js", sharedResourcesVirtualPath));

                // Publishes the theme icon paths as global client variables, under a key shared by
                // all instances of this control type.
                var sb = new StringBuilder();
                sb.Append("<script type=\"text/javascript\">\n\t");

                sb.AppendFormat("var closeParametersIcon = \"{0}Monitoring/images/close.gif\";\n\t", themeRelativePath);
                sb.AppendFormat("var openParametersIcon = \"{0}Monitoring/images/open.gif\";\n", themeRelativePath);
        
                sb.Append("</script>");

                ScriptManager.RegisterStartupScript(this, this.GetType(), "iconPaths", sb.ToString(), false);
            }
        }

        /// <summary>
        /// A link counts as present only when both its href suffix (compared case-insensitively)
        /// and its ID match. This keeps one copy of each stylesheet per page when several charts
        /// share the header. The monitoring stylesheet comes from the theme path and jQuery UI from
        /// the path argument.
        /// </summary>
        private void AddCssLinks(string path)
        {
            bool monitoringDefaultCss = false;
            bool jqueryUICss = false;

            foreach (var link in this.Page.Header.Controls.OfType<HtmlLink>())
            {
                if (link.Href.EndsWith("monitoring/default.css", StringComparison.InvariantCultureIgnoreCase) && link.ID == "monitoring-default")
                {
                    monitoringDefaultCss = true;
                }

                if (link.Href.EndsWith("jquery-ui.min.css", StringComparison.InvariantCultureIgnoreCase) && link.ID == "jqueryUICss")
                {
                    jqueryUICss = true;
                }
            }

            if (!monitoringDefaultCss)
            {
                HtmlLink monitoringDefaultLink = new HtmlLink();
                monitoringDefaultLink.ID = "monitoring-default";
                monitoringDefaultLink.Href = string.Format("{0}monitoring/default.css", Client.Web.Utils.PathUtil.ThemePath);
                monitoringDefaultLink.Attributes["rel"] = "stylesheet";
                monitoringDefaultLink.Attributes["type"] = "text/css";
                this.Page.Header.Controls.Add(monitoringDefaultLink);
            }

            if (!jqueryUICss)
            {
                HtmlLink jqueryUILink = new HtmlLink();
                jqueryUILink.ID = "jqueryUICss";
                jqueryUILink.Href = string.Format("{0}Styles/jquery-ui.min.css", path);
                jqueryUILink.Attributes["rel"] = "stylesheet";
                jqueryUILink.Attributes["type"] = "text/css";
                this.Page.Header.Controls.Add(jqueryUILink);
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Main render step. It loads the chart, refreshes data through SetDefaultValue, sets row
        /// visibility and classes, and then registers one script that sizes the chart div, declares
        /// and renders the chart, defines a re-render function, and adds the legend and validation
        /// function. The width, height and state arguments affect only the client sizing logic.
        /// Nothing is emitted when ChartId is Guid.Empty.
        /// </summary>
        public void RenderChartControl(Unit width, Unit height, PartChromeState state)
        {
            ChartList chartList = new ChartList(WorkflowEngineHttpModule.Engine);
            // The lookup runs before the empty-id check, so chart can be null here. It is used
            // only inside the branch below.
            chart = chartList[ChartId];
            if (ChartId != Guid.Empty)
            {
                // Runs only when OnLoad has not yet initialised the control. Otherwise the load's
                // call has already built the inputs.
                if (!Initialized)
                {
                    SetDataOfControl();
                    Initialized = true;
                }

                // Copies the current input values into the parameters and calls Recalculate. This
                // rebuilds ViewState htmlChart and legend, which are read further down, so it must
                // come first.
                SetDefaultValue();

                if (ShowPlainChart) //Dashboard
                {
                    ChartTitleTr.Visible = false;
                    ChartDescriptionTr.Visible = false;
                    ChartTitleBottomTr.Visible = false;
                    ChartParametersTr.Visible = false;
                }
                else
                {
                    ChartTitleTr.Visible = true;
                    ChartDescriptionTr.Visible = true;
                    ChartTitleBottomTr.Visible = true;
                    ChartParametersTr.Visible = true;
                    if (ShowBorder)
                    {
                        ChartObjectTd.AddCssClass("ChartInternalRow");
                    }
                    else
                    {
                        ChartObjectTd.AddCssClass("ChartNonBorder");
                    }

                    // The text direction follows the UI culture, and the empty title cell gets the
                    // _en class for left-to-right and _he for right-to-left.
                    ChartTable.Attributes.Add("dir", GlobalizationInfo.Current.IsLeftToRight ? "ltr" : "rtl");

                    if (GlobalizationInfo.Current.IsLeftToRight)
                    {
                        ChartTitleEmptyCell.Attributes.Add("class", "ChartTitleEmptyCell_en");
                    }
                    else
                    {
                        ChartTitleEmptyCell.Attributes.Add("class", "ChartTitleEmptyCell_he");
                    }
                }

                // The legend row appears only if CreateLegend stored script during the
                // recalculation above.
                ChartLegendTr.Visible = (ViewState["legend"] != null);

                // The parameter area shows only when recalculation is allowed and at least one
                // parameter is shown. The stateDivSP hidden field holds "0" when the area is
                // collapsed. Any other value, including an empty one, shows it expanded.
                if (ShowReCalculation && chart.SPParameters.CountShowParameter > 0)
                {
                    ParameterTable.Style.Add("display", (stateDivSP.Value != "0") ? "block" : "none");
                    ChartParametersTr.Style.Add("display", (stateDivSP.Value != "0") ? "block" : "none");
                    OpenCloseImg.Style.Add("display", "block");
                }
                else
                {
                    ParameterTable.Style.Add("display", "none");
                    ChartParametersTr.Style.Add("display", "none");
                    OpenCloseImg.Style.Add("display", "none");
                }

                // These run after the plain-chart branch, so in both branches the header and
                // footer flags set the final visibility of these three rows.
                ChartTitleBottomTr.Visible = ShowFooter;
                ChartTitleTr.Visible = ShowHeader;
                ChartParametersTr.Visible = ShowFooter;

                if (ShowBorder && !ShowFooter && !RemoveSpace)
                {
                    ChartTable.Attributes.Add("class", "ChartBorderBottom");
                }

                if (!ShowDescription)
                {
                    ChartDescriptionTr.Visible = false;
                }

                // The same id that DrawChart and CreateLegend use, so myChart{id}, myGrid{id} and
                // the div ids all match.
                string controlId = ClientScriptId;

                StringBuilder script = new StringBuilder();
                script.AppendFormat("<script type='text/javascript'>{0} ", Environment.NewLine);

                // The height is a fixed 438 when no height was given, the part is minimized, or
                // there is no container id. Otherwise the container's offsetHeight is read in the
                // browser.
                if (height.IsEmpty || state == PartChromeState.Minimized || string.IsNullOrEmpty(IdWebPart))
                {
                    script.AppendFormat(" var HeightWebPart = 438;{0}", Environment.NewLine);
                }
                else
                {
                    script.AppendFormat("var HeightWebPart = document.getElementById('{0}').offsetHeight;{1}", IdWebPart, Environment.NewLine);
                }

                // With no container the width is 345. With a container but no width, or when
                // minimized, the container width is used with a floor of 345: 300 gives 345, 500
                // gives 500. Otherwise the container width is used as is.
                if (string.IsNullOrEmpty(IdWebPart))
                {
                    script.AppendFormat(" var WidthWebPart = 345;{0}", Environment.NewLine);
                }
                else if (width.IsEmpty || state == PartChromeState.Minimized)
                {
                    script.AppendFormat(" var WidthWebPart;{1} if(document.getElementById('{0}').offsetWidth <345) {1} WidthWebPart = 345;{1} else{1}WidthWebPart = document.getElementById('{0}').offsetWidth;{1}", IdWebPart, Environment.NewLine);
                }
                else
                {
                    script.AppendFormat("var WidthWebPart = document.getElementById('{0}').offsetWidth;{1}", IdWebPart, Environment.NewLine);
                }

                // heightFlash subtracts 45 for a plain chart or a hidden description, and 88
                // otherwise. With HeightWebPart 438 that gives 393 or 350.
                if (ShowPlainChart || !ShowDescription)
                {
                    script.AppendFormat("var heightFlash = HeightWebPart-45;{0}", Environment.NewLine);
                }
                else
                {
                    script.AppendFormat("var heightFlash = HeightWebPart-88;{0}", Environment.NewLine);
                }

                // A pie or doughnut with ShowLegend "1" splits heightFlash 70/30 between the chart
                // and legend divs, so 393 becomes 275.1px and 117.9px. The height is written as a
                // "px" string property, which the DrawChart and CreateLegend scripts read back
                // with replace('px','').
                if (chart.Type == ChartType.Pie || chart.Type == ChartType.Doughnut)
                {
                    if (chart.DisplayParameters["ShowLegend"] != null && chart.DisplayParameters["ShowLegend"].ToLower() == "1")
                    {
                        script.AppendFormat("document.getElementById('{0}_ChartObjectDiv').height= (heightFlash*0.7)+'px';{1}document.getElementById('{0}_ChartObjectDiv').width= WidthWebPart+'px';{1}document.getElementById('{0}_ChartLegendDiv').height= (heightFlash*0.3)+'px';{1} ", controlId, Environment.NewLine);
                    }
                    else
                    {
                        script.AppendFormat("document.getElementById('{0}_ChartObjectDiv').height= (heightFlash)+'px';{1}  document.getElementById('{0}_ChartObjectDiv').width= WidthWebPart+'px';{1} ", controlId, Environment.NewLine);
                    }
                }
                else
                {
                    script.AppendFormat("document.getElementById('{0}_ChartObjectDiv').height= (heightFlash)+'px';{1}  document.getElementById('{0}_ChartObjectDiv').width= WidthWebPart+'px';{1} ", controlId, Environment.NewLine);
                }

                // Appended after the sizing variables because DrawChart's script reads
                // WidthWebPart and the div height. A null value appends nothing, and the render
                // call is skipped.
                var htmlChart = (string)ViewState["htmlChart"];
                //Create Chart

                script.Append(htmlChart);
                if (!string.IsNullOrEmpty(htmlChart))
                {
                    script.AppendFormat("{1} myChart{0}.render('{0}_ChartObjectDiv');{1}", controlId, Environment.NewLine, this.ReCalcButton.UniqueID.Replace("$", "_"));
                }

                // Defines a global function that reads the container width again and re-renders
                // the existing chart object at that width. It reuses heightFlash from the script
                // above.
                script.AppendFormat("function RenderChart{0}(){1}", this.ClientID, Environment.NewLine);
                script.Append("\n{ \n");

                if (!string.IsNullOrEmpty(IdWebPart))
                {
                    script.AppendFormat("WidthWebPart = document.getElementById('{0}').offsetWidth;{1}", IdWebPart, Environment.NewLine);
                }
                script.AppendFormat("document.getElementById('{0}_ChartObjectDiv').height= (heightFlash)+'px';{1}  document.getElementById('{0}_ChartObjectDiv').width= WidthWebPart+'px';{1} ", controlId, Environment.NewLine);
                script.AppendFormat("myChart{0}.attributes.width = WidthWebPart;{1}", controlId, Environment.NewLine);
                script.AppendFormat("myChart{0}.variables.chartWidth = WidthWebPart;{1}", controlId, Environment.NewLine);
                script.AppendFormat("myChart{0}.render('{0}_ChartObjectDiv');{1}", controlId, Environment.NewLine);
                script.Append("}\n");

                // Create Legend
                if (ViewState["legend"] != null)
                {
                    script.Append(ViewState["legend"].ToString());
                    // The legend grid is declared in CreateLegend with the same controlId that is
                    // used here to render it.
                    script.AppendFormat("myGrid{0}.render('{0}_ChartLegendDiv');", controlId);
                }

                // Adds the validation{UniqueID} function that ReCalcButton's onclick calls.
                if (ViewState["ValidateFunction"] != null)
                {
                    script.Append(ViewState["ValidateFunction"].ToString());
                }

                script.Append("</script>");

                // Registered against UpdatePanel1 so the script is sent when the panel refreshes
                // in a partial postback. The per-UniqueID key keeps two charts on one page from
                // replacing each other's script.
                ScriptManager.RegisterStartupScript(this.UpdatePanel1, typeof(UpdatePanel), "renderChartControl" + UniqueID, script.ToString(), false);
            }
        }

        /// <summary>
        /// Prepares the parameters, fetches fresh data from the monitoring service into
        /// dataOfChart, rebuilds the chart script, and for a pie or doughnut with a legend also
        /// rebuilds the legend script.
        /// </summary>
        public void Recalculate()
        {
            IMonitoringService monitoringService = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IMonitoringService>();

            // chart is null when no loader has run in this request. SetDataOfControl loads it and
            // also rebuilds the inputs. If ChartId matches no chart it stays null.
            if (chart is null)
            {
                this.SetDataOfControl();
            }

            // With a stored-procedure name, data comes from CalculateDataBySP using the
            // parameters. Otherwise CalculateDataByStatistic is used and the parameters are
            // ignored.
            if (chart.SpName != string.Empty)
            {
                for (int i = 0; i < chart.SPParameters.Count; i++)
                {
                    // Names are compared in lower case. @twfguid takes WorkflowId only when the
                    // workflow changed in this request, and continue then skips the filter lookup.
                    if (chart.SPParameters[i].Name.ToLower() == "@twfguid" && ChangeProcess)
                    {
                        if (WorkflowId.ToString() != string.Empty)
                        {
                            chart.SPParameters[i].DefaultValue = WorkflowId.ToString();
                            continue;
                        }
                    }

                    // @userid is filled only when its current value is empty or "0", so a non-zero
                    // value typed by the user is kept. For example, UserID 42 with default "0"
                    // gives "42".
                    if (chart.SPParameters[i].Name.ToLower() == "@userid" && UserID != 0)
                    {
                        if (chart.SPParameters[i].DefaultValue.ToString() == string.Empty || chart.SPParameters[i].DefaultValue.ToString() == "0")
                        {
                            chart.SPParameters[i].DefaultValue = UserID.ToString();
                            continue;
                        }
                    }

                    object value;

                    // The filter key is the parameter name minus its first character, so "@Region"
                    // looks up "Region". A match overrides the value SetDefaultValue copied from
                    // the input.
                    if (this.FilterData != null && this.FilterData.TryGetValue(chart.SPParameters[i].Name.Substring(1), out value))
                    {
                        switch (chart.SPParameters[i].Type)
                        {
                            case "datetime":
                                // Only the exact type "datetime" is handled here. A DateTime value
                                // is used directly. Otherwise the value, or the current default
                                // when the value is null, is parsed with the current culture,
                                // which throws on unparsable text, and is then reformatted without
                                // a time.
                                DateTime dateTime = value is DateTime ? (DateTime)value : DateTime.Parse((value ?? chart.SPParameters[i].DefaultValue).ToString());
                                chart.SPParameters[i].DefaultValue = FormatDateOut(dateTime, false);
                                break;
                            default:
                                // A null filter value leaves the parameter's default unchanged.
                                if (value != null)
                                {
                                    chart.SPParameters[i].DefaultValue = value.ToString();
                                }
                                break;
                        }
                    }
                }

                dataOfChart = monitoringService.CalculateDataBySP(chart, this.DateFormat);
            }
            else
            {
                dataOfChart = monitoringService.CalculateDataByStatistic(chart);
            }

            // DrawChart must run before CreateLegend, because the legend reads the xmlStructure
            // that CreatePieXml or CreateDoughnutXml left behind.
            DrawChart(chart);
            if (chart.Type == ChartType.Pie || chart.Type == ChartType.Doughnut)
            {
                // ShowLegend is compared case-insensitively with "1". A missing key skips the
                // legend.
                if (chart.DisplayParameters["ShowLegend"] != null && chart.DisplayParameters["ShowLegend"].ToLower() == "1")
                {
                    CreateLegend(chart);
                }
            }
        }

        /// <summary>
        /// Sets the data and the parameter controls of the control
        /// </summary>
        public void SetDataOfControl()
        {
            string imagesPath = string.Format("{0}/Monitoring/images/", Client.Web.Utils.PathUtil.ThemePath);
            // Reloads the chart on every call, overwriting the field. Every control setting below
            // derives from this definition.
            ChartList chartList = new ChartList(WorkflowEngineHttpModule.Engine);
            chart = chartList[ChartId];

            if (chart != null)
            {
                // With no workflow yet and an @twfguid parameter present, the workflow id is
                // seeded from that parameter's default. The Guid constructor throws when that
                // default is not Guid text.
                if (WorkflowId == Guid.Empty && chart.SPParameters != null && chart.SPParameters["@twfguid"] != null)
                {
                    WorkflowId = new Guid(chart.SPParameters["@twfGuid"].DefaultValue.ToString());
                }

                // Holds the chart's stored data until Recalculate replaces it. The new XmlDocument
                // is replaced at once by chart.Data.
                dataOfChart = new XmlDocument();
                dataOfChart = chart.Data;

                // The title and the other aligned cells get a "sequence-" class built from the
                // base control's Align or UnAlign value.
                ChartTitleTr.AddCssClass("sequence-" + Align);
                ChartTitleLabel.Text = chart.TextList[LanguageId].Title;

                // When the description is enabled but has no text in the current language, its div
                // is hidden rather than left empty.
                if (chart.ShowDesc)
                {
                    ChartDescriptionLabel.Text = chart.TextList[LanguageId].Description;
                    ChartDescriptionDiv.AddCssClass("sequence-" + Align);
                    if (ChartDescriptionLabel.Text == string.Empty)
                    {
                        ChartDescriptionDiv.Style.Add("display", "none");
                    }
                }

                if (!chart.ShowDesc)
                {
                    ChartDescriptionLabel.Text = "";
                }

                if (ShowReCalculation)
                {
                    // The onclick passes UniqueID with '$' replaced by '_', the same id form used
                    // for this control's other client elements.
                    OpenCloseImg.Attributes.Add("onclick", "ShowParametrDiv(\'" + this.UniqueID.Replace('$', '_') + "\', this);");

                    // "0" in stateDivSP means collapsed and shows open.gif. Any other value shows
                    // close.gif, matching the display rule in RenderChartControl.
                    if (stateDivSP.Value == "0")
                    {
                        OpenCloseImg.Src = imagesPath + "open.gif";
                    }
                    else
                    {
                        OpenCloseImg.Src = imagesPath + "close.gif";
                    }
                }

                OpenCloseImg.Style.Add("display", (ShowReCalculation) ? "block" : "none");

                // The investigate link is placed inside a window.open call. An empty link hides
                // both the icon and its separator. The trend link below works the same way.
                if (chart.InvetigateLink != string.Empty)
                {
                    InvestigateImg.Alt = RsManager.GetString("Investigate");
                    InvestigateImg.Src = imagesPath + "mon_icon03.gif";
                    InvestigateImg.Attributes.Add("onclick", "window.open(\'" + chart.InvetigateLink + "', '', 'top=0,left=0,location=no,status=no,toolbar=no,menubar=no');");
                }
                else
                {
                    InvestigateImg.Visible = false;
                    investigateSeparate.Visible = false;
                }

                if (chart.TrendLink != string.Empty)
                {
                    TrendImg.Alt = RsManager.GetString("Trend");
                    TrendImg.Src = imagesPath + "mon_icon02.gif";
                    TrendImg.Attributes.Add("onclick", "window.open(\'" + chart.TrendLink + "', '', 'top=0,left=0,location=no,status=no,toolbar=no,menubar=no');");
                }
                else
                {
                    TrendImg.Visible = false;
                    trendSeparate.Visible = false;
                }

                PrintImg.Alt = RsManager.GetString("Print");
                PrintImg.Src = imagesPath + "print.gif";
                PrintImg.Attributes.Add("onclick", "Print();");

                // Only built when a parameter is shown. Clearing first keeps repeated calls in one
                // request from stacking tables. SetDefaultValue expects the table to be
                // Controls[0] of this div.
                if (chart.SPParameters.CountShowParameter > 0)
                {
                    ReCalculationDiv.Controls.Clear();
                    ReCalculationDiv.Controls.Add(CreateSPParameters(chart));
                    ReCalculationDiv.AddCssClass("sequence-" + Align);
                    ReCalcButtonTd.AddCssClass("sequence-" + UnAlign);
                    // The button's onclick returns the validation result, and a false return
                    // cancels the postback.
                    ReCalcButton.Attributes.Add("onclick", "return validation" + UniqueID + "();  ");
                }

                ParameterTable.Style.Add("display", (chart.SPParameters.CountShowParameter > 0) ? "block" : "none");
            }
            else
            {
                // When no chart matches ChartId, the whole chart table is hidden.
                ChartTable.Style.Add("display", "none");
            }
        }

        #endregion

        #region Private Methods

        private void SetJavascriptVariables()
        {
            var script = new StringBuilder();
            // Writes a single global variable. The script tags are added by the registration call
            // because its last argument is true.
            script.AppendFormat("var FormatDate = '{0}'; ", DateFormat);
            ScriptManager.RegisterStartupScript(this.UpdatePanel1, typeof(UpdatePanel), "set" + UniqueID.ToString(), script.ToString(), true);
        }

        /// <summary>
        /// Draws the chart.
        /// </summary>
        /// <param name="chart">The chart.</param>
        private void DrawChart(SelleZo.Sequence.Monitoring.Chart chart)
        {
            // The same id as RenderChartControl's, because the script it stores names
            // myChart{id} and {id}_ChartObjectDiv.
            string controlId = ClientScriptId;
            StringBuilder builder = new StringBuilder();

            // A non-empty BackGroundColor is applied with a "#" prefix, so "FFFFFF" becomes
            // "#FFFFFF".
            if (chart.DisplayParameters["BackGroundColor"] != string.Empty)
            {
                ChartObjectTr.Style.Add("background-color", "#" + chart.DisplayParameters["BackGroundColor"]);
            }

            var sharedResourcesVirtualPath = PathUtil.SharedResourcesVirtualPath;
            // Disposes any existing instance with this id, so re-running the script after a
            // partial postback does not collide with the previous chart.
            builder.AppendFormat("if (FusionCharts(\"flashChart{0}\")) FusionCharts(\"flashChart{0}\").dispose();", controlId);
            // Width is WidthWebPart minus 100, so 345 gives 245. Height is the div height minus
            // 20, except when the posted form has a "{UniqueID}:calcButton" field, in which case
            // the full height is used. Both expressions are evaluated in the browser.
            if (Request.Form[this.UniqueID + ":calcButton"] == null)
            {
                builder.AppendFormat("var myChart{0} = new FusionCharts('{3}Resources/Sequence/Charts/Flash/{1}', \'flashChart{0}\',  WidthWebPart-100 ,document.getElementById('{0}_ChartObjectDiv').height.replace('px','')-20, '0', '1',\'{2}\', {4}renderer: 'javascript'{5});", controlId, chart.FlashName, chart.DisplayParameters["BackGroundColor"], sharedResourcesVirtualPath, "{", "}");
            }
            else
            {
                builder.AppendFormat("var myChart{0} = new FusionCharts('{3}Resources/Sequence/Charts/Flash/{1}', \'flashChart{0}\',  WidthWebPart-100 ,document.getElementById('{0}_ChartObjectDiv').height.replace('px',''), '0', '1',\'{2}\',{4}renderer: 'javascript'{5});", controlId, chart.FlashName, chart.DisplayParameters["BackGroundColor"], sharedResourcesVirtualPath, "{", "}");
            }
            // The XML goes inside a double-quoted JavaScript string. Every Create*Xml returns it
            // with double quotes turned into single quotes, so it cannot end that string early.
            builder.AppendFormat("myChart{0}.setDataXML(\"", controlId);
            //Create the data string for the chart.
            switch (chart.Type)
            {
                case ChartType.AdvancedAngular:
                    builder.Append(this.CreateAdvancedAngularXml(chart));
                    break;
                case ChartType.Angular:
                    builder.Append(this.CreateAngularXml(chart));
                    break;
                case ChartType.Bars:
                    builder.Append(this.CreateBarsXml(chart));
                    break;
                case ChartType.Doughnut:
                    builder.Append(this.CreateDoughnutXml(chart));
                    break;
                case ChartType.Linear:
                    builder.Append(this.CreateLinearXml(chart));
                    break;
                case ChartType.Lines:
                    builder.Append(this.CreateLinesXml(chart));
                    break;
                case ChartType.Pie:
                    builder.Append(this.CreatePieXml(chart));
                    break;
                case ChartType.Stacked:
                    builder.Append(this.CreateStackedXml(chart));
                    break;
                // An unknown type passes this text as the data string instead of XML.
                default:
                    builder.Append("Gauge type is not implemented");
                    break;
            }

            builder.Append("\");");

            // Stored in ViewState for RenderChartControl to emit. The value persists across
            // postbacks until the next DrawChart.
            this.ViewState["htmlChart"] = builder.ToString();
        }
        
        /// <summary>
        /// Creates the legend.
        /// </summary>
        /// <param name="chart">The chart.</param>
        private void CreateLegend(SelleZo.Sequence.Monitoring.Chart chart)
        {
            // Only pies and doughnuts get a legend grid. Any other type clears the stored legend.
            if (chart.Type == ChartType.Doughnut || chart.Type == ChartType.Pie)
            {
                StringBuilder builder = new StringBuilder();
                xmlStructure.SelectNodes("//set");
                XmlNode legendXml = xmlStructure.SelectSingleNode("chart");
                // The grid width is the template's pieRadius plus 170, so 100 gives "270".
                // pieRadius must be integer text, or Convert throws.
                string gridWidth = (Convert.ToInt32(legendXml.Attributes["pieRadius"].Value) + 170).ToString();

                // The legend row background matches the chart's bgColor attribute.
                ChartLegendTr.Style.Add("background-color", legendXml.Attributes["bgColor"].Value);

                string controlId = ClientScriptId;
                //Creat Legend Chart
                builder.AppendFormat("var myGrid{0} = new FusionCharts('{3}Resources/Sequence/Charts/Flash/SSGrid.swf', 'flashGrid{0}', {1} ,document.getElementById('{0}_ChartLegendDiv').height.replace('px',''), '0', '0','{2}');", controlId, gridWidth, legendXml.Attributes["bgColor"].Value, PathUtil.SharedResourcesVirtualPath);
                builder.AppendFormat("myGrid{0}.setDataXML(\"", controlId);
                // The grid receives the same chart XML, with its quotes swapped for the same
                // reason as in DrawChart.
                builder.Append(xmlStructure.InnerXml.ToString().Replace("\"", "'"));
                builder.Append("\");");

                // Items per page come from CountItems, and default to "4" when the key is missing.
                builder.AppendFormat(" myGrid{0}.addVariable('showPercentValues', '1'); myGrid{0}.addVariable('numberItemsPerPage', '{1}');", controlId, (chart.DisplayParameters["CountItems"] ?? "4").ToString());

                ViewState["legend"] = builder.ToString();
            }
            else
            {
                ViewState["legend"] = null;
            }
        }

        /// <summary>
        /// Builds an XPath string literal for any text. "abc" becomes 'abc' and O'Brien becomes
        /// "O'Brien". Text with both quote kinds, a'b"c, becomes concat('a',"'",'b"c').
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        private string GetFCExporterUrl()
        {
            // Export handler URL under the layouts virtual path, written into every chart's
            // exportHandler attribute.
            return string.Format("{0}Exports/FCExporter.aspx", Client.Web.Utils.PathUtil.LayoutsVirtualPath);
        }

        /// <summary>
        /// Creates the bars XML.
        /// </summary>
        /// <param name="chart">The chart.</param>
        /// <returns></returns>
        private string CreateBarsXml(SelleZo.Sequence.Monitoring.Chart chart)
        {
            // Works on a fresh copy of the template, so the chart definition is not modified. The
            // template needs a chart root with one category template and one dataset holding set
            // templates. Each data row supplies category, series name and value as its first three
            // children.
            xmlStructure = new XmlDocument();
            xmlStructure.LoadXml(chart.XmlStructure.InnerXml);
            XmlNode graph = xmlStructure.SelectSingleNode("chart");

            //Set values of attributes
            GetDisplayParameter(graph);

            // exportFileName, exportHandler and paletteColors must already exist on the template's
            // chart element, because these lines only set their values.
            graph.Attributes["exportFileName"].Value = chart.TextList[LanguageId].Title;
            graph.Attributes["exportHandler"].Value = GetFCExporterUrl();

            graph.Attributes["paletteColors"].Value = GetPaletteColors();

            // Without a data document no categories or values are added, and only the dataset
            // template is removed.
            if (dataOfChart.DocumentElement != null)
            {
                //Create missing categories
                for (int i = 0; i < dataOfChart.DocumentElement.ChildNodes.Count; i++)
                {
                    // The XPath skips position 1, the template, so a label equal to the template's
                    // still gets its own category. Repeated labels are added once: rows Jan, Feb,
                    // Jan give categories Jan and Feb.
                    string categoryValue = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[0].InnerText;
                    if (graph.SelectSingleNode("categories/category[(@label=" + XPathLiteral(categoryValue) + ")and(position()>1)]") == null)
                    {
                        // The template is cloned and appended at the end, so the categories follow
                        // the order in which they first appear in the rows.
                        XmlNode category = graph.SelectSingleNode("categories/category[position()=1]").Clone();
                        category.Attributes["label"].Value = categoryValue;
                        graph.SelectSingleNode("categories").InsertAfter(category, graph.SelectSingleNode("categories/category[position()=last()]"));
                    }
                }

                //Remove template
                graph.SelectSingleNode("categories").RemoveChild(graph.SelectSingleNode("categories/category[position()=1]"));

                // Counted after the template is removed, so this is the real number of categories.
                int countOfCategories = graph.SelectSingleNode("categories").ChildNodes.Count;

                //Create missing sets
                while (graph.SelectSingleNode("dataset").ChildNodes.Count < countOfCategories)
                {
                    XmlNode set = graph.SelectSingleNode("dataset/set[position()=1]").Clone();
                    graph.SelectSingleNode("dataset").InsertAfter(set, graph.SelectSingleNode("dataset/set[position()=last()]"));
                }

                //Put each value on the right position
                for (int i = 0; i < dataOfChart.DocumentElement.ChildNodes.Count; i++)
                {
                    // A series not yet present is cloned from the padded first dataset and
                    // appended after the last dataset.
                    string seriesName = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[1].InnerText;
                    XmlNode set;
                    if (graph.SelectSingleNode("dataset[@seriesName=" + XPathLiteral(seriesName) + "]") == null)
                    {
                        set = graph.SelectSingleNode("dataset[position()=1]").Clone();
                        set.Attributes["seriesName"].Value = seriesName;
                        graph.InsertAfter(set, graph.SelectSingleNode("dataset[position()=last()]"));
                    }
                    else
                        set = graph.SelectSingleNode("dataset[@seriesName=" + XPathLiteral(seriesName) + "]");

                    // Finds the category index, stopping at the last one. With categories Jan,
                    // Feb, Mar and row category Feb: j=0 compares Jan, then j=1 matches Feb, so
                    // the value goes into set 1.
                    int j = -1;
                    do
                    {
                        j++;
                    } while ((j < countOfCategories - 1) &&
                             (graph.SelectSingleNode("categories/category[position()=" + (j + 1) + "]").Attributes["label"].Value !=
                              dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[0].InnerText));
                    // Writes the value and drill-down link into that set. The row needs at least
                    // three children.
                    set.ChildNodes[j].Attributes["value"].Value = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[2].InnerText;
                    set.ChildNodes[j].Attributes["link"].Value = this.BuildDrillDownLink(dataOfChart.DocumentElement.ChildNodes[i]);
                }
            }

            //Remove template
            graph.RemoveChild(graph.SelectSingleNode("dataset[position()=1]"));
            // The first dataset, the template, is removed just before serialising. The result has
            // its double quotes swapped for single quotes.
            return xmlStructure.InnerXml.ToString().Replace("\"", "'");
        }

        /// <summary>
        /// Builds line-chart XML the same way as CreateBarsXml, but accepts short rows: a row with
        /// one child goes into series "", and a row without a third child leaves that point's
        /// template value in place while its link is still set.
        /// </summary>
        private string CreateLinesXml(SelleZo.Sequence.Monitoring.Chart chart)
        {
            xmlStructure = new XmlDocument();
            xmlStructure.LoadXml(chart.XmlStructure.InnerXml);
            XmlNode graph = xmlStructure.SelectSingleNode("chart");

            //Set values of attributes
            GetDisplayParameter(graph);

            graph.Attributes["exportFileName"].Value = chart.TextList[LanguageId].Title;
            graph.Attributes["exportHandler"].Value = GetFCExporterUrl();
            
            graph.Attributes["paletteColors"].Value = GetPaletteColors();

            if (dataOfChart.DocumentElement != null)
            {
                //Create missing categories
                for (int i = 0; i < dataOfChart.DocumentElement.ChildNodes.Count; i++)
                {
                    string categoryValue = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[0].InnerText;
                    if (graph.SelectSingleNode("categories/category[(@label=" + XPathLiteral(categoryValue) + ")and(position()>1)]") == null)
                    {
                        XmlNode category = graph.SelectSingleNode("categories/category[position()=1]").Clone();
                        category.Attributes["label"].Value = categoryValue;
                        graph.SelectSingleNode("categories").InsertAfter(category, graph.SelectSingleNode("categories/category[position()=last()]"));
                    }
                }

                //Remove template
                graph.SelectSingleNode("categories").RemoveChild(graph.SelectSingleNode("categories/category[position()=1]"));

                int countOfCategories = graph.SelectSingleNode("categories").ChildNodes.Count;

                //Create missing sets
                while (graph.SelectSingleNode("dataset").ChildNodes.Count < countOfCategories)
                {
                    XmlNode set = graph.SelectSingleNode("dataset/set[position()=1]").Clone();
                    graph.SelectSingleNode("dataset").InsertAfter(set, graph.SelectSingleNode("dataset/set[position()=last()]"));
                }

                //Put each value on the right position
                for (int i = 0; i < dataOfChart.DocumentElement.ChildNodes.Count; i++)
                {
                    string seriesName = string.Empty;
                    // With only a category child the series name stays empty.
                    if (dataOfChart.DocumentElement.ChildNodes[i].ChildNodes.Count > 1)
                    {
                        seriesName = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[1].InnerText;
                    }
                    XmlNode set;
                    if (graph.SelectSingleNode("dataset[@seriesName=" + XPathLiteral(seriesName) + "]") == null)
                    {
                        set = graph.SelectSingleNode("dataset[position()=1]").Clone();
                        set.Attributes["seriesName"].Value = seriesName;
                        graph.InsertAfter(set, graph.SelectSingleNode("dataset[position()=last()]"));
                    }
                    else
                        set = graph.SelectSingleNode("dataset[@seriesName=" + XPathLiteral(seriesName) + "]");

                    int j = -1;
                    do
                    {
                        j++;
                    } while ((j < countOfCategories - 1) &&
                             (graph.SelectSingleNode("categories/category[position()=" + (j + 1) + "]").Attributes["label"].Value !=
                              dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[0].InnerText));
                    // The value is written only when the row has a third child.
                    if (dataOfChart.DocumentElement.ChildNodes[i].ChildNodes.Count > 2)
                    {
                        set.ChildNodes[j].Attributes["value"].Value = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[2].InnerText;
                    }
                    set.ChildNodes[j].Attributes["link"].Value = this.BuildDrillDownLink(dataOfChart.DocumentElement.ChildNodes[i]);
                }
            }

            //Remove template
            graph.RemoveChild(graph.SelectSingleNode("dataset[position()=1]"));
            return xmlStructure.InnerXml.ToString().Replace("\"", "'");
        }

        /// <summary>
        /// Creates the pie XML.
        /// </summary>
        /// <param name="chart">The chart.</param>
        /// <returns></returns>
        private string CreatePieXml(SelleZo.Sequence.Monitoring.Chart chart)
        {
            // Pie rows give the label as the first child and the value as the second. The single
            // template set is cloned once per row.
            xmlStructure = new XmlDocument();
            xmlStructure.LoadXml(chart.XmlStructure.InnerXml);
            XmlNode graph = xmlStructure.SelectSingleNode("chart");

            //Set values of attributes
            GetDisplayParameter(graph);
            graph.Attributes["exportFileName"].Value = chart.TextList[LanguageId].Title;
            graph.Attributes["exportHandler"].Value = GetFCExporterUrl();
            graph.Attributes["paletteColors"].Value = GetPaletteColors();

            if (dataOfChart.DocumentElement != null)
            {
                //Add Sets 
                for (int i = 0; i < dataOfChart.DocumentElement.ChildNodes.Count; i++)
                {
                    // Each clone comes from the first set, the template, and is appended after the
                    // last set, so slices keep the row order. The template is removed after the
                    // loop. With no data it stays.
                    XmlNode set = graph.SelectSingleNode("set").Clone();
                    set.Attributes["label"].Value = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[0].InnerText;
                    set.Attributes["value"].Value = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[1].InnerText;
                    set.Attributes["link"].Value = this.BuildDrillDownLink(dataOfChart.DocumentElement.ChildNodes[i]);
                    graph.InsertAfter(set, graph.SelectSingleNode("set[position()=last()]"));
                }

                //Remove template
                graph.RemoveChild(graph.SelectSingleNode("set[position()=1]"));
            }

            return xmlStructure.InnerXml.ToString().Replace("\"", "'");
        }

        /// <summary>
        /// Creates the doughnut XML.
        /// </summary>
        /// <param name="chart">The chart.</param>
        /// <returns></returns>
        private string CreateDoughnutXml(SelleZo.Sequence.Monitoring.Chart chart)
        {
            // Same construction as CreatePieXml: one set per row, with label, value and link, and
            // then the template set removed.
            xmlStructure = new XmlDocument();
            xmlStructure.LoadXml(chart.XmlStructure.InnerXml);
            XmlNode graph = xmlStructure.SelectSingleNode("chart");

            //Set values of attributes
            GetDisplayParameter(graph);

            graph.Attributes["exportFileName"].Value = chart.TextList[LanguageId].Title;
            graph.Attributes["exportHandler"].Value = GetFCExporterUrl();
            graph.Attributes["paletteColors"].Value = GetPaletteColors();

            if (dataOfChart.DocumentElement != null)
            {
                //Add Sets 
                for (int i = 0; i < dataOfChart.DocumentElement.ChildNodes.Count; i++)
                {
                    XmlNode set = graph.SelectSingleNode("set").Clone();
                    set.Attributes["label"].Value = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[0].InnerText;
                    set.Attributes["value"].Value = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[1].InnerText;
                    set.Attributes["link"].Value = this.BuildDrillDownLink(dataOfChart.DocumentElement.ChildNodes[i]);
                    graph.InsertAfter(set, graph.SelectSingleNode("set[position()=last()]"));
                }

                //Remove template
                graph.RemoveChild(graph.SelectSingleNode("set[position()=1]"));
            }

            return xmlStructure.InnerXml.ToString().Replace("\"", "'");
        }

        /// <summary>
        /// Creates the angular XML.
        /// </summary>
        /// <param name="chart">The chart.</param>
        /// <returns></returns>
        private string CreateAngularXml(SelleZo.Sequence.Monitoring.Chart chart)
        {
            // The first child of the first row is the dial value. Every row with at least two
            // children adds a colour band, with minimum, maximum and optional code from its second
            // to fourth children.
            xmlStructure = new XmlDocument();
            xmlStructure.LoadXml(chart.XmlStructure.InnerXml);
            XmlNode graph = xmlStructure.SelectSingleNode("chart");

            //Set values of attributes
            GetDisplayParameter(graph);

            graph.Attributes["exportFileName"].Value = chart.TextList[LanguageId].Title;
            graph.Attributes["exportHandler"].Value = GetFCExporterUrl();

            graph.Attributes["paletteColors"].Value = GetPaletteColors();

            //Create missing colorRanges
            if (dataOfChart.DocumentElement != null)
            {
                for (int i = 0; i < dataOfChart.DocumentElement.ChildNodes.Count; i++)
                {
                    XmlNode colorRange = graph.SelectSingleNode("colorRange/color[position()=1]").Clone();
                    // A row with a single child adds no band. Past the end, ChildNodes returns
                    // null, which the check for the code child relies on.
                    if (dataOfChart.DocumentElement.ChildNodes[i].ChildNodes.Count > 1)
                    {
                        colorRange.Attributes["minValue"].Value = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[1].InnerText;
                        colorRange.Attributes["maxValue"].Value = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[2].InnerText;
                        if (dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[3] != null)
                        {
                            colorRange.Attributes["code"].Value = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[3].InnerText;
                        }
                        graph.SelectSingleNode("colorRange").InsertAfter(colorRange, graph.SelectSingleNode("colorRange/color[position()=last()]"));
                    }
                }

                //Create dial
                if (dataOfChart.DocumentElement.ChildNodes[0] != null)
                {
                    graph.SelectSingleNode("dials/dial").Attributes["value"].Value = dataOfChart.DocumentElement.ChildNodes[0].ChildNodes[0].InnerText;

                    graph.Attributes["clickURL"].Value = this.BuildDrillDownLink(dataOfChart.DocumentElement.ChildNodes[0]);
                }
            }

            XmlNode annotation = graph.SelectSingleNode("annotations/annotationGroup/annotation[position()=1]");

            // This chart type is not AdvancedAngular, so Color gets ",ffffff" appended for the
            // first annotation's fill. ShowAngularBorder values "true" and "false" become "1" and
            // "0".
            GetDisplayParameter(annotation, "Color", "fillColor");
            GetDisplayParameter(annotation, "ShowAngularBorder", "showBorder");
            GetDisplayParameter(annotation, "AngularBorderColor", "borderColor");

            XmlNode annotationGroup = graph.SelectSingleNode("annotations/annotationGroup");
            // The gauge origin display parameters position the whole annotation group.
            GetDisplayParameter(annotationGroup, "gaugeOriginX", "xPos");
            GetDisplayParameter(annotationGroup, "gaugeOriginY", "yPos");

            //Remove template
            graph.SelectSingleNode("colorRange").RemoveChild(graph.SelectSingleNode("colorRange/color[position()=1]"));
            // The colour template is removed here even when there is no data document.
            return xmlStructure.InnerXml.ToString().Replace("\"", "'");
        }

        /// <summary>
        /// Creates the advanced angular XML.
        /// </summary>
        /// <param name="chart">The chart.</param>
        /// <returns></returns>
        private string CreateAdvancedAngularXml(SelleZo.Sequence.Monitoring.Chart chart)
        {
            // Like CreateAngularXml, but every row must have four children. The colour template is
            // removed only when a data document exists.
            xmlStructure = new XmlDocument();
            xmlStructure.LoadXml(chart.XmlStructure.InnerXml);
            XmlNode graph = xmlStructure.SelectSingleNode("chart");

            //Set values of attributes
            GetDisplayParameter(graph);

            graph.Attributes["exportFileName"].Value = chart.TextList[LanguageId].Title;
            graph.Attributes["exportHandler"].Value = GetFCExporterUrl();

            graph.Attributes["paletteColors"].Value = GetPaletteColors();

            // Create missing colorRanges
            if (dataOfChart.DocumentElement != null)
            {
                for (int i = 0; i < dataOfChart.DocumentElement.ChildNodes.Count; i++)
                {
                    XmlNode colorRange = graph.SelectSingleNode("colorRange/color[position()=1]").Clone();
                    colorRange.Attributes["minValue"].Value = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[1].InnerText;
                    colorRange.Attributes["maxValue"].Value = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[2].InnerText;
                    // Codes have "#" stripped, so "#FF0000" becomes "FF0000".
                    colorRange.Attributes["code"].Value = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[3].InnerText.Replace("#", "");
                    graph.SelectSingleNode("colorRange").InsertAfter(colorRange, graph.SelectSingleNode("colorRange/color[position()=last()]"));
                }

                //Remove template
                graph.SelectSingleNode("colorRange").RemoveChild(graph.SelectSingleNode("colorRange/color[position()=1]"));

                //Create dial
                if (dataOfChart.DocumentElement.ChildNodes[0] != null)
                {
                    graph.SelectSingleNode("dials/dial").Attributes["value"].Value = dataOfChart.DocumentElement.ChildNodes[0].ChildNodes[0].InnerText;
                    graph.Attributes["clickURL"].Value = this.BuildDrillDownLink(dataOfChart.DocumentElement.ChildNodes[0]);
                }
            }

            // The third annotation gets Color lower-cased with no ",ffffff", because the
            // three-argument overload skips that suffix for AdvancedAngular.
            XmlNode annotation = graph.SelectSingleNode("annotations/annotationGroup/annotation[position()=3]");
            GetDisplayParameter(annotation, "Color", "color");

            XmlNode annotationGroup = graph.SelectSingleNode("annotations/annotationGroup");
            GetDisplayParameter(annotationGroup, "gaugeOriginX", "xPos");
            GetDisplayParameter(annotationGroup, "gaugeOriginY", "yPos");

            return xmlStructure.InnerXml.ToString().Replace("\"", "'");
        }

        /// <summary>
        /// Creates the linear XML.
        /// </summary>
        /// <param name="chart">The chart.</param>
        /// <returns></returns>
        private string CreateLinearXml(SelleZo.Sequence.Monitoring.Chart chart)
        {
            // Linear gauge: same colour-band construction. The first child of the first row goes
            // into the template's value element, and no exportFileName is set.
            xmlStructure = new XmlDocument();
            xmlStructure.LoadXml(chart.XmlStructure.InnerXml);
            XmlNode graph = xmlStructure.SelectSingleNode("chart");

            //Set values of attributes
            GetDisplayParameter(graph);

            graph.Attributes["paletteColors"].Value = GetPaletteColors();
            graph.Attributes["exportHandler"].Value = GetFCExporterUrl();
            //Create missing colorRanges
            if (dataOfChart.DocumentElement != null)
            {
                for (int i = 0; i < dataOfChart.DocumentElement.ChildNodes.Count; i++)
                {
                    XmlNode colorRange = graph.SelectSingleNode("colorRange/color[position()=1]").Clone();
                    // A row without a second child keeps the template's minimum and maximum in its
                    // cloned band.
                    if (dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[1] != null)
                    {
                        colorRange.Attributes["minValue"].Value = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[1].InnerText;
                        colorRange.Attributes["maxValue"].Value = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[2].InnerText;
                    }

                    if (dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[3] != null)
                    {
                        // Appending an attribute named code replaces any code attribute already
                        // copied from the template.
                        XmlAttribute xmlAttribute = xmlStructure.CreateAttribute("code");
                        xmlAttribute.Value = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[3].InnerText.Replace("#", "");
                        colorRange.Attributes.Append(xmlAttribute);
                    }

                    graph.SelectSingleNode("colorRange").InsertAfter(colorRange, graph.SelectSingleNode("colorRange/color[position()=last()]"));
                }

                //Create indicator
                if (dataOfChart.DocumentElement.ChildNodes[0] != null)
                {
                    // Sets the text of the value element, not an attribute as in the angular
                    // gauges.
                    graph.SelectSingleNode("value").InnerText = dataOfChart.DocumentElement.ChildNodes[0].ChildNodes[0].InnerText;

                    graph.Attributes["clickURL"].Value = this.BuildDrillDownLink(dataOfChart.DocumentElement.ChildNodes[0]);
                }
            }

            //Remove template
            graph.SelectSingleNode("colorRange").RemoveChild(graph.SelectSingleNode("colorRange/color[position()=1]"));

            // The colour template is removed regardless of data, and the result has its quotes
            // swapped.
            return xmlStructure.InnerXml.ToString().Replace("\"", "'");
        }

        /// <summary>
        /// Creates the stacked XML.
        /// </summary>
        /// <param name="chart">The chart.</param>
        /// <returns></returns>
        private string CreateStackedXml(SelleZo.Sequence.Monitoring.Chart chart)
        {
            xmlStructure = new XmlDocument();
            xmlStructure.LoadXml(chart.XmlStructure.InnerXml);
            XmlNode graph = xmlStructure.SelectSingleNode("chart");

            //Set values of attributes
            GetDisplayParameter(graph);

            graph.Attributes["exportFileName"].Value = chart.TextList[LanguageId].Title;
            graph.Attributes["exportHandler"].Value = GetFCExporterUrl();
            graph.Attributes["paletteColors"].Value = GetPaletteColors();

            if (dataOfChart.DocumentElement != null)
            {
                //Create missing categories
                for (int i = 0; i < dataOfChart.DocumentElement.ChildNodes.Count; i++)
                {
                    string categoryValue = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[0].InnerText;
                    if (graph.SelectSingleNode("categories/category[(@label=" + XPathLiteral(categoryValue) + ")and(position()>1)]") == null)
                    {
                        XmlNode category = graph.SelectSingleNode("categories/category[position()=1]").Clone();
                        category.Attributes["label"].Value = categoryValue;
                        graph.SelectSingleNode("categories").InsertAfter(category, graph.SelectSingleNode("categories/category[position()=last()]"));
                    }
                }

                //Remove template
                graph.SelectSingleNode("categories").RemoveChild(graph.SelectSingleNode("categories/category[position()=1]"));

                int countOfCategories = graph.SelectSingleNode("categories").ChildNodes.Count;

                //Create missing sets
                while (graph.SelectSingleNode("dataset").ChildNodes.Count < countOfCategories)
                {
                    XmlNode set = graph.SelectSingleNode("dataset/set[position()=1]").Clone();
                    graph.SelectSingleNode("dataset").InsertAfter(set, graph.SelectSingleNode("dataset/set[position()=last()]"));
                }

                //Put each value on the right position
                for (int i = 0; i < dataOfChart.DocumentElement.ChildNodes.Count; i++)
                {
                    string seriesName = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[1].InnerText;
                    XmlNode set;
                    if (graph.SelectSingleNode("dataset[@seriesName=" + XPathLiteral(seriesName) + "]") == null)
                    {
                        set = graph.SelectSingleNode("dataset[position()=1]").Clone();
                        set.Attributes["seriesName"].Value = seriesName;
                        graph.InsertAfter(set, graph.SelectSingleNode("dataset[position()=last()]"));
                    }
                    else
                        set = graph.SelectSingleNode("dataset[@seriesName=" + XPathLiteral(seriesName) + "]");

                    int j = -1;
                    do
                    {
                        j++;
                    } while ((j < countOfCategories - 1) &&
                             (graph.SelectSingleNode("categories/category[position()=" + (j + 1) + "]").Attributes["label"].Value !=
                              dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[0].InnerText));
                    set.ChildNodes[j].Attributes["value"].Value = dataOfChart.DocumentElement.ChildNodes[i].ChildNodes[2].InnerText;
                    set.ChildNodes[j].Attributes["link"].Value = this.BuildDrillDownLink(dataOfChart.DocumentElement.ChildNodes[i]);
                }
            }

            //Remove templates
            graph.RemoveChild(graph.SelectSingleNode("dataset[position()=1]"));
            return xmlStructure.InnerXml.ToString().Replace("\"", "'");
        }

        /// <summary>
        /// Builds the link for one data row from the chart's DrillDownLink, the row's fields and
        /// every FilterData pair. An empty or missing DrillDownLink gives an empty string.
        /// </summary>
        private string BuildDrillDownLink(XmlNode node)
        {
            string url = string.Empty;

            if (chart.DrillDownLink != null && chart.DrillDownLink != string.Empty)
            {
                // "?" is added only when the link lacks one, and every pair then starts with "&".
                // For example, "R.aspx" with children Region=North and Count=5 gives
                // "R.aspx?&Region=North&Count=5".
                url = string.Format(
                    "{0}{1}", chart.DrillDownLink, chart.DrillDownLink.IndexOf("?") == -1 ? "?" : string.Empty);

                switch (chart.Type)
                {
                    // Gauges use only the row's first child, named "name" and "value" in the link.
                    case ChartType.Linear:
                    case ChartType.Angular:
                    case ChartType.AdvancedAngular:
                        url = string.Format(
                            "{0}&name={1}&value={2}", url, node.ChildNodes[0].Name, node.ChildNodes[0].InnerText);

                        break;
                    default:
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            url = string.Format("{0}&{1}={2}", url, child.Name, child.InnerText);
                        }
                        break;
                }

                // Each filter pair is appended, with a null value written as an empty string.
                if (this.FilterData != null)
                {
                    foreach (var value in this.FilterData)
                    {
                        url = string.Format("{0}&{1}={2}", url, value.Key, value.Value != null ? value.Value.ToString() : string.Empty);
                    }                    
                }
            }

            // The whole URL is encoded at once, so its own "?", "&" and "=" are encoded as well.
            return Server.UrlEncode(url);
        }

        private string GetPaletteColors()
        {
            if (colors == null)
            {
                // Unknown palettes fall back to an empty list. The default palette's colours are
                // always appended after the chosen ones.
                Palette palette = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IMonitoringService>().GetPalette(chart.PaletteId);

                if (palette != null)
                {
                    colors = palette.GetColors();
                }
                else
                {
                    colors = new List<Color>();
                }

                colors.AddRange(Palette.Default.GetColors());
            }

            var hexColors = new StringBuilder();
            foreach (var color in colors)
            {
                // Keeps the hex digits after the first two of the ARGB value. An opaque colour
                // 0xFF0080FF gives "0080FF". The list ends with a trailing comma, as in
                // "FF0000,0080FF,".
                hexColors.AppendFormat("{0},", color.ToArgb().ToString("X").Substring(2));
            }

            return hexColors.ToString();
        }

        /// <summary>
        /// Copies one display parameter, when present, into an attribute the node must already
        /// have. numbersuffix and numberprefix are URL-encoded. Color gets ",ffffff" appended
        /// except on AdvancedAngular charts. Any other value is lower-cased with "true" and "false"
        /// turned into "1" and "0", so "True" becomes "1" and "ABCDEF" becomes "abcdef".
        /// </summary>
        private void GetDisplayParameter(XmlNode node, string key, string nodeAttribue)
        {
            if (chart.DisplayParameters[key] != null)
            {
                if (string.Equals(key, "numbersuffix", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(key, "numberprefix", StringComparison.OrdinalIgnoreCase))
                {
                    node.Attributes[nodeAttribue].Value = Server.UrlEncode(chart.DisplayParameters[key]);
                    return;
                }
                else if (string.Equals(key, "Color", StringComparison.OrdinalIgnoreCase) && (chart.Type != ChartType.AdvancedAngular))
                {
                    node.Attributes[nodeAttribue].Value = chart.DisplayParameters[key] + ",ffffff";
                    return;
                }

                node.Attributes[nodeAttribue].Value = chart.DisplayParameters[key].ToLower().Replace("true", "1").Replace("false", "0");
            }
        }

        /// <summary>
        /// Copies every display parameter onto the node as an attribute, matching names
        /// case-insensitively. It updates the first matching attribute, or creates one through
        /// xmlStructure, so that document must own the node. Unlike the three-argument overload,
        /// values keep their case and Color always gets ",ffffff".
        /// </summary>
        private void GetDisplayParameter(XmlNode node)
        {
            for (int i = 0; i < chart.DisplayParameters.Count; i++)
            {
                // The collection is read by index, key and value together. Entries with a null key
                // are skipped.
                var kvp = new KeyValuePair<string, string>(chart.DisplayParameters.GetKey(i), chart.DisplayParameters[i]);
                var key = kvp.Key;
                var value = kvp.Value;

                if (key != null)
                {
                    if (string.Equals(key, "numbersuffix", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(key, "numberprefix", StringComparison.OrdinalIgnoreCase))
                    {
                        value = Server.UrlEncode(value);
                    }
                    else if (string.Equals(key, "Color", StringComparison.OrdinalIgnoreCase))
                    {
                        value += ",ffffff";
                    }
                    else if (string.Equals(key, "backgroundcolor", StringComparison.OrdinalIgnoreCase))
                    {
                        // BackgroundColor is written to the bgColor attribute, which CreateLegend
                        // reads back.
                        key = "bgColor";
                    }

                    bool foundAttribute = false;

                    // Only the first case-insensitive match is updated, so "BGCOLOR" and "bgColor"
                    // are treated as the same name.
                    foreach (XmlAttribute xmlAttribute in node.Attributes)
                    {
                        if (string.Equals(xmlAttribute.Name, key, StringComparison.OrdinalIgnoreCase))
                        {
                            xmlAttribute.Value = value;
                            foundAttribute = true;
                            break;
                        }
                    }

                    if (!foundAttribute)
                    {
                        XmlAttribute xmlAttribute = xmlStructure.CreateAttribute(key);
                        xmlAttribute.Value = value;
                        node.Attributes.Append(xmlAttribute);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the SP parameters.
        /// </summary>
        /// <param name="chart">The chart.</param>
        /// <returns></returns>
        private Table CreateSPParameters(SelleZo.Sequence.Monitoring.Chart chart)
        {
            // Builds one row per shown parameter, holding its caption and its input. Text and date
            // inputs get an extra error row, and each check is added to a client validation
            // function whose text is stored in ViewState.
            Table table = new Table();
            table.AddCssClass("ChartParameterTable");
            table.EnableViewState = true;
            StringBuilder validationFunction = new StringBuilder();
            validationFunction.AppendFormat("function validation{0}()\n", UniqueID);
            validationFunction.Append("{\n");
            validationFunction.Append("var isValid=true;");
            foreach (SelleZo.Sequence.Monitoring.Parameter parameter in chart.SPParameters)
            {
                if (parameter.Show)
                {
                    TableRow tableRow = new TableRow();
                    // The row id "param"+Id is what SetDefaultValue looks up. Its second cell must
                    // hold the wrapper, with the input inside it.
                    tableRow.ID = "param" + parameter.Id;

                    TableCell tableCell = new TableCell();
                    Label label = new Label();
                    // Uses the caption for the current language when captions exist, and the raw
                    // parameter name otherwise.
                    if (parameter.Caption.Count > 0)
                    {
                        label.Text = parameter.Caption[LanguageId].Caption;
                    }
                    else
                    {
                        label.Text = parameter.Name;
                    }
                    tableCell.Controls.Add(label);
                    tableRow.Cells.Add(tableCell);

                    tableCell = new TableCell();
                    tableCell.Attributes.Add("valign", "middle");
                    tableCell.Controls.Add(CreateControlOfParameter(parameter));
                    // Reads the input's id through its wrapper. ControlType must be 0, 1, 9 or 10:
                    // any other value leaves the wrapper empty, and this lookup throws.
                    string nameControl = tableCell.Controls[0].Controls[0].ID;
                    tableRow.Cells.Add(tableCell);
                    table.Rows.Add(tableRow);

                    // Only text boxes (0) and date controls (10) get an error row and a client
                    // check.
                    if (parameter.ControlType == 0 || parameter.ControlType == 10)
                    {
                        tableRow = new TableRow();

                        tableCell = new TableCell();
                        tableRow.Cells.Add(tableCell);

                        tableCell = new TableCell();
                        tableCell.Controls.Add(CreateErrorDiv(parameter, validationFunction, nameControl));
                        tableCell.ColumnSpan = 2;
                        tableCell.Height = Unit.Pixel(20);
                        tableRow.Cells.Add(tableCell);

                        table.Rows.Add(tableRow);
                    }
                }
            }
            // The function ends by returning isValid, and ReCalcButton's onclick returns that
            // result.
            validationFunction.Append("if(!isValid) return false; else return true;\n");
            validationFunction.Append("}\n");

            ViewState["ValidateFunction"] = validationFunction.ToString();
            return table;
        }

        /// <summary>
        /// Creates the control of parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        private System.Web.UI.Control CreateControlOfParameter(SelleZo.Sequence.Monitoring.Parameter parameter)
        {
            // Wraps the single input in a plain Control, which gives the cell, wrapper and input
            // nesting that SetDefaultValue walks.
            Control control = new Control();
            switch (parameter.ControlType)
            {
                case 0:
                    TextBox textBox = new TextBox();
                    textBox.ID = "TextBox" + parameter.Id;

                    // Date defaults are reparsed and reformatted in place through
                    // Util.FormatDateOut. DateTime.Parse throws on text it cannot read.
                    if (parameter.Type == "datetime" || parameter.Type == "smalldatetime")
                        parameter.DefaultValue = Util.FormatDateOut(DateTime.Parse(parameter.DefaultValue.ToString()), false);

                    // The workflow parameter shows the current WorkflowId instead of its stored
                    // default.
                    if (parameter.Name.ToLower() == "@twfguid")
                    {
                        textBox.Text = WorkflowId.ToString();
                    }
                    else
                    {
                        textBox.Text = parameter.DefaultValue.ToString();
                    }

                    textBox.Width = Unit.Pixel(220);
                    control.Controls.Add(textBox);
                    break;
                case 1:
                    DropDownList dropDownList = new DropDownList();
                    dropDownList.Width = Unit.Pixel(220);
                    dropDownList.ID = "DropDownList" + parameter.Id;
                    // The first item is blank, and its value depends on the parameter type.
                    ListItem listItem = new ListItem(string.Empty);

                    switch (parameter.Type)
                    {
                        case "int32":
                            listItem.Value = "0";
                            break;
                        case "guid":
                            listItem.Value = "00000000-0000-0000-0000-000000000000";
                            break;
                        default:
                            listItem.Value = "";
                            break;
                    }

                    dropDownList.Items.Add(listItem);

                    IDataReader dr = null;
                    IMonitoringService monitoring = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IMonitoringService> ();
                    try
                    {
                        // Rows come from the parameter's Source. The text comes from DisplayField.
                        dr = monitoring.ReturnDataTable(parameter.Source);
                        if (dr != null)
                        {
                            while (dr.Read())
                            {
                                listItem = new ListItem(dr[parameter.DisplayField].ToString());
                                dropDownList.Items.Add(listItem);
                                // The value is taken from a column named fldid, in any case.
                                // Without one, the value falls back to the display text.
                                int j = 0;
                                for (; j < dr.FieldCount; j++)
                                {
                                    if (dr.GetName(j).ToLower() == "fldid")
                                    {
                                        listItem.Value = dr[j].ToString();
                                        break;
                                    }
                                }

                                if (j == dr.FieldCount)
                                {
                                    listItem.Value = dr[parameter.DisplayField].ToString();
                                }

                                // The item whose value equals the current default becomes the
                                // selection.
                                if (listItem.Value == parameter.DefaultValue.ToString())
                                    dropDownList.SelectedValue = listItem.Value;
                            }
                        }
                    }
                    catch
                    { }
                    finally
                    {
                        // The reader is closed in every case. A failure while reading leaves the
                        // list with the items added so far.
                        if (dr != null)
                            dr.Close();
                    }
                    
                    control.Controls.Add(dropDownList);
                    break;
                case 9:
                    CheckBox checkBox = new CheckBox();
                    checkBox.ID = "CheckBox" + parameter.Id;
                    bool isCheked = false;
                    // "True" and "False" parse back to a checked state. Anything else leaves the
                    // box unchecked.
                    bool.TryParse(parameter.DefaultValue.ToString(), out isCheked);
                    
                    checkBox.Checked = isCheked;
                    control.Controls.Add(checkBox);
                    break;
                case 10:
                    // The date control gets the same reformatted date default as the text box.
                    DateControl dateControl = new DateControl();
                    dateControl.Width = Unit.Pixel(220);
                    dateControl.ID = "DateControl" + parameter.Id;

                    if (parameter.Type == "datetime" || parameter.Type == "smalldatetime")
                        parameter.DefaultValue = Util.FormatDateOut(DateTime.Parse(parameter.DefaultValue.ToString()), false);
                    dateControl.Text = parameter.DefaultValue.ToString();
                    control.Controls.Add(dateControl);
                    break;
                
            }
            control.EnableViewState = true;
            return control;
        }

        /// <summary>
        /// Creates the error div.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        private Label CreateErrorDiv(SelleZo.Sequence.Monitoring.Parameter parameter, StringBuilder validationFunction, string nameControl)
        {
            // Creates the hidden error label for one parameter and appends a matching client check
            // to the validation function. Each check shows the label on failure and hides it on
            // success.
            Label label = new Label();
            label.CssClass = "sequence-error";
            label.ID = "error" + parameter.Id;
            // Date types check the text box, or the date control's inner field. For UniqueID
            // "Z$Main" and DateControl5, "Z$Main_DateControl5_txtEndDate" becomes
            // "Z_Main_DateControl5_txtEndDate".
            if (parameter.Type.ToLower() == "datetime" || parameter.Type.ToLower() == "smalldatetime")
            {
                nameControl = string.Format("{0}_{1}{2}", UniqueID.ToString(), nameControl, nameControl == "DateControl" + parameter.Id.ToString() ? "_txtEndDate" : string.Empty);
                validationFunction.AppendFormat("if(!IsDate('{0}','{1}'))\n {2} isValid = false; document.getElementById('{3}').style.display = 'block';\n {4} else \n document.getElementById('{3}').style.display = 'none';\n", nameControl.Replace('$', '_'), DateFormat, "{", this.UniqueID.Replace('$', '_') + "_" + label.ID, "}");
                label.Text = RsManager.GetString("ErrorNotValidDate");
            }
            else if (parameter.Type.ToLower() == "xml")
            {
                // The other types build the client id as UniqueID, with '$' turned into '_', then
                // "_" and the input id.
                validationFunction.AppendFormat("if(!IsXml('{0}'))\n {1} isValid = false; document.getElementById('{2}').style.display = 'block';\n {3} else \n document.getElementById('{2}').style.display = 'none';\n", this.UniqueID.Replace('$', '_') + "_" + nameControl, "{", this.UniqueID.Replace('$', '_') + "_" + label.ID, "}");
                label.Text = RsManager.GetString("ErrorNotValidXml");
            }
            else if (parameter.Type.ToLower() == "int" || parameter.Type.ToLower() == "smallint" || parameter.Type.ToLower() == "bigint" || parameter.Type.ToLower() == "tinyint")
            {
                validationFunction.AppendFormat("if(!IsInteger('{0}'))\n {1} isValid = false; document.getElementById('{2}').style.display = 'block';\n {3} else \n document.getElementById('{2}').style.display = 'none';\n", this.UniqueID.Replace('$', '_') + "_" + nameControl, "{", this.UniqueID.Replace('$', '_') + "_" + label.ID, "}");
                label.Text = RsManager.GetString("ErrorNotValidNumeric");
            }
            else if (parameter.Type.ToLower() == "decimal" || parameter.Type.ToLower() == "float" || parameter.Type.ToLower() == "money" || parameter.Type.ToLower() == "numeric" || parameter.Type.ToLower() == "smallmoney" || parameter.Type.ToLower() == "timestamp")
            {
                validationFunction.AppendFormat("if(!IsDecimal('{0}'))\n {1} isValid = false; document.getElementById('{2}').style.display = 'block';\n {3} else \n document.getElementById('{2}').style.display = 'none';\n", this.UniqueID.Replace('$', '_') + "_" + nameControl, "{", this.UniqueID.Replace('$', '_') + "_" + label.ID, "}");
                label.Text = RsManager.GetString("ErrorNotValidNumeric");
            }
            else if (parameter.Type.ToLower() == "uniqueidentifier")
            {
                validationFunction.AppendFormat("if(!IsGuid('{0}'))\n {1} isValid = false; document.getElementById('{2}').style.display = 'block';\n {3} else \n document.getElementById('{2}').style.display = 'none';\n", this.UniqueID.Replace('$', '_') + "_" + nameControl, "{", this.UniqueID.Replace('$', '_') + "_" + label.ID, "}");
                label.Text = RsManager.GetString("ErrorNotValidGuid");
            }
            else if (parameter.Type.ToLower() == "bit")
            {
                validationFunction.AppendFormat("if(!IsBit('{0}'))\n {1} isValid = false; document.getElementById('{2}').style.display = 'block';\n {3} else \n document.getElementById('{2}').style.display = 'none';\n", this.UniqueID.Replace('$', '_') + "_" + nameControl, "{", this.UniqueID.Replace('$', '_') + "_" + label.ID, "}");
                label.Text = RsManager.GetString("ErrorNotValidBit");
            }

            // Types with no branch above add no check and leave the label hidden and without text.
            label.Style.Add("display", "none");
            return label;
        }
        #endregion

        #region Events
        protected void OnReCalcButtonClick(object sender, EventArgs e)
        {
            // A click copies the edited inputs into the parameters and recalculates the chart.
            SetDefaultValue();
        }

        /// <summary>
        /// Formats crtDate to String as current language...
        /// </summary>
        /// <param name="crtDate">The date.</param>
        /// <returns></returns>
        private static string FormatDateOut(DateTime crtDate, bool withTime)
        {
            // Formats with the globalization date format, adding " HH:mm" when withTime is true. A
            // failing format leaves the result as an empty string.
            string stringDate = string.Empty;

            string dateFormat = GlobalizationInfo.Current.DateFormat;

            try
            {
                stringDate = crtDate.ToString(dateFormat);
                if (withTime)
                    stringDate = stringDate + " " + crtDate.ToString("HH:mm");
            }
            catch
            { }

            return stringDate;
        }

        private void SetDefaultValue()
        {
            try
            {
                // Walks each shown parameter's input through its row, its second cell and the
                // wrapper's first child, and copies the value by runtime type name. The checkbox
                // value is stored as "True" or "False", which CreateControlOfParameter parses
                // back.
                foreach (SelleZo.Sequence.Monitoring.Parameter parameter in chart.SPParameters)
                {
                    if (parameter.Show)
                    {
                        switch (ReCalculationDiv.Controls[0].FindControl("param" + parameter.Id).Controls[1].Controls[0].Controls[0].GetType().Name)
                        {
                            case "TextBox":
                                parameter.DefaultValue = ((TextBox)ReCalculationDiv.Controls[0].FindControl("param" + parameter.Id).Controls[1].Controls[0].Controls[0]).Text;
                                break;
                            case "DropDownList":
                                parameter.DefaultValue = ((DropDownList)ReCalculationDiv.Controls[0].FindControl("param" + parameter.Id).Controls[1].Controls[0].Controls[0]).SelectedValue;
                                break;
                            case "CheckBox":
                                parameter.DefaultValue = ((CheckBox)ReCalculationDiv.Controls[0].FindControl("param" + parameter.Id).Controls[1].Controls[0].Controls[0]).Checked.ToString();
                                break;
                            case "DateControl":
                                parameter.DefaultValue = ((DateControl)ReCalculationDiv.Controls[0].FindControl("param" + parameter.Id).Controls[1].Controls[0].Controls[0]).Text;
                                break;
                        }
                    }
                }

                // Runs only when every read succeeded. Any exception, such as a null chart or a
                // missing row, skips the recalculation without an error.
                Recalculate();
            }
            catch
            { }
        }
        #endregion
    }
}
