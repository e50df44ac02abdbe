/*
 * Internal data stream deployment operations: scripting database objects with their dependencies
 * to XML, reading the data stream name from package bytes or a path, and holding the imported
 * stream's id.
 */
namespace SelleZo.Sequence.Deployment.Analytics
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    using SelleZo.Sequence.Data;

    internal interface IDataStreamDeploymentServiceInternal
    {
        void ScriptDatabaseObjectsWithDependencies(XmlWriter writer, IEnumerable<DatabaseObject> databaseObjects, Dictionary<string, object> dataModelTables);

        string GetDataStreamNameFromPackage(byte[] packageContent);
        string GetDataStreamNameFromPackage(string packagePath);
        Guid ImportedDataStreamId { get; set; }
    }
}
