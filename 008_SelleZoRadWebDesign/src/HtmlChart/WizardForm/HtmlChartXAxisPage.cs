/*
 * Edits the x-axis of a RadHtmlChart on a wizard page. On Load the axis's visibility, reversal,
 * min, max, step and crossing value fill the checkboxes and number boxes, and its items are copied
 * into a working AxisItemCollection mirrored row for row by the ListBox of lbAxisItems. Initialize
 * sets the chart and wires the up, down, add, remove and selection handlers. Those handlers change
 * both lists only through AddAxisItem, AxisItemRemoveAt and InsertAxisItem, which keeps them
 * index-aligned. Save writes the controls back and replaces the axis's Items with the working
 * collection, after first committing any pending label text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelleZo.Rad.Charting;
using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web.UI.HtmlChart.PlotArea;

/// <summary>
/// HtmlChart page for configuring the x-axis. 
/// </summary>
namespace SelleZo.Rad.Web.Design.HtmlChart.WizardForm
{
    public class HtmlChartXAxisPage : WizardPage, IWizardPage
    {
        #region Member Variables
        private RadHtmlChart chart;
        /// <summary>
        /// The ListBox inside lbAxisItems; row i holds the label string of axisItems[i], so every
        /// index read from it is used directly on axisItems.
        /// </summary>
        private ListBox axisItemsListBox;
        /// <summary>
        /// Working list of axis items; it reaches the chart only when SaveXAxisItems runs.
        /// </summary>
        private AxisItemCollection axisItems;
        /// <summary>
        /// Seed for default labels "Axis item N"; GetNextAxisItemLabelText moves it forward and
        /// stores the number last used.
        /// </summary>
        private int addedItemsCount = 1;
        #endregion
        #region Constructor
        public HtmlChartXAxisPage()
        {
            InitializeComponent();

            axisItems = new AxisItemCollection();
            // Read after InitializeComponent, because lbAxisItems exists only once that method has
            // run.
            axisItemsListBox = lbAxisItems.ListBox;
        }
        #endregion

        #region Public Methods
        public void Save()
        {
            SaveXAxisProperties();
        }

        public void Initialize()
        {
            // Component is cast without a check; the handlers wired next are added on each call.
            chart = (RadHtmlChart)Component;
            AddEventData();
        }
        #endregion
        #region Private Methods
        private void SaveXAxisProperties()
        {
            ChartXAxis xAxis = chart.PlotArea.XAxis;

            xAxis.Visible = chb_XAxis_Visible.Checked;
            xAxis.Reversed = chb_XAxis_Reversed.Checked;

            // Each NumberEdit is set to allow decimals and negatives, and its DecimalValue goes to
            // the axis as is.
            xAxis.MaxValue = txt_XAxis_MaxValue.DecimalValue;
            xAxis.MinValue = txt_XAxis_MinValue.DecimalValue;

            xAxis.Step = txt_XAxis_Step.DecimalValue;
            xAxis.AxisCrossingValue = txt_XAxis_AxisCrossingValue.DecimalValue;

            // Items are saved last, after the scalar properties.
            SaveXAxisItems();
        }

        private void SaveXAxisItems()
        {
            //ensures that any unsaved changes of the axis items will be correctly applied
            SetSelectedAxisItemText(txtAxisItemLabelText.Text);

            //clears the axis items of the xaxis of the chart and applies the changes made
            //in the dialog (be the changes applied taken from the member collection)
            ChartXAxis xAxis = chart.PlotArea.XAxis;
            // Clearing first makes the chart hold exactly the working list, so items removed in
            // the dialog disappear from the axis.
            xAxis.Items.Clear();
            //put the modified items to the xaxis
            foreach (object item in axisItems)
            {
                xAxis.Items.Add(item as AxisItem);
            }
        }
        private void AddEventData()
        {
            //subscribe to the events of the ListBoxManager
            lbAxisItems.UpButton.Click += new System.EventHandler(lbAxisItems_UpButton_Click);
            lbAxisItems.DownButton.Click += new System.EventHandler(lbAxisItems_DownButton_Click);
            lbAxisItems.AddButton.Click += new System.EventHandler(lbAxisItems_AddButton_Click);
            lbAxisItems.RemoveButton.Click += new System.EventHandler(lbAxisItems_RemoveButton_Click);

            //add event handler to enable editing of the label text of axis items
            lbAxisItems.ListBox.SelectedIndexChanged += new System.EventHandler(
                this.lbAxisItems_ListBox_SelectedIndexChanged
            );
        }

        /// <summary>
        /// Moves the selected item up one row by removing it and reinserting it at the previous
        /// index in both lists.
        /// </summary>
        private void lbAxisItems_UpButton_Click(object sender, System.EventArgs e)
        {
            int oldIndex = axisItemsListBox.SelectedIndex;
            int newIndex = oldIndex - 1;
            // Rejects the first row (0 - 1 = -1) and no selection (-1 - 1 = -2).
            if (newIndex > -1)
            {
                AxisItem item = axisItems[oldIndex];
                this.AxisItemRemoveAt(oldIndex);
                this.InsertAxisItem(newIndex, item);

                // Reselects the moved row, since removing the selected row drops the selection.
                axisItemsListBox.SelectedIndex = newIndex;
            }
        }

        private void lbAxisItems_DownButton_Click(object sender, System.EventArgs e)
        {
            int oldIndex = axisItemsListBox.SelectedIndex;
            int newIndex = oldIndex + 1;
            // "> 0" rejects no selection (-1 + 1 = 0), and "< Count" rejects the last row: with 3
            // rows and row 2 selected, 3 < 3 fails.
            if (newIndex > 0 && newIndex < axisItemsListBox.Items.Count)
            {
                AxisItem item = axisItems[oldIndex];
                this.AxisItemRemoveAt(oldIndex);
                this.InsertAxisItem(newIndex, item);

                axisItemsListBox.SelectedIndex = newIndex;
            }
        }

        private void lbAxisItems_AddButton_Click(object sender, System.EventArgs e)
        {
            //create a new item and add it to the list box
            AxisItem item = new AxisItem();
            item.LabelText = this.GetNextAxisItemLabelText();
            this.AddAxisItem(item);

            // Selecting the new last row raises SelectedIndexChanged, which puts its label in the
            // text box.
            axisItemsListBox.SelectedIndex = axisItemsListBox.Items.Count - 1;

            // Tells the ManagedListBox that its rows changed, as LoadXAxisProperties does to
            // update the controls' visibility.
            lbAxisItems.listBox_ItemsChanged(lbAxisItems.ListBox);
        }

        private void lbAxisItems_RemoveButton_Click(object sender, System.EventArgs e)
        {
            int selectedIndex = axisItemsListBox.SelectedIndex;
            if (selectedIndex > -1)
            {
                this.AxisItemRemoveAt(selectedIndex);

                lbAxisItems.listBox_ItemsChanged(lbAxisItems.ListBox);

                // Keeps the same index so the next row becomes selected. If the last row was
                // removed, the row above is selected: with 3 rows, removing row 2 leaves Count 2
                // and selects row 1. If the list is now empty, nothing is selected.
                if (selectedIndex < axisItemsListBox.Items.Count)
                {
                    axisItemsListBox.SelectedIndex = selectedIndex;
                }
                else if (selectedIndex != 0)
                {
                    axisItemsListBox.SelectedIndex = selectedIndex - 1;
                }
            }
        }

        /// <summary>
        /// The candidate number is the larger of the counter and Count + 1, then it is raised past
        /// any label already in use. Example: one item "Axis item 2", counter 2, so the candidate
        /// is 2, which is taken, so the result is "Axis item 3" and the counter becomes 3.
        /// </summary>
        private string GetNextAxisItemLabelText()
        {
            int nextItemIndex = this.addedItemsCount++;
            int itemCount = axisItems.Count + 1;
            if (nextItemIndex < itemCount) nextItemIndex = itemCount;

            while (this.AxisItemWithTheSameLabelExists(nextItemIndex))
                nextItemIndex++;
            
            // Overwrites the post-increment above, so the counter holds the number just used.
            this.addedItemsCount = nextItemIndex;
            return "Axis item " + this.addedItemsCount;
        }

        /// <summary>
        /// Linear scan that compares the exact text "Axis item N"; it returns true at the first
        /// match.
        /// </summary>
        private bool AxisItemWithTheSameLabelExists(int nextItemIndex)
        {
            bool result = false;

            foreach (object item in axisItems)
            {
                if (((AxisItem)item).LabelText == "Axis item " + nextItemIndex)
                {
                    return true;
                }
            }

            return result;
        }

        private void HtmlChartXAxisPage_Load(object sender, EventArgs e)
        {
            chart = (RadHtmlChart)Component;

            // Without a component, the controls keep their designer defaults.
            if (chart != null)
            {
                LoadXAxisProperties();
            }
        }

        private void LoadXAxisProperties()
        {
            ChartXAxis xAxis = chart.PlotArea.XAxis;

            if (xAxis.Visible == true)
            {
                chb_XAxis_Visible.Checked = true;
            }
            else
            {
                chb_XAxis_Visible.Checked = false;
            }

            chb_XAxis_Reversed.Checked = xAxis.Reversed;

            txt_XAxis_MaxValue.Text = xAxis.MaxValue.ToString();
            txt_XAxis_MinValue.Text = xAxis.MinValue.ToString();
            txt_XAxis_Step.Text = xAxis.Step.ToString();
            txt_XAxis_AxisCrossingValue.Text = xAxis.AxisCrossingValue.ToString();

            foreach (AxisItem item in xAxis.Items)
            {
                // Goes through AddAxisItem so the working collection and the list rows fill in
                // step.
                AddAxisItem(item);
            }

            //update controls' visibility
            lbAxisItems.listBox_ItemsChanged(lbAxisItems.ListBox);
        }

        private void lbAxisItems_ListBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            AxisItem item = GetSelectedAxisItem();

            // Clears the text box when nothing is selected.
            txtAxisItemLabelText.Text = item != null ? item.LabelText : "";
        }

        private void txtAxisItemLabelText_Leave(object sender, System.EventArgs e)
        {
            // Commits the edited label when focus leaves the text box; SaveXAxisItems does the
            // same for edits still in the box.
            SetSelectedAxisItemText(txtAxisItemLabelText.Text);
        }

        private void SetSelectedAxisItemText(string text)
        {
            AxisItem selectedAxisItem = GetSelectedAxisItem();
            if (selectedAxisItem != null)
            {
                //set the new text
                selectedAxisItem.LabelText = text;

                int seletedIndex = axisItemsListBox.SelectedIndex;
                //set the new text visible
                if (!string.IsNullOrEmpty(text) && (string)axisItemsListBox.SelectedItem != text)
                {
                    // String rows can't be edited in place, so the row is replaced at the same
                    // index.
                    axisItemsListBox.Items.RemoveAt(seletedIndex);
                    axisItemsListBox.Items.Insert(seletedIndex, text);
                    // Restoring the selection raises SelectedIndexChanged again, which reloads the
                    // same label into the text box.
                    axisItemsListBox.SelectedIndex = seletedIndex; //restore the selected item
                }
            }
        }

        private AxisItem GetSelectedAxisItem()
        {
            // Relies on the two lists being index-aligned.
            return (axisItemsListBox.SelectedIndex > -1) ?
                axisItems[axisItemsListBox.SelectedIndex] :
                null;
        }
        #endregion

        #region Private Methods to Add, Remove and Insert Axis Items (Modified to Add or Remove in 2 Lists!)
        /// <summary>
        /// Each helper below applies the same change to axisItems and to the list rows at the same
        /// index; changing only one list would misalign GetSelectedAxisItem and the move handlers.
        /// </summary>
        private void AddAxisItem(AxisItem item)
        {
            axisItems.Add(item);

            axisItemsListBox.Items.Add(item.LabelText);
        }

        private void AxisItemRemoveAt(int index)
        {
            axisItems.RemoveAt(index);

            axisItemsListBox.Items.RemoveAt(index);
        }

        private void InsertAxisItem(int index, AxisItem item)
        {
            axisItems.Insert(index, item);

            axisItemsListBox.Items.Insert(index, item.LabelText);
        }
        #endregion

        //Dispose 
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on explicit disposal.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Controls Generated Code
        private System.Windows.Forms.GroupBox gb_XAxis_Properties;
        private System.Windows.Forms.CheckBox chb_XAxis_Visible;
        /// <summary>
        /// NumberEdit fields feed DecimalValue into SaveXAxisProperties and take their text from
        /// LoadXAxisProperties.
        /// </summary>
        private NumberEdit txt_XAxis_AxisCrossingValue;
        private System.Windows.Forms.CheckBox chb_XAxis_Reversed;
        private NumberEdit txt_XAxis_Step;
        private System.Windows.Forms.Label lb_XAxis_AxisCrossingValue;
        private NumberEdit txt_XAxis_MinValue;
        private System.Windows.Forms.Label lb_XAxis_MaxValue;
        private System.Windows.Forms.Label lb_XAxis_MinValue;
        private NumberEdit txt_XAxis_MaxValue;
        private System.Windows.Forms.Label lb_XAxis_Step;
        private System.Windows.Forms.GroupBox gb_AxisItems;
        private System.Windows.Forms.TextBox txtAxisItemLabelText;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Provides the ListBox plus the up, down, add and remove buttons that AddEventData
        /// subscribes to.
        /// </summary>
        private SelleZo.Rad.Charting.ManagedListBox lbAxisItems;
        private System.ComponentModel.IContainer components;
        #endregion
        #region Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gb_XAxis_Properties = new System.Windows.Forms.GroupBox();
            this.chb_XAxis_Visible = new System.Windows.Forms.CheckBox();
            this.txt_XAxis_AxisCrossingValue = new SelleZo.Rad.Web.Design.HtmlChart.WizardForm.NumberEdit();
            this.chb_XAxis_Reversed = new System.Windows.Forms.CheckBox();
            this.txt_XAxis_Step = new SelleZo.Rad.Web.Design.HtmlChart.WizardForm.NumberEdit();
            this.lb_XAxis_AxisCrossingValue = new System.Windows.Forms.Label();
            this.txt_XAxis_MinValue = new SelleZo.Rad.Web.Design.HtmlChart.WizardForm.NumberEdit();
            this.lb_XAxis_MaxValue = new System.Windows.Forms.Label();
            this.lb_XAxis_MinValue = new System.Windows.Forms.Label();
            this.txt_XAxis_MaxValue = new SelleZo.Rad.Web.Design.HtmlChart.WizardForm.NumberEdit();
            this.lb_XAxis_Step = new System.Windows.Forms.Label();
            this.gb_AxisItems = new System.Windows.Forms.GroupBox();
            this.txtAxisItemLabelText = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lbAxisItems = new SelleZo.Rad.Charting.ManagedListBox();
            this.gb_XAxis_Properties.SuspendLayout();
            this.gb_AxisItems.SuspendLayout();
            this.SuspendLayout();
            // 
            // gb_XAxis_Properties
            // 
            this.gb_XAxis_Properties.Controls.Add(this.chb_XAxis_Visible);
            this.gb_XAxis_Properties.Controls.Add(this.txt_XAxis_AxisCrossingValue);
            this.gb_XAxis_Properties.Controls.Add(this.chb_XAxis_Reversed);
            this.gb_XAxis_Properties.Controls.Add(this.txt_XAxis_Step);
            this.gb_XAxis_Properties.Controls.Add(this.lb_XAxis_AxisCrossingValue);
            this.gb_XAxis_Properties.Controls.Add(this.txt_XAxis_MinValue);
            this.gb_XAxis_Properties.Controls.Add(this.lb_XAxis_MaxValue);
            this.gb_XAxis_Properties.Controls.Add(this.lb_XAxis_MinValue);
            this.gb_XAxis_Properties.Controls.Add(this.txt_XAxis_MaxValue);
            this.gb_XAxis_Properties.Controls.Add(this.lb_XAxis_Step);
            this.gb_XAxis_Properties.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.gb_XAxis_Properties.Location = new System.Drawing.Point(10, 10);
            this.gb_XAxis_Properties.Name = "gb_XAxis_Properties";
            this.gb_XAxis_Properties.Size = new System.Drawing.Size(284, 402);
            this.gb_XAxis_Properties.TabIndex = 0;
            this.gb_XAxis_Properties.TabStop = false;
            this.gb_XAxis_Properties.Text = "Axis Properties";
            // 
            // chb_XAxis_Visible
            // 
            this.chb_XAxis_Visible.AutoSize = true;
            this.chb_XAxis_Visible.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.chb_XAxis_Visible.Location = new System.Drawing.Point(10, 30);
            this.chb_XAxis_Visible.Name = "chb_XAxis_Visible";
            this.chb_XAxis_Visible.Size = new System.Drawing.Size(62, 19);
            this.chb_XAxis_Visible.TabIndex = 1;
            this.chb_XAxis_Visible.Text = "Visible";
            this.chb_XAxis_Visible.UseVisualStyleBackColor = true;
            // 
            // txt_XAxis_AxisCrossingValue
            // 
            this.txt_XAxis_AxisCrossingValue.AllowDecimal = true;
            this.txt_XAxis_AxisCrossingValue.AllowNegative = true;
            this.txt_XAxis_AxisCrossingValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.txt_XAxis_AxisCrossingValue.Location = new System.Drawing.Point(133, 205);
            this.txt_XAxis_AxisCrossingValue.Name = "txt_XAxis_AxisCrossingValue";
            this.txt_XAxis_AxisCrossingValue.Size = new System.Drawing.Size(140, 21);
            this.txt_XAxis_AxisCrossingValue.TabIndex = 10;
            // 
            // chb_XAxis_Reversed
            // 
            this.chb_XAxis_Reversed.AutoSize = true;
            this.chb_XAxis_Reversed.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.chb_XAxis_Reversed.Location = new System.Drawing.Point(10, 65);
            this.chb_XAxis_Reversed.Name = "chb_XAxis_Reversed";
            this.chb_XAxis_Reversed.Size = new System.Drawing.Size(78, 19);
            this.chb_XAxis_Reversed.TabIndex = 2;
            this.chb_XAxis_Reversed.Text = "Reversed";
            this.chb_XAxis_Reversed.UseVisualStyleBackColor = true;
            // 
            // txt_XAxis_Step
            // 
            this.txt_XAxis_Step.AllowDecimal = true;
            this.txt_XAxis_Step.AllowNegative = true;
            this.txt_XAxis_Step.Location = new System.Drawing.Point(133, 170);
            this.txt_XAxis_Step.Name = "txt_XAxis_Step";
            this.txt_XAxis_Step.Size = new System.Drawing.Size(140, 21);
            this.txt_XAxis_Step.TabIndex = 8;
            // 
            // lb_XAxis_AxisCrossingValue
            // 
            this.lb_XAxis_AxisCrossingValue.AutoSize = true;
            this.lb_XAxis_AxisCrossingValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lb_XAxis_AxisCrossingValue.Location = new System.Drawing.Point(10, 205);
            this.lb_XAxis_AxisCrossingValue.Name = "lb_XAxis_AxisCrossingValue";
            this.lb_XAxis_AxisCrossingValue.Size = new System.Drawing.Size(117, 15);
            this.lb_XAxis_AxisCrossingValue.TabIndex = 9;
            this.lb_XAxis_AxisCrossingValue.Text = "Axis Crossing Value:";
            // 
            // txt_XAxis_MinValue
            // 
            this.txt_XAxis_MinValue.AllowDecimal = true;
            this.txt_XAxis_MinValue.AllowNegative = true;
            this.txt_XAxis_MinValue.Location = new System.Drawing.Point(131, 100);
            this.txt_XAxis_MinValue.Name = "txt_XAxis_MinValue";
            this.txt_XAxis_MinValue.Size = new System.Drawing.Size(140, 21);
            this.txt_XAxis_MinValue.TabIndex = 4;
            // 
            // lb_XAxis_MaxValue
            // 
            this.lb_XAxis_MaxValue.AutoSize = true;
            this.lb_XAxis_MaxValue.Location = new System.Drawing.Point(10, 135);
            this.lb_XAxis_MaxValue.Name = "lb_XAxis_MaxValue";
            this.lb_XAxis_MaxValue.Size = new System.Drawing.Size(68, 15);
            this.lb_XAxis_MaxValue.TabIndex = 5;
            this.lb_XAxis_MaxValue.Text = "Max Value:";
            // 
            // lb_XAxis_MinValue
            // 
            this.lb_XAxis_MinValue.AutoSize = true;
            this.lb_XAxis_MinValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lb_XAxis_MinValue.Location = new System.Drawing.Point(10, 100);
            this.lb_XAxis_MinValue.Name = "lb_XAxis_MinValue";
            this.lb_XAxis_MinValue.Size = new System.Drawing.Size(65, 15);
            this.lb_XAxis_MinValue.TabIndex = 3;
            this.lb_XAxis_MinValue.Text = "Min Value:";
            // 
            // txt_XAxis_MaxValue
            // 
            this.txt_XAxis_MaxValue.AllowDecimal = true;
            this.txt_XAxis_MaxValue.AllowNegative = true;
            this.txt_XAxis_MaxValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.txt_XAxis_MaxValue.Location = new System.Drawing.Point(131, 135);
            this.txt_XAxis_MaxValue.Name = "txt_XAxis_MaxValue";
            this.txt_XAxis_MaxValue.Size = new System.Drawing.Size(140, 21);
            this.txt_XAxis_MaxValue.TabIndex = 6;
            // 
            // lb_XAxis_Step
            // 
            this.lb_XAxis_Step.AutoSize = true;
            this.lb_XAxis_Step.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lb_XAxis_Step.Location = new System.Drawing.Point(10, 170);
            this.lb_XAxis_Step.Name = "lb_XAxis_Step";
            this.lb_XAxis_Step.Size = new System.Drawing.Size(35, 15);
            this.lb_XAxis_Step.TabIndex = 7;
            this.lb_XAxis_Step.Text = "Step:";
            // 
            // gb_AxisItems
            // 
            this.gb_AxisItems.Controls.Add(this.txtAxisItemLabelText);
            this.gb_AxisItems.Controls.Add(this.label1);
            this.gb_AxisItems.Controls.Add(this.lbAxisItems);
            this.gb_AxisItems.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.gb_AxisItems.Location = new System.Drawing.Point(305, 10);
            this.gb_AxisItems.Name = "gb_AxisItems";
            this.gb_AxisItems.Size = new System.Drawing.Size(326, 402);
            this.gb_AxisItems.TabIndex = 11;
            this.gb_AxisItems.TabStop = false;
            this.gb_AxisItems.Text = "Axis Items";
            // 
            // txtAxisItemLabelText
            // 
            this.txtAxisItemLabelText.Location = new System.Drawing.Point(111, 139);
            this.txtAxisItemLabelText.Name = "txtAxisItemLabelText";
            this.txtAxisItemLabelText.Size = new System.Drawing.Size(140, 21);
            this.txtAxisItemLabelText.TabIndex = 14;
            this.txtAxisItemLabelText.Leave += new System.EventHandler(this.txtAxisItemLabelText_Leave);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 139);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(67, 15);
            this.label1.TabIndex = 13;
            this.label1.Text = "Label Text:";
            // 
            // lbAxisItems
            // 
            this.lbAxisItems.AutoSize = true;
            this.lbAxisItems.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.lbAxisItems.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbAxisItems.IsSkinned = true;
            this.lbAxisItems.Location = new System.Drawing.Point(12, 29);
            this.lbAxisItems.Name = "lbAxisItems";
            this.lbAxisItems.Size = new System.Drawing.Size(252, 111);
            this.lbAxisItems.TabIndex = 12;
            // 
            // HtmlChartXAxisPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.Controls.Add(this.gb_AxisItems);
            this.Controls.Add(this.gb_XAxis_Properties);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Name = "HtmlChartXAxisPage";
            this.Size = new System.Drawing.Size(640, 415);
            this.Load += new System.EventHandler(this.HtmlChartXAxisPage_Load);
            this.gb_XAxis_Properties.ResumeLayout(false);
            this.gb_XAxis_Properties.PerformLayout();
            this.gb_AxisItems.ResumeLayout(false);
            this.gb_AxisItems.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
