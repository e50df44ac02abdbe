/*
 * Typed collection of DataSourceDefinition items owned by a DataStreamEntityDataModel and named by
 * its qualified name.
 */
using System;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    public sealed class DataStreamEntityDataSourceDefinitionCollection : WorkflowElementCollection<DataSourceDefinition>
    {
        public DataStreamEntityDataSourceDefinitionCollection(string qualifiedName, DataStreamEntityDataModel owner) : base(qualifiedName, owner) { }
    }
}
