/*
 * Checks an uploaded data stream deployment package before import and records each outcome,
 * success or error, as an entry in the validation context. Validate first confirms the file exists
 * and opens as a package. It then runs a content check for the workflow elements file and an
 * import-type check, which reads the data stream id from that file and compares it with the
 * engine's data streams. The import type and selected data stream id given at construction decide
 * which comparison applies. The overall result is false if any check fails.
 */
namespace SelleZo.Sequence.Deployment.Analytics.ComponentModel.Validation
{
    using System;
    using System.ComponentModel.Design;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Deployment.ComponentModel.Validation;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Security.AccessControl;
    using SelleZo.Sequence.Utility;
    using ValidationContext = SelleZo.Sequence.Deployment.ComponentModel.ValidationContext;
    using ValidationError = SelleZo.Sequence.Deployment.ComponentModel.ValidationError;
    using DataStreams.Runtime;
    using DataStreams;

    internal sealed class DataStreamPackageValidator : BaseDeploymentValidator
    {
        private string packagePath;
        private DataStreamImportType importType;
        /// <summary>
        /// Id of the data stream chosen as the restore target; Guid.Empty skips its lookup, so the
        /// stream named in restore messages stays null.
        /// </summary>
        private Guid dataStreamId;

        internal DataStreamPackageValidator(string packagePath, DataStreamImportType importType, Guid dataStreamId)
        {
            Guard.ArgumentNotNull("packagePath", packagePath);
            this.packagePath = packagePath;
            this.importType = importType;
            this.dataStreamId = dataStreamId;
        }

        internal override bool Validate(ValidationContext context)
        {
            // Combined with &= so each later check still runs and adds its entries even after an
            // earlier one has failed.
            bool sucess = true;
            if (File.Exists(packagePath))
            {
                try
                {
                    // Opening the package is the zip test. Any exception here, or from the two
                    // checks below, lands in the catch and is reported as an invalid zip file.
                    DeploymentPackage package = new DeploymentPackage(packagePath, true);
                    // Added before the content checks run, so if one of them throws, the context
                    // holds both this success entry and the invalid-zip error.
                    ValidationError error = new ValidationError("The uploaded file is a valid zip file.", ValidationErrorLevel.Success, "package validator");
                    context.Errors.Add(error);

                    sucess &= ValidatePackageContent(package, context);
                    sucess &= ValidateImportType(package, context);
                }
                catch (Exception ex)
                {
                    sucess = false;
                    ValidationError error = new ValidationError(string.Format("Invalid zip file. {0}", ex.Message), ValidationErrorLevel.Error, "package validator", "KB000007", "Deployment Errors/KB000007.aspx");
                    context.Errors.Add(error);
                }
            }
            else
            {
                sucess = false;
                ValidationError error = new ValidationError(string.Format("The deployment package is not found at {0}", packagePath), ValidationErrorLevel.Error, "package validator", "KB000012", "Deployment Errors/KB000012.aspx");
                context.Errors.Add(error);
            }

            return sucess;
        }

        /// <summary>
        /// Passes only when the workflow elements file is present; one entry, either success or the
        /// KB000006 error, is added either way.
        /// </summary>
        private bool ValidatePackageContent(DeploymentPackage package, ValidationContext context)
        {
            bool success = true;
            ValidationError error = null;
            string link = "Deployment Errors/KB000006.aspx";
            string errorId = "KB000006";

            if (package.FileExists(Rs.FileNameWorkflowElements))
            {
                error = new ValidationError(string.Format("File {0} exists in the package.", Rs.FileNameWorkflowElements), ValidationErrorLevel.Success, "package validator");
            }
            else
            {
                success = false;
                error = new ValidationError(string.Format("File {0} does not exists in the package.", Rs.FileNameWorkflowElements), ValidationErrorLevel.Error, "package validator", errorId, link);
            }

            context.Errors.Add(error);

            return success;
        }

        /// <summary>
        /// Looks up the package's data stream and, when one is set, the selected stream, then
        /// applies the rule for the import type. Import fails if the package's stream already
        /// exists, RestoreFrom fails unless the package id equals the selected id, and any other
        /// type fails as unsupported. Any exception, including one from reading the package,
        /// becomes a single error entry holding its message.
        /// </summary>
        private bool ValidateImportType(DeploymentPackage package, ValidationContext context)
        {
            bool success = true;
            try
            {
                // The workflow engine comes from the context's service provider; the definition
                // service it hands out does the lookups below.
                var engine = (IWorkflowEngine)context.Provider.GetService(typeof(IWorkflowEngine));
                var dataStreamDefinitionService = engine.GetService<IDataStreamDefinitionService>();
                Guid dataStreamIdFromPackage = GetDataStreamIdFromPackage(package);
                DataStream dataStreamToImport = null;
                DataStream existingDataStrem = null;
                string error = null;
                string link = null;
                string errorId = null;
                ValidationErrorLevel level = ValidationErrorLevel.Success;

                // The returned flag is not read; the checks below go by whether the out value is
                // null.
                if (dataStreamId != Guid.Empty)
                    dataStreamDefinitionService.TryGetDataStream(dataStreamId, out dataStreamToImport);

                if (dataStreamIdFromPackage != Guid.Empty)
                {
                    dataStreamDefinitionService.TryGetDataStream(dataStreamIdFromPackage, out existingDataStrem);
                }
                else
                {
                    // An empty id adds the KB000027 error here, yet the switch below still runs
                    // and adds a second entry. Success stays false because nothing below sets it
                    // back to true.
                    success = false;
                    error = string.Format("File {0} does not contain any dashboard suite.", Rs.FileNameWorkflowElements);
                    level = ValidationErrorLevel.Error;
                    link = "Deployment Errors/KB000027.aspx";
                    errorId = "KB000027";
                    context.Errors.Add(new ValidationError(error, level, "package validator", errorId, link));
                }

                switch (importType)
                {
                    case DataStreamImportType.Import:
                        if (existingDataStrem != null)
                        {
                            success = false;
                            error = string.Format("Dashboard Suite {0} already exists.", existingDataStrem.Name);
                            level = ValidationErrorLevel.Error;
                            link = "Deployment Errors/KB000022.aspx";
                            errorId = "KB000022";
                        }
                        else
                        {
                            error = "The dashboard suite in this package can be imported.";
                        }
                        break;
                    case DataStreamImportType.RestoreFrom:
                        // Example: a selected id A with package id A passes, while package id B or
                        // an empty package id yields the KB000023 error. The suite name in both
                        // messages comes from the selected stream, not from the package.
                        if (dataStreamIdFromPackage != dataStreamId)
                        {
                            success = false;
                            error = string.Format("Dashboard Suite {0} cannot be restored using this package. The Dashboard Suite in the package does not match the selected Dashboard Suite.", dataStreamToImport.Name);
                            level = ValidationErrorLevel.Error;
                            link = "Deployment Errors/KB000023.aspx";
                            errorId = "KB000023";
                        }
                        else
                        {
                            error = string.Format("Dashboard Suite {0} can be restored using this package.", dataStreamToImport.Name);
                        }
                        break;
                    default:
                        success = false;
                        error = "The selected import type is not supported.";
                        level = ValidationErrorLevel.Error;
                        link = "Deployment Errors/KB000016.aspx";
                        errorId = "KB000016";
                        break;
                }

                // One entry for the import-type rule, using the level and KB link chosen above; a
                // passing rule keeps level Success with no id or link.
                context.Errors.Add(new ValidationError(error, level, "package validator", errorId, link));
            }
            catch (Exception ex)
            {
                success = false;
                context.Errors.Add(new ValidationError(ex.Message, ValidationErrorLevel.Error, "package validator"));
            }


            return success;
        }

        /// <summary>
        /// Parses the package's workflow elements XML through the safe reader and returns the Id of
        /// the first root child whose local name ends with DataStream.
        /// </summary>
        private Guid GetDataStreamIdFromPackage(DeploymentPackage package)
        {
            Guid idFromPackage = Guid.Empty; 
            XDocument document = null;
            using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
            {
                document = XDocument.Load(reader);
            }

            XNamespace ns = (XNamespace)"http://galvirix.com/sequence/2008/03/metadata";

            // If no root child matches, or the match has no Id in the metadata namespace, this
            // line throws and ValidateImportType reports the exception message as an error.
            GuidUtil.TryParse(document.Root.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith("DataStream")).Element(ns + "Id").Value, out idFromPackage);

            return idFromPackage;
        }
    }
}
