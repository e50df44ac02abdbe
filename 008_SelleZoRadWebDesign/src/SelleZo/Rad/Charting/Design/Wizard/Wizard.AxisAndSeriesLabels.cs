/*
 * Wizard event handlers that edit the working chart (ChartControlWorking) as soon as a control
 * changes, with no separate commit step. On the axis tab, ddl_Axis_SelectAxis picks the target
 * axis: GetSelectedAxis uses it to choose whose manual labels are edited, and the copy handler
 * uses it to choose which axis receives another axis's settings. The manual-label list box mirrors
 * the selected axis's Items one to one by index: Up, Down, Remove and Add change Items first and
 * then rebuild the list through FillManualLabels, while Leave goes the other way and rebuilds
 * Items from the list box text. On the series-labels tab, ddl_LLT_Series holds the series index:
 * closing it loads that series into the controls, and each control writes its value back only
 * while an index is selected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EnvDTE;
using SelleZo.Rad.Charting.Styles;

namespace SelleZo.Rad.Charting.Design.Wizard
{
    internal partial class Wizard : UserControl
    {

        #region action event handlers

        /// <summary>
        /// Outer switch picks the target axis and inner switch the source, so choosing the same
        /// axis in both drop-downs matches no inner case and changes nothing. Thirteen properties
        /// are copied one by one: visibility, title text and alignment, tick and label visibility,
        /// value format, visible values, rotation, AutoScale, Max, Min and Step; the axis's manual
        /// Items are not part of the copy.
        /// </summary>
        private void btn_Axis_CopySettings_Click(object sender, EventArgs e)
        {
            switch (ddl_Axis_SelectAxis.SelectedItem.ToString())
            {
                case "X Axis":
                    switch (ddl_Axis_CopyFrom.SelectedItem.ToString())
                    {
                        case "Y Axis":
                            this.ChartControlWorking.Chart.PlotArea.XAxis.Visible = this.ChartControlWorking.Chart.PlotArea.YAxis.Visible;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.AxisLabel.TextBlock.Text = this.ChartControlWorking.Chart.PlotArea.YAxis.AxisLabel.TextBlock.Text;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.AxisLabel.Appearance.Position.AlignedPosition = this.ChartControlWorking.Chart.PlotArea.YAxis.AxisLabel.Appearance.Position.AlignedPosition;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.MajorTick.Visible = this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.MajorTick.Visible;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.MinorTick.Visible = this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.MinorTick.Visible;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.LabelAppearance.Visible = this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.LabelAppearance.Visible;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.ValueFormat = this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.ValueFormat;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.VisibleValues = this.ChartControlWorking.Chart.PlotArea.YAxis.VisibleValues;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.LabelAppearance.RotationAngle = this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.LabelAppearance.RotationAngle;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.AutoScale = this.ChartControlWorking.Chart.PlotArea.YAxis.AutoScale;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.MaxValue = this.ChartControlWorking.Chart.PlotArea.YAxis.MaxValue;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.MinValue = this.ChartControlWorking.Chart.PlotArea.YAxis.MinValue;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.Step = this.ChartControlWorking.Chart.PlotArea.YAxis.Step;
                            // Runs only after all thirteen assignments, so it sees the X axis in
                            // its fully copied state.
                            InitAxisX();
                            break;
                        case "Y Axis 2":
                            this.ChartControlWorking.Chart.PlotArea.XAxis.Visible = this.ChartControlWorking.Chart.PlotArea.YAxis2.Visible;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.AxisLabel.TextBlock.Text = this.ChartControlWorking.Chart.PlotArea.YAxis2.AxisLabel.TextBlock.Text;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.AxisLabel.Appearance.Position.AlignedPosition = this.ChartControlWorking.Chart.PlotArea.YAxis2.AxisLabel.Appearance.Position.AlignedPosition;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.MajorTick.Visible = this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.MajorTick.Visible;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.MinorTick.Visible = this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.MinorTick.Visible;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.LabelAppearance.Visible = this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.LabelAppearance.Visible;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.ValueFormat = this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.ValueFormat;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.VisibleValues = this.ChartControlWorking.Chart.PlotArea.YAxis2.VisibleValues;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.LabelAppearance.RotationAngle = this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.LabelAppearance.RotationAngle;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.AutoScale = this.ChartControlWorking.Chart.PlotArea.YAxis2.AutoScale;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.MaxValue = this.ChartControlWorking.Chart.PlotArea.YAxis2.MaxValue;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.MinValue = this.ChartControlWorking.Chart.PlotArea.YAxis2.MinValue;
                            this.ChartControlWorking.Chart.PlotArea.XAxis.Step = this.ChartControlWorking.Chart.PlotArea.YAxis2.Step;
                            // Same follow-up as the Y Axis branch, so the X axis tab is
                            // reinitialised whichever axis supplied the values.
                            InitAxisX();
                            break;
                    }
                    break;

                case "Y Axis":
                    switch (ddl_Axis_CopyFrom.SelectedItem.ToString())
                    {
                        case "X Axis":
                            this.ChartControlWorking.Chart.PlotArea.YAxis.Visible = this.ChartControlWorking.Chart.PlotArea.XAxis.Visible;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.AxisLabel.TextBlock.Text = this.ChartControlWorking.Chart.PlotArea.XAxis.AxisLabel.TextBlock.Text;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.AxisLabel.Appearance.Position.AlignedPosition = this.ChartControlWorking.Chart.PlotArea.XAxis.AxisLabel.Appearance.Position.AlignedPosition;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.MajorTick.Visible = this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.MajorTick.Visible;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.MinorTick.Visible = this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.MinorTick.Visible;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.LabelAppearance.Visible = this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.LabelAppearance.Visible;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.ValueFormat = this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.ValueFormat;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.VisibleValues = this.ChartControlWorking.Chart.PlotArea.XAxis.VisibleValues;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.LabelAppearance.RotationAngle = this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.LabelAppearance.RotationAngle;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.AutoScale = this.ChartControlWorking.Chart.PlotArea.XAxis.AutoScale;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.MaxValue = this.ChartControlWorking.Chart.PlotArea.XAxis.MaxValue;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.MinValue = this.ChartControlWorking.Chart.PlotArea.XAxis.MinValue;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.Step = this.ChartControlWorking.Chart.PlotArea.XAxis.Step;
                            // The Y axis was the one changed, so InitAxisY is the call that
                            // follows; the X and Y Axis 2 targets call their own Init method.
                            InitAxisY();
                            break;
                        case "Y Axis 2":
                            this.ChartControlWorking.Chart.PlotArea.YAxis.Visible = this.ChartControlWorking.Chart.PlotArea.YAxis2.Visible;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.AxisLabel.TextBlock.Text = this.ChartControlWorking.Chart.PlotArea.YAxis2.AxisLabel.TextBlock.Text;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.AxisLabel.Appearance.Position.AlignedPosition = this.ChartControlWorking.Chart.PlotArea.YAxis2.AxisLabel.Appearance.Position.AlignedPosition;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.MajorTick.Visible = this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.MajorTick.Visible;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.MinorTick.Visible = this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.MinorTick.Visible;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.LabelAppearance.Visible = this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.LabelAppearance.Visible;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.ValueFormat = this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.ValueFormat;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.VisibleValues = this.ChartControlWorking.Chart.PlotArea.YAxis2.VisibleValues;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.LabelAppearance.RotationAngle = this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.LabelAppearance.RotationAngle;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.AutoScale = this.ChartControlWorking.Chart.PlotArea.YAxis2.AutoScale;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.MaxValue = this.ChartControlWorking.Chart.PlotArea.YAxis2.MaxValue;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.MinValue = this.ChartControlWorking.Chart.PlotArea.YAxis2.MinValue;
                            this.ChartControlWorking.Chart.PlotArea.YAxis.Step = this.ChartControlWorking.Chart.PlotArea.YAxis2.Step;
                            InitAxisY();
                            break;
                    }
                    break;

                case "Y Axis 2":
                    switch (ddl_Axis_CopyFrom.SelectedItem.ToString())
                    {
                        case "X Axis":
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.Visible = this.ChartControlWorking.Chart.PlotArea.XAxis.Visible;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.AxisLabel.TextBlock.Text = this.ChartControlWorking.Chart.PlotArea.XAxis.AxisLabel.TextBlock.Text;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.AxisLabel.Appearance.Position.AlignedPosition = this.ChartControlWorking.Chart.PlotArea.XAxis.AxisLabel.Appearance.Position.AlignedPosition;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.MajorTick.Visible = this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.MajorTick.Visible;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.MinorTick.Visible = this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.MinorTick.Visible;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.LabelAppearance.Visible = this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.LabelAppearance.Visible;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.ValueFormat = this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.ValueFormat;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.VisibleValues = this.ChartControlWorking.Chart.PlotArea.XAxis.VisibleValues;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.LabelAppearance.RotationAngle = this.ChartControlWorking.Chart.PlotArea.XAxis.Appearance.LabelAppearance.RotationAngle;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.AutoScale = this.ChartControlWorking.Chart.PlotArea.XAxis.AutoScale;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.MaxValue = this.ChartControlWorking.Chart.PlotArea.XAxis.MaxValue;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.MinValue = this.ChartControlWorking.Chart.PlotArea.XAxis.MinValue;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.Step = this.ChartControlWorking.Chart.PlotArea.XAxis.Step;
                            // Each target axis ends with its own Init call after the copy.
                            InitAxisY2();
                            break;
                        case "Y Axis":
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.Visible = this.ChartControlWorking.Chart.PlotArea.YAxis.Visible;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.AxisLabel.TextBlock.Text = this.ChartControlWorking.Chart.PlotArea.YAxis.AxisLabel.TextBlock.Text;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.AxisLabel.Appearance.Position.AlignedPosition = this.ChartControlWorking.Chart.PlotArea.YAxis.AxisLabel.Appearance.Position.AlignedPosition;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.MajorTick.Visible = this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.MajorTick.Visible;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.MinorTick.Visible = this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.MinorTick.Visible;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.LabelAppearance.Visible = this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.LabelAppearance.Visible;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.ValueFormat = this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.ValueFormat;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.VisibleValues = this.ChartControlWorking.Chart.PlotArea.YAxis.VisibleValues;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.Appearance.LabelAppearance.RotationAngle = this.ChartControlWorking.Chart.PlotArea.YAxis.Appearance.LabelAppearance.RotationAngle;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.AutoScale = this.ChartControlWorking.Chart.PlotArea.YAxis.AutoScale;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.MaxValue = this.ChartControlWorking.Chart.PlotArea.YAxis.MaxValue;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.MinValue = this.ChartControlWorking.Chart.PlotArea.YAxis.MinValue;
                            this.ChartControlWorking.Chart.PlotArea.YAxis2.Step = this.ChartControlWorking.Chart.PlotArea.YAxis.Step;
                            InitAxisY2();
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Swaps the selected label with the one above it in the axis's Items, then rebuilds the
        /// list box and keeps the moved label selected.
        /// </summary>
        private void mlb_Axis_ManualLabels_UpButton_Click(object sender, EventArgs e)
        {
            // With nothing selected, SelectedIndex is -1 and there is nothing to move.
            if (mlb_Axis_ManualLabels.ListBox.SelectedIndex == -1)
            {
                return;
            }
            int i = mlb_Axis_ManualLabels.ListBox.SelectedIndex;
            int j = i - 1;
            // j is -1 for the top entry, so the first label cannot move up.
            if (j >= 0)
            {
                // Indexes i and j are used in Items directly, which holds only because
                // FillManualLabels lists Items in the same order.
                ChartAxis a = GetSelectedAxis();
                ChartAxisItem ai = a.Items[i];
                ChartAxisItem aj = a.Items[j];
                // Both items are removed before either is inserted, and the lower index is
                // inserted first so the second insert lands at the right place. Example: [A,B,C]
                // with i=2: after the removes [A], insert C at 1 gives [A,C], insert B at 2 gives
                // [A,C,B].
                a.Items.Remove(ai);
                a.Items.Remove(aj);
                a.Items.Insert(j, ai);
                a.Items.Insert(i, aj);
                mlb_Axis_ManualLabels.ListBox.Items.Clear();
                FillManualLabels(a.Items);
                // FillManualLabels leaves index 0 selected, so the selection is moved afterwards
                // to follow the label to its new slot; this also raises SelectedIndexChanged,
                // which refreshes the edit box.
                mlb_Axis_ManualLabels.ListBox.SelectedIndex = j;
            }
        }

        /// <summary>
        /// Swaps the selected label with the one below it, mirroring the Up handler.
        /// </summary>
        private void mlb_Axis_ManualLabels_DownButton_Click(object sender, EventArgs e)
        {
            if (mlb_Axis_ManualLabels.ListBox.SelectedIndex == -1)
            {
                return;
            }
            int i = mlb_Axis_ManualLabels.ListBox.SelectedIndex;
            int j = i + 1;
            // i is at least 0 here, so j is at least 1; the upper bound stops the last entry from
            // moving down.
            if (j > 0 && j < mlb_Axis_ManualLabels.ListBox.Items.Count)
            {
                ChartAxis a = GetSelectedAxis();
                ChartAxisItem ai = a.Items[i];
                ChartAxisItem aj = a.Items[j];
                // Removal then insertion at i before j. Example: [A,B,C] with i=0: after the
                // removes [C], insert B at 0 gives [B,C], insert A at 1 gives [B,A,C].
                a.Items.Remove(ai);
                a.Items.Remove(aj);
                a.Items.Insert(i, aj);
                a.Items.Insert(j, ai);
                mlb_Axis_ManualLabels.ListBox.Items.Clear();
                FillManualLabels(a.Items);
                mlb_Axis_ManualLabels.ListBox.SelectedIndex = j;
            }
        }

        /// <summary>
        /// Runs when focus leaves the list and replaces the axis's Items with fresh ChartAxisItem
        /// objects, one per list entry in list order. Only the text and, when parseable, the
        /// numeric value come from the list, so any other setting on the previous items is not
        /// carried into the new ones.
        /// </summary>
        private void mlb_Axis_ManualLabels_Leave(object sender, EventArgs e)
        {
            // sync with list box and managed data
            ChartAxis a = GetSelectedAxis();
            a.Items.Clear();
            ListBox.ObjectCollection col = mlb_Axis_ManualLabels.ListBox.Items;
            foreach (object item in col)
            {
                ChartAxisItem ai = new ChartAxisItem();
                ai.TextBlock.Text = item.ToString();
                double d;
                // Double.TryParse uses the current culture. Text that does not parse leaves Value
                // at the ChartAxisItem default, and the text is still kept as the label.
                if (Double.TryParse(item.ToString(), out d))
                {
                    // The double-to-decimal cast throws OverflowException for numbers outside
                    // decimal's range, such as "1e30", which parses as a double.
                    ai.Value = (decimal)d;
                }
                a.Items.Add(ai);
            }
        }

        /// <summary>
        /// Removes the selected label from the axis's Items at the same index, then rebuilds the
        /// list and picks a neighbouring entry.
        /// </summary>
        private void mlb_Axis_ManualLabels_RemoveButton_Click(object sender, EventArgs e)
        {
            if (mlb_Axis_ManualLabels.ListBox.SelectedIndex == -1)
            {
                return;
            }
            int ndx = mlb_Axis_ManualLabels.ListBox.SelectedIndex;
            ChartAxis a = GetSelectedAxis();
            a.Items.RemoveAt(ndx);
            mlb_Axis_ManualLabels.ListBox.Items.Clear();
            FillManualLabels(a.Items);
            // If the removed label was the last one, the new count equals ndx and the previous
            // entry is chosen. Example: three labels, remove index 2, count becomes 2, so index 1
            // is selected. Removing the only label gives -1, which leaves nothing selected.
            mlb_Axis_ManualLabels.ListBox.SelectedIndex = ndx == mlb_Axis_ManualLabels.ListBox.Items.Count ? ndx - 1 : ndx;
        }

        /// <summary>
        /// Copies the selected label's text into the edit box. It is triggered both by the user and
        /// by the SelectedIndex assignments in the other handlers.
        /// </summary>
        private void mlb_Axis_ManualLabels_ListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is null when the selection is cleared, for example after the list is
            // emptied, so the edit box keeps its text.
            if (mlb_Axis_ManualLabels.ListBox.SelectedItem == null)
            {
                return;
            }
            tb_Axis_ManualLabel.Text = mlb_Axis_ManualLabels.ListBox.SelectedItem.ToString();
        }

        /// <summary>
        /// Shows each item's label text, which the next Leave sync keeps as its text.
        /// Selects the first entry when there is one, and callers that need another selection set
        /// it afterwards.
        /// </summary>
        private void FillManualLabels(ChartAxisItemsCollection collection)
        {
            // Callers clear the list too, but clearing here keeps the method usable on its own
            // without duplicating entries.
            this.mlb_Axis_ManualLabels.ListBox.Items.Clear();
            foreach (ChartAxisItem ai in collection)
            {
                string s = ai.TextBlock.Text;
                this.mlb_Axis_ManualLabels.ListBox.Items.Add(s);
            }
            if (mlb_Axis_ManualLabels.ListBox.Items.Count > 0)
            {
                // This assignment raises SelectedIndexChanged, so the edit box is filled with the
                // first label's text.
                mlb_Axis_ManualLabels.ListBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Appends a label built from the edit box. Empty text gives value 0 and text "0". Text
        /// that is not numeric gives value 0 but keeps the typed text, which the list box shows.
        /// </summary>
        private void mlb_Axis_ManualLabels_AddButton_Click(object sender, EventArgs e)
        {
            ChartAxis a = GetSelectedAxis();
            ChartAxisItem ai = new ChartAxisItem();
            double d;
            bool isNumber = Double.TryParse(tb_Axis_ManualLabel.Text, out d);
            ai.Value = isNumber ? (decimal)d : 0;
            ai.TextBlock.Text = string.IsNullOrEmpty(tb_Axis_ManualLabel.Text) ? "0" : tb_Axis_ManualLabel.Text;
            a.Items.Add(ai);
            mlb_Axis_ManualLabels.ListBox.Items.Clear();
            // The new label goes at the end of Items, but the rebuild selects index 0, so the
            // selection and the edit box move to the first label.
            FillManualLabels(a.Items);
        }

        /// <summary>
        /// Maps the axis drop-down text to a chart axis. "X Axis" and any other text both fall to
        /// the default, so the X axis is the fallback.
        /// </summary>
        private ChartAxis GetSelectedAxis()
        {
            switch (ddl_Axis_SelectAxis.SelectedItem.ToString())
            {
                case "Y Axis":
                    return ChartControlWorking.Chart.PlotArea.YAxis;

                case "Y Axis 2":
                    return ChartControlWorking.Chart.PlotArea.YAxis2;

                case "X Axis":
                default:
                    return ChartControlWorking.Chart.PlotArea.XAxis;
            }
        }

        /// <summary>
        /// Loads the label settings of series index into the series-labels controls. The caller
        /// must pass an index that is valid in Chart.Series.
        /// </summary>
        private void DefineSeriesLabelsProperties(int index)
        {
            // The control assignments below are bracketed by this call and
            // AddEventLabelsLegendsTitleTabControls, so whatever handlers those two detach and
            // reattach do not run while values are loaded. The calls must stay paired, and the Add
            // call must stay last.
            RemoveEventLabelsLegendsTitleTabControls();
            // set visible
            cb_LLT_SeriesLabels_Visible.Checked = ChartControlWorking.Chart.Series[index].Appearance.LabelAppearance.Visible;

            // set rotation
            tb_LLT_SeriesLabels_Rotation.NumberValue = this.ChartControlWorking.Chart.Series[index].Appearance.LabelAppearance.RotationAngle;

            // set distance
            tb_LLT_SeriesLabels_Distance.NumberValue = this.ChartControlWorking.Chart.Series[index].Appearance.LabelAppearance.Distance;

            // set aligment
            FillFromEnum(ddl_LLT_SeriesLabels_Align, typeof(SelleZo.Rad.Charting.Styles.AlignedPositions));
            // The selection is made by the enum value's name, so it only takes effect when the
            // drop-down holds that exact string.
            this.ddl_LLT_SeriesLabels_Align.SelectedItem = this.ChartControlWorking.Chart.Series[index].Appearance.LabelAppearance.Position.AlignedPosition.ToString();
            AddEventLabelsLegendsTitleTabControls();
        }

        private void ddl_LLT_SeriesLabels_Align_DropDownClosed(object sender, EventArgs e)
        {
            int index = ddl_LLT_Series.SelectedIndex;
            if (index >= 0)
            {
                // GetEnumValue turns the drop-down's position into an enum value, so the order of
                // the drop-down items must match the order GetEnumValue uses for AlignedPositions.
                this.ChartControlWorking.Chart.Series[index].Appearance.LabelAppearance.Position.AlignedPosition = (AlignedPositions)GetEnumValue(typeof(AlignedPositions), ddl_LLT_SeriesLabels_Align.SelectedIndex);
            }
        }

        /// <summary>
        /// Writes the distance only when focus leaves the box, so a typed value stays in the
        /// control until then.
        /// </summary>
        private void tb_LLT_SeriesLabels_Distance_Leave(object sender, EventArgs e)
        {
            // A SelectedIndex of -1 means no series is chosen, and nothing is written.
            int index = ddl_LLT_Series.SelectedIndex;
            if (index >= 0)
            {
                // The explicit int cast is what lets NumberValue be assigned to Distance; if
                // NumberValue is a floating type, the fraction is dropped, so 12.7 becomes 12.
                this.ChartControlWorking.Chart.Series[index].Appearance.LabelAppearance.Distance = (int)tb_LLT_SeriesLabels_Distance.NumberValue;
            }
        }

        private void tb_LLT_SeriesLabels_Rotation_Leave(object sender, EventArgs e)
        {
            int index = ddl_LLT_Series.SelectedIndex;
            if (index >= 0)
            {
                // Unlike Distance, NumberValue is assigned here with no cast.
                this.ChartControlWorking.Chart.Series[index].Appearance.LabelAppearance.RotationAngle = tb_LLT_SeriesLabels_Rotation.NumberValue;
            }
        }

        /// <summary>
        /// Also fires when the checkbox is set in code, so the events-off window in
        /// DefineSeriesLabelsProperties decides whether loading a series triggers this write-back.
        /// </summary>
        private void cb_LLT_SeriesLabels_Visible_CheckedChanged(object sender, EventArgs e)
        {
            int index = ddl_LLT_Series.SelectedIndex;
            if (index >= 0)
            {
                this.ChartControlWorking.Chart.Series[index].Appearance.LabelAppearance.Visible = cb_LLT_SeriesLabels_Visible.Checked;
            }
        }

        /// <summary>
        /// Only closing the drop-down loads a series into the tab; the write-back handlers above
        /// use whatever index is selected when they fire.
        /// </summary>
        private void ddl_LLT_Series_DropDownClosed(object sender, EventArgs e)
        {
            int i = ddl_LLT_Series.SelectedIndex;
            if (i >= 0)
            {
                DefineSeriesLabelsProperties(i);
            }
        }

        private void ddl_LLT_Legend_Aligment_DropDownClosed(object sender, EventArgs e)
        {
            // Unlike the series handlers, this one has no index check: the selected position goes
            // straight through GetEnumValue into the legend's alignment.
            this.ChartControlWorking.Chart.Legend.Appearance.Position.AlignedPosition = (SelleZo.Rad.Charting.Styles.AlignedPositions)GetEnumValue(typeof(SelleZo.Rad.Charting.Styles.AlignedPositions), ddl_LLT_Legend_Aligment.SelectedIndex);
        }
        #endregion action event handlers
    }
}
