// The definition of a workflow package import (for DeploymentService, the deployment managers and the
// design web's import pages).
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Deployment.Mappings;

namespace SelleZo.Sequence.Deployment
{
    public class ImportDefinitions : WorkflowDeploymentDefinitions
    {
        internal ImportDefinitions(string packagePath, string sharedResourcesPath, Guid workflowId, string objectsXml, ImportType importType)
            : base(packagePath, sharedResourcesPath, workflowId)
        {
            ObjectsXml = objectsXml;
            ImportType = importType;
        }

        internal string ObjectsXml { get; private set; }

        public ImportType ImportType { get; private set; }

        internal bool IgnoreMissingExtensions { get; private set; }

        internal MemberMappingCollection MemberMappings { get; private set; }

        internal JobHostMappingCollection JobHostMappings { get; private set; }

        internal bool CreateNewDataSources { get; private set; }

        /// <summary>
        /// The category a duplicated or imported workflow is put in; empty keeps the package's.
        /// </summary>
        public Guid CategoryId { get; set; }

        /// <summary>
        /// Files already in the shared resources folder are overwritten.
        /// </summary>
        public bool OverwriteExistingFiles { get; set; }

        /// <summary>
        /// Old to new ids of the workflow elements, filled when a workflow is imported as a duplicate.
        /// </summary>
        internal Dictionary<Guid, Guid> WorkflowElementIdsMapping { get; set; }

        public void SetIgnoreMissingExtensions(bool ignore)
        {
            IgnoreMissingExtensions = ignore;
        }

        public void SetMemberMappings(MemberMappingCollection mappings)
        {
            MemberMappings = mappings;
        }

        public void SetJobHostMappings(JobHostMappingCollection mappings)
        {
            JobHostMappings = mappings;
        }

        public void CreateNewDataSourcesWhenDuplicating(bool createNew)
        {
            CreateNewDataSources = createNew;
        }
    }
}
