/*
 * Wizard contract exposing the designer host, data stream and data view, available queries and
 * members, lookup of a query by name, and creation of the data view.
 */
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web;
using System.Collections.Generic;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    public interface IVisualDefinitionWizardService
    {
        ComponentDesignerHost Host { get; }

        bool DataViewDefined { get; }
        ICollection<EntityQuery> AvailableQueries { get; }
        ICollection<EntityProperty> QueryMembers { get; }

        string GetDataViewQueryName();

        EntityQuery GetSelectedQuery(string queryName);

        void EnsureDataViewCreated();

        EntityModelDataView DataView { get; }

        DataStream DataStream { get; }
    }
}
