// Written from its callers (DeploymentService, the deployment managers): the definition of a workflow
// package export. No file of the first commit holds it.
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
