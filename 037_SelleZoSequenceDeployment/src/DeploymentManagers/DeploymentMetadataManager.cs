using System.Xml;
using System.Xml.XPath;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.DeploymentManagers
{
    /// <summary>
    /// Provides the deployment functionality for metadata.
    /// </summary>
    internal sealed class DeploymentMetadataManager : DeploymentManager
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeploymentMetadataManager"/> class.
        /// </summary>
        /// <param name="service">The service.</param>
        internal DeploymentMetadataManager(DeploymentService service)
            : base(service)
        {
        }

        /// <summary>
        /// Metadata needs no export, import or item list, so these overrides leave the package and
        /// the writer untouched.
        /// </summary>
        internal override void Export(DeploymentPackage package, ExportDefinitions definition)
        {
        }

        internal override void Import(DeploymentPackage package, ImportDefinitions definition)
        {
        }

        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, ImportType importType)
        {
        }

        protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition)
        {
        }
    }
}
