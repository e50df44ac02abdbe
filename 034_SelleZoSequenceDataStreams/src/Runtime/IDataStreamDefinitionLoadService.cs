/*
 * Loads a data stream by id and fills element collections for a given data stream, with one
 * element kind per method.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    using System;
    using System.Collections.Generic;

    internal interface IDataStreamDefinitionLoadService
    {
        DataStream GetDataStream(Guid dataStreamId);

        /// <summary>
        /// Each Load method writes into a collection the caller supplies rather than returning a
        /// new one.
        /// </summary>
        void LoadVisuals(DataStream dataStream, ICollection<Visual> items);

        void LoadDashboards(DataStream dataStream, ICollection<Dashboard> items);

        void LoadDashboardFilters(DataStream dataStream, ICollection<DashboardFilter> items);

        void LoadDataSources(DataStream dataStream, ICollection<DataSource> items);

        void LoadDataViews(DataStream dataStream, ICollection<DataView> items);

        void LoadAuthorizationPolicies(DataStream dataStream, ICollection<AuthorizationPolicy> items);
    }
}
