/*
 * Edits the chart's series and their data points from the wizard's Data tab, and keeps two list
 * boxes in step with ChartControlWorking.Chart.Series and the selected series' Items. The series
 * list index is the index into Chart.Series, and the items list index is the index into that
 * series' Items, so every add, remove and move changes the model and the list at the same
 * position. Selecting a series runs SelectSeries, which fills the binding drop-downs and then
 * rebuilds the items list. Selecting an item runs SelectSeriesItem, which fills the item text
 * boxes, and leaving a text box writes its value back to the item. Around programmatic list
 * changes the SelectedIndexChanged handler is detached and reattached, so only the final selection
 * reloads the editors.
 */
namespace SelleZo.Rad.Charting.Design.Wizard
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    internal partial class Wizard : UserControl
    {
        #region Event data
        /// <summary>
        /// Writes the X text box back to the selected item when focus leaves it. Nothing is written
        /// unless both a series and one of its items are selected. NumberValue is cast to double
        /// for the model.
        /// </summary>
        private void tb_Data_SeriesItemsX_Leave(object sender, EventArgs e)
        {
            int index_s = this.mlb_Data_Series.ListBox.SelectedIndex;
            if (index_s >= 0)
            {
                int index_si = this.mlb_Data_SeriesItems.ListBox.SelectedIndex;
                if (index_si >= 0)
                {
                    this.ChartControlWorking.Chart.Series[index_s].Items[index_si].XValue =
                        (double)this.tb_Data_SeriesItemsX.NumberValue;
                    // Only an unnamed item is listed by its coordinates (see GetItemMark), so only
                    // then does the list entry need rebuilding. For example, "X=1, Y=2" becomes
                    // "X=5, Y=2" after 5 is entered.
                    if (String.IsNullOrEmpty(this.ChartControlWorking.Chart.Series[index_s].Items[index_si].Name))
                    {
                        // Detaching the handler keeps the replacement of the list entry from
                        // running SelectSeriesItem. That would reload every item text box from the
                        // model while the user is moving between boxes. The handler is reattached
                        // right after.
                        this.mlb_Data_SeriesItems.ListBox.SelectedIndexChanged -=
                            new EventHandler(Data_SeriesItems_ListBox_SelectedIndexChanged);
                        this.mlb_Data_SeriesItems.ListBox.Items[index_si] =
                            GetItemMark(this.ChartControlWorking.Chart.Series[index_s].Items[index_si]);
                        this.mlb_Data_SeriesItems.ListBox.SelectedIndexChanged += new EventHandler(Data_SeriesItems_ListBox_SelectedIndexChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the text to the selected item's label. The list entry is left as it is because
        /// GetItemMark never shows the label.
        /// </summary>
        private void tb_Data_SeriesItemsLabel_Leave(object sender, EventArgs e)
        {
            int index_s = this.mlb_Data_Series.ListBox.SelectedIndex;
            if (index_s >= 0)
            {
                int index_si = this.mlb_Data_SeriesItems.ListBox.SelectedIndex;
                if (index_si >= 0)
                {
                    this.ChartControlWorking.Chart.Series[index_s].Items[index_si].Label.TextBlock.Text = this.tb_Data_SeriesItemsLabel.Text;
                }
            }
        }

        /// <summary>
        /// Unlike X, a name change always refreshes the list entry. A non-empty name is shown as it
        /// is, and clearing the name makes the entry fall back to the item's coordinate summary.
        /// </summary>
        private void tb_Data_SeriesItemsName_Leave(object sender, EventArgs e)
        {
            int index_s = this.mlb_Data_Series.ListBox.SelectedIndex;
            if (index_s >= 0)
            {
                int index_si = this.mlb_Data_SeriesItems.ListBox.SelectedIndex;
                if (index_si >= 0)
                {
                    this.ChartControlWorking.Chart.Series[index_s].Items[index_si].Name = this.tb_Data_SeriesItemsName.Text;
                    this.mlb_Data_SeriesItems.ListBox.SelectedIndexChanged -=
                        new EventHandler(Data_SeriesItems_ListBox_SelectedIndexChanged);
                    this.mlb_Data_SeriesItems.ListBox.Items[index_si] =
                        GetItemMark(this.ChartControlWorking.Chart.Series[index_s].Items[index_si]);
                    this.mlb_Data_SeriesItems.ListBox.SelectedIndexChanged += new EventHandler(Data_SeriesItems_ListBox_SelectedIndexChanged);
                }
            }
        }

        /// <summary>
        /// Loads the newly selected item into the text boxes. A SelectedIndex of -1 clears them.
        /// </summary>
        private void Data_SeriesItems_ListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            int itemIndex = this.mlb_Data_SeriesItems.ListBox.SelectedIndex;
            SelectSeriesItem(itemIndex);
        }

        /// <summary>
        /// Removes the selected item from the selected series and from the list at the same index,
        /// which keeps the two collections aligned.
        /// </summary>
        private void Data_SeriesItems_RemoveButton_Click(object sender, EventArgs e)
        {
            int seriesIndex = this.mlb_Data_Series.ListBox.SelectedIndex;
            if ((seriesIndex >= 0)
                && (this.mlb_Data_SeriesItems.ListBox.Items.Count > 0)
                && (this.mlb_Data_SeriesItems.ListBox.SelectedIndex >= 0))
            {
                this.mlb_Data_SeriesItems.ListBox.SelectedIndexChanged -=
                    new EventHandler(Data_SeriesItems_ListBox_SelectedIndexChanged);
                // The index is read after the guard, so it is known to be valid in both
                // collections.
                int itemIndex = this.mlb_Data_SeriesItems.ListBox.SelectedIndex;
                this.ChartControlWorking.Chart.Series[seriesIndex].Items.RemoveAt(itemIndex);
                this.mlb_Data_SeriesItems.ListBox.Items.RemoveAt(itemIndex);
                // The handler is back in place before SelectedIndex is assigned, so the assignment
                // below loads the item that takes the removed one's place.
                this.mlb_Data_SeriesItems.ListBox.SelectedIndexChanged +=
                    new EventHandler(Data_SeriesItems_ListBox_SelectedIndexChanged);
                // Selects the same position, or the one before it when the last entry was removed.
                // For example, removing index 2 of 3 leaves 2 entries, so index 1 is selected;
                // removing the only entry gives -1.
                this.mlb_Data_SeriesItems.ListBox.SelectedIndex = (itemIndex == this.mlb_Data_SeriesItems.ListBox.Items.Count) ?
                    itemIndex - 1 : itemIndex;
                // With no entries left, the text boxes would still show the removed item, so they
                // are cleared directly.
                if (this.mlb_Data_SeriesItems.ListBox.SelectedIndex < 0)
                {
                    SelectSeriesItem(-1);
                }
            }
        }

        /// <summary>
        /// Appends a new item to the selected series and selects it. Nothing happens when no series
        /// is selected.
        /// </summary>
        private void Data_SeriesItems_AddButton_Click(object sender, EventArgs e)
        {
            int seriesIndex = this.mlb_Data_Series.ListBox.SelectedIndex;
            if (seriesIndex >= 0)
            {
                // This is a one-based number for the default name: with 2 items listed, the new
                // one is named "Item 3".
                int itemIndex = this.mlb_Data_SeriesItems.ListBox.Items.Count + 1;
                var chartSeriesItem = new ChartSeriesItem();
                chartSeriesItem.Name = "Item " + itemIndex;
                this.ChartControlWorking.Chart.Series[seriesIndex].Items.Add(chartSeriesItem);
                this.mlb_Data_SeriesItems.ListBox.Items.Add(chartSeriesItem.Name);
                // Setting SelectedIndex raises SelectedIndexChanged, which loads the new item into
                // the text boxes.
                this.mlb_Data_SeriesItems.ListBox.SelectedIndex = this.mlb_Data_SeriesItems.ListBox.Items.Count - 1;
            }
        }

        /// <summary>
        /// Swaps the selected item with the one below it, in the model and in the list, then
        /// selects the item at its new place.
        /// </summary>
        private void Data_SeriesItems_DownButton_Click(object sender, EventArgs e)
        {
            int seriesIndex = this.mlb_Data_Series.ListBox.SelectedIndex;
            if (seriesIndex >= 0)
            {
                int itemIndex = this.mlb_Data_SeriesItems.ListBox.SelectedIndex;
                int nextIndex = itemIndex + 1;
                // nextIndex > 0 rejects the no-selection case, because -1 gives 0. The upper bound
                // rejects the last entry.
                if ((nextIndex > 0) && (nextIndex < this.mlb_Data_SeriesItems.ListBox.Items.Count))
                {
                    var chartSeriesItem = this.ChartControlWorking.Chart.Series[seriesIndex].Items[itemIndex];
                    var chartSeriesItemNext = this.ChartControlWorking.Chart.Series[seriesIndex].Items[nextIndex];
                    // Both items are removed and then inserted lower index first, which swaps
                    // them. With [A, B, C] and itemIndex 0, removing A and B leaves [C]. Inserting
                    // B at 0 gives [B, C], and inserting A at 1 gives [B, A, C].
                    this.ChartControlWorking.Chart.Series[seriesIndex].Items.Remove(chartSeriesItem);
                    this.ChartControlWorking.Chart.Series[seriesIndex].Items.Remove(chartSeriesItemNext);
                    this.ChartControlWorking.Chart.Series[seriesIndex].Items.Insert(itemIndex, chartSeriesItemNext);
                    this.ChartControlWorking.Chart.Series[seriesIndex].Items.Insert(nextIndex, chartSeriesItem);
                    // The list entries are swapped the same way while the handler is detached, so
                    // the intermediate removals and inserts do not reload the text boxes.
                    this.mlb_Data_SeriesItems.ListBox.SelectedIndexChanged -= new EventHandler(Data_SeriesItems_ListBox_SelectedIndexChanged);
                    var itemString = this.mlb_Data_SeriesItems.ListBox.Items[itemIndex];
                    var itemStringNext = this.mlb_Data_SeriesItems.ListBox.Items[nextIndex];
                    this.mlb_Data_SeriesItems.ListBox.Items.Remove(itemString);
                    this.mlb_Data_SeriesItems.ListBox.Items.Remove(itemStringNext);
                    this.mlb_Data_SeriesItems.ListBox.Items.Insert(itemIndex, itemStringNext);
                    this.mlb_Data_SeriesItems.ListBox.Items.Insert(nextIndex, itemString);
                    this.mlb_Data_SeriesItems.ListBox.SelectedIndexChanged += new EventHandler(Data_SeriesItems_ListBox_SelectedIndexChanged);
                    // The handler is attached again, so this selection loads the moved item into
                    // the editors.
                    this.mlb_Data_SeriesItems.ListBox.SelectedIndex = nextIndex;
                }
            }
        }

        /// <summary>
        /// Mirrors the down move and swaps the selected item with the one above it. prevIndex &gt;=
        /// 0 rejects both the first entry and the no-selection case.
        /// </summary>
        private void Data_SeriesItems_UpButton_Click(object sender, EventArgs e)
        {
            int seriesIndex = this.mlb_Data_Series.ListBox.SelectedIndex;
            if (seriesIndex >= 0)
            {
                int itemIndex = this.mlb_Data_SeriesItems.ListBox.SelectedIndex;
                int prevIndex = itemIndex - 1;
                if (prevIndex >= 0)
                {
                    var chartSeriesItem = this.ChartControlWorking.Chart.Series[seriesIndex].Items[itemIndex];
                    var chartSeriesItemNext = this.ChartControlWorking.Chart.Series[seriesIndex].Items[prevIndex];
                    this.ChartControlWorking.Chart.Series[seriesIndex].Items.Remove(chartSeriesItem);
                    this.ChartControlWorking.Chart.Series[seriesIndex].Items.Remove(chartSeriesItemNext);
                    // Inserts again go lower index first. With [A, B, C] and itemIndex 2, removing
                    // C and B leaves [A]. Inserting C at 1 gives [A, C], and inserting B at 2
                    // gives [A, C, B].
                    this.ChartControlWorking.Chart.Series[seriesIndex].Items.Insert(prevIndex, chartSeriesItem);
                    this.ChartControlWorking.Chart.Series[seriesIndex].Items.Insert(itemIndex, chartSeriesItemNext);
                    this.mlb_Data_SeriesItems.ListBox.SelectedIndexChanged -= new EventHandler(Data_SeriesItems_ListBox_SelectedIndexChanged);
                    var itemString = this.mlb_Data_SeriesItems.ListBox.Items[itemIndex];
                    var itemStringNext = this.mlb_Data_SeriesItems.ListBox.Items[prevIndex];
                    this.mlb_Data_SeriesItems.ListBox.Items.Remove(itemString);
                    this.mlb_Data_SeriesItems.ListBox.Items.Remove(itemStringNext);
                    this.mlb_Data_SeriesItems.ListBox.Items.Insert(prevIndex, itemString);
                    this.mlb_Data_SeriesItems.ListBox.Items.Insert(itemIndex, itemStringNext);
                    this.mlb_Data_SeriesItems.ListBox.SelectedIndexChanged += new EventHandler(Data_SeriesItems_ListBox_SelectedIndexChanged);
                    this.mlb_Data_SeriesItems.ListBox.SelectedIndex = prevIndex;
                }
            }
        }

        /// <summary>
        /// Passes false because the list already shows this selection, so SelectSeries only has to
        /// refresh the editors and the items list.
        /// </summary>
        private void Data_Series_ListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectSeries(this.mlb_Data_Series.ListBox.SelectedIndex, false);
        }

        /// <summary>
        /// Uses the same removal pattern as for items, applied to Chart.Series and the series list.
        /// Here the series editors and the items list are refreshed through SelectSeries.
        /// </summary>
        private void Data_Series_RemoveButton_Click(object sender, EventArgs e)
        {
            if ((this.mlb_Data_Series.ListBox.Items.Count > 0) && (this.mlb_Data_Series.ListBox.SelectedIndex >= 0))
            {
                this.mlb_Data_Series.ListBox.SelectedIndexChanged -= new EventHandler(Data_Series_ListBox_SelectedIndexChanged);
                int itemIndex = this.mlb_Data_Series.ListBox.SelectedIndex;
                this.ChartControlWorking.Chart.Series.RemoveAt(itemIndex);
                this.mlb_Data_Series.ListBox.Items.RemoveAt(itemIndex);
                this.mlb_Data_Series.ListBox.SelectedIndexChanged += new EventHandler(Data_Series_ListBox_SelectedIndexChanged);
                // Keeps the selection on the same position, or steps back one when the last series
                // was removed. For example, removing index 1 of 2 selects index 0.
                this.mlb_Data_Series.ListBox.SelectedIndex = (itemIndex == this.mlb_Data_Series.ListBox.Items.Count) ?
                    itemIndex - 1 : itemIndex;
                // When no series are left, SelectSeries(-1, false) resets the editors to the chart
                // defaults and empties the items list.
                if (this.mlb_Data_Series.ListBox.SelectedIndex < 0)
                {
                    SelectSeries(-1, false);
                }

            }
        }

        /// <summary>
        /// Finds the smallest n for which no series is named "Series n", then creates that series
        /// and selects it.
        /// </summary>
        private void Data_Series_AddButton_Click(object sender, EventArgs e)
        {
            int index = 1;
            bool existFlag;
            // Each hit increments n and restarts the scan from the first series, because names can
            // be in any order. With "Series 2" then "Series 1", the first scan finds "Series 1"
            // and moves to 2. The second scan finds "Series 2" and moves to 3, and the third finds
            // nothing.
            do
            {
                existFlag = true;
                foreach (ChartSeries chartSeries in this.ChartControlWorking.Chart.Series)
                {
                    if (String.Equals(chartSeries.Name, "Series " + index))
                    {
                        existFlag = false;
                        index++;
                        break;
                    }
                }
            }
            while (existFlag == false);
            // The new series takes the chart's DefaultType as its type.
            CreateSeries("Series " + index, System.Drawing.Color.Empty, System.Drawing.Color.Empty, this.ChartControlWorking.Chart.DefaultType, this.ChartControlWorking.Chart);
            this.mlb_Data_Series.ListBox.Items.Add("Series " + index);
            // Selecting by text picks the new entry, since no other series has that name. The
            // attached handler then loads it through SelectSeries.
            this.mlb_Data_Series.ListBox.SelectedItem = "Series " + index;
        }

        /// <summary>
        /// Swaps the selected series with the next one, in Chart.Series and in the list, using the
        /// same remove-both, insert-lower-first steps as the item moves. nextIndex &gt; 0 rejects
        /// the no-selection case, and the upper bound rejects the last series.
        /// </summary>
        private void Data_Series_DownButton_Click(object sender, EventArgs e)
        {
            int itemIndex = this.mlb_Data_Series.ListBox.SelectedIndex;
            int nextIndex = itemIndex + 1;
            if ((nextIndex > 0) && (nextIndex < this.mlb_Data_Series.ListBox.Items.Count))
            {
                var chartSeries = this.ChartControlWorking.Chart.Series[itemIndex];
                var chartSeriesNext = this.ChartControlWorking.Chart.Series[nextIndex];
                this.ChartControlWorking.Chart.Series.Remove(chartSeries);
                this.ChartControlWorking.Chart.Series.Remove(chartSeriesNext);
                this.ChartControlWorking.Chart.Series.Insert(itemIndex, chartSeriesNext);
                this.ChartControlWorking.Chart.Series.Insert(nextIndex, chartSeries);
                this.mlb_Data_Series.ListBox.SelectedIndexChanged -= new EventHandler(Data_Series_ListBox_SelectedIndexChanged);
                var itemString = this.mlb_Data_Series.ListBox.Items[itemIndex];
                var itemStringNext = this.mlb_Data_Series.ListBox.Items[nextIndex];
                this.mlb_Data_Series.ListBox.Items.Remove(itemString);
                this.mlb_Data_Series.ListBox.Items.Remove(itemStringNext);
                this.mlb_Data_Series.ListBox.Items.Insert(itemIndex, itemStringNext);
                this.mlb_Data_Series.ListBox.Items.Insert(nextIndex, itemString);
                this.mlb_Data_Series.ListBox.SelectedIndexChanged += new EventHandler(Data_Series_ListBox_SelectedIndexChanged);
                this.mlb_Data_Series.ListBox.SelectedIndex = nextIndex;
            }
        }

        /// <summary>
        /// Swaps the selected series with the one above it. prevIndex &gt;= 0 rejects the first
        /// series and the no-selection case.
        /// </summary>
        private void Data_Series_UpButton_Click(object sender, EventArgs e)
        {
            int itemIndex = this.mlb_Data_Series.ListBox.SelectedIndex;
            int prevIndex = itemIndex - 1;
            if (prevIndex >= 0)
            {
                var chartSeries = this.ChartControlWorking.Chart.Series[itemIndex];
                var chartSeriesNext = this.ChartControlWorking.Chart.Series[prevIndex];
                this.ChartControlWorking.Chart.Series.Remove(chartSeries);
                this.ChartControlWorking.Chart.Series.Remove(chartSeriesNext);
                this.ChartControlWorking.Chart.Series.Insert(prevIndex, chartSeries);
                this.ChartControlWorking.Chart.Series.Insert(itemIndex, chartSeriesNext);
                this.mlb_Data_Series.ListBox.SelectedIndexChanged -= new EventHandler(Data_Series_ListBox_SelectedIndexChanged);
                var itemString = this.mlb_Data_Series.ListBox.Items[itemIndex];
                var itemStringNext = this.mlb_Data_Series.ListBox.Items[prevIndex];
                this.mlb_Data_Series.ListBox.Items.Remove(itemString);
                this.mlb_Data_Series.ListBox.Items.Remove(itemStringNext);
                this.mlb_Data_Series.ListBox.Items.Insert(prevIndex, itemString);
                this.mlb_Data_Series.ListBox.Items.Insert(itemIndex, itemStringNext);
                this.mlb_Data_Series.ListBox.SelectedIndexChanged += new EventHandler(Data_Series_ListBox_SelectedIndexChanged);
                this.mlb_Data_Series.ListBox.SelectedIndex = prevIndex;
            }
        }
        /// <summary>
        /// Detaches every Data tab handler, so that filling the drop-downs, lists and text boxes
        /// from code does not write back into the chart. Removing a handler that is not attached
        /// does nothing in C#, so this call is harmless on the first run.
        /// </summary>
        private void RemoveEventDataTabControls()
        {
            this.btn_Data_Edit.Click -= new EventHandler(btn_Data_Edit_Click);
            this.ddl_Data_DataSource.DropDownClosed -= new EventHandler(ddl_Data_DataSource_DropDownClosed);
            this.ddl_Data_AxisLabels.DropDownClosed -= new EventHandler(ddl_Data_AxisLabels_DropDownClosed);
            this.ddl_Data_SeriesLabels.DropDownClosed -= new EventHandler(ddl_Data_SeriesLabels_DropDownClosed);
            this.ddl_Data_SeriesX.DropDownClosed -= new EventHandler(ddl_Data_SeriesX_DropDownClosed);
            this.ddl_Data_SeriesX2.DropDownClosed -= new EventHandler(ddl_Data_SeriesX2_DropDownClosed);
            this.ddl_Data_SeriesY.DropDownClosed -= new EventHandler(ddl_Data_SeriesY_DropDownClosed);
            this.ddl_Data_SeriesY2.DropDownClosed -= new EventHandler(ddl_Data_SeriesY2_DropDownClosed);
            this.ddl_Data_GroupColumn.DropDownClosed -= new EventHandler(ddl_Data_GroupColumn_DropDownClosed);
            this.ddl_Data_SeriesType.SelectedIndexChanged -= new EventHandler(ddl_Data_SeriesType_SelectedIndexChanged);
            // Data_Series
            this.mlb_Data_Series.UpButton.Click -= new EventHandler(Data_Series_UpButton_Click);
            this.mlb_Data_Series.DownButton.Click -= new EventHandler(Data_Series_DownButton_Click);
            this.mlb_Data_Series.AddButton.Click -= new EventHandler(Data_Series_AddButton_Click);
            this.mlb_Data_Series.RemoveButton.Click -= new EventHandler(Data_Series_RemoveButton_Click);
            this.mlb_Data_Series.ListBox.SelectedIndexChanged -= new EventHandler(Data_Series_ListBox_SelectedIndexChanged);
            // Data_SeriesItems
            this.mlb_Data_SeriesItems.UpButton.Click -= new EventHandler(Data_SeriesItems_UpButton_Click);
            this.mlb_Data_SeriesItems.DownButton.Click -= new EventHandler(Data_SeriesItems_DownButton_Click);
            this.mlb_Data_SeriesItems.AddButton.Click -= new EventHandler(Data_SeriesItems_AddButton_Click);
            this.mlb_Data_SeriesItems.RemoveButton.Click -= new EventHandler(Data_SeriesItems_RemoveButton_Click);
            this.mlb_Data_SeriesItems.ListBox.SelectedIndexChanged -= new EventHandler(Data_SeriesItems_ListBox_SelectedIndexChanged);
            // Data_SeriesItemsProperties
            this.tb_Data_SeriesItemsName.Leave -= new EventHandler(tb_Data_SeriesItemsName_Leave);
            this.tb_Data_SeriesItemsLabel.Leave -= new EventHandler(tb_Data_SeriesItemsLabel_Leave);
            this.tb_Data_SeriesItemsX.Leave -= new EventHandler(tb_Data_SeriesItemsX_Leave);
            this.tb_Data_SeriesItemsX2.Leave -= new EventHandler(tb_Data_SeriesItemsX2_Leave);
            this.tb_Data_SeriesItemsY.Leave -= new EventHandler(tb_Data_SeriesItemsY_Leave);
            this.tb_Data_SeriesItemsY2.Leave -= new EventHandler(tb_Data_SeriesItemsY2_Leave);
            this.tb_Data_SeriesName.Leave -= new EventHandler(tb_Data_SeriesName_Leave);
            this.linkLabel3.Click -= new EventHandler(linkLabel3_Click);
        }

        /// <summary>
        /// Rebuilds the Data tab from the working chart. The handlers stay detached for the whole
        /// rebuild and are reattached only as the last step, so selections made while filling never
        /// reach the change handlers.
        /// </summary>
        private void InitData()
        {
            RemoveEventDataTabControls();
            // Runs before the series are loaded. It picks the data source entry and switches the
            // panels between manual and bound mode.
            FillDataSourceIds();
            FillFromEnum(this.ddl_Data_SeriesType, typeof(ChartSeriesType));
            InitSeries();
            if (this.ChartControlWorking.Chart.Series.Count > 0)
            {
                // The tab layout follows the first series' type. With no series, ManageTabData is
                // not called.
                ManageTabData(this.ChartControlWorking.Chart.Series[0].Type);
            }
            AddEventDataTabControls();
        }

        /// <summary>
        /// Lists the series names in Chart.Series order, so a list index equals a series index. The
        /// first series is selected with changeSelectedIndex true because the freshly cleared list
        /// has no selection. With no series, nothing is selected here.
        /// </summary>
        private void InitSeries()
        {
            this.mlb_Data_Series.ListBox.Items.Clear();
            foreach (ChartSeries chartSeries in this.ChartControlWorking.Chart.Series)
            {
                this.mlb_Data_Series.ListBox.Items.Add(chartSeries.Name);
            }
            if (this.ChartControlWorking.Chart.Series.Count > 0)
            {
                SelectSeries(0, true);
            }
        }

        /// <summary>
        /// Fills the items list for the series selected in the list. It reads the list's
        /// SelectedIndex rather than a parameter, so callers must update that selection first.
        /// </summary>
        private void InitSeriesItems()
        {
            int index = this.mlb_Data_Series.ListBox.SelectedIndex;

            this.mlb_Data_SeriesItems.ListBox.Items.Clear();
            if (index >= 0)
            {
                foreach (var item in this.ChartControlWorking.Chart.Series[index].Items)
                {
                    // Each entry is the item's name, or its coordinate summary when the name is
                    // empty.
                    string itemString = GetItemMark(item);
                    this.mlb_Data_SeriesItems.ListBox.Items.Add(itemString);
                }
                if (this.ChartControlWorking.Chart.Series[index].Items.Count > 0)
                {
                    // Selecting the first entry raises SelectedIndexChanged, which loads that item
                    // into the text boxes when the handler is attached.
                    this.mlb_Data_SeriesItems.ListBox.SelectedIndex = 0;
                }
                else
                {
                    // With no items in the series, the item text boxes are emptied so they do not
                    // keep showing an item from a previously selected series.
                    this.tb_Data_SeriesItemsName.Text = "";
                    this.tb_Data_SeriesItemsLabel.Text = "";
                    this.tb_Data_SeriesItemsX.Text = "";
                    this.tb_Data_SeriesItemsY.Text = "";
                    this.tb_Data_SeriesItemsX2.Text = "";
                    this.tb_Data_SeriesItemsY2.Text = "";
                }
            }
            else
            {
                // With no series selected, the text boxes are emptied in the same way.
                this.tb_Data_SeriesItemsName.Text = "";
                this.tb_Data_SeriesItemsLabel.Text = "";
                this.tb_Data_SeriesItemsX.Text = "";
                this.tb_Data_SeriesItemsY.Text = "";
                this.tb_Data_SeriesItemsX2.Text = "";
                this.tb_Data_SeriesItemsY2.Text = "";
            }
        }

        /// <summary>
        /// Builds the list text for an item: its Name when that is not empty, otherwise every
        /// non-NaN value in the order X, X2, Y, Y2, joined by ", ". For example, an unnamed item
        /// with X 1.5, Y 3 and NaN X2 and Y2 gives "X=1.5, Y=3".
        /// </summary>
        private static string GetItemMark(ChartSeriesItem seriesItem)
        {
            string itemString = seriesItem.Name;
            if (String.IsNullOrEmpty(itemString))
            {
                // Values are cast to float both for the NaN test and for the text. When all four
                // are NaN, the item's Name is returned unchanged.
                if (!float.IsNaN((float)seriesItem.XValue))
                {
                    itemString = "X=" + (float)seriesItem.XValue;
                }
                if (!float.IsNaN((float)seriesItem.XValue2))
                {
                    // The separator is added only after an earlier part exists, so the text never
                    // starts with ", ".
                    if (!String.IsNullOrEmpty(itemString))
                    {
                        itemString += ", ";
                    }
                    itemString += "X2=" + (float)seriesItem.XValue2;
                }
                if (!float.IsNaN((float)seriesItem.YValue))
                {
                    if (!String.IsNullOrEmpty(itemString))
                    {
                        itemString += ", ";
                    }
                    itemString += "Y=" + (float)seriesItem.YValue;
                }
                if (!float.IsNaN((float)seriesItem.YValue2))
                {
                    if (!String.IsNullOrEmpty(itemString))
                    {
                        itemString += ", ";
                    }
                    itemString += "Y2=" + (float)seriesItem.YValue2;
                }
            }
            return itemString;
        }

        /// <summary>
        /// Shows the series at index in the series editors, or resets them to chart defaults when
        /// index is -1. In both cases the items list is rebuilt last.
        /// </summary>
        private void SelectSeries(int index, bool changeSelectedIndex)
        {
            if (index >= 0)
            {
                // Callers pass true when the list does not show index yet. InitSeriesItems reads
                // the list's SelectedIndex, so the list must match index before it runs.
                if (changeSelectedIndex)
                {
                    this.mlb_Data_Series.ListBox.SelectedIndex = index;
                }

                // An empty column name is shown as the "(None)" entry. Any other name is selected
                // as it is in the drop-down.
                this.ddl_Data_SeriesY.SelectedItem = (this.ChartControlWorking.Chart.Series[index].DataYColumn.Length == 0)
                                                   ? "(None)"
                                                   : this.ChartControlWorking.Chart.Series[index].DataYColumn;
                this.ddl_Data_SeriesX.SelectedItem = (this.ChartControlWorking.Chart.Series[index].DataXColumn.Length == 0)
                                                   ? "(None)"
                                                   : this.ChartControlWorking.Chart.Series[index].DataXColumn;
                this.ddl_Data_SeriesY2.SelectedItem = (this.ChartControlWorking.Chart.Series[index].DataYColumn2.Length == 0)
                                                   ? "(None)"
                                                   : this.ChartControlWorking.Chart.Series[index].DataYColumn2;
                this.ddl_Data_SeriesX2.SelectedItem = (this.ChartControlWorking.Chart.Series[index].DataXColumn2.Length == 0)
                                                   ? "(None)"
                                                   : this.ChartControlWorking.Chart.Series[index].DataXColumn2;
                this.ddl_Data_SeriesLabels.SelectedItem = (this.ChartControlWorking.Chart.Series[index].DataLabelsColumn.Length == 0)
                                                   ? "(None)"
                                                   : this.ChartControlWorking.Chart.Series[index].DataLabelsColumn;
                // The type drop-down is filled from the ChartSeriesType enum, and ToString of the
                // series type selects the matching entry.
                this.ddl_Data_SeriesType.SelectedItem = this.ChartControlWorking.Chart.Series[index].Type.ToString();
                this.tb_Data_SeriesName.Text = this.ChartControlWorking.Chart.Series[index].Name;
            }
            else
            {
                this.tb_Data_SeriesName.Text = "";
                // With no series, the type shows the chart's DefaultType and every column
                // drop-down shows "(None)".
                this.ddl_Data_SeriesType.SelectedItem = this.ChartControlWorking.Chart.DefaultType.ToString();
                this.ddl_Data_SeriesLabels.SelectedItem = "(None)";
                this.ddl_Data_SeriesX2.SelectedItem = "(None)";
                this.ddl_Data_SeriesY2.SelectedItem = "(None)";
                this.ddl_Data_SeriesX.SelectedItem = "(None)";
                this.ddl_Data_SeriesY.SelectedItem = "(None)";
            }
            InitSeriesItems();
        }

        /// <summary>
        /// Loads the item at index in the selected series into the text boxes. If either index is
        /// negative, all six boxes are emptied.
        /// </summary>
        private void SelectSeriesItem(int index)
        {
            int indexMain = this.mlb_Data_Series.ListBox.SelectedIndex;
            if ((indexMain >= 0) && (index >= 0))
            {
                this.tb_Data_SeriesItemsName.Text = this.ChartControlWorking.Chart.Series[indexMain].Items[index].Name;
                this.tb_Data_SeriesItemsLabel.Text = this.ChartControlWorking.Chart.Series[indexMain].Items[index].Label.TextBlock.Text;
                // NaN marks an unset value and is shown as an empty box. Any other value goes in
                // through NumberValue as a float.
                if (float.IsNaN((float)this.ChartControlWorking.Chart.Series[indexMain].Items[index].XValue))
                {
                    this.tb_Data_SeriesItemsX.Text = "";
                }
                else
                {
                    this.tb_Data_SeriesItemsX.NumberValue = (float)this.ChartControlWorking.Chart.Series[indexMain].Items[index].XValue;
                }
                if (float.IsNaN((float)this.ChartControlWorking.Chart.Series[indexMain].Items[index].YValue))
                {
                    this.tb_Data_SeriesItemsY.Text = "";
                }
                else
                {
                    this.tb_Data_SeriesItemsY.NumberValue = (float)this.ChartControlWorking.Chart.Series[indexMain].Items[index].YValue;
                }
                if (float.IsNaN((float)this.ChartControlWorking.Chart.Series[indexMain].Items[index].XValue2))
                {
                    this.tb_Data_SeriesItemsX2.Text = "";
                }
                else
                {
                    this.tb_Data_SeriesItemsX2.NumberValue = (float)this.ChartControlWorking.Chart.Series[indexMain].Items[index].XValue2;
                }
                if (float.IsNaN((float)this.ChartControlWorking.Chart.Series[indexMain].Items[index].YValue2))
                {
                    this.tb_Data_SeriesItemsY2.Text = "";
                }
                else
                {
                    this.tb_Data_SeriesItemsY2.NumberValue = (float)this.ChartControlWorking.Chart.Series[indexMain].Items[index].YValue2;
                }
            }
            else
            {
                this.tb_Data_SeriesItemsX.Text = "";
                this.tb_Data_SeriesItemsY.Text = "";
                this.tb_Data_SeriesItemsX2.Text = "";
                this.tb_Data_SeriesItemsY2.Text = "";
                this.tb_Data_SeriesItemsName.Text = "";
                this.tb_Data_SeriesItemsLabel.Text = "";
            }
        }
        #endregion

        #region Logic data

        #region Wizard Data DataSource

        /// <summary>
        /// Rebuilds the data source drop-down as "(None)", then the names from GetDataSourcesList,
        /// then "&lt;New Data Source...&gt;". It selects the name equal to
        /// GetSelectedDataSourceName, ignoring case, or "(None)" when nothing matches.
        /// </summary>
        private void FillDataSourceIds()
        {
            this.ddl_Data_DataSource.Items.Clear();
            this.ddl_Data_DataSource.Items.Add("(None)");
            this.ddl_Data_DataSource.SelectedIndex = 0;
            // count is the list index of the next name, and names start at 1 after "(None)". For
            // example, with names A and B and a current name of "b", A is added at 1 without a
            // match and count becomes 2; B then matches and is selected at 2.
            int count = 1;
            var dataSourceNames = this.GetDataSourcesList();
            string currentDataSourceName = this.GetSelectedDataSourceName();
            foreach (string name in dataSourceNames)
            {
                this.ddl_Data_DataSource.Items.Add(name);
                if (String.Compare(name, currentDataSourceName, true) == 0)
                {
                    this.ddl_Data_DataSource.SelectedIndex = count;
                }
                else
                {
                    count++;
                }
            }
            // Added after the loop so that it is always the last entry.
            this.ddl_Data_DataSource.Items.Add("<New Data Source...>");

            // "(None)" means the data is entered by hand. Item editing and its buttons are turned
            // on, and Edit and the binding panels are turned off.
            if (this.ddl_Data_DataSource.SelectedIndex == 0)
            {
                this.btn_Data_Edit.Enabled = false;
                this.p_Data_DataboundMessage.Visible = false;
                this.p_Data_SeriesItemsProperties.Enabled = true;
                this.p_Data_SeriesBindOptions.Enabled = false;
                this.p_Data_AxisDataBind.Enabled = false;
                this.p_Data_GroupColumn.Enabled = false;
                this.mlb_Data_SeriesItems.EnableButtons = true;
                this.mlb_Data_SeriesItems.UpButton.Enabled = true;
                this.mlb_Data_SeriesItems.DownButton.Enabled = true;
                this.mlb_Data_SeriesItems.AddButton.Enabled = true;
                this.mlb_Data_SeriesItems.RemoveButton.Enabled = true;
            }
            else
            {
                // A bound data source turns this around. Item editing and its buttons are turned
                // off, the binding panels and Edit are turned on, and GetData is called.
                this.btn_Data_Edit.Enabled = true;
                this.p_Data_DataboundMessage.Visible = true;
                this.p_Data_SeriesItemsProperties.Enabled = false;
                this.p_Data_SeriesBindOptions.Enabled = true;
                this.p_Data_AxisDataBind.Enabled = true;
                this.p_Data_GroupColumn.Enabled = true;
                this.mlb_Data_SeriesItems.EnableButtons = false;
                this.mlb_Data_SeriesItems.UpButton.Enabled = false;
                this.mlb_Data_SeriesItems.DownButton.Enabled = false;
                this.mlb_Data_SeriesItems.AddButton.Enabled = false;
                this.mlb_Data_SeriesItems.RemoveButton.Enabled = false;
                this.GetData();
            }
            // Runs after either branch, passing the items list box to the items control once its
            // button states are set.
            this.mlb_Data_SeriesItems.listBox_ItemsChanged(this.mlb_Data_SeriesItems.ListBox);
        }
        #endregion
        #endregion
    }
}
