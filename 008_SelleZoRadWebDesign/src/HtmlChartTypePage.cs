/*
 * Lets the user pick a chart layout and shows a grid of chart-type previews for the RadHtmlChart
 * being edited. On load, the chart is read from the page's Component, its type is filled in from
 * the first series if unset, and the starting type and layout are recorded. The layout combo is
 * then filled, and one preview per RadHtmlChartType is built and placed in the panel. Changing the
 * layout writes it to the chart at once and rebuilds the grid, keeping only the previews that suit
 * that layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public partial class HtmlChartTypePage : WizardPage, IWizardPage
    {
        HtmlChartTypePreviewCollection previewCollection;
        RadHtmlChart chart;
        internal RadHtmlChartType? InitialRadHtmlChartType;
        internal UI.HtmlChart.ChartLayout InitialChartLayout;

        public HtmlChartTypePage()
        {
            InitializeComponent();
        }

        public void Save()
        {
            chart.Layout = (UI.HtmlChart.ChartLayout)Enum.Parse(typeof(UI.HtmlChart.ChartLayout), cbLayout.Text);
        }

        public void Initialize()
        {
            // Must run before any other member here, since every later step reads this chart
            // field.
            chart = (RadHtmlChart)this.Component;
            
            InitializeInitialType(chart);
            InitializeLayout();        
        }        

        private void InitializeLayout()
        {
            this.InitialChartLayout = chart.Layout;
        }

        private void InitializeInitialType(RadHtmlChart chart)
        {
            if (chart.HtmlChartType == null)
            {
                // A chart with no explicit type gets one derived from its first series, so the
                // preview collection has a type to mark as selected.
                chart.HtmlChartType = chart.GetHtmlChartTypeByFirstSeries();
            }
            
            this.InitialRadHtmlChartType = chart.HtmlChartType;
        }
               
        
       
        private void HtmlChartTypePage_Load(object sender, EventArgs e)
        {
            Initialize();
            InitCbLayout();
            InitPreveiwCollection();
        }

        private void InitCbLayout()
        {
            // Clearing first keeps layout values from being listed twice if the page loads more
            // than once.
            cbLayout.Items.Clear();

            var values = Enum.GetValues(typeof(UI.HtmlChart.ChartLayout));
            foreach (var val in values)
            {
                cbLayout.Items.Add(val);
                if (chart.Layout == (UI.HtmlChart.ChartLayout)val)
                {
                    // In a DropDownList combo, setting Text selects the matching item, which can
                    // raise SelectedIndexChanged before the preview collection exists.
                    cbLayout.Text = val.ToString();
                }
            }         
            
        }

        private void InitPreveiwCollection()
        {
            previewCollection = new HtmlChartTypePreviewCollection(chart);

            AddChartTypesToCollection();

            PopulateTypesPreviewPanel();
        }

        private void AddChartTypesToCollection()
        {
            foreach (RadHtmlChartType chartType in Enum.GetValues(typeof(RadHtmlChartType)))
            {
                HtmlChartTypePreview chartTypePreview = new HtmlChartTypePreview(chartType, 130, 98);
                previewCollection.Add(chartTypePreview);
            }


            // Marks the starting type as selected; this can be null only if the chart and its
            // first series yield no type.
            previewCollection.SelectedChartType = InitialRadHtmlChartType;
        }

        private void PopulateTypesPreviewPanel()
        {
            int leftIndex = 0;
            int topIndex = 0;

            panelTypesPreview.Controls.Clear();

            // This check matters when SelectedIndexChanged fires from InitCbLayout, before
            // InitPreveiwCollection has built the collection.
            if (previewCollection != null)
            {
                foreach (HtmlChartTypePreview preview in previewCollection.List)
                {
                    // Position is computed for every preview, but the column and row counters
                    // advance only for previews that are added, so filtered-out types leave no
                    // gaps. With a width of 130 and leftIndex 2, Left is 145 * 2 + 15 = 305.
                    int calculatedTop = ((preview.Height + 15) * (topIndex));
                    preview.Top = calculatedTop + 15;

                    int calculatedLeft = ((preview.Width + 15) * (leftIndex));
                    preview.Left = calculatedLeft + 15;

                    if (PreviewCanBeAdded(preview))
                    {
                        panelTypesPreview.Controls.Add(preview);
                        leftIndex++;

                        // Wraps to a new row after every fourth added preview, so rows hold four
                        // previews each.
                        if ((leftIndex % 4) == 0)
                        {
                            topIndex++;
                            leftIndex = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Under the Bar layout, only the four bar types and Donut pass. Under the Pie layout, only
        /// Pie and Donut pass. Any other layout accepts every type.
        /// </summary>
        private bool PreviewCanBeAdded(HtmlChartTypePreview chartTypePreview)
        {
            RadHtmlChartType type;
            if (chart.Layout == UI.HtmlChart.ChartLayout.Bar)
            {
                type = chartTypePreview.ChartType;
                if (type == RadHtmlChartType.StackedBar ||
                    type == RadHtmlChartType.Bar ||
                    type == RadHtmlChartType.HorizontalStackedBar ||
                    type == RadHtmlChartType.HorizontalBar ||
                    type == RadHtmlChartType.Donut)
                {
                    return true;
                }
                return false;
            }

            if (chart.Layout == UI.HtmlChart.ChartLayout.Pie)
            {
                type = chartTypePreview.ChartType;
                if (type == RadHtmlChartType.Pie ||
                    type == RadHtmlChartType.Donut)
                {
                    return true;
                }
                return false;
            }

            return true;
        }

        private void cbLayout_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The chart's layout changes as soon as the selection changes, before Save is called.
            chart.Layout = (UI.HtmlChart.ChartLayout)Enum.Parse(typeof(UI.HtmlChart.ChartLayout), cbLayout.Text);
            PopulateTypesPreviewPanel();
            panelTypesPreview.Focus();                                  
        }

        private void panelTypesPreview_MouseEnter(object sender, EventArgs e)
        {
            // Gives the scrollable panel focus when the pointer enters it, so input such as the
            // mouse wheel goes to the panel and not to the combo box.
            panelTypesPreview.Focus();
        }
    }
}
