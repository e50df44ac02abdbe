/*
 * Deploys data models during package import: Import brackets ImportDataModels from the partial
 * class with started and completed events, reporting a failure status with the exception before
 * rethrowing it. Export, CreateDeploymentItemsList and SelectImportItems throw
 * NotImplementedException, so this manager serves import only.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Xml;
using System.Xml.XPath;
using SelleZo.Sequence.Deployment.Utility;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Deployment {
    internal sealed partial class DataModelsDeploymentManager : DeploymentManager {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="service">The deployment service</param>
        internal DataModelsDeploymentManager(DeploymentService service)
            : base(service) {
        }

        /// <summary>
        /// Only import is supported; an export request fails at once.
        /// </summary>
        internal override void Export(DeploymentPackage package, ExportDefinitions definition) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Import dataModels based on definition
        /// </summary>
        /// <param name="package">The deployment package</param>
        /// <param name="definition">Import definitions (all, incremental)</param>
        internal override void Import(DeploymentPackage package, ImportDefinitions definition) {
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);

            try {
                OnImportStarted(new DeploymentProcessManagerEventArgs {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success,
                });

                // Model selection, structure changes and table data loading all happen in this
                // call, so any exception from them reaches the catch below.
                ImportDataModels(package, definition);

                OnImportCompleted(new DeploymentProcessManagerEventArgs {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success,
                });
            } catch (Exception exc) {
                OnImportCompleted(new DeploymentProcessManagerEventArgs {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Failure,
                    Error = exc,
                });
                // Rethrown after the failure event so the calling service also receives the error.
                throw;
            }
        }

        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, ImportType importType) {
            throw new NotImplementedException();
        }

        protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition) {
            throw new NotImplementedException();
        }
    }
}
