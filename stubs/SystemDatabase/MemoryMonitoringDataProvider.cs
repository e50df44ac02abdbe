using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Monitoring.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its monitoring store, kept in memory for the life of the process: the charts the
	/// monitoring service writes, each kept as the XML row it was last written with (a deleted one removed) and read back
	/// from those rows, the palettes and the dashboard filters. It runs no stored procedures, so a chart's data
	/// (from its procedure) is not served. Listed by name (the class
	/// is internal, as the store contracts are): "SystemDatabase.MemoryMonitoringDataProvider, SystemDatabase". Each
	/// engine start (Initialize) starts from an empty store. Members no job reaches are not served.
	/// </summary>
	internal sealed class MemoryMonitoringDataProvider : IMonitoringDataProvider
	{
		static readonly object SyncRoot = new object();
		static readonly Dictionary<Guid, XElement> charts = new Dictionary<Guid, XElement>();
		static readonly Dictionary<Guid, Palette> palettes = new Dictionary<Guid, Palette>();
		static readonly Dictionary<Guid, DashboardFilter> filters = new Dictionary<Guid, DashboardFilter>();

		static Exception NotServed() { return new NotSupportedException("The system database's stand-in: its monitoring store does not serve this."); }

		/// <summary>The chart rows held, each as it was last written.</summary>
		public static IList<XElement> Charts
		{
			get { lock (SyncRoot) return charts.Values.Select(c => new XElement(c)).ToList(); }
		}

		public void Initialize(NameValueCollection config)
		{
			lock (SyncRoot)
			{
				charts.Clear();
				palettes.Clear();
				filters.Clear();
			}
		}

		public void GetCharts(ChartList chartList)
		{
			lock (SyncRoot)
			{
				if (charts.Count == 0)
					return;
				var rows = new DataSet();
				rows.ReadXml(new XDocument(new XElement("Charts", charts.Values)).CreateReader());
				chartList.LoadCharts(rows.Tables["Chart"].CreateDataReader());
			}
		}

		public void UpdateCharts(string chartList, DateTime updateDate)
		{
			lock (SyncRoot)
			{
				foreach (XElement chart in XDocument.Parse(chartList).Root.Elements("Chart"))
				{
					if (chart.Element("Status").Value == "Deleted")
						charts.Remove(new Guid(chart.Element("Id").Value));
					else
						charts[new Guid(chart.Element("Id").Value)] = chart;
				}
			}
		}

		static Palette Copy(Palette p) { return new Palette(p.Id, p.Name, p.Description, p.ColorList); }

		public IEnumerable<Palette> GetPalettes() { lock (SyncRoot) return palettes.Values.Select(Copy).ToList(); }
		public Palette GetPalette(Guid paletteId) { lock (SyncRoot) { Palette p; return palettes.TryGetValue(paletteId, out p) ? Copy(p) : null; } }
		public void AddPalette(Palette palette) { lock (SyncRoot) palettes.Add(palette.Id, Copy(palette)); }
		public void UpdatePalette(Palette palette) { lock (SyncRoot) palettes[palette.Id] = Copy(palette); }
		public void DeletePalette(Palette palette) { lock (SyncRoot) palettes.Remove(palette.Id); }

		public IEnumerable<DashboardFilter> GetDashboardFilters() { lock (SyncRoot) return filters.Values.ToList(); }
		public DashboardFilter GetDashboardFilter(Guid filterId) { lock (SyncRoot) { DashboardFilter f; return filters.TryGetValue(filterId, out f) ? f : null; } }
		public void UpdateDashboardFilter(DashboardFilter filter) { lock (SyncRoot) filters[filter.Id] = filter; }
		public void DeleteDashboardFilter(Guid filterId) { lock (SyncRoot) filters.Remove(filterId); }

		// A chart's data comes from its stored procedure, which the stand-in can't run.
		public XmlDocument CalculateDataBySP(string spName, ParameterList parameterList, string dateFormat) { throw NotServed(); }
		public XmlDocument CalculateDataByStatistic(double value, Guid indicatorId) { throw NotServed(); }
		public XmlDocument GetDataStructureBySP(string spName, ParameterList parameterList, string dateFormat) { throw NotServed(); }
		public void GetTabs(TabList tabsList) { throw NotServed(); }
		public IDataReader ReturnDataTable(string tableName) { throw NotServed(); }
		public IEnumerable<int> GetChartTypes(int sourceType) { throw NotServed(); }
		public IndicatorCollection GetIndicators() { throw NotServed(); }
	}
}
