using System;

namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    /// <summary>
    /// Encapsulates Metadata to store Filter Properties
    /// </summary>
    [Serializable]
    public class FilterProperties
    {
        /// <summary>
        /// Must be serializable because instances live in view state.
        /// </summary>
        public DashboardFilterPropertiesAdapter PropertiesAdapter { get; set; }
    }

}
