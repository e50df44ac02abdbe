/*
 * Resolves the root JobDefinition for a designer page, either by Id or by name, through the
 * IDesigntimeJobHostManagementService of the designer host. EnsureInitialized registers a
 * JobDefinitionResolutionServiceFactory with RootComponentResolutionService once per application
 * domain.
 */
using System;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Jobs.Design.Services;
using System.Threading;

namespace SelleZo.Sequence.Jobs.Design.Web
{
    public sealed class JobDefinitionResolutionService : RootComponentResolutionService
    {
        /// <summary>
        /// Stays 0 until the first EnsureInitialized call and is shared by every instance.
        /// </summary>
        private static int initialized = 0;
        private readonly Guid jobId;
        private readonly string jobName;

        internal JobDefinitionResolutionService(Guid jobId)
        {
            this.jobId = jobId;
        }

        internal JobDefinitionResolutionService(string jobName)
        {
            this.jobName = jobName;
        }
        
        public override string BaseQuery
        {
            // A non-empty Id takes precedence: a service built from an Id yields "jobId=" plus the
            // Guid in hyphenated form. A service built from a name keeps jobId at Guid.Empty and
            // yields, for example, "jobName=Nightly", with the name added unencoded.
            get { return jobId != Guid.Empty ? "jobId=" + jobId.ToString() : "jobName=" + jobName;  }
        }

        public override object GetRootComponent(IComponentDesignerHost host)
        {
            var managementService = (IDesigntimeJobHostManagementService)host.GetService(typeof(IDesigntimeJobHostManagementService));
            // Makes the same choice as BaseQuery, so the lookup matches the query string the
            // service describes.
            if (this.jobId != Guid.Empty)
            {
                return managementService.GetJobDefinition(this.jobId);
            }
            else
            {
                return managementService.GetJobDefinition(this.jobName);
            }
        }

        internal static void EnsureInitialized()
        {
            // Exchange sets the flag to 1 and returns the old value, so only the first caller,
            // even among concurrent ones, sees 0 and registers the factory. Because the flag is
            // set before registering, a failed registration is not tried again.
            if (Interlocked.Exchange(ref JobDefinitionResolutionService.initialized, 1) == 0)
            {
                RootComponentResolutionService.RegisterResolutionServiceFactory(new JobDefinitionResolutionServiceFactory());
            }
        }
    }
}
