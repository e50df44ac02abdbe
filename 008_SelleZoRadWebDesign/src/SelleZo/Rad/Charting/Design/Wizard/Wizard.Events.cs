/*
 * Design-time Windows Forms wizard that edits a chart component through a cloned working copy,
 * leaving the designer's component object untouched while the user works. The constructor that
 * takes a designer keeps the component, clones it, and then runs Init, which builds the controls
 * and ties each tab page's Activate event to that tab's initializer. Initializers fill the
 * controls from ChartControlWorking, and control events write the user's edits back into it.
 * Data-tab handlers share the selected indices of the series list and the series-item list, which
 * must line up with Chart.Series and each series' Items. Handlers are detached while code changes
 * a control, so that refreshing the UI does not echo back into the chart or re-run selection
 * logic.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using SelleZo.Rad.Charting;
using SelleZo.Rad.Charting.DataBinding;
using SelleZo.Rad.Charting.Design;
using SelleZo.Rad.Web;
using SelleZo.Rad.Web.Design;
using SelleZo.Rad.Charting.Data;

namespace SelleZo.Rad.Charting.Design.Wizard
{
    // [ToolboxItem(false)] stands once, on the part in Wizard.cs: a partial class takes it only once.
    internal partial class Wizard : UserControl
    {
		#region Fields

        /// <summary>
        /// Designer that opened the wizard; its component is the chart being edited, and its
        /// toolbox bitmap supplies the product logo.
        /// </summary>
        private IChartDesigner Designer;
        /// <summary>
        /// Component that was being designed when the wizard opened; the constructor clones it to
        /// make the working copy.
        /// </summary>
        private IChartComponent ChartControlOriginal;
        /// <summary>
        /// Clone of the original component. Every tab handler reads from and writes to this copy,
        /// never to ChartControlOriginal.
        /// </summary>
        public IChartComponent ChartControlWorking;
        /// <summary>
        /// Preview tiles for the chart types on the Type tab. InitType disposes the old collection
        /// and builds a new one each time it runs.
        /// </summary>
        private ChartTypePreviewCollection typesPreview;
        private ChartSkinPreviewCollection skinsPreview;
        private DataTableDataHelper dataTableDataHelper;
        internal System.Windows.Forms.Button cancelButton;
        internal System.Windows.Forms.Button applyButton;
        internal System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Form wizardForm;
        protected System.Windows.Forms.Label controlTitle;
        protected System.Drawing.Point mouseOffset;
        private System.ComponentModel.ComponentResourceManager resources;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox productLogoPictureBox;
        private ManagedListBox mlb_Data_Series;
        private System.Windows.Forms.Label label10d;
        private System.Windows.Forms.Panel groupBox3;
        private System.Windows.Forms.Label label_groupBox3;
        private System.Windows.Forms.ComboBox ddl_LLT_Title_Aligment;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox cb_LLT_Title_Visible;
        private System.Windows.Forms.TextBox tb_LLT_Title_Text;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Panel groupBox2;
        private System.Windows.Forms.Label label_groupBox2;
        private System.Windows.Forms.ComboBox ddl_LLT_Legend_Aligment;
        private System.Windows.Forms.ComboBox ddl_LLT_Legend_Marker;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.CheckBox cb_LLT_Legend_Visible;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Panel groupBox1;
        private System.Windows.Forms.Label label_groupBox1;
        private NumberTextBox tb_LLT_SeriesLabels_Distance;
        private NumberTextBox tb_LLT_SeriesLabels_Rotation;
        private System.Windows.Forms.ComboBox ddl_LLT_SeriesLabels_Align;
        private System.Windows.Forms.ComboBox ddl_LLT_Series;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.CheckBox cb_LLT_SeriesLabels_Visible;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        internal SelleZo.Rad.Web.Design.RadTabPage radTabPageTabType;
        internal SelleZo.Rad.Web.Design.RadTabPage radTabPageTabData;
        internal SelleZo.Rad.Web.Design.RadTabPage radTabPageTabSkin;
        internal SelleZo.Rad.Web.Design.RadTabPage radTabPageTabLabelsLegendTitle;
        internal SelleZo.Rad.Web.Design.RadTabPage radTabPageTabAxis;
        internal SelleZo.Rad.Web.Design.RadTabPage radTabPageTabValuesDataTable;
        private System.Windows.Forms.RadioButton IsVertical;
        private System.Windows.Forms.RadioButton IsHorisontal;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panelTypePreview;
        public SelleZo.Rad.Web.Design.RadTabControl tabControl;
        private System.Windows.Forms.Panel groupBox4;
        private System.Windows.Forms.Label label_groupBox4;
        private System.Windows.Forms.Button btn_Axis_CopySettings;
        private System.Windows.Forms.ComboBox ddl_Axis_SelectAxis;
        private System.Windows.Forms.Label label17d;
        private System.Windows.Forms.Label label16d;
        private System.Windows.Forms.Label label14d;
        private System.Windows.Forms.Label label13d;
        private System.Windows.Forms.Label label11d;
        private System.Windows.Forms.CheckBox cb_Axis_Visible;
        private System.Windows.Forms.TextBox tb_Axis_Title;
        private System.Windows.Forms.ComboBox ddl_Axis_VisibleValues;
        private System.Windows.Forms.ComboBox ddl_Axis_ValueFormat;
        private System.Windows.Forms.CheckBox cb_Axis_ShowLabels;
        private System.Windows.Forms.CheckBox cb_Axis_ShowMarks;
        private System.Windows.Forms.ComboBox ddl_Axis_Alignment;
        private NumberTextBox tb_Axis_Rotation;
        private System.Windows.Forms.Panel groupBox5;
        private System.Windows.Forms.Label label_groupBox5;
        private NumberTextBox tb_Axis_Step;
        private System.Windows.Forms.Label label13dd;
        private NumberTextBox tb_Axis_MinValue;
        private System.Windows.Forms.Label label11dd;
        private NumberTextBox tb_Axis_MaxValue;
        private System.Windows.Forms.Label label10dd;
        private System.Windows.Forms.CheckBox cb_Axis_AutoScale;
        private System.Windows.Forms.Label label10dds;
        private System.Windows.Forms.ListBox lb_Axis_AxisLabelsItems;
        private System.Windows.Forms.Panel panel4d;
        private System.Windows.Forms.Label label10ds;
        private System.Windows.Forms.TextBox tb_Axis_ManualLabel;
        private System.Windows.Forms.Label label10df;
        private System.Windows.Forms.LinkLabel link_Axis_BindLabels;
        private System.Windows.Forms.ComboBox ddl_Axis_CopyFrom;
        private ManagedListBox mlb_Axis_ManualLabels;
        private System.Windows.Forms.Panel gb_VDT_Alignment;
        private System.Windows.Forms.Label label_VDT_Alignment;
        private System.Windows.Forms.Panel gb_VDT_VisualProperties;
        private System.Windows.Forms.Label label_VDT_VisualProperties;
        private System.Windows.Forms.Label lbl_VDT_drtype;
        private System.Windows.Forms.CheckBox cb_VDT_Visible;
        private System.Windows.Forms.ComboBox ddl_VDT_Align;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.CheckBox cb_VDT_Auto;
        private System.Windows.Forms.TextBox tb_VDT_Y;
        private System.Windows.Forms.TextBox tb_VDT_X;
        private System.Windows.Forms.Label lbl_VDT_Left;
        private System.Windows.Forms.Label lbl_VDT_top;
        private System.Windows.Forms.Panel pnl_VDT_align;
        private System.Windows.Forms.Label lbl_VDT_pos;
        private System.Windows.Forms.ComboBox ddl_VDT_DrawType;
        private System.Windows.Forms.Panel groupBox6;
        private System.Windows.Forms.Label label_groupBox6;
        private System.Windows.Forms.TextBox tb_Data_SeriesName;
        private System.Windows.Forms.ComboBox ddl_Data_SeriesType;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label21;
        private NumberTextBox numberTextBox1;
        private NumberTextBox numberTextBox2;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.ComboBox comboBox2;
        private System.Windows.Forms.LinkLabel linkLabel2;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.ComboBox ddl_Data_SeriesY2;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.ComboBox ddl_Data_SeriesX2;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.ComboBox ddl_Data_SeriesY;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.ComboBox ddl_Data_SeriesX;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.ComboBox ddl_Data_SeriesLabels;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Panel groupBox8;
        private System.Windows.Forms.Label label_groupBox8;
        private System.Windows.Forms.ComboBox ddl_Data_AxisLabels;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.Panel panel8;
        private System.Windows.Forms.Panel groupBox7;
        private System.Windows.Forms.Label label_groupBox7;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.TextBox tb_Data_SeriesItemsName;
        private ManagedListBox mlb_Data_SeriesItems;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.LinkLabel linkLabel3;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.Label lb_Data_SeriesItemsY2;
        private System.Windows.Forms.Label lb_Data_SeriesItemsX2;
        private System.Windows.Forms.Label lb_Data_SeriesItemsY;
        private System.Windows.Forms.Label lb_Data_SeriesItemsX;
        private System.Windows.Forms.Label lb_Data_SeriesItemsLabel;
        private System.Windows.Forms.Label lb_Data_SeriesItemsName;
        private NumberTextBox tb_Data_SeriesItemsY2;
        private NumberTextBox tb_Data_SeriesItemsX2;
        private NumberTextBox tb_Data_SeriesItemsY;
        private NumberTextBox tb_Data_SeriesItemsX;
        private System.Windows.Forms.TextBox tb_Data_SeriesItemsLabel;
        private System.Windows.Forms.Panel groupBox9;
        public System.Windows.Forms.ComboBox ddl_Data_GroupColumn;
        public System.Windows.Forms.Label groupColumnLabel;
        public System.Windows.Forms.ComboBox ddl_Data_DataSource;
        public System.Windows.Forms.Label chooseDataSourceLabel;
        private System.Windows.Forms.Panel p_Data_DataboundMessage;
        private System.Windows.Forms.Panel p_Data_SeriesItemsProperties;
        private System.Windows.Forms.Panel p_Data_SeriesBindOptions;
        private System.Windows.Forms.Panel p_Data_AxisDataBind;
        private System.Windows.Forms.Panel p_Data_GroupColumn;
        public System.Windows.Forms.Button btn_Data_Edit;

        /// <summary>
        /// Host callbacks start as no-op delegates or empty results (an empty list, an empty
        /// string), so the wizard can call them without null checks when the host sets none.
        /// </summary>
        public GetDataSourcesList GetDataSourcesList = new GetDataSourcesList(() => { return new List<string>(); });
        public GetSelectedDataSourceName GetSelectedDataSourceName = new GetSelectedDataSourceName(() => { return string.Empty; });
        public GetData GetData = new GetData(() => { });
        public DataSourceChanged DataSourceChanged = new DataSourceChanged((object sender, EventArgs e) => { });
        public DataSourceDesignerConfigure DataSourceDesignerConfigure = new DataSourceDesignerConfigure(() => { });
        public SetDataSourceID SetDataSourceID = new SetDataSourceID(() => { });

        /// <summary>
        /// Chosen through the two-argument constructor and passed to ApplySkin during Init; the
        /// one-argument constructor leaves it true.
        /// </summary>
        private bool isSkinned = true;

		#endregion

		#region Construction

        /// <summary>
        /// Sets only the painting styles. It does not call Init, so Designer, both chart fields and
        /// every control stay null until a designer constructor runs.
        /// </summary>
        public Wizard()
        {
            // Double-buffered painting with all painting done in WM_PAINT, plus a repaint on
            // resize, cuts flicker across the many preview tiles and panels.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// Skinned wizard, identical to calling the two-argument constructor with true.
        /// </summary>
        public Wizard(IChartDesigner designer)
            : this(designer, true)
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the paint styles are in place before
        /// any controls are created in Init.
        /// </summary>
        public Wizard(IChartDesigner designer, bool skinned)
            : this()
        {
            isSkinned = skinned;
            Designer = designer;
            // The designer must also be an IDesigner whose component implements IChartComponent;
            // otherwise these casts throw InvalidCastException.
            ChartControlOriginal = (IChartComponent)((IDesigner)designer).Component;
            // Init must follow this line, because the tab initializers it triggers read
            // ChartControlWorking.
            ChartControlWorking = (IChartComponent)ChartControlOriginal.Clone();
            Init();
        }

        /// <summary>
        /// Builds the controls, skins them and ties each tab to its initializer. The steps cannot
        /// be reordered: controls exist only after InitializeComponent, and the Type tab's Activate
        /// handler must be attached before the first tab is selected.
        /// </summary>
        private void Init()
        {
            InitializeComponent();
            ApplySkin(isSkinned);

            // Attached before tab 0 is selected and tabControl_SelectedIndexChanged is called
            // directly, so the Type tab's initializer is already in place for that first
            // selection.
            radTabPageTabType.Activate += new Activate(InitType);
            tabControl.TabPages[0].Selected = true;
            tabControl_SelectedIndexChanged(tabControl, new EventArgs());

            // The remaining tabs get their initializers only after the first selection, so none of
            // them run during construction.
            radTabPageTabData.Activate += new Activate(InitData);
            radTabPageTabSkin.Activate += new Activate(InitSkin);
            radTabPageTabLabelsLegendTitle.Activate += new Activate(InitLabelsLegendsTitle);
            radTabPageTabAxis.Activate += new Activate(InitAxis);
            radTabPageTabValuesDataTable.Activate += new Activate(InitValuesDataTable);
        }

        private void Wizard_Load(object sender, EventArgs e)
        {
            InitProductLogo();
        }

        /// <summary>
        /// Shows the designed component's toolbox bitmap as the logo and does nothing when the
        /// designer has no component.
        /// </summary>
        private void InitProductLogo()
        {
            if (((IDesigner)Designer).Component == null)
                return;

            ToolboxBitmapAttribute toolboxBitmap = DesignTimeHelper.GetAttribute<ToolboxBitmapAttribute>(((IDesigner)Designer).Component);
            // GetImage with large set to false asks for the small toolbox image of the component.
            productLogoPictureBox.Image = toolboxBitmap.GetImage(((IDesigner)Designer).Component, false);
        }

		#endregion

		#region Helpers

        /// <summary>
        /// Lists the enum's names in the order Enum.GetValues returns them, which is ascending by
        /// underlying value. That way combo index i matches GetEnumValue(enumType, i).
        /// </summary>
        private static void FillFromEnum(ComboBox comboBox, Type enumType)
        {
            comboBox.Items.Clear();
            Array values = Enum.GetValues(enumType);
            for (int i = 0; i < values.Length; i++)
                comboBox.Items.Add(values.GetValue(i).ToString());
        }

        /// <summary>
        /// Converts a combo index from FillFromEnum back to the enum value. With an enum whose
        /// values are A = 0 and B = 1, index 1 gives B; an index outside the value count throws.
        /// </summary>
        private static object GetEnumValue(Type enumType, int index)
        {
            return Enum.GetValues(enumType).GetValue(index);
        }

        /// <summary>
        /// Enables only the data-column dropdowns and item value boxes that the series type uses.
        /// Everything is first switched off, so any type not named in the switch leaves all eight
        /// controls disabled.
        /// </summary>
        private void ManageTabData(ChartSeriesType type)
        {
            ddl_Data_SeriesX.Enabled = false;
            ddl_Data_SeriesX2.Enabled = false;
            ddl_Data_SeriesY.Enabled = false;
            ddl_Data_SeriesY2.Enabled = false;
            tb_Data_SeriesItemsX.Enabled = false;
            tb_Data_SeriesItemsX2.Enabled = false;
            tb_Data_SeriesItemsY.Enabled = false;
            tb_Data_SeriesItemsY2.Enabled = false;

            switch (type)
            {
                // Single-point types use one X and one Y value; the second pair stays disabled.
                case ChartSeriesType.Bar:
                case ChartSeriesType.StackedBar:
                case ChartSeriesType.StackedBar100:
                case ChartSeriesType.Area:
                case ChartSeriesType.StackedArea:
                case ChartSeriesType.StackedArea100:
                case ChartSeriesType.Bezier:
                case ChartSeriesType.Spline:
                case ChartSeriesType.Point:
                case ChartSeriesType.Line:
                case ChartSeriesType.StackedLine:
                case ChartSeriesType.StackedSpline:
                case ChartSeriesType.SplineArea:
                case ChartSeriesType.StackedSplineArea:
                case ChartSeriesType.StackedSplineArea100:
                    ddl_Data_SeriesX.Enabled = true;
                    ddl_Data_SeriesX2.Enabled = false;
                    ddl_Data_SeriesY.Enabled = true;
                    ddl_Data_SeriesY2.Enabled = false;
                    tb_Data_SeriesItemsX.Enabled = true;
                    tb_Data_SeriesItemsX2.Enabled = false;
                    tb_Data_SeriesItemsY.Enabled = true;
                    tb_Data_SeriesItemsY2.Enabled = false;
                    break;
                // Gantt and Bubble need both value pairs, so all four columns and all four item
                // boxes are enabled.
                case ChartSeriesType.Gantt:
                case ChartSeriesType.Bubble:
                    ddl_Data_SeriesX.Enabled = true;
                    ddl_Data_SeriesX2.Enabled = true;
                    ddl_Data_SeriesY.Enabled = true;
                    ddl_Data_SeriesY2.Enabled = true;
                    tb_Data_SeriesItemsX.Enabled = true;
                    tb_Data_SeriesItemsX2.Enabled = true;
                    tb_Data_SeriesItemsY.Enabled = true;
                    tb_Data_SeriesItemsY2.Enabled = true;
                    break;
                // Pie uses only Y: X, X2 and Y2 stay disabled in both the dropdowns and the item
                // boxes.
                case ChartSeriesType.Pie:
                    ddl_Data_SeriesX.Enabled = false;
                    ddl_Data_SeriesX2.Enabled = false;
                    ddl_Data_SeriesY.Enabled = true;
                    ddl_Data_SeriesY2.Enabled = false;
                    tb_Data_SeriesItemsX.Enabled = false;
                    tb_Data_SeriesItemsX2.Enabled = false;
                    tb_Data_SeriesItemsY.Enabled = true;
                    tb_Data_SeriesItemsY2.Enabled = false;
                    break;
                default:
                    break;
            }
        }

		#endregion

		#region Type events

        /// <summary>
        /// Runs on each activation of the Type tab. It syncs the orientation radios from the chart
        /// and rebuilds the preview tiles in a five-wide grid. The radio handlers are detached
        /// while the radios are set and attached again at the end.
        /// </summary>
        private void InitType()
        {
            // Detached first so that setting Checked below does not go through the handlers and
            // write the orientation back to the chart.
            RemoveEventTypeTabControls();

            // An orientation that is neither Horizontal nor Vertical leaves both radios unchecked.
            IsHorisontal.Checked = (ChartControlWorking.Chart.SeriesOrientation == ChartSeriesOrientation.Horizontal);
            IsVertical.Checked = (ChartControlWorking.Chart.SeriesOrientation == ChartSeriesOrientation.Vertical);
           
            Array chartTypeIdentifiers = Enum.GetValues(typeof(ChartSeriesType));

            // The previous collection is disposed because a new one replaces it on every
            // activation.
            if (typesPreview != null)
                typesPreview.Dispose();

            // The collection gets the chart and the DefaultType property descriptor, through which
            // the chosen preview can set the chart's default type.
            typesPreview = new ChartTypePreviewCollection(
                                ChartControlWorking.Chart,
                                TypeDescriptor.GetProperties(ChartControlWorking.Chart)["DefaultType"]);

            // One 130 by 98 preview for every ChartSeriesType value, in Enum.GetValues order.
            foreach (ChartSeriesType chartTypeIdentifier in chartTypeIdentifiers)
                typesPreview.Add(GetChartPreview(chartTypeIdentifier, 130, 98));

            int left = 0;
            int top = 0;
            // Old tiles are removed from the panel before the new collection's tiles are added.
            panelTypePreview.Controls.Clear();
            foreach (ChartTypePreview chartTypePreview in typesPreview.List)
            {
                // Rows are the tile height plus 6 apart; the first row's top edge is 6.
                int panelTop = (chartTypePreview.Height + 6) * top;

                
                chartTypePreview.Top = panelTop + 6;
				// left++ uses the column first and then advances it. With 130-wide, 98-high tiles,
				// tile 6 goes in row 1, column 1: Top = 104 + 6 = 110, Left = 142 + 12 = 154.
				int panelLeft = (chartTypePreview.Width + 12) * left ++;
                chartTypePreview.Left = panelLeft + 12;
                

                panelTypePreview.Controls.Add(chartTypePreview);

                // After the fifth tile of a row, left is 5, so the row counter advances and the
                // column returns to 0.
                if (left % 5 == 0)
                {
                    top++;
                    left = 0;
                }
            }

            // Set after all tiles are added, so the chart's current default type is the one shown
            // as selected.
            typesPreview.SelectedChartType = ChartControlWorking.Chart.DefaultType;

            // Attached again only now, so from here on only user clicks change the orientation.
            AddEventTypeTabControls();
        }

        /// <summary>
        /// Builds one preview tile whose image is the Wizard resource named after the enum value,
        /// such as the name Pie for ChartSeriesType.Pie.
        /// </summary>
        private static ChartTypePreview GetChartPreview(ChartSeriesType csType, int width, int height)
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Wizard));
            return new ChartTypePreview((Image)resources.GetObject(csType.ToString()), csType, width, height);
        }

        /// <summary>
        /// Adds a new series of the given type to the given chart. The main color is used both as
        /// the fill's main color and as the line color, and the second color goes only to the fill.
        /// </summary>
        public void CreateSeries(string seriesName, Color mainColor, Color secondColor, ChartSeriesType chartSeriesType, Chart chart)
        {
            ChartSeries chartSeries = new ChartSeries(seriesName, chartSeriesType);

            chartSeries.Appearance.FillStyle.MainColor = mainColor;
            chartSeries.Appearance.FillStyle.SecondColor = secondColor;
            chartSeries.Appearance.LineSeriesAppearance.Color = mainColor;

            chart.Series.Add(chartSeries);
        }

        /// <summary>
        /// Pairs with RemoveEventTypeTabControls. Removal works with new delegate instances because
        /// delegates compare equal when target and method match.
        /// </summary>
        private void AddEventTypeTabControls()
        {
            IsHorisontal.CheckedChanged += new EventHandler(IsHorisontal_CheckedChanged);
            IsVertical.CheckedChanged += new EventHandler(IsVertical_CheckedChanged);
        }

        private void RemoveEventTypeTabControls()
        {
            IsHorisontal.CheckedChanged -= new EventHandler(IsHorisontal_CheckedChanged);
            IsVertical.CheckedChanged -= new EventHandler(IsVertical_CheckedChanged);
        }

        /// <summary>
        /// Switching radios raises CheckedChanged on both buttons. The Checked test ensures only
        /// the newly checked one writes the orientation, so the one being unchecked cannot
        /// overwrite it.
        /// </summary>
        private void IsVertical_CheckedChanged(object sender, EventArgs e)
        {
            if (((RadioButton)sender).Checked == true)
            {
                ChartControlWorking.Chart.SeriesOrientation = ChartSeriesOrientation.Vertical;
            }
        }

        private void IsHorisontal_CheckedChanged(object sender, EventArgs e)
        {
            if (((RadioButton)sender).Checked == true)
            {
                ChartControlWorking.Chart.SeriesOrientation = ChartSeriesOrientation.Horizontal;
            }
        }

		#endregion

		#region Data events

        /// <summary>
        /// Ties the Data tab's controls to their handlers. Column dropdowns use DropDownClosed, so
        /// setting their selection from code does not write to the series. The series-type dropdown
        /// uses SelectedIndexChanged, so setting it from code does change the selected series'
        /// type.
        /// </summary>
        private void AddEventDataTabControls()
        {
            btn_Data_Edit.Click += new System.EventHandler(btn_Data_Edit_Click);
            ddl_Data_DataSource.DropDownClosed += new System.EventHandler(ddl_Data_DataSource_DropDownClosed);
            ddl_Data_AxisLabels.DropDownClosed += new System.EventHandler(ddl_Data_AxisLabels_DropDownClosed);
            ddl_Data_SeriesLabels.DropDownClosed += new System.EventHandler(ddl_Data_SeriesLabels_DropDownClosed);
            ddl_Data_SeriesX.DropDownClosed += new System.EventHandler(ddl_Data_SeriesX_DropDownClosed);
            ddl_Data_SeriesX2.DropDownClosed += new System.EventHandler(ddl_Data_SeriesX2_DropDownClosed);
            ddl_Data_SeriesY.DropDownClosed += new System.EventHandler(ddl_Data_SeriesY_DropDownClosed);
            ddl_Data_SeriesY2.DropDownClosed += new System.EventHandler(ddl_Data_SeriesY2_DropDownClosed);
            ddl_Data_GroupColumn.DropDownClosed += new System.EventHandler(ddl_Data_GroupColumn_DropDownClosed);
            ddl_Data_SeriesType.SelectedIndexChanged += new System.EventHandler(ddl_Data_SeriesType_SelectedIndexChanged);
            mlb_Data_Series.UpButton.Click += new EventHandler(Data_Series_UpButton_Click);
            mlb_Data_Series.DownButton.Click += new EventHandler(Data_Series_DownButton_Click);
            mlb_Data_Series.AddButton.Click += new EventHandler(Data_Series_AddButton_Click);
            mlb_Data_Series.RemoveButton.Click += new EventHandler(Data_Series_RemoveButton_Click);
            mlb_Data_Series.ListBox.SelectedIndexChanged += new EventHandler(Data_Series_ListBox_SelectedIndexChanged);
            mlb_Data_SeriesItems.UpButton.Click += new EventHandler(Data_SeriesItems_UpButton_Click);
            mlb_Data_SeriesItems.DownButton.Click += new EventHandler(Data_SeriesItems_DownButton_Click);
            mlb_Data_SeriesItems.AddButton.Click += new EventHandler(Data_SeriesItems_AddButton_Click);
            mlb_Data_SeriesItems.RemoveButton.Click += new EventHandler(Data_SeriesItems_RemoveButton_Click);
            mlb_Data_SeriesItems.ListBox.SelectedIndexChanged += new EventHandler(Data_SeriesItems_ListBox_SelectedIndexChanged);
            tb_Data_SeriesItemsName.Leave += new EventHandler(tb_Data_SeriesItemsName_Leave);
            tb_Data_SeriesItemsLabel.Leave += new EventHandler(tb_Data_SeriesItemsLabel_Leave);
            tb_Data_SeriesItemsX.Leave += new EventHandler(tb_Data_SeriesItemsX_Leave);
            tb_Data_SeriesItemsX2.Leave += new EventHandler(tb_Data_SeriesItemsX2_Leave);
            tb_Data_SeriesItemsY.Leave += new EventHandler(tb_Data_SeriesItemsY_Leave);
            tb_Data_SeriesItemsY2.Leave += new EventHandler(tb_Data_SeriesItemsY2_Leave);
            tb_Data_SeriesName.Leave += new EventHandler(tb_Data_SeriesName_Leave);
            // The link moves the user to another tab instead of editing data.
            linkLabel3.Click += new EventHandler(linkLabel3_Click);
        }

        private void linkLabel3_Click(object sender, EventArgs e)
        {
            // Selects the tab at index 4 of the tab control.
            tabControl.TabPages[4].Selected = true;
        }

        /// <summary>
        /// Turns the chosen item's text back into a ChartSeriesType, so the dropdown items must be
        /// the enum's names. With a Pie series selected, the result is a Pie type that enables only
        /// the Y controls.
        /// </summary>
        private void ddl_Data_SeriesType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A selected index of -1 means no series is selected and nothing is changed. Otherwise
            // the index is used directly in Chart.Series, so the list order must match the series
            // order.
            int position = mlb_Data_Series.ListBox.SelectedIndex;
            if (position >= 0)
            {
                ChartSeriesType type = (ChartSeriesType)Enum.Parse(typeof(ChartSeriesType), ddl_Data_SeriesType.SelectedItem.ToString());
                // Controls are switched on or off before the type is stored, so the tab already
                // matches the new type.
                ManageTabData(type);
                ChartControlWorking.Chart.Series[position].Type = type;
            }
        }

        /// <summary>
        /// Stores the chosen column name as the selected series' label column; the text of the
        /// selected item is the value stored.
        /// </summary>
        private void ddl_Data_SeriesLabels_DropDownClosed(object sender, EventArgs e)
        {
            int position = mlb_Data_Series.ListBox.SelectedIndex;            
            if (position >= 0)
            {
				
                ChartControlWorking.Chart.Series[position].DataLabelsColumn = ddl_Data_SeriesLabels.SelectedItem.ToString();
                
            }
        }

        /// <summary>
        /// Same pattern as the other column dropdowns: the selected item's text becomes the
        /// selected series' second Y column.
        /// </summary>
        private void ddl_Data_SeriesY2_DropDownClosed(object sender, EventArgs e)
        {
            int position = mlb_Data_Series.ListBox.SelectedIndex;
            if (position >= 0)
            {
                ChartControlWorking.Chart.Series[position].DataYColumn2 = ddl_Data_SeriesY2.SelectedItem.ToString();
                               
            }
        }

        /// <summary>
        /// Stores the chosen column as the selected series' Y column.
        /// </summary>
        private void ddl_Data_SeriesY_DropDownClosed(object sender, EventArgs e)
        {
            int position = mlb_Data_Series.ListBox.SelectedIndex;
            if (position >= 0)
            {
                ChartControlWorking.Chart.Series[position].DataYColumn = ddl_Data_SeriesY.SelectedItem.ToString();
                               
            }
        }

        /// <summary>
        /// Stores the chosen column as the selected series' second X column.
        /// </summary>
        private void ddl_Data_SeriesX2_DropDownClosed(object sender, EventArgs e)
        {
            int position = mlb_Data_Series.ListBox.SelectedIndex;
            if (position >= 0)
            {
                ChartControlWorking.Chart.Series[position].DataXColumn2 = ddl_Data_SeriesX2.SelectedItem.ToString();
                
            }
        }

        /// <summary>
        /// Stores the chosen column as the selected series' X column.
        /// </summary>
        private void ddl_Data_SeriesX_DropDownClosed(object sender, EventArgs e)
        {
            int position = mlb_Data_Series.ListBox.SelectedIndex;
            if (position >= 0)
            {
                ChartControlWorking.Chart.Series[position].DataXColumn = ddl_Data_SeriesX.SelectedItem.ToString();
                
            }
        }

        /// <summary>
        /// Commits the edited name when the box loses focus and updates that series' entry in the
        /// list to match.
        /// </summary>
        private void tb_Data_SeriesName_Leave(object sender, EventArgs e)
        {
            int position = mlb_Data_Series.ListBox.SelectedIndex;
            if (position >= 0)
            {
                ChartControlWorking.Chart.Series[position].Name = tb_Data_SeriesName.Text;
                // Replacing a list entry can raise SelectedIndexChanged. The handler is detached
                // so the series' fields are not reloaded partway through an edit.
                mlb_Data_Series.ListBox.SelectedIndexChanged -= new EventHandler(Data_Series_ListBox_SelectedIndexChanged);
                string text = tb_Data_SeriesName.Text;
                // An empty name stays empty on the series; only the list entry shows the
                // placeholder text, so the row remains visible.
                if (string.IsNullOrEmpty(tb_Data_SeriesName.Text))
                    text = "[No series name]";
                mlb_Data_Series.ListBox.Items[position] = text;
                mlb_Data_Series.ListBox.SelectedIndexChanged += new EventHandler(Data_Series_ListBox_SelectedIndexChanged);
                
            }
        }

        /// <summary>
        /// Commits the second Y value of the selected item in the selected series, but only when
        /// both a series and an item are selected.
        /// </summary>
        private void tb_Data_SeriesItemsY2_Leave(object sender, EventArgs e)
        {
            int positionSeries = mlb_Data_Series.ListBox.SelectedIndex;
            if (positionSeries >= 0)
            {
                int positionSeriesItem = mlb_Data_SeriesItems.ListBox.SelectedIndex;
                if (positionSeriesItem >= 0)
                {
                    // NumberValue is the parsed number from the box; it is written straight into
                    // the item.
                    ChartControlWorking.Chart.Series[positionSeries].Items[positionSeriesItem].YValue2 = tb_Data_SeriesItemsY2.NumberValue;

                    // Only when the item has no name is its list entry replaced with GetItemMark's
                    // text for the changed item. The selection handler is detached meanwhile so
                    // the replacement does not reload the item's fields.
                    if (string.IsNullOrEmpty(ChartControlWorking.Chart.Series[positionSeries].Items[positionSeriesItem].Name))
                    {
                        mlb_Data_SeriesItems.ListBox.SelectedIndexChanged -= new EventHandler(Data_SeriesItems_ListBox_SelectedIndexChanged);

                        mlb_Data_SeriesItems.ListBox.Items[positionSeriesItem] = GetItemMark(ChartControlWorking.Chart.Series[positionSeries].Items[positionSeriesItem]);

                        mlb_Data_SeriesItems.ListBox.SelectedIndexChanged += new EventHandler(Data_SeriesItems_ListBox_SelectedIndexChanged);
                    }

                }
            }
        }

        /// <summary>
        /// Commits the Y value of the selected item in the selected series, with the same selection
        /// checks and list refresh as the other value boxes.
        /// </summary>
        private void tb_Data_SeriesItemsY_Leave(object sender, EventArgs e)
        {
            int positionSeries = mlb_Data_Series.ListBox.SelectedIndex;
            if (positionSeries >= 0)
            {
                int positionSeriesItem = mlb_Data_SeriesItems.ListBox.SelectedIndex;
                if (positionSeriesItem >= 0)
                {
                    ChartControlWorking.Chart.Series[positionSeries].Items[positionSeriesItem].YValue = tb_Data_SeriesItemsY.NumberValue;

                    if (string.IsNullOrEmpty(ChartControlWorking.Chart.Series[positionSeries].Items[positionSeriesItem].Name))
                    {
                        mlb_Data_SeriesItems.ListBox.SelectedIndexChanged -= new EventHandler(Data_SeriesItems_ListBox_SelectedIndexChanged);

                        mlb_Data_SeriesItems.ListBox.Items[positionSeriesItem] = GetItemMark(ChartControlWorking.Chart.Series[positionSeries].Items[positionSeriesItem]);

                        mlb_Data_SeriesItems.ListBox.SelectedIndexChanged += new EventHandler(Data_SeriesItems_ListBox_SelectedIndexChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Commits the second X value of the selected item. An unnamed item's list entry is
        /// refreshed with the selection handler detached.
        /// </summary>
        private void tb_Data_SeriesItemsX2_Leave(object sender, EventArgs e)
        {
            int positionSeries = mlb_Data_Series.ListBox.SelectedIndex;
            if (positionSeries >= 0)
            {
                int positionSeriesItem = mlb_Data_SeriesItems.ListBox.SelectedIndex;
                if (positionSeriesItem >= 0)
                {
                    ChartControlWorking.Chart.Series[positionSeries].Items[positionSeriesItem].XValue2 = tb_Data_SeriesItemsX2.NumberValue;

                    if (string.IsNullOrEmpty(ChartControlWorking.Chart.Series[positionSeries].Items[positionSeriesItem].Name))
                    {
                        mlb_Data_SeriesItems.ListBox.SelectedIndexChanged -= new EventHandler(Data_SeriesItems_ListBox_SelectedIndexChanged);

                        mlb_Data_SeriesItems.ListBox.Items[positionSeriesItem] = GetItemMark(ChartControlWorking.Chart.Series[positionSeries].Items[positionSeriesItem]);

                        mlb_Data_SeriesItems.ListBox.SelectedIndexChanged += new EventHandler(Data_SeriesItems_ListBox_SelectedIndexChanged);
                    }

                }
            }
        }
		#endregion
    }
}
