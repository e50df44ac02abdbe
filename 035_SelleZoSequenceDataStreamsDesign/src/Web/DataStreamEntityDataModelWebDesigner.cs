using SelleZo.Sequence.Design.Web.UI.Extensions.DataModel;

namespace SelleZo.Sequence.DataStreams.Design.Web
{
    /// <summary>
    /// Represents the web tools designer in a web site for showing a custom entity data model in the tree view, and then convert to (.net) domain entity
    /// </summary>
    public sealed class DataStreamEntityDataModelWebDesigner : EntityDataModelWebDesigner
    {
        /// <summary>
        /// Gets the allowed entities kinds returned by the designer when used as a filter.
        /// </summary>
        protected override EntityQueryAllowedTypeKind AllowedEntityQueryTypeKind
        {
            // When the designer acts as a filter it offers the query kinds 042 lists: entity sets
            // the model defines (tables, lookups, SQL queries), services and stored procedures.
            get { return EntityQueryAllowedTypeKind.Table | EntityQueryAllowedTypeKind.Lookup | EntityQueryAllowedTypeKind.SqlQuery | EntityQueryAllowedTypeKind.Service | EntityQueryAllowedTypeKind.StoredProcedure; }
        }
    }
}
