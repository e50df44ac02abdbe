/*
 * Edits one series entry of a chart through two combos: one lists the dashboard's visible data
 * columns sorted by name, and the other lists aggregate functions that depend on whether the
 * chosen column is numeric. The entry being edited is the ChartDataField that the naming container
 * exposes as its data item, so the control only works inside a data-bound container. Each user
 * action goes upward through RaiseBubbleEvent as a CommandEventArgs named FieldChanged,
 * AggregateChanged or Delete, and the parent makes the change to the model.
 */
#region Using Directives

using System;
using System.Linq;

using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Analytics;
using SelleZo.Sequence.Analytics.Publishing;
using SelleZo.Sequence.Analytics.Grid;
using SelleZo.Sequence.Analytics.Publishing.Wcf;
using SelleZo.Sequence.Analytics.Chart;
using SelleZo.Security;
using SelleZo.Sequence.Web;
#endregion

namespace SelleZo.Sequence.Analytics.Design
{
	public class ChartVisualSeriesField : SequenceUserControl
	{
        /// <summary>
        /// Set by DataBind so that a field change handled in the same request does not rebind the
        /// aggregate list a second time.
        /// </summary>
        bool dataBound;
        IDashboardState dashboardState;
        protected RadComboBox SeriesFieldComboBox;
        protected RadComboBox SeriesAggregateComboBox;
        protected ImageButton DeleteXAxisField;

        /// <summary>
        /// Offered when the series column is numeric; any other column gets only Count.
        /// </summary>
        internal static readonly string[] NumericAggregateFunctions = new string[] { "Count", "Sum", "Average" };

        internal static readonly string[] NonNumericTypeAggregateFunctions = new string[] { "Count" };

        protected Dashboard Dashboard
        {
            get
            {
                // The IDashboardState service is looked up once per control instance and then
                // cached.
                if (dashboardState == null)
                {
                    dashboardState = GetService<IDashboardState>();
                }
                return dashboardState.Dashboard;
            }
        }

        public bool ShowDelete
        {
            get { return DeleteXAxisField.Visible; }
            set { DeleteXAxisField.Visible = value; }
        }

        ChartDataField ChartDataField
        {
            // Returns null when the container has no data item or the item is not a
            // ChartDataField, which is why callers check for null.
            get { return ((IDataItemContainer)NamingContainer).DataItem as ChartDataField; }
        }

        public override void DataBind()
        {
			SeriesFieldComboBox.ClearSelection();
			SeriesFieldComboBox.Items.Clear();
			SeriesFieldComboBox.DataSource = Dashboard.DataView.Columns.Where(c => c.Visible).OrderBy(dc => dc.Name);
			SeriesFieldComboBox.DataBind();

            // Without a bound field the column list is still filled but nothing is selected; a
            // field without a column reference leaves the aggregate combo disabled.
            if(ChartDataField != null)
            {
                if (ChartDataField.DataColumnReference != null)
                {
                    SeriesFieldComboBox.SelectedValue = ChartDataField.DataColumnReference.ToId.ToString();
                    BindSeriesAggregateComboBox();
                }
                else
                {
                    SeriesAggregateComboBox.Enabled = false;
                }
            }

            dataBound = true;
        }

		protected void SeriesAggregateComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
		{
			RaiseBubbleEvent(this, new CommandEventArgs("AggregateChanged", SeriesAggregateComboBox.SelectedValue));
		}

        protected void OnSeriesFieldComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // The selected value must parse as a Guid, because new Guid throws on any other text;
            // the combo is preselected with ToId.ToString().
            RaiseBubbleEvent(this, new CommandEventArgs("FieldChanged", new Guid(SeriesFieldComboBox.SelectedValue)));
            if (!dataBound && ChartDataField != null && ChartDataField.DataColumnReference != null)
            {
                BindSeriesAggregateComboBox();
            }
        }

        protected void OnDeleteXAxisFieldClick(object sender, ImageClickEventArgs e)
        {
            RaiseBubbleEvent(this, new CommandEventArgs("Delete", null));
        }

        private void BindSeriesAggregateComboBox()
        {
            SeriesAggregateComboBox.ClearSelection();
            SeriesAggregateComboBox.Items.Clear();
            // Clearing first drops the previous column's choices. Example: a numeric column yields
            // Count, Sum and Average, while a text column yields Count only.
            SeriesAggregateComboBox.DataSource = ChartDataField.DataColumnReference.DataColumn.IsNumeric ? NumericAggregateFunctions : NonNumericTypeAggregateFunctions;
            SeriesAggregateComboBox.DataBind();

            // An empty Aggregate leaves the combo on its default item, but the combo is still
            // enabled.
            if (!String.IsNullOrEmpty(ChartDataField.Aggregate))
            {
                SeriesAggregateComboBox.SelectedValue = ChartDataField.Aggregate;
            }

            SeriesAggregateComboBox.Enabled = true;
        }
	}
}
