// Stand-in for the charting library's data binding (SelleZo.Rad.Charting, .Utils, .DataBinding,
// .Converters): data of any usual shape (DataTable, DataView, DataSet, IDataReader, IEnumerable) read into
// a table, and a chart's series filled from the table's columns, as 008's chart wizard binds its working
// chart to the designer's data.
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using SelleZo.Rad.Charting.Converters;
using SelleZo.Rad.Charting.Utils;

namespace SelleZo.Rad.Charting
{
    /// <summary>Bound data read into one table.</summary>
    public class DataTableDataHelper : DataHelper
    {
        public DataTableDataHelper(DataTable table)
        {
            DataTable = table;
        }

        public DataTable DataTable { get; }

        /// <summary>True when the column at the given position holds numbers.</summary>
        public bool IsColumnNumeric(int index)
        {
            Type type = DataTable.Columns[index].DataType;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        internal static double ToDouble(object value)
        {
            if (value == null || value == DBNull.Value)
                return double.NaN;
            double d;
            if (value is IConvertible && double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                return d;
            return double.NaN;
        }
    }
}

namespace SelleZo.Rad.Charting.Utils
{
    public abstract class DataHelper
    {
        /// <summary>
        /// Reads the data (a DataTable, DataView, DataSet with its member table, IListSource,
        /// IDataReader or a list of objects) into a DataTableDataHelper. At design time
        /// (designTime) a null source gives an empty table instead of null.
        /// </summary>
        public static DataHelper CreateDataHelper(object data, string dataMember, bool designTime)
        {
            DataTable table = ToTable(data, dataMember);
            if (table == null && designTime)
                table = new DataTable();
            return table == null ? null : new DataTableDataHelper(table);
        }

        private static DataTable ToTable(object data, string dataMember)
        {
            if (data == null)
                return null;
            DataTable table = data as DataTable;
            if (table != null)
                return table;
            DataView view = data as DataView;
            if (view != null)
                return view.ToTable();
            DataSet set = data as DataSet;
            if (set != null)
            {
                if (!string.IsNullOrEmpty(dataMember) && set.Tables.Contains(dataMember))
                    return set.Tables[dataMember];
                return set.Tables.Count > 0 ? set.Tables[0] : null;
            }
            IListSource listSource = data as IListSource;
            if (listSource != null)
                return ToTable(listSource.GetList(), dataMember);
            IDataReader reader = data as IDataReader;
            if (reader != null)
            {
                table = new DataTable();
                table.Load(reader);
                return table;
            }
            IEnumerable items = data as IEnumerable;
            if (items == null || data is string)
                return null;
            table = new DataTable();
            PropertyDescriptorCollection properties = null;
            foreach (object item in items)
            {
                if (properties == null)
                {
                    properties = TypeDescriptor.GetProperties(item);
                    foreach (PropertyDescriptor property in properties)
                        table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
                }
                DataRow row = table.NewRow();
                foreach (PropertyDescriptor property in properties)
                    row[property.Name] = property.GetValue(item) ?? DBNull.Value;
                table.Rows.Add(row);
            }
            return table;
        }
    }
}

namespace SelleZo.Rad.Charting.Converters
{
    /// <summary>Writes an axis value in one of the chart's value formats.</summary>
    public static class ChartValueFormatConverter
    {
        public static string Format(object value, ChartValueFormat format)
        {
            if (value is DateTime)
            {
                DateTime date = (DateTime)value;
                switch (format)
                {
                    case ChartValueFormat.ShortDate: return date.ToShortDateString();
                    case ChartValueFormat.LongDate: return date.ToLongDateString();
                    case ChartValueFormat.ShortTime: return date.ToShortTimeString();
                    case ChartValueFormat.LongTime: return date.ToLongTimeString();
                }
            }
            if (value is IConvertible && !(value is string) && !(value is DateTime))
            {
                double d = Convert.ToDouble(value, CultureInfo.CurrentCulture);
                switch (format)
                {
                    case ChartValueFormat.Number: return d.ToString("N", CultureInfo.CurrentCulture);
                    case ChartValueFormat.Currency: return d.ToString("C", CultureInfo.CurrentCulture);
                    case ChartValueFormat.Percent: return d.ToString("P", CultureInfo.CurrentCulture);
                    case ChartValueFormat.Exponential: return d.ToString("E", CultureInfo.CurrentCulture);
                }
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }
}

namespace SelleZo.Rad.Charting.DataBinding
{
    /// <summary>
    /// Binds a chart to its data source: each series with a Y column gets one item per row; with a
    /// group column the rows are split into one series per group value, built like the first series;
    /// the X axis gets one item per row when it names a labels column.
    /// </summary>
    public class ChartDataManager
    {
        private readonly Chart chart;

        public ChartDataManager(Chart chart)
        {
            this.chart = chart;
        }

        public object DataSource { get; set; }

        public string DataMember { get; set; } = string.Empty;

        public void DataBind()
        {
            DataTableDataHelper helper = DataHelper.CreateDataHelper(DataSource, DataMember, false) as DataTableDataHelper;
            if (helper == null)
                return;
            DataTable table = helper.DataTable;

            if (!string.IsNullOrEmpty(chart.DataGroupColumn) && table.Columns.Contains(chart.DataGroupColumn))
            {
                ChartSeries template = chart.Series.Count > 0 ? chart.Series[0] : new ChartSeries(string.Empty, chart.DefaultType);
                chart.Series.Clear();
                foreach (DataRow row in table.Rows)
                {
                    string group = Convert.ToString(row[chart.DataGroupColumn], CultureInfo.CurrentCulture);
                    ChartSeries series = chart.Series.GetByName(group);
                    if (series == null)
                    {
                        series = new ChartSeries(group, template.Type);
                        series.DataXColumn = template.DataXColumn;
                        series.DataXColumn2 = template.DataXColumn2;
                        series.DataYColumn = template.DataYColumn;
                        series.DataYColumn2 = template.DataYColumn2;
                        series.DataLabelsColumn = template.DataLabelsColumn;
                        chart.Series.Add(series);
                    }
                    series.Items.Add(CreateItem(series, row));
                }
            }
            else
            {
                foreach (ChartSeries series in chart.Series)
                {
                    if (string.IsNullOrEmpty(series.DataYColumn) || !table.Columns.Contains(series.DataYColumn))
                        continue;
                    series.Items.Clear();
                    foreach (DataRow row in table.Rows)
                        series.Items.Add(CreateItem(series, row));
                }
            }

            string labels = chart.PlotArea.XAxis.DataLabelsColumn;
            if (!string.IsNullOrEmpty(labels) && table.Columns.Contains(labels))
            {
                chart.PlotArea.XAxis.Items.Clear();
                decimal position = 0;
                foreach (DataRow row in table.Rows)
                {
                    ChartAxisItem item = new ChartAxisItem(ChartValueFormatConverter.Format(row[labels], chart.PlotArea.XAxis.Appearance.ValueFormat));
                    item.Value = position++;
                    chart.PlotArea.XAxis.Items.Add(item);
                }
            }
        }

        private static ChartSeriesItem CreateItem(ChartSeries series, DataRow row)
        {
            ChartSeriesItem item = new ChartSeriesItem();
            item.XValue = Read(row, series.DataXColumn);
            item.XValue2 = Read(row, series.DataXColumn2);
            item.YValue = Read(row, series.DataYColumn);
            item.YValue2 = Read(row, series.DataYColumn2);
            if (!string.IsNullOrEmpty(series.DataLabelsColumn) && row.Table.Columns.Contains(series.DataLabelsColumn))
                item.Label.TextBlock.Text = Convert.ToString(row[series.DataLabelsColumn], CultureInfo.CurrentCulture);
            return item;
        }

        private static double Read(DataRow row, string column)
        {
            if (string.IsNullOrEmpty(column) || !row.Table.Columns.Contains(column))
                return double.NaN;
            return DataTableDataHelper.ToDouble(row[column]);
        }
    }
}
