/*
 * Base for deployment process settings: keeps the application path and package path given at
 * construction, plus a workflow id that is readable and settable only within this assembly.
 */
using System;

namespace SelleZo.Sequence.Deployment
{
    public abstract class DeploymentProcessDefinitions
    {
        #region Ctor

        public DeploymentProcessDefinitions(string applicationPath, string packagePath)
        {
            ApplicationPath = applicationPath;
            PackagePath = packagePath;
        }

        #endregion

        #region Properties
        
        internal Guid WorkflowId { get; set; }
        public string ApplicationPath { get; set; }
        public string PackagePath { get; set; }

        #endregion
    }
}
