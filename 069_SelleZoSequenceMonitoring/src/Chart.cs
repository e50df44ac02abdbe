using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Monitoring
{
    /// <summary>
    /// A dashboard chart: its titles, its kind, and where its data comes from, either a stored
    /// procedure with parameters or a workflow statistic read against an indicator.
    /// </summary>
    [Serializable]
    public class Chart : Entity<Chart>
    {
        private readonly Guid id;
        private TextList textList;
        private ChartType type;
        private string spName = string.Empty;
        private ParameterList spParameters;
        private NameValueCollection displayParameters;
        private string xmlStructure;
        private string flashName = string.Empty;
        private bool showDesc;
        private string invetigateLink = string.Empty;
        private string trendLink = string.Empty;
        private string drillDownLink = string.Empty;
        private Guid paletteId;
        private Guid workflowId;
        private Guid statisticId;
        private Guid indicatorId;

        [NonSerialized]
        private IWorkflowEngine engine;

        internal Chart(Guid id, IWorkflowEngine engine)
        {
            this.id = id;
            this.engine = engine;
            // Set through the fields: a chart being built has not changed.
            textList = new TextList();
            textList.Change += new EventHandler<EventArgs>(ChangeStatus);
            spParameters = new ParameterList();
            spParameters.Change += new EventHandler<EventArgs>(ChangeStatus);
            displayParameters = new NameValueCollection();
            xmlStructure = "<graph />";
        }

        public Guid Id
        {
            get { return id; }
        }

        /// <summary>
        /// The chart's title and description in each language.
        /// </summary>
        public TextList TextList
        {
            get { return textList; }
            set
            {
                ChangeStatus();
                textList = value;
                if (textList != null)
                    textList.Change += new EventHandler<EventArgs>(ChangeStatus);
            }
        }

        public ChartType Type
        {
            get { return type; }
            set { ChangeStatus(); type = value; }
        }

        /// <summary>
        /// The stored procedure the chart's data comes from; empty for a statistic chart.
        /// </summary>
        public string SpName
        {
            get { return spName; }
            set { ChangeStatus(); spName = value ?? string.Empty; }
        }

        public ParameterList SPParameters
        {
            get { return spParameters; }
            set
            {
                ChangeStatus();
                spParameters = value;
                if (spParameters != null)
                    spParameters.Change += new EventHandler<EventArgs>(ChangeStatus);
            }
        }

        /// <summary>
        /// Display settings by name (ShowLegend, BackGroundColor, CountItems, …); an unset one
        /// reads as null.
        /// </summary>
        public NameValueCollection DisplayParameters
        {
            get { return displayParameters; }
        }

        /// <summary>
        /// The chart's drawing template, whose root the chart control fills with the data.
        /// </summary>
        public XmlDocument XmlStructure
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlStructure);
                return doc;
            }
            set
            {
                ChangeStatus();
                xmlStructure = value == null ? "<graph />" : value.OuterXml;
            }
        }

        /// <summary>
        /// The file the chart control draws this kind of chart with.
        /// </summary>
        public string FlashName
        {
            get { return flashName; }
            internal set { flashName = value ?? string.Empty; }
        }

        public bool ShowDesc
        {
            get { return showDesc; }
            set { ChangeStatus(); showDesc = value; }
        }

        public string InvetigateLink
        {
            get { return invetigateLink; }
            set { ChangeStatus(); invetigateLink = value ?? string.Empty; }
        }

        public string TrendLink
        {
            get { return trendLink; }
            set { ChangeStatus(); trendLink = value ?? string.Empty; }
        }

        public string DrillDownLink
        {
            get { return drillDownLink; }
            set { ChangeStatus(); drillDownLink = value ?? string.Empty; }
        }

        public Guid PaletteId
        {
            get { return paletteId; }
            set { ChangeStatus(); paletteId = value; }
        }

        /// <summary>
        /// The workflow space whose statistic a statistic chart shows.
        /// </summary>
        public Guid WorkflowId
        {
            get { return workflowId; }
            set { ChangeStatus(); workflowId = value; }
        }

        public Guid StatisticId
        {
            get { return statisticId; }
            set { ChangeStatus(); statisticId = value; }
        }

        public Guid IndicatorId
        {
            get { return indicatorId; }
            set { ChangeStatus(); indicatorId = value; }
        }

        /// <summary>
        /// The chart's data as the monitoring service works it out now: from the stored procedure
        /// with the current parameter values, else from the statistic.
        /// </summary>
        public XmlDocument Data
        {
            get
            {
                IMonitoringService service = (engine ?? WorkflowRuntime.Engine).GetServiceWithCheck<IMonitoringService>();
                return SpName.Length != 0
                    ? service.CalculateDataBySP(this, GlobalizationInfo.Current.DateFormat)
                    : service.CalculateDataByStatistic(this);
            }
        }

        internal void SetDisplayParameter(string name, string value)
        {
            displayParameters[name] = value;
        }

        internal string XmlStructureText
        {
            get { return xmlStructure; }
            set { xmlStructure = string.IsNullOrEmpty(value) ? "<graph />" : value; }
        }

        internal string CreateDisplayParametersXml()
        {
            string[] cols = { "Name", "Value" };
            List<List<string>> items = displayParameters.AllKeys
                .Select(key => new List<string> { key, displayParameters[key] })
                .ToList();
            return Util.CreateXml("DisplayParameters", "DisplayParameter", cols, items);
        }

        public override int CompareTo(Chart chart)
        {
            return Id.CompareTo(chart.Id);
        }
    }

    /// <summary>
    /// The dashboard charts, loaded from the engine's monitoring service on first use.
    /// </summary>
    [Serializable]
    public class ChartList : EntityList<Chart>
    {
        public ChartList(IWorkflowEngine engine) : base(engine)
        {
        }

        /// <summary>
        /// The chart with the id (a Guid or its text); null when there is none or it is deleted.
        /// </summary>
        public Chart this[object id]
        {
            get
            {
                Guid chartId;
                if (id == null)
                    return null;
                if (id is Guid)
                    chartId = (Guid)id;
                else if (!Guid.TryParse(id.ToString(), out chartId))
                    return null;

                EnsureItems();
                return list.Find(chart => chart.Id == chartId && chart.Status != ItemStatus.Deleted);
            }
        }

        protected override void LoadList()
        {
            Engine.GetServiceWithCheck<IMonitoringService>().GetCharts(this);
        }

        /// <summary>
        /// A new chart in the list, saved with the list's next update.
        /// </summary>
        public Chart Create()
        {
            EnsureItems();
            Chart chart = new Chart(Guid.NewGuid(), Engine);
            chart.Status = ItemStatus.Added;
            list.Add(chart);
            return chart;
        }

        /// <summary>
        /// Marks the chart deleted; one not saved yet leaves the list at once.
        /// </summary>
        public bool Remove(Guid id)
        {
            Chart chart = this[id];
            if (chart == null)
                return false;

            if (chart.Status == ItemStatus.Added)
                list.Remove(chart);
            else
                chart.Status = ItemStatus.Deleted;
            return true;
        }

        internal Chart NewLoadedChart(Guid id)
        {
            return new Chart(id, Engine);
        }

        /// <summary>
        /// Adds the stored charts of the reader, a record each, whose fields are named as the
        /// elements of <see cref="CreateXmlString"/> (those it leaves out may be missing or null),
        /// and FlashName where the store keeps it.
        /// </summary>
        internal void LoadCharts(IDataReader reader)
        {
            while (reader.Read())
            {
                var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    if (!reader.IsDBNull(i))
                        fields[reader.GetName(i)] = Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture);
                }
                Func<string, string> text = name => fields.TryGetValue(name, out var value) ? value : null;
                Func<string, Guid> guid = name => text(name) == null ? Guid.Empty : new Guid(text(name));

                Chart chart = NewLoadedChart(guid("Id"));
                chart.TextList.CovertXmlToTextList(text("Texts"));
                chart.SPParameters.CovertXmlToParameterList(text("Parameters"));
                chart.Type = (ChartType)int.Parse(text("Type"), CultureInfo.InvariantCulture);
                chart.SpName = text("SpName");
                if (text("DisplayParameters") != null)
                {
                    XmlDocument display = new XmlDocument();
                    display.LoadXml(text("DisplayParameters"));
                    foreach (XmlNode parameter in display.SelectNodes("/DisplayParameters/DisplayParameter"))
                        chart.SetDisplayParameter(parameter.SelectSingleNode("Name").InnerText, parameter.SelectSingleNode("Value").InnerText);
                }
                chart.XmlStructureText = text("XmlStructure");
                chart.ShowDesc = text("ShowDesc") != null && Convert.ToBoolean(text("ShowDesc"), CultureInfo.InvariantCulture);
                chart.InvetigateLink = text("InvestigateLink");
                chart.TrendLink = text("TrendLink");
                chart.DrillDownLink = text("DrillDownLink");
                chart.PaletteId = guid("PaletteId");
                chart.WorkflowId = guid("WorkflowId");
                chart.StatisticId = guid("StatisticId");
                chart.IndicatorId = guid("IndicatorId");
                chart.FlashName = text("FlashName");
                Load(chart);
            }
        }

        /// <summary>
        /// One XML string of the charts that changed (added, updated and deleted); null values
        /// leave their element out.
        /// </summary>
        internal string CreateXmlString()
        {
            EnsureItems();
            string[] cols = { "Id", "Texts", "Type", "SpName", "Parameters", "DisplayParameters", "XmlStructure", "ShowDesc",
                "InvestigateLink", "TrendLink", "DrillDownLink", "PaletteId", "WorkflowId", "StatisticId", "IndicatorId", "Status" };
            List<List<string>> items = new List<List<string>>();
            foreach (Chart chart in list.Where(c => c.Status != ItemStatus.Original))
            {
                items.Add(new List<string>
                {
                    chart.Id.ToString(),
                    chart.TextList == null ? null : chart.TextList.ConvertTextListToXml(),
                    ((int)chart.Type).ToString(),
                    chart.SpName,
                    chart.SPParameters == null ? null : chart.SPParameters.ConvertParameterListToXml(),
                    chart.CreateDisplayParametersXml(),
                    chart.XmlStructureText,
                    chart.ShowDesc.ToString(),
                    chart.InvetigateLink,
                    chart.TrendLink,
                    chart.DrillDownLink,
                    chart.PaletteId.ToString(),
                    chart.WorkflowId.ToString(),
                    chart.StatisticId.ToString(),
                    chart.IndicatorId.ToString(),
                    chart.Status.ToString(),
                });
            }
            return Util.CreateXml("Charts", "Chart", cols, items);
        }
    }
}
