/*
 * Edits the display settings of one chart that is held in a chart list in the session. On every
 * request Page_Load finds the chart by the ChartId query value and sets its type from chartType.
 * On the first request only, it sets a few defaults for that type, shows the settings rows that
 * apply, and fills labels and inputs from the chart's DisplayParameters. Saving writes each input
 * back through UpdateDisplayParameter, where an empty value drops the key, then stores the list
 * back in the session and emits a closing script. Colors are stored as hex strings, converted by
 * ColorToHtml and ColorFromHtml.
 */
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Studio.Resources;
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Drawing;


namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Monitoring_Module
{
    public partial class DisplayParameters : BasePages.MonitoringBasePage
    {
        #region Fields

        /// <summary>
        /// Raw ChartId query string value, used as the key into chartList.
        /// </summary>
        object chartId;

        /// <summary>
        /// Chart list read from the session on every request and stored back by ClosePage after
        /// saving.
        /// </summary>
        ChartList chartList;

        /// <summary>
        /// Chart being edited; every read and write of display parameters goes through its
        /// DisplayParameters collection.
        /// </summary>
        Chart chart;

        /// <summary>
        /// Text keys passed to GetGlobalPageTexts; FillPageText then reads label strings out of
        /// this array by position, so the key order decides which label gets which string.
        /// </summary>
        string[] texts;

        /// <summary>
        /// Button text keys passed together with texts to GetGlobalPageTexts.
        /// </summary>
        string[] button;

        #endregion Fields



        protected void Page_Load(object sender, EventArgs e)
        {
            // This also runs on postbacks, so the chart is looked up again before btnSave_Click
            // reads or updates it. A session without chartList makes the indexer call fail.
            chartId = Request.QueryString["ChartId"];
            chartList = (ChartList)Session["chartList"];
            chart = chartList[chartId];
            // The type comes from the query string and is set on every load. Int32.Parse throws if
            // chartType is missing or not a number.
            chart.Type = (ChartType)Int32.Parse(Request.QueryString["chartType"]);
            // Defaults, row visibility and texts are set on the first request only, so a postback
            // does not overwrite what the user entered.
            if (!Page.IsPostBack)
            {
                this.body.Attributes["dir"] = CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl";
                // These defaults are set before FillPageText runs. FillPageText replaces
                // txtDecimal and tickMarkDistance with stored values whenever the chart has any
                // display parameters, so '2' and '20' survive only for a chart with none stored.
                // Example: a Pie3D chart that stores only BackGroundColor shows an empty Decimals
                // box, because GetValue returns an empty string.
                if (chart.Type == ChartType.Doughnut3D || chart.Type == ChartType.Pie3D)
                {
                    txtDecimal.Text = "2";
                    showToolTip.Visible = true;
                }
                // Bullet gauges get a tick mark distance default, which FillPageText also replaces
                // when any parameter is stored.
                if (chart.Type == ChartType.BulletGauge || chart.Type == ChartType.VerticalBulletGauge)
                {
                    tickMarkDistance.Text = "20";
                }

                // Row visibility is set here once; btnSave_Click later checks several of these row
                // flags to decide which colors to save.
                VisibleFieldPage();
                FillPageText();
                // Right-to-left cultures get the mirrored wizard logo, placed in the opposite top
                // corner.
                string theme = Globalization.GlobalizationInfo.Current.IsLeftToRight ? "WizardLogo.jpg" : "WizardLogoHe_IL.jpg";
                this.topTitle.Style["background-image"] = "url(../../../images/Wizard/" + theme + ")";
                this.topTitle.Style["background-position"] = Globalization.GlobalizationInfo.Current.IsLeftToRight ? "top right" : "top left";
            }
        }

        /// <summary>
        /// Page.Theme can only be set during PreInit, so the theme is chosen by text direction here
        /// and not in Page_Load.
        /// </summary>
        protected override void OnPreInit(EventArgs e) 
        {
            this.Page.Theme = Globalization.GlobalizationInfo.Current.IsLeftToRight ? "ClassicWizard" : "ClassicWizard.he_IL";
            base.OnPreInit(e);
        }

        /// <summary>
        /// Shows or hides each settings row by chart type. Separator rows are set after the rows
        /// they head, from those rows' Visible flags, so a group heading appears only when at least
        /// one row in its group does.
        /// </summary>
        private void VisibleFieldPage()
        {

            // Axis name rows apply only to the bar and column types.
            this.trXaxisNameSeperator.Visible = this.trXaxisName.Visible = this.trYaxisName.Visible =
            chart.Type == ChartType.Bar2D || chart.Type == ChartType.Column2D || chart.Type == ChartType.StackedColumn2D;
            // The show labels row is hidden for the three gauge types.
            this.trShowLabels.Visible = (
                chart.Type != ChartType.BulletGauge &&
                chart.Type != ChartType.VerticalBulletGauge &&
                chart.Type != ChartType.LinearGauge);

            this.trLabelDisplay.Visible =
            chart.Type == ChartType.Bar2D || chart.Type == ChartType.Column2D || chart.Type == ChartType.StackedColumn2D;

            // All pie and doughnut rows share one condition: Doughnut3D or Pie3D.
            this.trCircleDefinitions.Visible = this.trLabelSepChar.Visible = this.trShowPrecentValue.Visible = this.trPieRadius.Visible = this.trStartingAngle.Visible =
            this.trPieSliceDepth.Visible = this.trSlicingDistance.Visible =
            chart.Type == ChartType.Doughnut3D || chart.Type == ChartType.Pie3D;
            this.trShowValues.Visible = (
                chart.Type != ChartType.BulletGauge &&
                chart.Type != ChartType.VerticalBulletGauge &&
                chart.Type != ChartType.LinearGauge);

            this.trShowValue.Visible = (
                chart.Type == ChartType.BulletGauge ||
                chart.Type != ChartType.VerticalBulletGauge ||
                chart.Type != ChartType.LinearGauge);

            this.trShowLablesSeperator.Visible = this.trShowLabels.Visible || this.trLabelDisplay.Visible || this.trLabelSepChar.Visible;
            // The trColor value set here later decides whether btnSave_Click saves the Color
            // parameter.
            this.trGaugeOuterRadius.Visible = this.trGaugeInnerRadius.Visible = this.trColor.Visible = (
                chart.Type == ChartType.BulletGauge ||
                chart.Type == ChartType.VerticalBulletGauge);

            // Min, max and limit display rows apply to gauges only; FillPageText relabels max and
            // min for LinearGauge.
            this.trMinValue.Visible = this.trMaxMinValueSeperator.Visible = this.trMaxValue.Visible = this.trUpperLimitDisplay.Visible = this.trLowerLimitDisplay.Visible = (
                chart.Type == ChartType.BulletGauge ||
                chart.Type == ChartType.VerticalBulletGauge ||
                chart.Type == ChartType.LinearGauge);

            this.trShowYAxisValue.Visible = this.trRotateValues.Visible = (
                chart.Type == ChartType.Bar2D ||
                chart.Type == ChartType.Column2D ||
                chart.Type == ChartType.StackedColumn2D);

            this.trPalceValueInside.Visible = (
                chart.Type == ChartType.Bar2D ||
                chart.Type == ChartType.Column2D ||
                chart.Type == ChartType.VerticalBulletGauge ||
                chart.Type == ChartType.BulletGauge);

            this.trShowShadow.Visible = this.trShadowSeperator.Visible = (chart.Type == ChartType.Bar2D || chart.Type == ChartType.StackedColumn2D);
            this.trCanvasColor.Visible = (
                chart.Type == ChartType.Bar2D ||
                chart.Type == ChartType.Column2D ||
                chart.Type == ChartType.StackedColumn2D ||
                chart.Type == ChartType.BulletGauge ||
                chart.Type == ChartType.VerticalBulletGauge);

            // Must follow the assignments of trColor and trCanvasColor above, since it reads their
            // flags.
            this.trColorSeperator.Visible = this.trColor.Visible || this.trCanvasColor.Visible;
            // Number formatting rows are shown for every chart type.
            this.trNumberFormattingSeperator.Visible = this.trDecimal.Visible = this.trNumberPrefix.Visible = this.trNumberSuffix.Visible = true;

            this.trShowLegendSeperator.Visible = this.trShowLegend.Visible = (
                chart.Type == ChartType.Doughnut3D ||
                chart.Type == ChartType.Pie3D ||
                chart.Type == ChartType.StackedColumn2D ||
                chart.Type == ChartType.Column2D ||
                chart.Type == ChartType.Bar2D);

            // Items per page applies only to pie and doughnut charts.
            this.trNumberItemsPerPage.Visible = (
                chart.Type == ChartType.Doughnut3D ||
                chart.Type == ChartType.Pie3D);
            this.trShowToolTipSeperator.Visible = this.trShowToolTip.Visible = true;
            this.trDivLineSeperator.Visible = this.trLineThickness.Visible = this.trShowDivLineValues.Visible = (
                chart.Type == ChartType.Column2D ||
                chart.Type == ChartType.Bar2D);
             trLineColor.Visible = false;
            // Pointer and tick mark distance rows apply only to LinearGauge.
            this.trPointerOnTopSeperator.Visible = this.trPointerOnTop.Visible = this.trTickMarkDistance.Visible = (
                chart.Type == ChartType.LinearGauge);
            this.trTickValueDistance.Visible = (
                chart.Type == ChartType.LinearGauge ||
                chart.Type == ChartType.VerticalBulletGauge ||
                chart.Type == ChartType.BulletGauge);

            this.trTMColor.Visible = this.trTMNumber.Visible = this.trTMHeight.Visible = this.trTMThickness.Visible = (
                chart.Type == ChartType.VerticalBulletGauge ||
                chart.Type == ChartType.BulletGauge);

            // Reads trTickMarkDistance and trTickValueDistance, which are set just above.
            this.trTickDistanceSeperator.Visible = (this.trTickMarkDistance.Visible || this.trTickValueDistance.Visible);
            this.trShowLablesSeperator.Visible = this.trShowLabels.Visible || this.trLabelDisplay.Visible || this.trLabelSepChar.Visible;
            // Reads flags set earlier in this method, including the pie-only trShowPrecentValue.
            this.trValuesSeprator.Visible = this.trShowValues.Visible || this.trRotateValues.Visible ||
                this.trPalceValueInside.Visible || this.trShowYAxisValue.Visible || this.trShowPrecentValue.Visible;

            // Border rows apply only to VerticalBulletGauge; trBorderColor also decides whether
            // borderColor is saved.
            this.trShowBorderSeperator.Visible = this.trShowBorder.Visible = this.trBorderColor.Visible = (
                chart.Type == ChartType.VerticalBulletGauge);
            this.trPositionSeperator.Visible = this.trXPos.Visible = this.trYPos.Visible = (
                chart.Type == ChartType.VerticalBulletGauge ||
                chart.Type == ChartType.BulletGauge);
            this.trPivotSeperator.Visible = this.trValueBelowPivot.Visible = this.trPivotFillMix.Visible = this.trPivotRadius.Visible = (
                chart.Type == ChartType.VerticalBulletGauge ||
                chart.Type == ChartType.BulletGauge);

            this.trBorderAlpha.Visible = (
                chart.Type == ChartType.VerticalBulletGauge ||
                chart.Type == ChartType.BulletGauge);

            // Font rows for bullet gauges; trBaseFontColor also decides whether baseFontColor is
            // saved.
            this.trFontSeperator.Visible = this.trBaseFontColor.Visible = this.trBaseFontSize.Visible = this.trBaseFont.Visible = (
                chart.Type == ChartType.VerticalBulletGauge ||
                chart.Type == ChartType.BulletGauge);
        }

        /// <summary>
        /// Fills labels and validator messages, then loads the inputs from stored display
        /// parameters. When the chart has no stored parameters, it loads defaults chosen by chart
        /// type.
        /// </summary>
        private void FillPageText()
        {
            texts = new string[] { "3005015", "3005016", 
                                   "3005011", "6005113", "6005114", "6005115", "6005143", "6005144",                          
                                   "6005118", "6005145", "6005146", "6005147", "6005148",
                                   "6005123", "6005124", "6005149", "6005150", "6005127", "6005137", "6005138", "6005139",
                                   "6005140", "6005141", "6005142", "6005151", "6005152", "6005153","6005154", "6005155",
                                   "6005156", "6005157", "6005158","6005159", "6005160", "6005161", "6005162", "6005163",
                                   "6005164", "6005165", "6005166", "6005167", "6005168", "6005170", "6005171", "6005173"};
            button = new string[] { "26", "23", "8" };

            // After this call the method reads label strings back from texts by position, so the
            // key order in the array decides which control gets which string.
            AdministrationService.GetGlobalPageTexts(texts, button, null, Globalization.GlobalizationInfo.Current.Culture.Name,
                    "DisplayParameters.aspx");
            // Button captions come from resources, not from the button key array.
            this.btnSave.Text = RsButtons.Save;
            this.btnCancel.Value = RsButtons.Cancel;
            this.btnReset.Value = RsButtons.Reset;

            this.lblXaxisName.Text = texts[0];
            this.lblYaxisName.Text = texts[1];
            this.lblColor.Text = texts[2];
            this.lblMax.Text = texts[3];
            this.lblMin.Text = texts[4];
            this.lblBgColor.Text = texts[5];
            this.lblCanvasBGColor.Text = texts[6];
            this.lblDecimal.Text = texts[7];
            this.lblNumberPrefix.Text = texts[8];
            this.lblNumberSuffix.Text = texts[9];
            this.lblShowDivLineValues.Text = texts[11];
            this.lblLineColor.Text = texts[12];
            // The page title text also comes from texts.
            this.topTitle.InnerText = texts[13];
            this.lblShowLegend.Text = texts[14];
            this.lblLineThickness.Text = texts[15];
            this.lblShowToolTip.Text = texts[16];
            this.lblLabelDisplay.Text = texts[17];
            this.lblShowValues.Text = texts[18];
            this.lblRotateValues.Text = texts[19];
            this.lblPlaceValueInside.Text = texts[20];
            this.lblShowYAxisValue.Text = texts[21];
            this.lblShowPrecentValue.Text = texts[22];
            this.lblShowShadow.Text = texts[23];
            this.lblPieRadius.Text = texts[24];
            this.lblStartingAngle.Text = texts[25];
            this.lblPieSliceDepth.Text = texts[26];
            this.lblSlicingDistance.Text = texts[27];
            this.lblGaugeOuterRadius.Text = texts[28];
            this.lblGaugeInnerRadius.Text = texts[29];
            this.lblShowLabels.Text = texts[30];
            this.wrap.Text = texts[31];
            this.stagger.Text = texts[32];
            this.rotate.Text = texts[33];
            this.none.Text = texts[34];
            this.lblLabelSepChar.Text = texts[35];
            this.lblTickValueDistance.Text = texts[36];
            this.lblTickMarkDistance.Text = texts[37];
            this.lblPointerOnTop.Text = texts[38];
            this.lblNumberItemsPerPage.Text = texts[44];

            // Validator messages reuse two shared strings, texts[42] and texts[43].
            this.DecimalValidation.InnerText = texts[42];
            this.LineThicknessValid.InnerText = texts[42];
            this.pieRadiusValidation.InnerText = texts[42];
            this.pieSliceDepthValidation.InnerText = texts[42];
            this.slicingDistanceValidation.InnerText = texts[42];
            this.startingAngleValidation.InnerText = texts[43];
            this.ValidatorMin.InnerText = texts[43];
            this.ValidatorMax.InnerText = texts[43];
            this.gaugeOuterRadiusValidation.InnerText = texts[42];
            this.gaugaInnerRadiusValidtion.InnerText = texts[42];
            this.tickValueDistanceValidation.InnerText = texts[42];
            this.tickMatkDistanceValidation.InnerText = texts[42];
            this.NumberItemsPerPageValidation.InnerText = texts[42];
            this.TMThicknessValidation.InnerText = texts[42];
            this.TMHeightValidation.InnerText = texts[42];
            this.TMNumberValidation.InnerText = texts[42];
            this.XPosValidation.InnerText = texts[42];
            this.YPosValidation.InnerText = texts[42];

            // Labels for the gauge-specific rows come from resource strings, not from texts.
            this.lblShowBorder.Text = RsFieldLabels.ShowBorder;
            this.lblBorderColor.Text = RsFieldLabels.BorderColor;
            this.lblXPos.Text = RsFieldLabels.XPosition;
            this.lblYPos.Text = RsFieldLabels.YPosition;
            this.lblTMColor.Text = RsFieldLabels.TMColor;
            this.lblTMHeight.Text = RsFieldLabels.TMHeight;
            this.lblTMNumber.Text = RsFieldLabels.TMNumber;
            this.lblTMThickness.Text = RsFieldLabels.TMThickness;
            this.lblUpperLimitDisplay.Text = RsFieldLabels.UpperLimitDisplay;
            this.lblLowerLimitDisplay.Text = RsFieldLabels.LowerLimitDisplay;
            this.lblShowValue.Text = RsFieldLabels.ShowValue;
            this.lblBgAlpha.Text = RsFieldLabels.BackgroundTransparency;
            this.lblValueBelowPivot.Text = RsFieldLabels.ValueBelowPivot;
            this.lblBorderAlpha.Text = RsFieldLabels.BorderTransparency;
            this.lblPivotFillMix.Text = RsFieldLabels.PivotFillMix;
            this.lblBaseFont.Text = RsFieldLabels.BaseFont;
            this.lblBaseFontSize.Text = RsFieldLabels.BaseFontSize;
            this.lblBaseFontColor.Text = RsFieldLabels.BaseFontColor;
            this.lblPivotRadius.Text = RsFieldLabels.PivotRadius;

            // LinearGauge replaces the max and min labels set from texts above. These lines must
            // come after those assignments, or the earlier ones would overwrite them.
            if (chart.Type == ChartType.LinearGauge)
            {
                this.lblMax.Text = RsFieldLabels.MaxValue;
                this.lblMin.Text = RsFieldLabels.MinValue;
            }

            // Any stored parameter means the chart has been set up before. In that case every
            // input is loaded from storage, and a missing key gives an empty string, not a
            // default.
            if (chart.DisplayParameters.Count > 0)
            {
                // ColorFromHtml turns an empty or unreadable string into Color.Empty.
                this.cpBackGroundColor.SelectedColor = ColorFromHtml(GetValue("BackGroundColor")); 
                this.txtXaxisName.Text = GetValue("XAxisName");
                this.txtYaxisName.Text = GetValue("YAxisName");
                this.txtNumberPrefix.Text = GetValue("NumberPrefix");
                this.numberSuffix.Text = GetValue("NumberSuffix");
                // An empty upperLimit falls back to '1' for LinearGauge and to '180' for other
                // types. A stored value such as '500' is used as it is.
                this.txtMax.Text = GetValue("upperLimit") == string.Empty ? ((chart.Type == ChartType.LinearGauge) ? "1" : "180" ) : GetValue("upperLimit");
                this.txtMin.Text = GetValue("lowerLimit");
                this.txtUpperLimitDisplay.Text = GetValue("upperLimitDisplay");
                this.txtLowerLimitDisplay.Text = GetValue("lowerLimitDisplay");
                this.cpColor.SelectedColor = ColorFromHtml(GetValue("Color"));
                // A checkbox is checked only when its stored value is exactly '1'; an empty
                // string, '0' or any other string leaves it unchecked.
                this.showLegend.Checked = (GetValue("ShowLegend") == string.Empty ? 0 : (GetValue("ShowLegend") == "1") ? 1 : 0) == 1 ? true : false;
                this.numberItemsPerPage.Text = GetValue("CountItems");
                this.gaugeInnerRadius.Text = GetValue("GaugeInnerRadius");
                this.gaugeOuterRadius.Text = GetValue("GaugeOuterRadius");
                this.showLabels.Checked = (GetValue("ShowLabels") == string.Empty ? 0 : (GetValue("ShowLabels") == "1") ? 1 : 0) == 1 ? true : false;
                // A missing LabelDisplay selects 'rotate'. A stored value is lowercased first, so
                // 'Wrap' selects 'wrap'.
                this.labelDisplay.SelectedValue = GetValue("LabelDisplay") == string.Empty ? "rotate" : GetValue("LabelDisplay").ToLower();
                this.labelSeperatorChar.Text = GetValue("LabelSepChar");
                this.showValues.Checked = (GetValue("ShowValues") == string.Empty ? 0 : (GetValue("ShowValues") == "1") ? 1 : 0) == 1 ? true : false;
                this.valueBelowPivot.Checked = (GetValue("valueBelowPivot") == string.Empty ? 0 : (GetValue("valueBelowPivot") == "1") ? 1 : 0) == 1 ? true : false;
                this.showValue.Checked = (GetValue("ShowValue") == string.Empty ? 0 : (GetValue("ShowValue") == "1") ? 1 : 0) == 1 ? true : false;
                this.rotateValues.Checked = (GetValue("RotateValues") == string.Empty ? 0 : (GetValue("RotateValues") == "1") ? 1 : 0) == 1 ? true : false;
                this.placeValuesInside.Checked = (GetValue("PlaceValuesInside") == string.Empty ? 0 : (GetValue("PlaceValuesInside") == "1") ? 1 : 0) == 1 ? true : false;
                this.showYAxisValue.Checked = (GetValue("ShowYAxisValues") == string.Empty ? 0 : (GetValue("ShowYAxisValues") == "1") ? 1 : 0) == 1 ? true : false;
                this.showPrecentValue.Checked = (GetValue("ShowPrecentValue") == string.Empty ? 0 : (GetValue("ShowPrecentValue") == "1") ? 1 : 0) == 1 ? true : false;
                this.showShadow.Checked = (GetValue("ShowShadow") == string.Empty ? 0 : (GetValue("ShowShadow") == "1") ? 1 : 0) == 1 ? true : false;
                this.cpCanvasBGColor.SelectedColor = ColorFromHtml(GetValue("CanvasBGColor")); 
                this.txtDecimal.Text = GetValue("Decimals");
                this.showToolTip.Checked = (GetValue("ShowToolTip") == string.Empty ? 0 : (GetValue("ShowToolTip") == "1") ? 1 : 0) == 1 ? true : false;
                this.showDivLineValues.Checked = (GetValue("ShowDivLineValues") == string.Empty ? 0 : (GetValue("ShowDivLineValues") == "1") ? 1 : 0) == 1 ? true : false;
                this.cpLineColor.SelectedColor = ColorFromHtml(GetValue("LineColor"));
                this.lineThickness.Text = GetValue("LineThickness");
                this.pieRadius.Text = GetValue("PieRadius");
                this.startingAngle.Text = GetValue("StartingAngle");
                this.pieSliceDepth.Text = GetValue("PieSliceDepth");
                this.slicingeDistance.Text = GetValue("SlicingDistance");
                this.tickMarkDistance.Text = GetValue("TickMarkDistance");
                this.tickValueDistance.Text = GetValue("TickValueDistance");
                this.pointerOnTop.Checked = (GetValue("PointerOnTop") == string.Empty ? 0 : (GetValue("PointerOnTop") == "1") ? 1 : 0) == 1 ? true : false;
                this.showBorder.Checked = (GetValue("showBorder") == string.Empty ? 0 : (GetValue("showBorder") == "1") ? 1 : 0) == 1 ? true : false;
                this.borderColor.SelectedColor = ColorFromHtml(GetValue("borderColor"));
                this.XPos.Text = GetValue("gaugeOriginX");
                this.YPos.Text = GetValue("gaugeOriginY");
                this.cpTMColor.SelectedColor = ColorFromHtml(GetValue("majorTMColor"));
                this.TMHeight.Text = GetValue("majorTMHeight");
                this.TMNumber.Text = GetValue("majorTMNumber");
                this.TMThickness.Text = GetValue("majorTMThickness");
                this.txtBgAlpha.Text = GetValue("bgAlpha");
                this.txtBorderAlpha.Text = GetValue("borderAlpha");
                this.txtPivotFillMix.Text = GetValue("pivotFillMix");
                this.BaseFont.Text = GetValue("baseFont");
                this.BaseFontSize.Text = GetValue("baseFontSize");
                this.BaseFontColor.SelectedColor = ColorFromHtml(GetValue("baseFontColor"));
                this.txtPivotRadius.Text = GetValue("pivotRadius");
                // Dependent options start disabled when their parent checkbox is off. This happens
                // only for charts that already have parameters, not in the defaults branch.
                if (!showLabels.Checked)
                    labelDisplay.Enabled = false;
                if (!showValues.Checked)
                {
                    rotateValues.Enabled = false;
                    placeValuesInside.Enabled = false;
                    showPrecentValue.Enabled = false;
                }
            }
            else
            {
                // Defaults for a chart with no stored parameters. They are kept only if the user
                // presses Save.
                if (chart.Type == ChartType.VerticalBulletGauge)
                {
                    // VerticalBulletGauge gets a default color. trColor is visible for this type,
                    // so Save stores this color as Color.
                    this.cpColor.SelectedColor = ColorTranslator.FromHtml("#88BAE9");
                }
                // The LinearGauge and BulletGauge defaults exclude each other; VerticalBulletGauge
                // gets only the color above.
                if (chart.Type == ChartType.LinearGauge)
                    this.tickValueDistance.Text = "10";
                else if (chart.Type == ChartType.BulletGauge)
                {
                    this.cpColor.SelectedColor = ColorTranslator.FromHtml("#666666");
                    this.gaugeInnerRadius.Text = "80";
                    this.gaugeOuterRadius.Text = "100";
                }
            }
        }

        /// <summary>
        /// Returns the stored value, or an empty string when the lookup gives null. Callers
        /// therefore compare against string.Empty.
        /// </summary>
        private string GetValue(string key)
        {
            if (chart.DisplayParameters[key] == null)
                return string.Empty;
            else
                return chart.DisplayParameters[key];
        }

        /// <summary>
        /// Copies every input back into the chart's parameters, including inputs on hidden rows.
        /// The exception is the color pickers, which are written only when their row is visible.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            // ColorToHtml returns an empty string for Color.Empty, so clearing the background
            // color removes the key.
            UpdateDisplayParameter("BackGroundColor", ColorToHtml(this.cpBackGroundColor.SelectedColor));
            UpdateDisplayParameter("XAxisName", this.txtXaxisName.Text);
            UpdateDisplayParameter("YAxisName", this.txtYaxisName.Text);
            UpdateDisplayParameter("NumberPrefix", this.txtNumberPrefix.Text);
            UpdateDisplayParameter("upperLimit", this.txtMax.Text);
            UpdateDisplayParameter("lowerLimit", this.txtMin.Text);
            UpdateDisplayParameter("upperLimitDisplay", this.txtUpperLimitDisplay.Text);
            UpdateDisplayParameter("lowerLimitDisplay", this.txtLowerLimitDisplay.Text);
            // Boolean settings are stored as '1' or '0', the form FillPageText reads back. Both
            // values are non-empty, so these keys are always kept.
            UpdateDisplayParameter("ShowLabels", this.showLabels.Checked ? "1" : "0");
            UpdateDisplayParameter("LabelDisplay", this.labelDisplay.SelectedValue);
            UpdateDisplayParameter("ShowValues", this.showValues.Checked ? "1" : "0");
            UpdateDisplayParameter("ShowValue", this.showValue.Checked ? "1" : "0");
            UpdateDisplayParameter("RotateValues", this.rotateValues.Checked ? "1" : "0");
            UpdateDisplayParameter("PlaceValuesInside", this.placeValuesInside.Checked ? "1" : "0");
            UpdateDisplayParameter("ShowYAxisValues", this.showYAxisValue.Checked ? "1" : "0");
            UpdateDisplayParameter("ShowShadow", this.showShadow.Checked ? "1" : "0");
            UpdateDisplayParameter("NumberSuffix", this.numberSuffix.Text);
            UpdateDisplayParameter("Decimals", this.txtDecimal.Text);
            UpdateDisplayParameter("ShowToolTip", this.showToolTip.Checked ? "1" : "0");
            UpdateDisplayParameter("ShowDivLineValues", this.showDivLineValues.Checked ? "1" : "0");
            UpdateDisplayParameter("LineThickness", this.lineThickness.Text);
            UpdateDisplayParameter("ShowPrecentValue", this.showPrecentValue.Checked ? "1" : "0");
            UpdateDisplayParameter("LabelSepChar", this.labelSeperatorChar.Text);
            UpdateDisplayParameter("PieRadius", this.pieRadius.Text);
            UpdateDisplayParameter("StartingAngle", this.startingAngle.Text);
            UpdateDisplayParameter("PieSliceDepth", this.pieSliceDepth.Text);
            UpdateDisplayParameter("SlicingDistance", this.slicingeDistance.Text);
            UpdateDisplayParameter("GaugeInnerRadius", this.gaugeInnerRadius.Text);
            UpdateDisplayParameter("GaugeOuterRadius", this.gaugeOuterRadius.Text);
            UpdateDisplayParameter("TickValueDistance", this.tickValueDistance.Text);
            UpdateDisplayParameter("TickMarkDistance", this.tickMarkDistance.Text);
            UpdateDisplayParameter("PointerOnTop", this.pointerOnTop.Checked ? "1" : "0");
            UpdateDisplayParameter("CountItems", this.numberItemsPerPage.Text);
            UpdateDisplayParameter("showBorder", this.showBorder.Checked ? "1" : "0");
           
            UpdateDisplayParameter("gaugeOriginX", this.XPos.Text);
            UpdateDisplayParameter("gaugeOriginY", this.YPos.Text);
            UpdateDisplayParameter("majorTMColor", ColorToHtml(this.cpTMColor.SelectedColor));
            UpdateDisplayParameter("majorTMHeight", this.TMHeight.Text);
            UpdateDisplayParameter("majorTMNumber", this.TMNumber.Text);
            UpdateDisplayParameter("majorTMThickness", this.TMThickness.Text);
            UpdateDisplayParameter("bgAlpha", this.txtBgAlpha.Text);
            UpdateDisplayParameter("valueBelowPivot", this.valueBelowPivot.Checked ? "1" : "0");
            UpdateDisplayParameter("borderAlpha", this.txtBorderAlpha.Text);
            UpdateDisplayParameter("pivotFillMix", this.txtPivotFillMix.Text);
            UpdateDisplayParameter("baseFont", this.BaseFont.Text);
            UpdateDisplayParameter("baseFontSize", this.BaseFontSize.Text);
            UpdateDisplayParameter("pivotRadius", this.txtPivotRadius.Text);
            
            // Colors on rows hidden for this chart type are left as stored; they are neither
            // overwritten nor removed.
            if (trColor.Visible)
                UpdateDisplayParameter("Color", ColorToHtml(this.cpColor.SelectedColor));
            if (trBorderColor.Visible)
                UpdateDisplayParameter("borderColor", ColorToHtml(this.borderColor.SelectedColor));
            if (trLineColor.Visible)
                UpdateDisplayParameter("LineColor", ColorToHtml(this.cpLineColor.SelectedColor));
            if (trCanvasColor.Visible)
                UpdateDisplayParameter("CanvasBGColor", ColorToHtml(this.cpCanvasBGColor.SelectedColor));
            if (trBaseFontColor.Visible)
                UpdateDisplayParameter("baseFontColor", ColorToHtml(this.BaseFontColor.SelectedColor));

            UpdateDisplayParameter("ShowLegend", this.showLegend.Checked ? "1" : "0");
            // Runs last: it writes the list back to the session and emits the closing script.
            ClosePage();
        }

        /// <summary>
        /// Inserts or updates one key. An existing key is replaced, or removed when the value is
        /// empty; a missing key is added only when the value is non-empty. Example: clearing txtMin
        /// removes lowerLimit, and GetValue then returns an empty string for it.
        /// </summary>
        private void UpdateDisplayParameter(string key, string value)
        {
            if(chart.DisplayParameters[key] != null)
            {
                if(value != string.Empty)
                    chart.DisplayParameters[key] = value;
                else
                    chart.DisplayParameters.Remove(key);
                // The return stops the code below from adding a key that already exists.
                return;
            }
            if(value != string.Empty)
                chart.DisplayParameters.Add(key, value);
        }

        private void ClosePage()
        {
            // The edits were made on a chart taken from this list, so the list is stored back
            // under the same session key.
            Session["chartList"] = chartList;
            // Emits a script block that calls the client-side Close function. It is wrapped in
            // script tags and keyed 'Close', so it is registered only once.
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "Close", "Close();", true);
        }

        /// <summary>
        /// Writes a color as hex with the alpha byte cleared. Example: RGB 18, 52, 86 becomes
        /// 0x00123456 and is written as '123456'. Leading zeros are dropped, so pure blue becomes
        /// 'FF'.
        /// </summary>
        private string ColorToHtml(Color color)
        {
            // Color.Empty maps to an empty string, so UpdateDisplayParameter drops the key instead
            // of storing a value.
            if(color == Color.Empty)
                return string.Empty;
            // With alpha 0 the ARGB value is at most 0x00FFFFFF, so the string has at most six hex
            // digits.
            color = System.Drawing.Color.FromArgb(0, color);
            return color.ToArgb().ToString("X");
        }

        /// <summary>
        /// Reads a stored color. An empty string gives Color.Empty, and a plain hex string such as
        /// '123456' is read as an ARGB integer. Anything else, such as '#88BAE9' or a color name,
        /// goes through WebColorConverter.
        /// </summary>
        private Color ColorFromHtml(string color)
        {
            Color c;
            try
            {
                if (string.IsNullOrEmpty(color))
                    c = Color.Empty;
                else
                {
                    int iColor = 0;
                    // AllowHexSpecifier accepts only digits, with no '0x' or '#' prefix. A
                    // six-digit value has a zero top byte, so Color.FromArgb gives alpha 0, the
                    // same form ColorToHtml writes.
                    bool valid = int.TryParse(color, System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.CultureInfo.InvariantCulture,out iColor)  ;
                    if(valid)
                    {     
                        c = Color.FromArgb(iColor);
                    }
                    else
                    {
                        c = (Color) (new System.Web.UI.WebControls.WebColorConverter().ConvertFromInvariantString(color));
                    }
                }
                   
            }
            catch 
            {
                // Any exception from the conversion, such as for an unknown color name, gives
                // Color.Empty, so the page does not fail.
                c = Color.Empty;
            }
            return c;
        }
    }
}
