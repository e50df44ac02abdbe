// The definition of a workflow package export (for DeploymentService and the deployment managers).
using System;

namespace SelleZo.Sequence.Deployment
{
    public class ExportDefinitions : WorkflowDeploymentDefinitions
    {
        internal ExportDefinitions(string packagePath, string sharedResourcesPath, Guid workflowId)
            : base(packagePath, sharedResourcesPath, workflowId)
        {
        }
    }
}
