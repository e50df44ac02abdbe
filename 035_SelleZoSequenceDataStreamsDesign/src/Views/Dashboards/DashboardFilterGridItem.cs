/*
 * Holds one dashboard filter as a row in the filters grid: its name, label, width and type text,
 * plus a properties adapter picked by the filter's type. A row is built either for a new filter
 * from a name and a type category, or from an existing DashboardFilter, whose properties are then
 * copied into the adapter. GetDashboardFilter turns the row back into a DashboardFilter by
 * creating one from the adapter's metadata type and applying the row's values.
 */
namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    using System;
    using SelleZo.Sequence.DataStreams.Runtime;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// A dashboard filter row as edited in the filters grid.
    /// </summary>
    [Serializable]
    public sealed class DashboardFilterGridItem
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        internal string Name { get; set; }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        internal string Label { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        internal int Width { get; set; }

        /// <summary>
        /// Contains the type of the filter.
        /// </summary>
        private string type;

        /// <summary>
        /// Gets the type of the filter.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        internal string Type
        {
            get
            {
                return this.type; 
            }
        }
        
        /// <summary>
        /// The properties of the filter.
        /// </summary>
        private DashboardFilterPropertiesAdapter dashboardFilterpropertiesAdapter;

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <value>
        /// The properties.
        /// </value>
        internal DashboardFilterPropertiesAdapter PropertiesAdapter
        {
            get 
            { 
                return this.dashboardFilterpropertiesAdapter; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DashboardFilterGridItem"/> class.
        /// </summary>
        /// <param name="filterName">Name of the filter.</param>
        /// <param name="typeCategoryName">Name of the type category.</param>
        /// <param name="dataStreamRuntime">The data stream runtime.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public DashboardFilterGridItem(string filterName, string typeCategoryName, IDataStreamRuntime dataStreamRuntime)
        {
            // A new row starts with the label equal to its name and a width of 220.
            this.Name = filterName;
            this.Label = filterName;
            this.Width = 220;
            this.type = typeCategoryName;
            this.dashboardFilterpropertiesAdapter = DashboardFilterPropertiesAdapter.GetAdapter(this.Type, dataStreamRuntime);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DashboardFilterGridItem"/> class.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="dataStreamRuntime">The data stream runtime.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public DashboardFilterGridItem(DashboardFilter filter, IDataStreamRuntime dataStreamRuntime)
        {
            this.Name = filter.Name;
            this.Label = filter.Alias;
            this.Width = filter.Width;
            this.type = filter.GetMetadata().MetaDataTypeDescription;
            // The adapter is chosen from the filter and then filled from that same filter, so the
            // row starts with the filter's current settings.
            this.dashboardFilterpropertiesAdapter = DashboardFilterPropertiesAdapter.GetAdapter(filter, dataStreamRuntime);
            this.dashboardFilterpropertiesAdapter.GetPropertiesFromFilter(filter);
        }

        /// <summary>
        /// Gets the dashboard filter.
        /// </summary>
        /// <returns><see cref="DashboardFilter"/> object</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public DashboardFilter GetDashboardFilter(IDataStreamRuntime dataStreamRuntime)
        {
            // The filter type comes from the adapter's MetadataType, and the factory is obtained
            // from the runtime configuration's services.
            var filter = dataStreamRuntime.Configuration.Services.GetService<IDashboardFilterComponentFactory>().CreateFilter(this.PropertiesAdapter.MetadataType);
            PropertiesAdapter.AdaptFilter(filter);
            // Name, alias and width are set after AdaptFilter, so the row's values are the ones
            // the filter keeps.
            filter.Name = this.Name;
            filter.Alias = Label;
            filter.Width = Width;
            return filter;   
        }
    }    
}
