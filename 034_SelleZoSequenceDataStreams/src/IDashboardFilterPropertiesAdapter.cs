/*
 * Moves filter settings between a DashboardFilter and a Hashtable of properties described by
 * metadata and title strings. Properties can be read from another adapter or from a filter and
 * applied back onto a filter. The overloads of the filter-facing methods differ only in also
 * taking an IDataStreamRuntime.
 */
namespace SelleZo.Sequence.DataStreams
{
    using System.Collections;
    using SelleZo.Sequence.DataStreams.Runtime;

    public interface IDashboardFilterPropertiesAdapter
    {
        string MetadataTypeKey { get; }
        string MetadataType { get; }
        string MetadataTypeDefault { get; }
        string Category { get; }
        string Title { get; }

        Hashtable Properties { get; }

        void GetPropertiesFromAdapter(IDashboardFilterPropertiesAdapter adapter);

        void GetPropertiesFromFilter(DashboardFilter filter);

        void GetPropertiesFromFilter(DashboardFilter filter, IDataStreamRuntime dataStreamRuntime);

        void AdaptFilter(DashboardFilter filter);

        void AdaptFilter(DashboardFilter filter, IDataStreamRuntime dataStreamRuntime);
    }
}
