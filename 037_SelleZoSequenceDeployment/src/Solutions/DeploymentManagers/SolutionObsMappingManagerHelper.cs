/*
 * Serves as the base for per-solution-type OBS mapping helpers, and every member defaults to doing
 * nothing. ObsMappingsDeploymentManager creates a subclass by reflection through the internal
 * constructor that takes a service. It calls Export and then reads CountProcessedItems to report
 * progress. Subclasses override Export, GetMappings and ApplyMappings. GetMappings here returns an
 * empty array, so by default there is nothing to apply.
 */
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Deployment.Mappings;
using SelleZo.Sequence.Deployment.Utility;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.Solutions.DeploymentManagers
{
    internal class SolutionObsMappingManagerHelper
    {
        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <value>
        /// The service.
        /// </value>
        protected SolutionDeploymentService Service { get; private set; }

        /// <summary>
        /// Gets or sets the count processed items.
        /// </summary>
        /// <value>
        /// The count processed items.
        /// </value>
        internal int CountProcessedItems { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SolutionObsMappingManagerHelper"/> class.
        /// </summary>
        /// <param name="service">The service.</param>
        internal SolutionObsMappingManagerHelper(SolutionDeploymentService service)
        {
            // The argument is checked before it is stored, so Service is never null in any
            // subclass.
            SelleZo.Sequence.Utility.Guard.ArgumentNotNull("service", service);

            this.Service = service;
        }

        internal virtual void Export(DeploymentPackage package, SolutionExportDefinition definition)
        {
        }

        internal virtual void Import(Solution solution, DeploymentPackage package, SolutionImportDefinition definition)
        {
        }

        internal virtual MemberMappingCollection[] GetMappings(DeploymentPackage package)
        {
            return new MemberMappingCollection[] { }; 
        }

        internal virtual void ApplyMappings(Solution solution, MemberMappingCollection[] mappings)
        {
        }
    }
}
