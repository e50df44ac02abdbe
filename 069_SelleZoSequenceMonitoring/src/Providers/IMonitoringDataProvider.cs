/*
 * Storage operations behind the monitoring services, on top of IDataProvider: statistic and
 * stored-procedure calculations returned as XML, chart and tab loading, indicators and palettes.
 * GetCharts and GetTabs fill the list the caller passes in rather than returning a new one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Monitoring.Utility;

namespace SelleZo.Sequence.Monitoring.Providers
{
	internal interface IMonitoringDataProvider : IDataProvider
	{
		XmlDocument CalculateDataByStatistic( double value, Guid indicatorId );

		XmlDocument CalculateDataBySP( string spName, ParameterList parameterList, string dateFormat );

		XmlDocument GetDataStructureBySP( string spName, ParameterList parameterList, string dateFormat );

		/// <summary>
		/// Charts arrive here as one string rather than a ChartList, along with the date of the
		/// update.
		/// </summary>
		void UpdateCharts( string chartList, DateTime updateDate );

		void GetCharts(ChartList chartList);

		void GetTabs( TabList tabsList );

		IDataReader ReturnDataTable( string tableName );

		IEnumerable<int> GetChartTypes( int sourceType );

		IndicatorCollection GetIndicators();

		IEnumerable<Palette> GetPalettes();

		Palette GetPalette( Guid paletteId );

		void AddPalette( Palette palette );

		void UpdatePalette( Palette palette );

		void DeletePalette( Palette palette );

		// The dashboard filters that IMonitoringService and IMonitoringDesignService hand out and
		// keep are stored here too.
		IEnumerable<DashboardFilter> GetDashboardFilters();

		DashboardFilter GetDashboardFilter( Guid filterId );

		void UpdateDashboardFilter( DashboardFilter filter );

		void DeleteDashboardFilter( Guid filterId );
	}
}
