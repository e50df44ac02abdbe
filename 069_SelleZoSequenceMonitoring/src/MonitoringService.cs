using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Monitoring.Providers;
using SelleZo.Sequence.Monitoring.Utility;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Monitoring
{
    /// <summary>
    /// The monitoring engine service behind <see cref="IMonitoringService"/> and
    /// <see cref="IMonitoringDesignService"/>: it works out the data of the dashboard charts, and
    /// keeps the charts, tabs, indicators, palettes and dashboard filters, all through the
    /// <see cref="IMonitoringDataProvider"/> of the engine's persistence section.
    /// </summary>
    public class MonitoringService : WorkflowEngineService, IMonitoringService, IMonitoringDesignService
    {
        IMonitoringDataProvider Provider
        {
            get { return this.Engine.GetDataProviderWithCheck<IMonitoringDataProvider>(); }
        }

        /// <summary>
        /// Registers the system data model of the monitoring tables (sys:Monitoring), whose queries
        /// the studio's chart and palette pages name, with the engine's entity model workspace when
        /// it has one.
        /// </summary>
        protected override void OnStarted()
        {
            base.OnStarted();

            SelleZo.Sequence.Data.IEntityDataModelService dataModels = this.Engine.GetService<SelleZo.Sequence.Data.IEntityDataModelService>();
            if (dataModels != null)
                dataModels.RegisterDataModel(this.GetType().Assembly);
        }

        #region Chart data

        /// <summary>
        /// The value of the chart's workflow statistic, read against the chart's indicator. The
        /// statistic is looked up by its id among the statistics of the active workflow of the
        /// chart's workflow space.
        /// </summary>
        public XmlDocument CalculateDataByStatistic(Chart chart)
        {
            Guard.ArgumentNotNull("chart", chart);

            IWorkflowDefinitionService definitions = this.Engine.GetServiceWithCheck<IWorkflowDefinitionService>();
            WorkflowSpace space = definitions.WorkflowSpaces.FirstOrDefault(s => s.Id == chart.WorkflowId);
            if (space == null || space.ActiveWorkflow == null)
                throw new InvalidOperationException("The chart's workflow space " + chart.WorkflowId + " has no active workflow.");

            IDictionary<string, double> statistics = this.Engine.GetServiceWithCheck<IWorkflowStatisticsService>().GetWorkflowStatistics(space.ActiveWorkflow);
            var statistic = statistics.FirstOrDefault(s => Guid.TryParse(s.Key, out var id) && id == chart.StatisticId);
            if (statistic.Key == null)
                throw new InvalidOperationException("The workflow has no statistic " + chart.StatisticId + ".");

            return this.Provider.CalculateDataByStatistic(statistic.Value, chart.IndicatorId);
        }

        public XmlDocument CalculateDataBySP(Chart chart, string dateFormat)
        {
            Guard.ArgumentNotNull("chart", chart);
            Guard.ArgumentNotNullOrEmpty("SpName", chart.SpName);
            return this.Provider.CalculateDataBySP(chart.SpName, chart.SPParameters, dateFormat);
        }

        /// <summary>
        /// Dates are read and written in the current culture's short date format.
        /// </summary>
        public XmlDocument CalculateDataBySP(string spName, ParameterList parameters)
        {
            Guard.ArgumentNotNullOrEmpty("spName", spName);
            return this.Provider.CalculateDataBySP(spName, parameters ?? new ParameterList(), GlobalizationInfo.Current.DateFormat);
        }

        public XmlDocument GetDataStructureBySP(Chart chart, string dateFormat)
        {
            Guard.ArgumentNotNull("chart", chart);
            Guard.ArgumentNotNullOrEmpty("SpName", chart.SpName);
            return this.Provider.GetDataStructureBySP(chart.SpName, chart.SPParameters, dateFormat);
        }

        public IDataReader ReturnDataTable(string tableName)
        {
            Guard.ArgumentNotNullOrEmpty("tableName", tableName);
            return this.Provider.ReturnDataTable(tableName);
        }

        public IEnumerable<int> GetChartTypes(int sourceType)
        {
            return this.Provider.GetChartTypes(sourceType);
        }

        public IndicatorCollection GetIndicators()
        {
            return this.Provider.GetIndicators();
        }

        #endregion

        #region Charts and tabs

        /// <summary>
        /// Writes out the charts that changed, then takes the list as saved.
        /// </summary>
        public void UpdateCharts(ChartList chartList)
        {
            Guard.ArgumentNotNull("chartList", chartList);
            this.Provider.UpdateCharts(chartList.CreateXmlString(), this.Engine.GetEngineTime());
            chartList.ChangesSaved();
        }

        public ChartList GetCharts()
        {
            ChartList chartList = new ChartList(this.Engine);
            // Enumerating loads the list through GetCharts(ChartList).
            chartList.GetEnumerator().Dispose();
            return chartList;
        }

        public void GetCharts(ChartList chartList)
        {
            Guard.ArgumentNotNull("chartList", chartList);
            this.Provider.GetCharts(chartList);
        }

        public TabList GetTabs()
        {
            TabList tabList = new TabList(this.Engine);
            GetTabs(tabList);
            return tabList;
        }

        public void GetTabs(TabList tabsList)
        {
            Guard.ArgumentNotNull("tabsList", tabsList);
            this.Provider.GetTabs(tabsList);
        }

        #endregion

        #region Palettes

        public IEnumerable<Palette> GetPalettes()
        {
            return this.Provider.GetPalettes();
        }

        public Palette GetPalette(Guid paletteId)
        {
            return this.Provider.GetPalette(paletteId);
        }

        public void AddPalette(Palette palette)
        {
            Guard.ArgumentNotNull("palette", palette);
            this.Provider.AddPalette(palette);
        }

        public void UpdatePalette(Palette palette)
        {
            Guard.ArgumentNotNull("palette", palette);
            this.Provider.UpdatePalette(palette);
        }

        public void DeletePalette(Palette palette)
        {
            Guard.ArgumentNotNull("palette", palette);
            this.Provider.DeletePalette(palette);
        }

        #endregion

        #region Dashboard filters

        public IEnumerable<DashboardFilter> GetDashboardFilters()
        {
            return this.Provider.GetDashboardFilters();
        }

        public DashboardFilter GetDashboardFilter(Guid filterId)
        {
            // The filter is handed on with its form where the engine keeps forms.
            DashboardFilter filter = this.Provider.GetDashboardFilter(filterId);
            IFormDefinitionService forms = this.Engine.GetService<IFormDefinitionService>();
            SelleZo.Sequence.Forms.DashboardFilterForm form;
            if (filter != null && forms != null && forms.TryGetForm(filter.FormId, out form))
                filter.Form = form;
            return filter;
        }

        /// <summary>
        /// A new filter with an id of its own, stored when it is first updated.
        /// </summary>
        public DashboardFilter CreateDashboardFilter()
        {
            return new DashboardFilter(Guid.NewGuid());
        }

        /// <summary>
        /// Stores the filter; its name must be one no other filter has (case-insensitively).
        /// </summary>
        public void UpdateDashboardFilter(DashboardFilter filter)
        {
            Guard.ArgumentNotNull("filter", filter);
            Guard.ArgumentNotNullOrEmpty("Name", filter.Name);

            IMonitoringDataProvider provider = this.Provider;
            if (provider.GetDashboardFilters().Any(f => f.Id != filter.Id && string.Equals(f.Name, filter.Name, StringComparison.OrdinalIgnoreCase)))
                throw ThrowUtil.DashboardFilterNameAlreadyExists(filter.Name);

            provider.UpdateDashboardFilter(filter);
        }

        public void DeleteDashboardFilter(Guid filterId)
        {
            this.Provider.DeleteDashboardFilter(filterId);
        }

        #endregion
    }
}
