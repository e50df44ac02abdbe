/*
 * Lets the user edit a chart's primary Y axis and an ordered list of extra Y axes. On Load it
 * takes the chart from Component, fills the primary-axis fields, wires the list buttons and copies
 * the chart's additional axes into a local AdditionalYAxes collection, whose order matches the
 * list box's name items. When the selection changes, the field values are written back into the
 * axis that was showing before the next axis is displayed. Save pushes the selected axis's fields
 * into it, writes the primary-axis fields, then rebuilds the chart's additional-axis collection
 * from the local list in order. Every add, remove and insert touches both the collection and the
 * list box so that index i means the same axis in each.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web.UI.HtmlChart.PlotArea;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design.HtmlChart.WizardForm
{
    public partial class HtmlChartYAxisPage : WizardPage, IWizardPage
    {
        /// <summary>
        /// Set in Initialize; if it is null, Load does nothing more.
        /// </summary>
        private RadHtmlChart chart;
        /// <summary>
        /// Working list of extra axes; item i must match list box item i, since
        /// GetSelectedAdditionalYAxis indexes it by SelectedIndex.
        /// </summary>
        private AdditionalYAxes additionalYAxes;

        /// <summary>
        /// Taken from the managed list box in Initialize, so it is null until Load runs.
        /// </summary>
        private ListBox lbAdditionalYAxes;
        /// <summary>
        /// Axis whose values are in the right-hand fields, or null when nothing is selected;
        /// SaveCurrentAdditionalYAxisProperties writes into it.
        /// </summary>
        private AxisY currentAdditionalYAxis;

        public HtmlChartYAxisPage()
        {
            InitializeComponent();

            // Created here so that LoadAdditionalYAxis can Clear it without a null check.
            additionalYAxes = new AdditionalYAxes();
        }

        public void Initialize()
        {
            // A plain cast: a Component of another type throws InvalidCastException, while null
            // leaves chart null.
            chart = (RadHtmlChart)Component;

            lbAdditionalYAxes = mlbAdditionalYAxis.ListBox;
        }

        /// <summary>
        /// Must run after Initialize, because lbAdditionalYAxes is null before that; Load calls it
        /// only once.
        /// </summary>
        private void AddEventData()
        {
            mlbAdditionalYAxis.UpButton.Click += new EventHandler(MlbAdditionalYAxis_UpButton_Click);
            mlbAdditionalYAxis.DownButton.Click += new EventHandler(MlbAdditionalYAxis_DownButton_Click);
            mlbAdditionalYAxis.AddButton.Click += new EventHandler(MlbAdditionalYAxis_AddButton_Click);
            mlbAdditionalYAxis.RemoveButton.Click += new EventHandler(MlbAdditionalYAxis_RemoveButton_Click); 
            lbAdditionalYAxes.SelectedIndexChanged += new EventHandler(MlbAdditionalYAxis_ListBox_SelectedIndexChanged);
        }

        private void MlbAdditionalYAxis_ListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // currentAdditionalYAxis still refers to the previously selected axis here, so its
            // edits are saved before the fields are overwritten.
            SaveCurrentAdditionalYAxisProperties();

            if(lbAdditionalYAxes.SelectedIndex > -1)
            {
                currentAdditionalYAxis = GetSelectedAdditionalYAxis();
                PopulateAdditionalYAxisPropertyFields();
                EnableAdditionalYAxesPropertiesFields(true);
            }
            else
            {
                currentAdditionalYAxis = null;
                ClearAdditionalYAxesFields();
                EnableAdditionalYAxesPropertiesFields(false);
            }

            // Called after every selection or item change.
            mlbAdditionalYAxis.listBox_ItemsChanged(mlbAdditionalYAxis.ListBox);
        }

        private void EnableAdditionalYAxesPropertiesFields(bool enabled)
        {
            chb_AdditionalYAxis_Visible.Enabled = enabled;
            chb_AdditionalYAxis_Reversed.Enabled = enabled;
            lb_AdditionalYAxis_Name.Enabled = enabled;
            txt_AdditionalYAxis_Name.Enabled = enabled;
            lb_AdditionalYAxis_MaxValue.Enabled = enabled;
            txt_AdditionalYAxis_MaxValue.Enabled = enabled;
            lb_AdditionalYAxis_MinValue.Enabled = enabled;
            txt_AdditionalYAxis_MinValue.Enabled = enabled;
            lb_AdditinoalYAxis_Step.Enabled = enabled;
            txt_AdditionalYAxis_Step.Enabled = enabled;
            lb_AdditionalYAxis_AxisCrossingValue.Enabled = enabled;
            txt_AdditionalYAxis_AxisCrossingValue.Enabled = enabled;
        }

        private void ClearAdditionalYAxesFields()
        {
            chb_AdditionalYAxis_Visible.Checked = false;
            chb_AdditionalYAxis_Reversed.Checked = false;
            txt_AdditionalYAxis_Name.Text = "";
            txt_AdditionalYAxis_MaxValue.Text = "";
            txt_AdditionalYAxis_MinValue.Text = "";
            txt_AdditionalYAxis_Step.Text = "";
            txt_AdditionalYAxis_AxisCrossingValue.Text = "";
        }

        /// <summary>
        /// A null Visible shows as unchecked, because GetValueOrDefault gives false.
        /// </summary>
        private void PopulateAdditionalYAxisPropertyFields()
        {
            if(currentAdditionalYAxis != null)
            {
                if(currentAdditionalYAxis.Visible.GetValueOrDefault() == true)
                    chb_AdditionalYAxis_Visible.Checked = true;
                else
                    chb_AdditionalYAxis_Visible.Checked = false;

                chb_AdditionalYAxis_Reversed.Checked = currentAdditionalYAxis.Reversed;
                txt_AdditionalYAxis_Name.Text = currentAdditionalYAxis.Name;
                txt_AdditionalYAxis_MaxValue.Text = currentAdditionalYAxis.MaxValue.ToString();
                txt_AdditionalYAxis_MinValue.Text = currentAdditionalYAxis.MinValue.ToString();
                txt_AdditionalYAxis_Step.Text = currentAdditionalYAxis.Step.ToString();
                txt_AdditionalYAxis_AxisCrossingValue.Text = currentAdditionalYAxis.AxisCrossingValue.ToString();
            }
        }

        private AxisY GetSelectedAdditionalYAxis()
        {
            return additionalYAxes[lbAdditionalYAxes.SelectedIndex];
        }

        /// <summary>
        /// Numeric fields are read through DecimalValue rather than Text.
        /// </summary>
        private void SaveCurrentAdditionalYAxisProperties()
        {
            if(currentAdditionalYAxis != null)
            {
                currentAdditionalYAxis.Visible = chb_AdditionalYAxis_Visible.Checked;
                currentAdditionalYAxis.Reversed = chb_AdditionalYAxis_Reversed.Checked;
                currentAdditionalYAxis.Name = txt_AdditionalYAxis_Name.Text;
                currentAdditionalYAxis.MaxValue = txt_AdditionalYAxis_MaxValue.DecimalValue;
                currentAdditionalYAxis.MinValue = txt_AdditionalYAxis_MinValue.DecimalValue;
                currentAdditionalYAxis.Step = txt_AdditionalYAxis_Step.DecimalValue;
                currentAdditionalYAxis.AxisCrossingValue = txt_AdditionalYAxis_AxisCrossingValue.DecimalValue;
            }
        }

        /// <summary>
        /// After removal the same index stays selected if an item now sits there, otherwise the one
        /// before it. With three items and index 2 removed, the count drops to 2 and index 1 is
        /// selected; removing the only item at index 0 leaves no selection.
        /// </summary>
        private void MlbAdditionalYAxis_RemoveButton_Click(object sender, EventArgs e)
        {
            int selectedIndex = lbAdditionalYAxes.SelectedIndex;
            if(selectedIndex > -1)
            {
                AdditionalYAxisRemoveAt(selectedIndex);

                mlbAdditionalYAxis.listBox_ItemsChanged(mlbAdditionalYAxis.ListBox);

                if(selectedIndex < lbAdditionalYAxes.Items.Count)
                {
                    lbAdditionalYAxes.SelectedIndex = selectedIndex;
                }
                else if(selectedIndex != 0)
                {
                    lbAdditionalYAxes.SelectedIndex = selectedIndex - 1;
                }
            }
        }

        /// <summary>
        /// Removes from both lists at the same index to keep them aligned.
        /// </summary>
        private void AdditionalYAxisRemoveAt(int index)
        {
            additionalYAxes.RemoveAt(index);
            lbAdditionalYAxes.Items.RemoveAt(index);
        }

        private void MlbAdditionalYAxis_AddButton_Click(object sender, EventArgs e)
        {
            AxisY axis = new AxisY();
            axis.Name = GenerateNewAdditionalYAxisName("YAxis");

            AddAdditionalYAxis(axis);

            lbAdditionalYAxes.SelectedIndex = lbAdditionalYAxes.Items.Count - 1;

            mlbAdditionalYAxis.listBox_ItemsChanged(mlbAdditionalYAxis.ListBox);
        }

        /// <summary>
        /// Tries baseName followed by 1, 2, 3 and so on, restarting the scan of additionalYAxes
        /// after each clash, and returns the first name no axis uses. With YAxis1 and YAxis2
        /// present, "YAxis" yields YAxis3; with none, it yields YAxis1.
        /// </summary>
        protected string GenerateNewAdditionalYAxisName(string baseName)
        {
            string name = "";
            int i = 1;

            bool end = true;
            while (end)
            {
                end = false;
                name = String.Format(baseName + "{0}", i);

                foreach (AxisY axis in additionalYAxes)
                {
                    if (axis.Name == name)
                    {
                        end = true;
                        ++i;
                        break;
                    }
                }
            }

            return(name);
        }

        /// <summary>
        /// Adds to the end of both lists; the list box shows the name the axis has at this moment.
        /// </summary>
        private void AddAdditionalYAxis(AxisY yAxis)
        {
            additionalYAxes.Add(yAxis);
            lbAdditionalYAxes.Items.Add(yAxis.Name);
        }

        /// <summary>
        /// With no selection, index is -1 and newIndex is 0, which the first test rejects. With
        /// three items and index 1 selected, newIndex 2 passes and the axis moves down; with index
        /// 2 selected, newIndex 3 fails and nothing happens.
        /// </summary>
        private void MlbAdditionalYAxis_DownButton_Click(object sender, EventArgs e)
        {
            int index = lbAdditionalYAxes.SelectedIndex;
            int newIndex = index + 1;

            if (newIndex > 0 && newIndex < lbAdditionalYAxes.Items.Count)
            {
                // The axis is fetched before removal, because removal changes what the selected
                // index points to.
                AxisY selectedAxis = GetSelectedAdditionalYAxis();

                AdditionalYAxisRemoveAt(index);
                
                InsertAdditionalYAxis(newIndex, selectedAxis);

                // Reselecting moves the highlight with the axis and raises the selection event,
                // which reloads the fields.
                lbAdditionalYAxes.SelectedIndex = newIndex;
            }
        }

        /// <summary>
        /// Inserts at the same index in both lists, keeping them aligned.
        /// </summary>
        private void InsertAdditionalYAxis(int index, AxisY yAxis)
        {
            additionalYAxes.Insert(index, yAxis);
            lbAdditionalYAxes.Items.Insert(index, yAxis.Name);
        }

        /// <summary>
        /// newIndex is -1 for the top item and -2 with no selection; both cases are rejected.
        /// </summary>
        private void MlbAdditionalYAxis_UpButton_Click(object sender, EventArgs e)
        {
            int index = lbAdditionalYAxes.SelectedIndex;
            int newIndex = lbAdditionalYAxes.SelectedIndex - 1;

            if (newIndex > -1)
            {
                AxisY selectedAxis = GetSelectedAdditionalYAxis();

                AdditionalYAxisRemoveAt(index);

                InsertAdditionalYAxis(newIndex, selectedAxis);

                lbAdditionalYAxes.SelectedIndex = newIndex;
            }
        }

        /// <summary>
        /// Initialize must come first, because it sets chart and lbAdditionalYAxes, which every
        /// later step uses.
        /// </summary>
        private void HtmlChartYAxisPage_Load(object sender, EventArgs e)
        {
            Initialize();

            if (this.chart != null)
            {
                LoadYAxisProperties();
                AddEventData();
                LoadAdditionalYAxis();
            }
        }

        /// <summary>
        /// The selected axis's fields are saved first, so its latest edits are in additionalYAxes
        /// before that list is copied to the chart.
        /// </summary>
        public void Save()
        {
            SaveCurrentAdditionalYAxisProperties();
            SaveYAxisProperties();
            SaveAdditionalYAxis();
        }

        private void SaveYAxisProperties()
        {
            ChartYAxis yaxis = chart.PlotArea.YAxis;

            yaxis.Visible = chb_YAxis_Visible.Checked;
            yaxis.Reversed = chb_YAxis_Reversed.Checked;
            yaxis.Name = txt_YAxis_Name.Text;
            yaxis.MaxValue = txt_YAxis_MaxValue.DecimalValue;
            yaxis.MinValue = txt_YAxis_MinValue.DecimalValue;
            yaxis.Step = txt_YAxis_Step.DecimalValue;
            yaxis.AxisCrossingValue = txt_YAxis_AxisCrossingValue.DecimalValue;
        }

        /// <summary>
        /// Clears and refills the chart's collection, so it ends up in the same order and count as
        /// the list box.
        /// </summary>
        private void SaveAdditionalYAxis()
        {
            chart.PlotArea.AdditionalYAxes.Clear();

            foreach (AxisY axis in additionalYAxes)
            {
                chart.PlotArea.AdditionalYAxes.Add(axis);
            }
        }

        private void LoadYAxisProperties()
        {
            ChartYAxis yaxis = chart.PlotArea.YAxis;

            if (yaxis.Visible.GetValueOrDefault() == true)
                chb_YAxis_Visible.Checked = true;
            else
                chb_YAxis_Visible.Checked = false;

            chb_YAxis_Reversed.Checked = yaxis.Reversed;
            txt_YAxis_Name.Text = yaxis.Name;
            txt_YAxis_MaxValue.Text = yaxis.MaxValue.ToString();
            txt_YAxis_MinValue.Text = yaxis.MinValue.ToString();
            txt_YAxis_Step.Text = yaxis.Step.ToString();
            txt_YAxis_AxisCrossingValue.Text = yaxis.AxisCrossingValue.ToString();
        }

        /// <summary>
        /// Both lists are cleared together so that a repeated load neither duplicates entries nor
        /// shifts indexes.
        /// </summary>
        private void LoadAdditionalYAxis()
        {
            additionalYAxes.Clear();
            lbAdditionalYAxes.Items.Clear();

            if (chart != null)
            {
                foreach (AxisY axis in chart.PlotArea.AdditionalYAxes)
                {
                    AddAdditionalYAxis(axis);
                }

                mlbAdditionalYAxis.listBox_ItemsChanged(mlbAdditionalYAxis.ListBox);
            }
        }
    }
}
