/*
 * Fills the chart designer wizard's tab controls from the chart being edited and writes user edits
 * back to that chart. A data source selection arrives through DataSourceViewSelectCallback, which
 * builds a table helper, binds the data and fills the column drop-downs. The skin gallery clones
 * the working chart once per skin, styles each clone as a thumbnail and lays them out in rows of
 * five. Most tab setup methods detach that tab's handlers, load values from the chart and then
 * reattach them, so filling a control does not write back to the chart.
 */
#region Namespace Imports

using System;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

using System.Reflection;
using SelleZo.Rad.Web.UI.Common;
using System.Drawing;
using System.Drawing.Design;
using System.Data;

using SelleZo.Rad.Charting.Styles.Skins;
using SelleZo.Rad.Charting;
using SelleZo.Rad.Charting.Styles;
using SelleZo.Rad.Charting.Providers;
using SelleZo.Rad.Web.UI;

using DataColumn = System.Data.DataColumn;



using Image = System.Drawing.Image;
using Unit = SelleZo.Rad.Charting.Styles.Unit;

#endregion Namespace Imports

namespace SelleZo.Rad.Charting.Design.Wizard
{
    using Utils;

    #region Imports from System.Web

    using HttpUtility = System.Web.HttpUtility;

    #endregion Imports from System.Web

    #region Imports from System.Web.UI

    using IDataSource = System.Web.UI.IDataSource;
    using DesignerRegion = System.Web.UI.Design.DesignerRegion;

    #endregion Imports from System.Web.UI

    [ToolboxItem(false)]
    internal partial class Wizard : UserControl
    {
        #region Filling controls

        /// <summary>
        /// Rebuilds every column drop-down from the helper's DataTable, so dataTableDataHelper must
        /// already be set. Each list starts with "(None)" at index 0, which is selected. The X and
        /// Y lists get only numeric columns, while the group, axis-label and series-label lists get
        /// every column. For example, columns Name (text) and Sales (numeric) give the Y list
        /// "(None)", "Sales" and the group list "(None)", "Name", "Sales".
        /// </summary>
        private void InitDatabindOptionControls()
        {
            ddl_Data_SeriesY.Items.Clear();
            ddl_Data_SeriesX.Items.Clear();
            ddl_Data_SeriesY2.Items.Clear();
            ddl_Data_SeriesX2.Items.Clear();
            ddl_Data_SeriesLabels.Items.Clear();
            ddl_Data_GroupColumn.Items.Clear();
            ddl_Data_AxisLabels.Items.Clear();

            ddl_Data_SeriesY.Items.Add("(None)");
            ddl_Data_SeriesX.Items.Add("(None)");
            ddl_Data_SeriesY2.Items.Add("(None)");
            ddl_Data_SeriesX2.Items.Add("(None)");
            ddl_Data_SeriesLabels.Items.Add("(None)");
            ddl_Data_GroupColumn.Items.Add("(None)");
            ddl_Data_AxisLabels.Items.Add("(None)");

            ddl_Data_SeriesY.SelectedIndex = 0;
            ddl_Data_SeriesX.SelectedIndex = 0;
            ddl_Data_SeriesY2.SelectedIndex = 0;
            ddl_Data_SeriesX2.SelectedIndex = 0;
            ddl_Data_SeriesLabels.SelectedIndex = 0;
            ddl_Data_AxisLabels.SelectedIndex = 0;
            ddl_Data_GroupColumn.SelectedIndex = 0;

            // i counts columns in the same order as the foreach, so IsColumnNumeric is asked about
            // the column currently being added.
            int i = 0;
            foreach (DataColumn column in dataTableDataHelper.DataTable.Columns)
            {
                if (dataTableDataHelper.IsColumnNumeric(i++))
                {
                    ddl_Data_SeriesX.Items.Add(column.ColumnName);
                    ddl_Data_SeriesY.Items.Add(column.ColumnName);
                    ddl_Data_SeriesX2.Items.Add(column.ColumnName);
                    ddl_Data_SeriesY2.Items.Add(column.ColumnName);
                }
                ddl_Data_GroupColumn.Items.Add(column.ColumnName);
                ddl_Data_AxisLabels.Items.Add(column.ColumnName);
                ddl_Data_SeriesLabels.Items.Add(column.ColumnName);
            }

            // The group and axis-label selections are restored from the chart after the lists are
            // filled, because they can only match items that already exist.
            ddl_Data_GroupColumn.SelectedItem = ChartControlWorking.Chart.DataGroupColumn;
            ddl_Data_AxisLabels.SelectedItem = ChartControlWorking.Chart.PlotArea.XAxis.DataLabelsColumn;

            // InitSeries runs last, after all the column lists are filled.
            InitSeries();
        }

        /// <summary>
        /// Order matters: the helper is built first because InitDatabindOptionControls reads its
        /// DataTable. The chart is also bound to the same data before the drop-downs are refilled
        /// from it.
        /// </summary>
        public void DataSourceViewSelectCallback(object data)
        {
            // The helper is read with the DataManager's current DataMember, so the columns offered
            // match the member the chart binds to.
            dataTableDataHelper = (DataTableDataHelper)DataHelper.CreateDataHelper(data, ChartControlWorking.Chart.DataManager.DataMember, true);
            ChartControlWorking.Chart.DataManager.DataSource = data;
            ChartControlWorking.Chart.DataManager.DataBind();
            InitDatabindOptionControls();
        }

        #endregion Filling controls

        #region Data Event

        private void btn_Data_Edit_Click(object sender, System.EventArgs e)
        {
            DataSourceDesignerConfigure();
        }

        private void ddl_Data_DataSource_DropDownClosed(object sender, System.EventArgs e)
        {
            // DataSourceChanged runs before FillDataSourceIds, so the id list is refilled after
            // the data source change has been handled.
            DataSourceChanged(sender, e);
            FillDataSourceIds();
        }

        private void ddl_Data_AxisLabels_DropDownClosed(object sender, System.EventArgs e)
        {
            // Stores the chosen column name as is, so "(None)" is written as that literal text.
            ChartControlWorking.Chart.PlotArea.XAxis.DataLabelsColumn = ddl_Data_AxisLabels.SelectedItem.ToString();
        }

        private void ddl_Data_GroupColumn_DropDownClosed(object sender, System.EventArgs e)
        {
            // Changing the group column changes how rows split into series, so the id list is
            // refilled afterwards.
            ChartControlWorking.Chart.DataGroupColumn = ddl_Data_GroupColumn.SelectedItem.ToString();
            FillDataSourceIds();
        }

        #endregion Data Event

        #region Gellerys

        #region Filling controls

        /// <summary>
        /// Rebuilds the skin gallery on the skin tab. The chart's auto layout and auto text wrap
        /// flags are turned off while the previews are cloned from it, and the saved values are put
        /// back at the end.
        /// </summary>
        private void InitSkin()
        {
            bool checkAutoLayout = ChartControlWorking.Chart.AutoLayoutWrapper;
            bool checkAutoTextWrap = ChartControlWorking.Chart.AutoTextWrapWrapper;

            ChartControlWorking.Chart.AutoLayoutWrapper = false;
            ChartControlWorking.Chart.AutoTextWrapWrapper = false;

            List<string> skins = new ChartSkinsCollection().GetNames();

            // The previous preview collection is disposed before a new one replaces it, so a
            // repeated call does not keep the old previews alive.
            if (skinsPreview != null)
            {
                skinsPreview.Dispose();
            }
            // The collection gets the chart and its "Skin" property descriptor, along with the
            // skin that is currently selected.
            skinsPreview = new ChartSkinPreviewCollection(ChartControlWorking.Chart, TypeDescriptor.GetProperties(ChartControlWorking.Chart)["Skin"]);

            foreach (string skinName in skins)
            {
                // "Stacked100" is left out of the gallery. Every other skin name gets a 132 by 98
                // preview.
                if (!skinName.Equals("Stacked100"))
                    skinsPreview.Add(CreateChartPreview(skinName, 132, 98));
            }

            // x is the column and y is the row of the next thumbnail. After every fifth item, x
            // returns to 0 and y moves down a row.
            int x = 0, y = 0;
            int h, t;

            radTabPageTabSkin.Controls.Clear();

            foreach (ChartSkinPreview item in skinsPreview.List)
            {
                // Top is (Height + 6) * row + 6 and Left is (Width + 12) * column + 12. For an
                // item 132 wide and 98 high, the sixth item lands at Left 12, Top 110, and the
                // seventh at Left 156, Top 110.
                h = (item.Height + 6) * y;
                item.Top = h + 6;
                t = (item.Width + 12) * x++;
                item.Left = t + 12;

                radTabPageTabSkin.Controls.Add(item);

                if (x % 5 == 0)
                {
                    y++;
                    x = 0;
                }
            }

            // The current skin is selected only after every preview has been added to the
            // collection.
            skinsPreview.SelectedSkin = ChartControlWorking.Chart.Skin;

            ChartControlWorking.Chart.AutoLayoutWrapper = checkAutoLayout;
            ChartControlWorking.Chart.AutoTextWrapWrapper = checkAutoTextWrap;
        }

        /// <summary>
        /// Builds one gallery thumbnail from a clone of the working control, so the preview shows
        /// the user's own series in the given skin. The clone's size is fixed at 132 by 98, while
        /// width and height are passed only to ChartSkinPreview.
        /// </summary>
        private ChartSkinPreview CreateChartPreview(string skinName, int width, int height)
        {
            Chart chart = ((IChartComponent)ChartControlWorking.Clone()).Chart;
            bool skinNone = ChartSkin.IsEmpty(skinName);

            // A named skin is applied after the clone's existing skin is cleared. The empty skin
            // is assigned without clearing first.
            if (!skinNone)
            {
                chart.ClearSkin(chart);
            }
            chart.Skin = skinName;

            chart.Appearance.Dimensions.Width = 132f;
            chart.Appearance.Dimensions.Height = 98f;

            chart.Legend.Appearance.Visible = false;
            // Percentage margins keep the plot area inside the small thumbnail, leaving room for
            // the title and axis text.
            chart.PlotArea.Appearance.Dimensions.Margins = new ChartMargins(Unit.Percentage(22), Unit.Percentage(5), Unit.Percentage(14), Unit.Percentage(17));


            // A chart with no series gets two sample series, "Series 0" and "Series 1", each with
            // four values from GetInt(20, 80), so the thumbnail is not blank.
            if (chart.Series.Count == 0)
            {
                SelleZoRadRandom random = new SelleZoRadRandom();
                for (int i = 0; i < 2; i++)
                {
                    ChartSeries tempSeries = new ChartSeries();
                    tempSeries.Name = "Series " + i.ToString();
                    for (int ii = 0; ii < 4; ii++)
                    {
                        tempSeries.AddItem(random.GetInt(20, 80));
                    }
                    chart.Series.Add(tempSeries);
                }
            }

            // The empty skin is titled "No skin". Any other skin is titled with its own name.
            chart.ChartTitle.TextBlock.Text = (skinNone) ? "No skin" : skinName;
            chart.ChartTitle.TextBlock.Appearance.TextProperties.Font = new Font("Arial", 8);
            chart.ChartTitle.Appearance.Position.AlignedPosition = AlignedPositions.Top;
            chart.ChartTitle.Appearance.Dimensions.Paddings = new ChartPaddings(0, 0, 0, 0);
            chart.ChartTitle.Appearance.Dimensions.Margins = new ChartMargins(2, 0, 0, 0);

            // Small fonts, one-unit ticks and zero text margins fit the axis labels into the
            // thumbnail.
            chart.PlotArea.XAxis.Appearance.TextAppearance.TextProperties.Font = new Font("Verdana", 6);
            chart.PlotArea.XAxis.Appearance.MajorTick.Length = 1;
            chart.PlotArea.XAxis.Appearance.TextAppearance.Dimensions.Margins = new ChartMargins(0, 0, 0, 0);
            chart.PlotArea.XAxis.Appearance.TextAppearance.Dimensions.Paddings = new ChartPaddings(0, 0, 0, 0);

            chart.PlotArea.YAxis.Appearance.TextAppearance.TextProperties.Font = new Font("Verdana", 6);
            chart.PlotArea.YAxis.Appearance.MajorTick.Length = 1;
            chart.PlotArea.YAxis.Appearance.MinorTick.Visible = false;
            chart.PlotArea.YAxis.Appearance.MinorGridLines.Visible = false;
            chart.PlotArea.YAxis.Appearance.LabelAppearance.Dimensions.Paddings = new ChartPaddings(3, 0, 0, 8);


            // Series labels are hidden on every series of the clone, sample or real, so values do
            // not crowd the preview.
            foreach (ChartSeries series in chart.Series)
            {
                series.Appearance.LabelAppearance.Visible = false;
            }

            return new ChartSkinPreview(chart, width, height, skinName);
        }

        #endregion Filling controls

        #endregion Gellerys

        //-------------------------------------------------------------------------------------------------------------------

        #region Labels Legends Title Event
        private void AddEventLabelsLegendsTitleTabControls()
        {
            // Every handler attached here has a matching detach in
            // RemoveEventLabelsLegendsTitleTabControls. Keep the two lists in step when adding a
            // control.
            ddl_LLT_Series.DropDownClosed += new System.EventHandler(ddl_LLT_Series_DropDownClosed);
            cb_LLT_SeriesLabels_Visible.CheckedChanged += new System.EventHandler(cb_LLT_SeriesLabels_Visible_CheckedChanged);
            tb_LLT_SeriesLabels_Rotation.Leave += new System.EventHandler(tb_LLT_SeriesLabels_Rotation_Leave);
            tb_LLT_SeriesLabels_Distance.Leave += new System.EventHandler(tb_LLT_SeriesLabels_Distance_Leave);
            ddl_LLT_SeriesLabels_Align.DropDownClosed += new System.EventHandler(ddl_LLT_SeriesLabels_Align_DropDownClosed);
            linkLabel1.Click += new System.EventHandler(linkLabel1_Click);

            cb_LLT_Legend_Visible.CheckedChanged += new System.EventHandler(cb_LLT_Legend_Visible_CheckedChanged);
            ddl_LLT_Legend_Marker.DropDownClosed += new System.EventHandler(ddl_LLT_Legend_Marker_DropDownClosed);
            ddl_LLT_Legend_Aligment.DropDownClosed += new System.EventHandler(ddl_LLT_Legend_Aligment_DropDownClosed);

            cb_LLT_Title_Visible.CheckedChanged += new System.EventHandler(cb_LLT_Title_Visible_CheckedChanged);
            ddl_LLT_Title_Aligment.DropDownClosed += new System.EventHandler(ddl_LLT_Title_Aligment_DropDownClosed);
            tb_LLT_Title_Text.Leave += new System.EventHandler(tb_LLT_Title_Text_Leave);
        }

        private void linkLabel1_Click(object sender, EventArgs e)
        {
            // Jumps to the tab page at index 1. link_Axis_BindLabels_Click does the same.
            tabControl.TabPages[1].Selected = true;
        }

        private void RemoveEventLabelsLegendsTitleTabControls()
        {
            // Removing with a new delegate works because delegates with the same target and method
            // compare equal.
            ddl_LLT_Series.DropDownClosed -= new System.EventHandler(ddl_LLT_Series_DropDownClosed);
            cb_LLT_SeriesLabels_Visible.CheckedChanged -= new System.EventHandler(cb_LLT_SeriesLabels_Visible_CheckedChanged);
            tb_LLT_SeriesLabels_Rotation.Leave -= new System.EventHandler(tb_LLT_SeriesLabels_Rotation_Leave);
            tb_LLT_SeriesLabels_Distance.Leave -= new System.EventHandler(tb_LLT_SeriesLabels_Distance_Leave);
            ddl_LLT_SeriesLabels_Align.DropDownClosed -= new System.EventHandler(ddl_LLT_SeriesLabels_Align_DropDownClosed);
            linkLabel1.Click -= new System.EventHandler(linkLabel1_Click);

            cb_LLT_Legend_Visible.CheckedChanged -= new System.EventHandler(cb_LLT_Legend_Visible_CheckedChanged);
            ddl_LLT_Legend_Marker.DropDownClosed -= new System.EventHandler(ddl_LLT_Legend_Marker_DropDownClosed);
            ddl_LLT_Legend_Aligment.DropDownClosed -= new System.EventHandler(ddl_LLT_Legend_Aligment_DropDownClosed);

            cb_LLT_Title_Visible.CheckedChanged -= new System.EventHandler(cb_LLT_Title_Visible_CheckedChanged);
            ddl_LLT_Title_Aligment.DropDownClosed -= new System.EventHandler(ddl_LLT_Title_Aligment_DropDownClosed);
            tb_LLT_Title_Text.Leave -= new System.EventHandler(tb_LLT_Title_Text_Leave);
        }
        #endregion Labels Legends Title Event

        #region Filling Controlls
        /// <summary>
        /// Loads the labels, legend and title tab with its handlers detached, so setting Checked,
        /// SelectedItem and Text does not write back to the chart. The handlers are reattached at
        /// the end.
        /// </summary>
        private void InitLabelsLegendsTitle()
        {
            RemoveEventLabelsLegendsTitleTabControls();

            ddl_LLT_Series.Items.Clear();

            // With no series, the series list stays empty and no series label properties are
            // loaded. Otherwise the first series is selected and its label settings are shown.
            if (ChartControlWorking.Chart.Series.Count > 0)
            {
                foreach (ChartSeries item in ChartControlWorking.Chart.Series)
                {
                    ddl_LLT_Series.Items.Add(item.Name);
                }

                ddl_LLT_Series.SelectedItem = ChartControlWorking.Chart.Series[0].Name;

                DefineSeriesLabelsProperties(0);
            }


            cb_LLT_Legend_Visible.Checked = ChartControlWorking.Chart.Legend.Appearance.Visible;

            foreach (string item in DefaultFigures.FiguresList)
            {
                ddl_LLT_Legend_Marker.Items.Add(item);
            }

            // The legend marker is selected by the figure name stored on the chart, from the items
            // just added from DefaultFigures.FiguresList.
            ddl_LLT_Legend_Marker.SelectedItem = ChartControlWorking.Chart.Legend.Appearance.ItemMarkerAppearance.Figure;

            FillFromEnum(ddl_LLT_Legend_Aligment, typeof(AlignedPositions));
            // Alignment lists are selected by the enum value's name, as returned by ToString.
            ddl_LLT_Legend_Aligment.SelectedItem = ChartControlWorking.Chart.Legend.Appearance.Position.AlignedPosition.ToString();

            cb_LLT_Title_Visible.Checked = ChartControlWorking.Chart.ChartTitle.Appearance.Visible;

            FillFromEnum(ddl_LLT_Title_Aligment, typeof(AlignedPositions));
            ddl_LLT_Title_Aligment.SelectedItem = ChartControlWorking.Chart.ChartTitle.Appearance.Position.AlignedPosition.ToString();


            tb_LLT_Title_Text.Text = ChartControlWorking.Chart.ChartTitle.TextBlock.Text;

            AddEventLabelsLegendsTitleTabControls();
        }

        #endregion

        //-------------------------------------------------------------------------------------------------------------------

        #region Values data table Event
        private void RemoveEventVDT()
        {
            // This removes the four change handlers that InitValuesDataTable needs quiet while it
            // sets the controls.
            cb_VDT_Auto.CheckedChanged -= new System.EventHandler(cb_VDT_Auto_CheckedChanged);
            cb_VDT_Visible.CheckedChanged -= new System.EventHandler(cb_VDT_Visible_CheckedChanged);
            ddl_VDT_Align.SelectedIndexChanged -= new System.EventHandler(ddl_VDT_Align_SelectedIndexChanged);
            ddl_VDT_DrawType.SelectedIndexChanged -= new System.EventHandler(ddl_VDT_DrawType_SelectedIndexChanged);
        }

        private void AddEventVDT()
        {
            cb_VDT_Auto.CheckedChanged += new System.EventHandler(cb_VDT_Auto_CheckedChanged);
            cb_VDT_Visible.CheckedChanged += new System.EventHandler(cb_VDT_Visible_CheckedChanged);
            ddl_VDT_Align.SelectedIndexChanged += new System.EventHandler(ddl_VDT_Align_SelectedIndexChanged);
            ddl_VDT_DrawType.SelectedIndexChanged += new System.EventHandler(ddl_VDT_DrawType_SelectedIndexChanged);

            tb_VDT_X.Leave += new System.EventHandler(tb_VDT_X_Leave);
            tb_VDT_Y.Leave += new System.EventHandler(tb_VDT_Y_Leave);
        }

        private void tb_VDT_Y_Leave(object sender, EventArgs e)
        {
            // The text is parsed with a check, so an empty or non-numeric entry is ignored when the
            // box loses focus.
            float y;
            // On a successful parse, the value is written straight to the data table's Y position.
            if (float.TryParse(tb_VDT_Y.Text, out y))
                ChartControlWorking.Chart.PlotArea.DataTable.Appearance.Position.Y = y;
        }

        private void tb_VDT_X_Leave(object sender, EventArgs e)
        {
            float x;
            if (float.TryParse(tb_VDT_X.Text, out x))
                ChartControlWorking.Chart.PlotArea.DataTable.Appearance.Position.X = x;
        }
        #endregion Values data table Event  
        
        #region Filling Controlls
        /// <summary>
        /// Loads the values data table tab with its handlers detached, then reattaches them through
        /// AddEventVDT. Each list is cleared before FillFromEnum, so repeated calls do not
        /// duplicate entries.
        /// </summary>
        private void InitValuesDataTable()
        {
            RemoveEventVDT();
            cb_VDT_Visible.Checked = ChartControlWorking.Chart.PlotArea.DataTable.Visible;

            ddl_VDT_DrawType.Items.Clear();
            FillFromEnum(ddl_VDT_DrawType, typeof(TableRenderType));
            ddl_VDT_DrawType.SelectedItem = ChartControlWorking.Chart.PlotArea.DataTable.Appearance.RenderType.ToString();

            cb_VDT_Auto.Checked = ChartControlWorking.Chart.PlotArea.DataTable.Appearance.Position.Auto;

            ddl_VDT_Align.Items.Clear();
            FillFromEnum(ddl_VDT_Align, typeof(AlignedPositions));
            ddl_VDT_Align.SelectedItem = ChartControlWorking.Chart.PlotArea.DataTable.Appearance.Position.AlignedPosition.ToString();

            // The X and Y positions are shown with float.ToString, and the Leave handlers read
            // them back with float.TryParse.
            tb_VDT_X.Text = ChartControlWorking.Chart.PlotArea.DataTable.Appearance.Position.X.ToString();
            tb_VDT_Y.Text = ChartControlWorking.Chart.PlotArea.DataTable.Appearance.Position.Y.ToString();

            AddEventVDT();
        }

        private void ddl_VDT_DrawType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected text is turned back into the enum by name with Enum.Parse, which throws
            // if the text is not a TableRenderType member name.
            ChartControlWorking.Chart.PlotArea.DataTable.Appearance.RenderType = (TableRenderType)Enum.Parse(typeof(TableRenderType), ddl_VDT_DrawType.SelectedItem.ToString());
        }

        private void ddl_VDT_Align_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected text is turned back into AlignedPositions in the same way, so the list
            // must hold enum names.
            ChartControlWorking.Chart.PlotArea.DataTable.Appearance.Position.AlignedPosition = (AlignedPositions)Enum.Parse(typeof(AlignedPositions), ddl_VDT_Align.SelectedItem.ToString());
        }

        private void cb_VDT_Visible_CheckedChanged(object sender, EventArgs e)
        {
            ChartControlWorking.Chart.PlotArea.DataTable.Visible = cb_VDT_Visible.Checked;
        }

        private void cb_VDT_Auto_CheckedChanged(object sender, EventArgs e)
        {
            ChartControlWorking.Chart.PlotArea.DataTable.Appearance.Position.Auto = cb_VDT_Auto.Checked;
        }
        #endregion

        //-------------------------------------------------------------------------------------------------------------------

        #region Axis and Table Tab Event
        private void AddEventAxisTabControls()
        {
            // Every handler here has a matching detach in RemoveEventAxisTabControls, in the same
            // order.
            ddl_Axis_Alignment.DropDownClosed += new System.EventHandler(ddl_Axis_Alignment_DropDownClosed); 
            ddl_Axis_CopyFrom.DropDownClosed += new System.EventHandler(ddl_Axis_CopyFrom_DropDownClosed); 
            ddl_Axis_SelectAxis.DropDownClosed += new System.EventHandler(ddl_Axis_SelectAxis_DropDownClosed); 
            ddl_Axis_ValueFormat.DropDownClosed += new System.EventHandler(ddl_Axis_ValueFormat_DropDownClosed); 
            ddl_Axis_VisibleValues.DropDownClosed += new System.EventHandler(ddl_Axis_VisibleValues_DropDownClosed); 
            tb_Axis_MaxValue.Leave += new System.EventHandler(tb_Axis_MaxValue_Leave); 
            tb_Axis_MinValue.Leave += new System.EventHandler(tb_Axis_MinValue_Leave); 
            tb_Axis_Rotation.Leave += new System.EventHandler(tb_Axis_Rotation_Leave); 
            tb_Axis_Step.Leave += new System.EventHandler(tb_Axis_Step_Leave); 
            tb_Axis_Title.Leave += new System.EventHandler(tb_Axis_Title_Leave); 
            cb_Axis_AutoScale.CheckedChanged += new System.EventHandler(cb_Axis_AutoScale_CheckedChanged); 
            cb_Axis_ShowLabels.CheckedChanged += new System.EventHandler(cb_Axis_ShowLabels_CheckedChanged); 
            cb_Axis_ShowMarks.CheckedChanged += new System.EventHandler(cb_Axis_ShowMarks_CheckedChanged); 
            cb_Axis_Visible.CheckedChanged += new System.EventHandler(cb_Axis_Visible_CheckedChanged); 
            // The manual-label list handlers attached here are detached in
            // RemoveEventAxisTabControls along with the others.
            mlb_Axis_ManualLabels.ListBox.SelectedIndexChanged += new System.EventHandler(mlb_Axis_ManualLabels_ListBox_SelectedIndexChanged); 
            mlb_Axis_ManualLabels.AddButton.Click += new System.EventHandler(mlb_Axis_ManualLabels_AddButton_Click);
            mlb_Axis_ManualLabels.RemoveButton.Click += new System.EventHandler(mlb_Axis_ManualLabels_RemoveButton_Click);
            mlb_Axis_ManualLabels.UpButton.Click += new System.EventHandler(mlb_Axis_ManualLabels_UpButton_Click);
            mlb_Axis_ManualLabels.DownButton.Click += new System.EventHandler(mlb_Axis_ManualLabels_DownButton_Click);
            mlb_Axis_ManualLabels.Leave += new System.EventHandler(mlb_Axis_ManualLabels_Leave);

            link_Axis_BindLabels.Click += new System.EventHandler(link_Axis_BindLabels_Click);
        }

        private void link_Axis_BindLabels_Click(object sender, EventArgs e)
        {
            // Jumps to the tab page at index 1, the same page linkLabel1_Click selects.
            tabControl.TabPages[1].Selected = true;
        }

        private void cb_Axis_ShowMarks_CheckedChanged(object sender, EventArgs e)
        {
            // The checkbox applies to whichever axis is chosen in ddl_Axis_SelectAxis. The X axis
            // sets only major ticks, while both Y axes set major and minor ticks. Any other
            // selected text changes nothing.
            switch (ddl_Axis_SelectAxis.SelectedItem.ToString())
            {
                case "X Axis":
                    ChartControlWorking.Chart.PlotArea.XAxis.Appearance.MajorTick.Visible = cb_Axis_ShowMarks.Checked;
                    break;
                case "Y Axis":
                    ChartControlWorking.Chart.PlotArea.YAxis.Appearance.MajorTick.Visible = cb_Axis_ShowMarks.Checked;
                    ChartControlWorking.Chart.PlotArea.YAxis.Appearance.MinorTick.Visible = cb_Axis_ShowMarks.Checked;
                    break;
                case "Y Axis 2":
                    ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.MajorTick.Visible = cb_Axis_ShowMarks.Checked;
                    ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.MinorTick.Visible = cb_Axis_ShowMarks.Checked;
                    break;
                default:
                    break;
            }
        }


        private void RemoveEventAxisTabControls()
        {
            ddl_Axis_Alignment.DropDownClosed -= new System.EventHandler(ddl_Axis_Alignment_DropDownClosed);
            ddl_Axis_CopyFrom.DropDownClosed -= new System.EventHandler(ddl_Axis_CopyFrom_DropDownClosed);
            ddl_Axis_SelectAxis.DropDownClosed -= new System.EventHandler(ddl_Axis_SelectAxis_DropDownClosed);
            ddl_Axis_ValueFormat.DropDownClosed -= new System.EventHandler(ddl_Axis_ValueFormat_DropDownClosed);
            ddl_Axis_VisibleValues.DropDownClosed -= new System.EventHandler(ddl_Axis_VisibleValues_DropDownClosed);
            tb_Axis_MaxValue.Leave -= new System.EventHandler(tb_Axis_MaxValue_Leave);
            tb_Axis_MinValue.Leave -= new System.EventHandler(tb_Axis_MinValue_Leave);
            tb_Axis_Rotation.Leave -= new System.EventHandler(tb_Axis_Rotation_Leave);
            tb_Axis_Step.Leave -= new System.EventHandler(tb_Axis_Step_Leave);
            tb_Axis_Title.Leave -= new System.EventHandler(tb_Axis_Title_Leave);
            cb_Axis_AutoScale.CheckedChanged -= new System.EventHandler(cb_Axis_AutoScale_CheckedChanged);
            cb_Axis_ShowLabels.CheckedChanged -= new System.EventHandler(cb_Axis_ShowLabels_CheckedChanged);
            cb_Axis_ShowMarks.CheckedChanged -= new System.EventHandler(cb_Axis_ShowMarks_CheckedChanged);
            cb_Axis_Visible.CheckedChanged -= new System.EventHandler(cb_Axis_Visible_CheckedChanged);
            mlb_Axis_ManualLabels.ListBox.SelectedIndexChanged -= new System.EventHandler(mlb_Axis_ManualLabels_ListBox_SelectedIndexChanged);
            mlb_Axis_ManualLabels.AddButton.Click -= new System.EventHandler(mlb_Axis_ManualLabels_AddButton_Click);
            mlb_Axis_ManualLabels.RemoveButton.Click -= new System.EventHandler(mlb_Axis_ManualLabels_RemoveButton_Click);
            mlb_Axis_ManualLabels.UpButton.Click -= new System.EventHandler(mlb_Axis_ManualLabels_UpButton_Click);
            mlb_Axis_ManualLabels.DownButton.Click -= new System.EventHandler(mlb_Axis_ManualLabels_DownButton_Click);
            mlb_Axis_ManualLabels.Leave -= new System.EventHandler(mlb_Axis_ManualLabels_Leave);

            link_Axis_BindLabels.Click -= new System.EventHandler(link_Axis_BindLabels_Click);
        }

        #endregion Axis and Table Tab Event

        #region Filling Controlls
        /// <summary>
        /// Loads the axis tab with X axis values. Each list is cleared before it is refilled, so
        /// the method can run again without duplicate entries.
        /// </summary>
        private void InitAxisX()
        {
            ddl_Axis_Alignment.Items.Clear();
            FillFromEnum(ddl_Axis_Alignment, typeof(AlignedPositions));
            ddl_Axis_Alignment.SelectedItem = ChartControlWorking.Chart.PlotArea.XAxis.AxisLabel.Appearance.Position.AlignedPosition.ToString();


            ddl_Axis_CopyFrom.Items.Clear();

            // Only the two Y axes are offered as copy sources. Index 1 selects "Y Axis 2".
            ddl_Axis_CopyFrom.Items.Add("Y Axis");
            ddl_Axis_CopyFrom.Items.Add("Y Axis 2");

            ddl_Axis_CopyFrom.SelectedIndex = 1;


            ddl_Axis_ValueFormat.Items.Clear();
            FillFromEnum(ddl_Axis_ValueFormat, typeof(ChartValueFormat));
            ddl_Axis_ValueFormat.SelectedItem = ChartControlWorking.Chart.PlotArea.XAxis.Appearance.ValueFormat.ToString();

            ddl_Axis_VisibleValues.Items.Clear();
            FillFromEnum(ddl_Axis_VisibleValues, typeof(ChartAxisVisibleValues));
            ddl_Axis_VisibleValues.SelectedItem = ChartControlWorking.Chart.PlotArea.XAxis.VisibleValues.ToString();

            cb_Axis_AutoScale.Checked = ChartControlWorking.Chart.PlotArea.XAxis.AutoScale;
            // Manual labels can be edited only when auto scale is off.
            mlb_Axis_ManualLabels.Enabled = !cb_Axis_AutoScale.Checked;
            cb_Axis_ShowLabels.Checked = ChartControlWorking.Chart.PlotArea.XAxis.Appearance.LabelAppearance.Visible;
            cb_Axis_ShowMarks.Checked = ChartControlWorking.Chart.PlotArea.XAxis.Appearance.MajorTick.Visible || ChartControlWorking.Chart.PlotArea.XAxis.Appearance.MajorTick.Visible;

            // Auto and True both show the axis as visible. Only False clears the checkbox.
            switch (ChartControlWorking.Chart.PlotArea.XAxis.Visible)
            {
                case ChartAxisVisibility.Auto:
                case ChartAxisVisibility.True:
                    cb_Axis_Visible.Checked = true;
                    break;
                case ChartAxisVisibility.False:
                    cb_Axis_Visible.Checked = false;
                    break;
            }

            // Min, max, rotation and step are shown as text with ToString.
            tb_Axis_MaxValue.Text = ChartControlWorking.Chart.PlotArea.XAxis.MaxValue.ToString();
            tb_Axis_MinValue.Text = ChartControlWorking.Chart.PlotArea.XAxis.MinValue.ToString();
            tb_Axis_Rotation.Text = ChartControlWorking.Chart.PlotArea.XAxis.Appearance.LabelAppearance.RotationAngle.ToString();
            tb_Axis_Step.Text = ChartControlWorking.Chart.PlotArea.XAxis.Step.ToString();
            tb_Axis_Title.Text = ChartControlWorking.Chart.PlotArea.XAxis.AxisLabel.TextBlock.Text;
            tb_Axis_ManualLabel.Text = string.Empty;
            link_Axis_BindLabels.Enabled = true;

            // The manual label list is cleared before FillManualLabels adds the X axis items, so
            // labels from an earlier call are not kept.
            mlb_Axis_ManualLabels.ListBox.Items.Clear();
            FillManualLabels(ChartControlWorking.Chart.PlotArea.XAxis.Items);
        }

        #endregion
    }
}
