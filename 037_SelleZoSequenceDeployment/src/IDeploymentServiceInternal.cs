/*
 * Internal workflow deployment operations used alongside IDeploymentService. They cover scripting
 * database objects with their dependencies into an XmlWriter, reading a table schema and job data,
 * finding missing extensions, looking up a version by name, and holding the imported workflow id.
 */
namespace SelleZo.Sequence.Deployment
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Xml;

    using SelleZo.Sequence.Data;

    internal interface IDeploymentServiceInternal
    {
        void ScriptDatabaseObjectsWithDependencies(XmlWriter writer, IEnumerable<DatabaseObject> databaseObjects, Dictionary<string, object> dataModelTables);

        DbTableSchema GetTableSchema(string tableName);

        /// <summary>
        /// Each extension check comes as a path overload and a DeploymentPackage overload; the Find
        /// methods return names, while the Check methods return a bool.
        /// </summary>
        IEnumerable<string> FindMissingExtensions(string packagePath);

        IEnumerable<string> FindMissingExtensions(DeploymentPackage package);

        bool CheckForMissingExtensions(string packagePath);

        bool CheckForMissingExtensions(DeploymentPackage package);

        DataSet GetJobs(IEnumerable<string> jobNames);

        /// <summary>
        /// Gets the deployment version for a workflow.
        /// </summary>
        /// <param name="name">The workflow name.</param>
        /// <param name="workflowId">The workflow id.</param>
        /// <returns></returns>
        DeploymentVersion GetDeploymentVersion(string name, Guid workflowId);

        Guid ImportedWorkflowId { get; set; }

        string GetWorkflowNameFromPackage(string packagePath);
    }
}
