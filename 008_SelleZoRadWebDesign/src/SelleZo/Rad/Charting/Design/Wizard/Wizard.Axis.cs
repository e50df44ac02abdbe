/*
 * Builds the axis page of a chart design wizard, which edits one of three axes of
 * ChartControlWorking.Chart.PlotArea at a time (XAxis, YAxis or YAxis2) through a single shared
 * set of controls. InitAxis sets up the page, loads the X axis and fills the axis selector.
 * Changing the selector reloads every shared control from the chosen axis through InitAxisX,
 * InitAxisY or InitAxisY2. The edit handlers all switch on the selector's text to decide which
 * axis receives the value. Text boxes write on Leave, drop-downs on DropDownClosed and check boxes
 * on CheckedChanged, so a value reaches the chart only when its control raises that event.
 */
#region - Using Directives.
using System;
using System.Windows.Forms;

using SelleZo.Rad.Charting;
using SelleZo.Rad.Charting.Styles;
using SelleZo.Rad.Charting.Charts;
using SelleZo.Rad.Charting.RadControls;
using SelleZo.Rad.Charting.Converters;
using SelleZo.Rad.Charting.Primitives;
#endregion - Using Directives.

namespace SelleZo.Rad.Charting.Design.Wizard
{
    internal partial class Wizard : UserControl
    {
        #region - Private Methods.

        /// <summary>
        /// Loads the shared axis controls from PlotArea.YAxis. The selector already reads "Y Axis"
        /// when this runs from the selector handler. So if a CheckedChanged handler fires while the
        /// boxes are set here, it writes the value just read back to the same axis.
        /// </summary>
        private void InitAxisY()
        {
            // Fill In Combo Box Values
            ddl_Axis_Alignment.Items.Clear();
            // The items are cleared first so the alignment names are not added a second time each
            // time an axis is loaded.
            FillFromEnum(ddl_Axis_Alignment, typeof(AlignedPositions));
            // The label appearance is cast to LayoutStyle to reach Position.AlignedPosition. The
            // enum value is turned into its name so that it matches the text entries listed by
            // FillFromEnum.
            ddl_Axis_Alignment.SelectedItem = ((LayoutStyle)ChartControlWorking.Chart.PlotArea.YAxis.AxisLabel.Appearance).Position.AlignedPosition.ToString();

            // The copy-source list offers only the two axes other than the one being edited. Index
            // 0 here is "X Axis".
            ddl_Axis_CopyFrom.Items.Clear();
            ddl_Axis_CopyFrom.Items.Add("X Axis");
            ddl_Axis_CopyFrom.Items.Add("Y Axis 2");
            ddl_Axis_CopyFrom.SelectedIndex = 0;
            
            ddl_Axis_ValueFormat.Items.Clear();
            FillFromEnum(ddl_Axis_ValueFormat, typeof(ChartValueFormat));
            ddl_Axis_ValueFormat.SelectedItem = ChartControlWorking.Chart.PlotArea.YAxis.Appearance.ValueFormat.ToString();
            
            ddl_Axis_VisibleValues.Items.Clear();
            FillFromEnum(ddl_Axis_VisibleValues, typeof(ChartAxisVisibleValues));
            ddl_Axis_VisibleValues.SelectedItem = ChartControlWorking.Chart.PlotArea.YAxis.VisibleValues.ToString();

            cb_Axis_AutoScale.Checked = ChartControlWorking.Chart.PlotArea.YAxis.AutoScale;
            // Manual labels can be edited only while auto scale is off. A true AutoScale disables
            // the list, and false enables it.
            mlb_Axis_ManualLabels.Enabled = !cb_Axis_AutoScale.Checked;
            cb_Axis_ShowLabels.Checked = ChartControlWorking.Chart.PlotArea.YAxis.Appearance.LabelAppearance.Visible;
            // The tick box reads true if either the Y axis or the X axis shows major ticks. With Y
            // ticks hidden and X ticks shown, it is still checked.
            cb_Axis_ShowMarks.Checked = ChartControlWorking.Chart.PlotArea.YAxis.Appearance.MajorTick.Visible || ChartControlWorking.Chart.PlotArea.XAxis.Appearance.MajorTick.Visible;

            // Both Auto and Visible show as checked, and only Hidden clears the box. Any other
            // value leaves the box as it was for the previously loaded axis.
            switch (ChartControlWorking.Chart.PlotArea.YAxis.Visible)
            {
                case ChartAxisVisibility.Auto:
                case ChartAxisVisibility.Visible:
                    cb_Axis_Visible.Checked = true;
                    break;
                case ChartAxisVisibility.Hidden:
                    cb_Axis_Visible.Checked = false;
                    break;
            }

            // Numbers are shown with their default ToString format. The Leave handlers below read
            // them back through each box's NumberValue.
            tb_Axis_MaxValue.Text = ChartControlWorking.Chart.PlotArea.YAxis.MaxValue.ToString();
            tb_Axis_MinValue.Text = ChartControlWorking.Chart.PlotArea.YAxis.MinValue.ToString();
            tb_Axis_Rotation.Text = ChartControlWorking.Chart.PlotArea.YAxis.Appearance.LabelAppearance.RotationAngle.ToString();
            tb_Axis_Step.Text = ChartControlWorking.Chart.PlotArea.YAxis.Step.ToString();
            tb_Axis_Title.Text = ChartControlWorking.Chart.PlotArea.YAxis.AxisLabel.TextBlock.Text;

            // The pending manual-label entry is cleared, and the bind link is enabled again for
            // the newly loaded axis.
            tb_Axis_ManualLabel.Text = string.Empty;
            link_Axis_BindLabels.Enabled = true;

            // The list is emptied before FillManualLabels so labels of the axis shown before do
            // not stay alongside this axis's items.
            mlb_Axis_ManualLabels.ListBox.Items.Clear();
            this.FillManualLabels(ChartControlWorking.Chart.PlotArea.YAxis.Items);
        }

        /// <summary>
        /// Mirrors InitAxisY but reads PlotArea.YAxis2 throughout, so a change to one should be
        /// made to the other as well.
        /// </summary>
        private void InitAxisY2()
        {
            // Fill In Combo Box Values
            ddl_Axis_Alignment.Items.Clear();
            FillFromEnum(ddl_Axis_Alignment, typeof(AlignedPositions));
            ddl_Axis_Alignment.SelectedItem = ((LayoutStyle)ChartControlWorking.Chart.PlotArea.YAxis2.AxisLabel.Appearance).Position.AlignedPosition.ToString();

            // The copy sources for the secondary Y axis are the X and primary Y axes. Index 1
            // preselects "Y Axis".
            ddl_Axis_CopyFrom.Items.Clear();
            ddl_Axis_CopyFrom.Items.Add("X Axis");
            ddl_Axis_CopyFrom.Items.Add("Y Axis");
            ddl_Axis_CopyFrom.SelectedIndex = 1;

            ddl_Axis_ValueFormat.Items.Clear();
            FillFromEnum(ddl_Axis_ValueFormat, typeof(ChartValueFormat));
            ddl_Axis_ValueFormat.SelectedItem = ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.ValueFormat.ToString();
            
            ddl_Axis_VisibleValues.Items.Clear();
            FillFromEnum(ddl_Axis_VisibleValues, typeof(ChartAxisVisibleValues));
            ddl_Axis_VisibleValues.SelectedItem = ChartControlWorking.Chart.PlotArea.YAxis2.VisibleValues.ToString();

            cb_Axis_AutoScale.Checked = ChartControlWorking.Chart.PlotArea.YAxis2.AutoScale;
            mlb_Axis_ManualLabels.Enabled = !cb_Axis_AutoScale.Checked;
            cb_Axis_ShowLabels.Checked = ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.LabelAppearance.Visible;
            // As on the primary Y axis, the X axis's major ticks also count here. The box is
            // checked if either axis shows them.
            cb_Axis_ShowMarks.Checked = ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.MajorTick.Visible || ChartControlWorking.Chart.PlotArea.XAxis.Appearance.MajorTick.Visible;

            switch (ChartControlWorking.Chart.PlotArea.YAxis2.Visible)
            {
                // Auto and Visible both map to a checked box, and Hidden maps to unchecked, the
                // same as for the primary Y axis.
                case ChartAxisVisibility.Auto:
                case ChartAxisVisibility.Visible:
                    cb_Axis_Visible.Checked = true;
                    break;
                case ChartAxisVisibility.Hidden:
                    cb_Axis_Visible.Checked = false;
                    break;
            }

            tb_Axis_MaxValue.Text = ChartControlWorking.Chart.PlotArea.YAxis2.MaxValue.ToString();
            tb_Axis_MinValue.Text = ChartControlWorking.Chart.PlotArea.YAxis2.MinValue.ToString();
            tb_Axis_Rotation.Text = ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.LabelAppearance.RotationAngle.ToString();
            tb_Axis_Step.Text = ChartControlWorking.Chart.PlotArea.YAxis2.Step.ToString();
            tb_Axis_Title.Text = ChartControlWorking.Chart.PlotArea.YAxis2.AxisLabel.TextBlock.Text;

            tb_Axis_ManualLabel.Text = string.Empty;
            link_Axis_BindLabels.Enabled = true;

            mlb_Axis_ManualLabels.ListBox.Items.Clear();
            this.FillManualLabels(ChartControlWorking.Chart.PlotArea.YAxis2.Items);
        }

        /// <summary>
        /// Sets up the axis page with the X axis selected. The setup runs between
        /// RemoveEventAxisTabControls and AddEventAxisTabControls, so every control holds its
        /// X-axis state before AddEventAxisTabControls runs.
        /// </summary>
        private void InitAxis()
        {
            RemoveEventAxisTabControls();

            // X Axis
            this.InitAxisX();

            // Configure Copy Axis Settings
            ddl_Axis_CopyFrom.Items.Clear();
            // This replaces the copy list that InitAxisX may have filled. Index 1 preselects "Y
            // Axis 2" as the source for the X axis.
            ddl_Axis_CopyFrom.Items.Add("Y Axis");
            ddl_Axis_CopyFrom.Items.Add("Y Axis 2");
            ddl_Axis_CopyFrom.SelectedIndex = 1;

            // Select Axis
            ddl_Axis_SelectAxis.Items.Clear();
            // These three strings are the exact case labels every handler below switches on.
            // Renaming one here without changing the cases makes every handler do nothing for that
            // axis.
            ddl_Axis_SelectAxis.Items.Add("X Axis");
            ddl_Axis_SelectAxis.Items.Add("Y Axis");
            ddl_Axis_SelectAxis.Items.Add("Y Axis 2");
            // Index 0 matches the X axis that InitAxisX has just loaded into the controls.
            ddl_Axis_SelectAxis.SelectedIndex = 0;

            AddEventAxisTabControls();
        }

        /// <summary>
        /// A checked box writes Auto, not Visible, and an unchecked box writes Hidden. An axis that
        /// started as Visible therefore comes back as Auto after being unchecked and checked again.
        /// </summary>
        private void cb_Axis_Visible_CheckedChanged(object sender, EventArgs e)
        {
            // SelectedItem must be set, since ToString is called on it directly. InitAxis always
            // selects index 0, so the selector holds an item once the page is set up. Text that
            // matches no case changes nothing.
            switch (ddl_Axis_SelectAxis.SelectedItem.ToString())
            {
                case "X Axis":
                    if (cb_Axis_Visible.Checked)
                        ChartControlWorking.Chart.PlotArea.XAxis.Visible = ChartAxisVisibility.Auto;
                    else
                        ChartControlWorking.Chart.PlotArea.XAxis.Visible = ChartAxisVisibility.Hidden;
                    break;
                case "Y Axis":
                    if (cb_Axis_Visible.Checked)
                        ChartControlWorking.Chart.PlotArea.YAxis.Visible = ChartAxisVisibility.Auto;
                    else
                        ChartControlWorking.Chart.PlotArea.YAxis.Visible = ChartAxisVisibility.Hidden;
                    break;
                case "Y Axis 2":
                    if (cb_Axis_Visible.Checked)
                        ChartControlWorking.Chart.PlotArea.YAxis2.Visible = ChartAxisVisibility.Auto;
                    else
                        ChartControlWorking.Chart.PlotArea.YAxis2.Visible = ChartAxisVisibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// Shows or hides only the value labels of the selected axis. The axis title in AxisLabel
        /// is left alone.
        /// </summary>
        private void cb_Axis_ShowLabels_CheckedChanged(object sender, EventArgs e)
        {
            switch (ddl_Axis_SelectAxis.SelectedItem.ToString())
            {
                case "X Axis":
                    ChartControlWorking.Chart.PlotArea.XAxis.Appearance.LabelAppearance.Visible = cb_Axis_ShowLabels.Checked;
                    break;
                case "Y Axis":
                    ChartControlWorking.Chart.PlotArea.YAxis.Appearance.LabelAppearance.Visible = cb_Axis_ShowLabels.Checked;
                    break;
                case "Y Axis 2":
                    ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.LabelAppearance.Visible = cb_Axis_ShowLabels.Checked;
                    break;
            }
        }

        /// <summary>
        /// Writes AutoScale to the selected axis, then enables the manual-label list only when auto
        /// scale is off. It also rebuilds the list from that axis's Items, so the list reflects the
        /// axis after the change.
        /// </summary>
        private void cb_Axis_AutoScale_CheckedChanged(object sender, EventArgs e)
        {
            switch (ddl_Axis_SelectAxis.SelectedItem.ToString())
            {
                case "X Axis":
                    ChartControlWorking.Chart.PlotArea.XAxis.AutoScale = cb_Axis_AutoScale.Checked;
                    mlb_Axis_ManualLabels.Enabled = !cb_Axis_AutoScale.Checked;
                    mlb_Axis_ManualLabels.ListBox.Items.Clear();
                    FillManualLabels(ChartControlWorking.Chart.PlotArea.XAxis.Items);
                    break;
                case "Y Axis":
                    ChartControlWorking.Chart.PlotArea.YAxis.AutoScale = cb_Axis_AutoScale.Checked;
                    mlb_Axis_ManualLabels.Enabled = !cb_Axis_AutoScale.Checked;
                    mlb_Axis_ManualLabels.ListBox.Items.Clear();
                    FillManualLabels(ChartControlWorking.Chart.PlotArea.YAxis.Items);
                    break;
                case "Y Axis 2":
                    ChartControlWorking.Chart.PlotArea.YAxis2.AutoScale = cb_Axis_AutoScale.Checked;
                    mlb_Axis_ManualLabels.Enabled = !cb_Axis_AutoScale.Checked;
                    mlb_Axis_ManualLabels.ListBox.Items.Clear();
                    FillManualLabels(ChartControlWorking.Chart.PlotArea.YAxis2.Items);
                    break;
            }
        }

        /// <summary>
        /// The title is copied only when focus leaves the box. Typing alone does not change the
        /// chart.
        /// </summary>
        private void tb_Axis_Title_Leave(object sender, EventArgs e)
        {
            switch (ddl_Axis_SelectAxis.SelectedItem.ToString())
            {
                case "X Axis":
                    ChartControlWorking.Chart.PlotArea.XAxis.AxisLabel.TextBlock.Text = tb_Axis_Title.Text;
                    break;
                case "Y Axis":
                    ChartControlWorking.Chart.PlotArea.YAxis.AxisLabel.TextBlock.Text = tb_Axis_Title.Text;
                    break;
                case "Y Axis 2":
                    ChartControlWorking.Chart.PlotArea.YAxis2.AxisLabel.TextBlock.Text = tb_Axis_Title.Text;
                    break;
            }
        }
        /// <summary>
        /// The step is read from the box's NumberValue, not parsed from Text here.
        /// </summary>
        private void tb_Axis_Step_Leave(object sender, EventArgs e)
        {
            switch (ddl_Axis_SelectAxis.SelectedItem.ToString())
            {
                case "X Axis":
                    ChartControlWorking.Chart.PlotArea.XAxis.Step = tb_Axis_Step.NumberValue;
                    break;
                case "Y Axis":
                    ChartControlWorking.Chart.PlotArea.YAxis.Step = tb_Axis_Step.NumberValue;
                    break;
                case "Y Axis 2":
                    ChartControlWorking.Chart.PlotArea.YAxis2.Step = tb_Axis_Step.NumberValue;
                    break;
            }
        }

        /// <summary>
        /// The label rotation angle also comes from NumberValue and is applied to the selected
        /// axis's label appearance.
        /// </summary>
        private void tb_Axis_Rotation_Leave(object sender, EventArgs e)
        {
            switch (ddl_Axis_SelectAxis.SelectedItem.ToString())
            {
                case "X Axis":
                    ChartControlWorking.Chart.PlotArea.XAxis.Appearance.LabelAppearance.RotationAngle = tb_Axis_Rotation.NumberValue;
                    break;
                case "Y Axis":
                    ChartControlWorking.Chart.PlotArea.YAxis.Appearance.LabelAppearance.RotationAngle = tb_Axis_Rotation.NumberValue;
                    break;
                case "Y Axis 2":
                    ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.LabelAppearance.RotationAngle = tb_Axis_Rotation.NumberValue;
                    break;
            }
        }

        /// <summary>
        /// Min and max are written separately, each on its own Leave, so the pair can briefly hold
        /// an order the user has not finished entering.
        /// </summary>
        private void tb_Axis_MinValue_Leave(object sender, EventArgs e)
        {
            switch (ddl_Axis_SelectAxis.SelectedItem.ToString())
            {
                case "X Axis":
                    ChartControlWorking.Chart.PlotArea.XAxis.MinValue = tb_Axis_MinValue.NumberValue;
                    break;
                case "Y Axis":
                    ChartControlWorking.Chart.PlotArea.YAxis.MinValue = tb_Axis_MinValue.NumberValue;
                    break;
                case "Y Axis 2":
                    ChartControlWorking.Chart.PlotArea.YAxis2.MinValue = tb_Axis_MinValue.NumberValue;
                    break;
            }
        }

        private void tb_Axis_MaxValue_Leave(object sender, EventArgs e)
        {
            switch (ddl_Axis_SelectAxis.SelectedItem.ToString())
            {
                case "X Axis":
                    ChartControlWorking.Chart.PlotArea.XAxis.MaxValue = tb_Axis_MaxValue.NumberValue;
                    break;
                case "Y Axis":
                    ChartControlWorking.Chart.PlotArea.YAxis.MaxValue = tb_Axis_MaxValue.NumberValue;
                    break;
                case "Y Axis 2":
                    ChartControlWorking.Chart.PlotArea.YAxis2.MaxValue = tb_Axis_MaxValue.NumberValue;
                    break;
            }
        }

        /// <summary>
        /// The drop-down holds enum names from FillFromEnum, which Enum.Parse turns back into a
        /// ChartAxisVisibleValues value. Enum.Parse throws an ArgumentException if the text matches
        /// no member name.
        /// </summary>
        private void ddl_Axis_VisibleValues_DropDownClosed(object sender, EventArgs e)
        {
            switch (ddl_Axis_SelectAxis.SelectedItem.ToString())
            {
                case "X Axis":
                    ChartControlWorking.Chart.PlotArea.XAxis.VisibleValues = (ChartAxisVisibleValues)Enum.Parse(typeof(ChartAxisVisibleValues), ddl_Axis_VisibleValues.SelectedItem.ToString());
                    break;
                case "Y Axis":
                    ChartControlWorking.Chart.PlotArea.YAxis.VisibleValues = (ChartAxisVisibleValues)Enum.Parse(typeof(ChartAxisVisibleValues), ddl_Axis_VisibleValues.SelectedItem.ToString());
                    break;
                case "Y Axis 2":
                    ChartControlWorking.Chart.PlotArea.YAxis2.VisibleValues = (ChartAxisVisibleValues)Enum.Parse(typeof(ChartAxisVisibleValues), ddl_Axis_VisibleValues.SelectedItem.ToString());
                    break;
            }
        }

        /// <summary>
        /// The chosen name is parsed back into a ChartValueFormat and stored on the selected axis's
        /// Appearance.
        /// </summary>
        private void ddl_Axis_ValueFormat_DropDownClosed(object sender, EventArgs e)
        {
            switch (ddl_Axis_SelectAxis.SelectedItem.ToString())
            {
                case "X Axis":
                    ChartControlWorking.Chart.PlotArea.XAxis.Appearance.ValueFormat = (ChartValueFormat)Enum.Parse(typeof(ChartValueFormat), ddl_Axis_ValueFormat.SelectedItem.ToString());
                    break;
                case "Y Axis":
                    ChartControlWorking.Chart.PlotArea.YAxis.Appearance.ValueFormat = (ChartValueFormat)Enum.Parse(typeof(ChartValueFormat), ddl_Axis_ValueFormat.SelectedItem.ToString());
                    break;
                case "Y Axis 2":
                    ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.ValueFormat = (ChartValueFormat)Enum.Parse(typeof(ChartValueFormat), ddl_Axis_ValueFormat.SelectedItem.ToString());
                    break;
            }
        }

        /// <summary>
        /// Reloads all shared controls from the newly chosen axis. Edits made before this were
        /// already written to the previous axis by their own handlers.
        /// </summary>
        private void ddl_Axis_SelectAxis_DropDownClosed(object sender, EventArgs e)
        {
            switch (ddl_Axis_SelectAxis.SelectedItem.ToString())
            {
                case "X Axis":
                    this.InitAxisX();
                    break;
                case "Y Axis":
                    this.InitAxisY();
                    break;
                case "Y Axis 2":
                    this.InitAxisY2();
                    break;
            }
        }

        private static void ddl_Axis_CopyFrom_DropDownClosed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The alignment name is parsed into AlignedPositions and set on the selected axis label's
        /// position. The same text is read back in the Init methods through the LayoutStyle cast.
        /// </summary>
        private void ddl_Axis_Alignment_DropDownClosed(object sender, EventArgs e)
        {
            switch (ddl_Axis_SelectAxis.SelectedItem.ToString())
            {
                case "X Axis":
                    ChartControlWorking.Chart.PlotArea.XAxis.AxisLabel.Appearance.Position.AlignedPosition = (AlignedPositions)Enum.Parse(typeof(AlignedPositions), ddl_Axis_Alignment.SelectedItem.ToString());
                    break;
                case "Y Axis":
                    ChartControlWorking.Chart.PlotArea.YAxis.AxisLabel.Appearance.Position.AlignedPosition = (AlignedPositions)Enum.Parse(typeof(AlignedPositions), ddl_Axis_Alignment.SelectedItem.ToString());
                    break;
                case "Y Axis 2":
                    ChartControlWorking.Chart.PlotArea.YAxis2.AxisLabel.Appearance.Position.AlignedPosition = (AlignedPositions)Enum.Parse(typeof(AlignedPositions), ddl_Axis_Alignment.SelectedItem.ToString());
                    break;
            }
        }
        #endregion - Private Methods.
    }
}
