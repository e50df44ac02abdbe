/*
 * Serializable collection of DbDataSourceRelation elements owned by a table data source
 * definition; the internal constructor restores it through the base collection's serialization
 * constructor.
 */
using System;
namespace SelleZo.Sequence.Data
{
    [Serializable]
    public sealed class DbDataSourceRelationCollection : WorkflowElementCollection<DbDataSourceRelation>
    {
        public DbDataSourceRelationCollection(string qualifiedName, DbTableDataSourceDefinition owner)
            : base(qualifiedName, owner)
        {
        }

        internal DbDataSourceRelationCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
