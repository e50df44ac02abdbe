using System;
using System.Collections.ObjectModel;

namespace SelleZo.Sequence.Monitoring
{
    /// <summary>
    /// A dashboard filter: a form whose fields filter the charts of a dashboard, and the mappings
    /// of its data fields onto the charts' query parameters.
    /// </summary>
    [Serializable]
    public class DashboardFilter
    {
        private readonly DashboardFilterFormDataMappingCollection mappings = new DashboardFilterFormDataMappingCollection();

        public DashboardFilter(Guid id)
        {
            Id = id;
            Name = string.Empty;
            Description = string.Empty;
        }

        public Guid Id { get; private set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The form the filter shows.
        /// </summary>
        public Guid FormId { get; set; }

        [NonSerialized]
        private SelleZo.Sequence.Forms.DashboardFilterForm form;

        /// <summary>
        /// The form of <see cref="FormId"/>, as the monitoring service hands the filter out.
        /// </summary>
        public SelleZo.Sequence.Forms.DashboardFilterForm Form
        {
            get { return form; }
            set { form = value; }
        }

        public DashboardFilterFormDataMappingCollection Mappings
        {
            get { return mappings; }
        }
    }

    /// <summary>
    /// Maps a data field of a dashboard filter's form onto a field of the data it filters.
    /// </summary>
    [Serializable]
    public class DashboardFilterFormDataMapping
    {
        public DashboardFilterFormDataMapping(string sourceDataField, string targetDataField, bool enabled)
        {
            SourceDataField = sourceDataField;
            TargetDataField = targetDataField;
            Enabled = enabled;
        }

        public string SourceDataField { get; private set; }

        public string TargetDataField { get; set; }

        public bool Enabled { get; set; }
    }

    /// <summary>
    /// The mappings of a dashboard filter, keyed by their source field (case-insensitively).
    /// </summary>
    [Serializable]
    public class DashboardFilterFormDataMappingCollection : KeyedCollection<string, DashboardFilterFormDataMapping>
    {
        public DashboardFilterFormDataMappingCollection()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        protected override string GetKeyForItem(DashboardFilterFormDataMapping item)
        {
            return item.SourceDataField;
        }
    }
}
