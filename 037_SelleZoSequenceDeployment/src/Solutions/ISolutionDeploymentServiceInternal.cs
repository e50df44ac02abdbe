/*
 * Internal hook that reads a solution's name from a package path.
 */
namespace SelleZo.Sequence.Deployment.Solutions
{
    internal interface ISolutionDeploymentServiceInternal 
    {
        string GetSolutionNameFromPackage(string packagePath);
    }
}
