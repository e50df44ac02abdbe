/*
 * Abstract dashboard layer over DeploymentDefinition, forwarding both paths unchanged to the base
 * constructor.
 */
using SelleZo.Sequence.Deployment.Dashboard;
using System.Xml.Serialization;

namespace SelleZo.Sequence.Deployment.Dashboard
{
    public abstract class DashboardDeploymentDefinition : DeploymentDefinition
    {
        /// <summary>
        /// Being internal, this constructor lets only this assembly, or its friend assemblies,
        /// derive dashboard definitions.
        /// </summary>
        internal DashboardDeploymentDefinition(string packagePath, string sharedResourcesPath)
            : base(packagePath, sharedResourcesPath)
        {

        }

    }
}
