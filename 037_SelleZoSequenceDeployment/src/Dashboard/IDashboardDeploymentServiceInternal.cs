/*
 * Internal dashboard deployment hook that scripts a named stored procedure into strings.
 */
namespace SelleZo.Sequence.Deployment.Dashboard
{
    using System.Collections.Specialized;

    internal interface IDashboardDeploymentServiceInternal 
    {
        StringCollection ScriptStoredProcedure(string storedProcedure);
    }
}
