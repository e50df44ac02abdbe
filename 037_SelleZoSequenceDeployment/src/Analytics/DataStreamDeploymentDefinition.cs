/*
 * Defines an abstract deployment definition that adds a data stream identifier to the package path
 * and shared resources path handled by the DeploymentDefinition base class. The identifier is set
 * once, when the object is built, and can only be read afterwards.
 */
namespace SelleZo.Sequence.Deployment.Analytics
{
    using System;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.DataStreams;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Security.AccessControl;
    using SelleZo.Sequence.Utility;

    public abstract class DataStreamDeploymentDefinition : DeploymentDefinition
    {
        private Guid dataStreamId;

        /// <summary>
        /// The constructor is internal, so only types in this assembly can derive from this class.
        /// </summary>
        internal DataStreamDeploymentDefinition(string packagePath, string sharedResourcesPath, Guid dataStreamId)
            : base(packagePath, sharedResourcesPath)
        {
            this.dataStreamId = dataStreamId;
        }

        public Guid DataStreamId
        {
            get { return dataStreamId; }
        }
    }
}
