// The data stream version of ProductVersionDeploymentManager, which DataStreamDeploymentService lists:
// the same product version step over the data stream definitions, whose events it
// raises as its own so the service sees this manager as the sender.
using System.Xml;

namespace SelleZo.Sequence.Deployment.Analytics.DeploymentManagers {
    internal class ProductVersionDataStreamDeploymentManager : DeploymentManager {
        /// <summary>
        /// The generic product version manager, closed over the data stream service and definition
        /// types, that does all the work. It is created once per manager on the same service.
        /// </summary>
        private readonly ProductVersionDeploymentManager<DataStreamDeploymentService, DataStreamDeploymentDefinition, DataStreamExportDefinition, DataStreamImportDefinition, DataStreamImportType> step;

        internal ProductVersionDataStreamDeploymentManager(DataStreamDeploymentService service)
            : base(service) {
            step = new ProductVersionDeploymentManager<DataStreamDeploymentService, DataStreamDeploymentDefinition, DataStreamExportDefinition, DataStreamImportDefinition, DataStreamImportType>(service);
            // Only the start and completion events are forwarded here.
            step.ExportStarted += (sender, e) => OnExportStarted(e);
            step.ExportCompleted += (sender, e) => OnExportCompleted(e);
            step.ImportStarted += (sender, e) => OnImportStarted(e);
            step.ImportCompleted += (sender, e) => OnImportCompleted(e);
        }

        /// <summary>
        /// Export, import and items-list writing pass straight to the step with no checks of their
        /// own, so argument validation is left to it.
        /// </summary>
        internal override void Export(DeploymentPackage package, DataStreamExportDefinition definition) {
            step.Export(package, definition);
        }

        internal override void Import(DeploymentPackage package, DataStreamImportDefinition definition) {
            step.Import(package, definition);
        }

        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, DataStreamImportType importType) {
            step.CreateDeploymentItemsList(writer, package, importType);
        }

        /// <summary>
        /// Import item selection maps to the step's SelectItems.
        /// </summary>
        protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, DataStreamImportDefinition definition) {
            step.SelectItems(writer, package, definition);
        }
    }
}
