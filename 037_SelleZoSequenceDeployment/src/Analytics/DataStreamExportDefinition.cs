using System;

namespace SelleZo.Sequence.Deployment.Analytics
{
    /// <summary>
    /// Represents a data stream export definition.
    /// </summary>
    public class DataStreamExportDefinition : DataStreamDeploymentDefinition
    {
        /// <summary>
        /// Internal, so export definitions are created only inside this assembly; it adds nothing
        /// to the shared package path, resources path and stream id.
        /// </summary>
        internal DataStreamExportDefinition(string packagePath, string sharedResourcesPath, Guid dataStreamId) : base(packagePath, sharedResourcesPath, dataStreamId) { }
    }

}
