using System;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Design.Utils
{
    /// <summary>
    /// Finds the entity queries the designer's table pages and form fields name, and the table
    /// under a query.
    /// </summary>
    public static class EntityQueryUtil
    {
        /// <summary>
        /// The query an entity name of the form "namespace/Name" names, from the engine's entity
        /// model workspace; null when the name is empty, has no namespace or names no query.
        /// </summary>
        public static EntityQuery GetEntityQuery(string entityName)
        {
            if (string.IsNullOrEmpty(entityName))
            {
                return null;
            }
            var name = new EntityName(entityName);
            if (name.Namespace == null)
            {
                return null;
            }
            var container = WorkflowEngineHttpModule.Engine.GetService<IEntityModelWorkspace>().GetContainer(name.Namespace);
            return container == null ? null : container.GetQuery(name.LocalName);
        }

        /// <summary>
        /// The id of the table the query reads: its data source's table definition; Guid.Empty
        /// when the query stands on no table.
        /// </summary>
        public static Guid GetTableId(this EntityQuery query)
        {
            var table = query.DataSource == null ? null : query.DataSource.TableDefinition;
            return table == null ? Guid.Empty : table.Id;
        }

        /// <summary>
        /// The entity name of an external table typed by name, in the form the external table
        /// wizard gives it: "ext:EXT&lt;guid&gt;/table", a namespace of its own for each call.
        /// </summary>
        public static EntityName BuildExternalQuery(string tableName)
        {
            return new EntityName("ext:EXT" + Guid.NewGuid().ToString("N") + "/" + tableName);
        }
    }
}
