using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using SelleZo.Sequence.Monitoring.Utility;

namespace SelleZo.Sequence.Monitoring
{
	/// <summary>
	/// Monitoring web service to retrieve and update user items.
	/// For internal use only. It can be changed without any notification.
	/// </summary>
	public interface IMonitoringService
	{
		XmlDocument CalculateDataByStatistic( Chart chart );

		XmlDocument CalculateDataBySP( Chart chart, string dateFormat );

		/// <summary>
		/// Runs the named stored procedure with the given parameters, without needing a chart.
		/// </summary>
		XmlDocument CalculateDataBySP( string spName, ParameterList parameters );

		XmlDocument GetDataStructureBySP( Chart chart, string dateFormat );

		void UpdateCharts( ChartList chartList );

		ChartList GetCharts();

		/// <summary>
		/// Fills the given list instead of returning a new one; GetTabs follows the same pattern.
		/// </summary>
		void GetCharts(ChartList chartList);

		TabList GetTabs();

		void GetTabs( TabList tabsList );

		IDataReader ReturnDataTable( string tableName );

		IEnumerable<int> GetChartTypes( int sourceType );

		IndicatorCollection GetIndicators();

		IEnumerable<DashboardFilter> GetDashboardFilters();

		DashboardFilter GetDashboardFilter( Guid filterId );

		IEnumerable<Palette> GetPalettes();

		Palette GetPalette( Guid paletteId );
	}
}
