/*
 * Checks an uploaded solution deployment package before it is imported or restored. Validate
 * confirms the file exists and opens as a package, then runs the content check and the import-type
 * check. The import-type check reads the solution ID from the package's workflow elements file and
 * compares it with solutions already defined on the target system. Every check, passed or failed,
 * appends a ValidationError to context.Errors, so the list records successes as well as failures.
 * Exceptions from opening or reading the package are caught and reported rather than thrown.
 */
using System;
using System.IO;
using System.Linq;
using SelleZo.Sequence.Deployment.ComponentModel;
using SelleZo.Sequence.Deployment.ComponentModel.Validation;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using System.Xml.Linq;
using SelleZo.Sequence.Deployment.Internal;
using ValidationErrorLevel = SelleZo.Sequence.ComponentModel.ValidationErrorLevel;

namespace SelleZo.Sequence.Deployment.Solutions.ComponentModel.Validation
{
    internal sealed class SolutionPackageValidator : BaseDeploymentValidator
    {
        private string packagePath;
        private SolutionImportType importType;
        private Guid solutionId;

        /// <summary>
        /// Only packagePath is checked for null; solutionId may be Guid.Empty when no existing
        /// solution is selected.
        /// </summary>
        internal SolutionPackageValidator(string packagePath, SolutionImportType importType, Guid solutionId)
        {
            Guard.ArgumentNotNull("packagePath", packagePath);

            this.packagePath = packagePath;
            this.importType = importType;
            this.solutionId = solutionId;
        }

        internal override bool Validate(ValidationContext context)
        {
            bool isValid = true;

            // A missing file is reported once, and no other check runs.
            if (File.Exists(packagePath))
            {
                try
                {
                    // Any exception while opening the archive or during the content check lands in
                    // the catch below and is reported as an invalid zip file.
                    DeploymentPackage package = new DeploymentPackage(packagePath, true);
                    var error = new ValidationError("The uploaded file is a valid zip file.", ValidationErrorLevel.Success, "package validator");
                    context.Errors.Add(error);

                    // &= lets both checks run even after the first fails, while keeping the result
                    // false once either returns false.
                    isValid &= ValidatePackageContent(package, context);

                    // The import-type check runs even when the workflow elements file is missing.
                    // Reading that file then throws inside ValidateImportType, whose own catch
                    // adds the exception message as a further error.
                    isValid &= ValidateImportType(package, context);
                }
                catch (Exception ex)
                {
                    isValid = false;
                    var error = new ValidationError(String.Format("Invalid zip file. {0}", ex.Message), ValidationErrorLevel.Error, "package validator", "KB000007", "Deployment Errors/KB000007.aspx");
                    context.Errors.Add(error);
                }
            }
            else
            {
                isValid = false;
                var error = new ValidationError(String.Format("The deployment package is not found at {0}", packagePath), ValidationErrorLevel.Error, "package validator", "KB000012", "Deployment Errors/KB000012.aspx");
                context.Errors.Add(error);
            }

            return isValid;
        }

        private bool ValidatePackageContent(DeploymentPackage package, ValidationContext context)
        {
            bool isValid = true;
            ValidationError error = null;

            string helpLink = "Deployment Errors/KB000006.aspx";
            string kbArticle = "KB000006";

            // Only the presence of the workflow elements file is checked here; its content is read
            // in ValidateImportType.
            if (package.FileExists(Rs.FileNameWorkflowElements))
            {
                error = new ValidationError(String.Format("File {0} exists in the package.", Rs.FileNameWorkflowElements), ValidationErrorLevel.Success, "package validator");
            }
            else
            {
                isValid = false;
                error = new ValidationError(String.Format("File {0} does not exists in the package.", Rs.FileNameWorkflowElements), ValidationErrorLevel.Error, "package validator", kbArticle, helpLink);
            }
            context.Errors.Add(error);

            return isValid;
        }

        private bool ValidateImportType(DeploymentPackage package, ValidationContext context)
        {
            bool isValid = true;

            try
            {
                // The provider must supply an IWorkflowEngine that also implements
                // IServiceProviderEx; otherwise the casts or the call throw, and the catch below
                // reports it.
                var service = ((IServiceProviderEx)((IWorkflowEngine)context.Provider.GetService(typeof(IWorkflowEngine)))).GetService<IWorkflowDefinitionService>();

                Guid packageSolutionId = GetSolutionIdFromPackage(package);

                Solution sourceSolution = null;
                Solution targetSolution = null;

                string message = null;
                string helpLink = null;
                string kbArticle = null;
                ValidationErrorLevel diagnosticsLevel = ValidationErrorLevel.Success;

                // sourceSolution stays null when no solution is selected. targetSolution is the
                // existing solution, if any, that has the package's ID.
                if (solutionId != Guid.Empty)
                    service.TryGetSolution(solutionId, out sourceSolution);

                if (packageSolutionId != Guid.Empty)
                {
                    service.TryGetSolution(packageSolutionId, out targetSolution);
                }
                else
                {
                    // An empty package ID adds its error here, and the switch below still runs and
                    // adds its own entry as well.
                    isValid = false;
                    message = String.Format("File {0} does not contain any solution.", Rs.FileNameWorkflowElements);
                    diagnosticsLevel = ValidationErrorLevel.Error;
                    helpLink = "Deployment Errors/KB000027.aspx";
                    kbArticle = "KB000027";
                    context.Errors.Add(new ValidationError(message, diagnosticsLevel, "package validator", kbArticle, helpLink));
                }

                switch (importType)
                {
                    case SolutionImportType.Import:
                        // Import requires that no solution with the package's ID exists on the
                        // target yet.
                        if (targetSolution != null)
                        {
                            isValid = false;
                            message = String.Format("Solution {0} already exists.", targetSolution.Name);
                            diagnosticsLevel = ValidationErrorLevel.Error;
                            helpLink = "Deployment Errors/KB000022.aspx";
                            kbArticle = "KB000022";
                        }
                        else
                        {
                            message = "The solution in this package can be imported.";
                        }
                        break;

                    case SolutionImportType.RestoreFrom:
                        // Restoring requires the package ID to equal the selected solution's ID
                        // exactly, so a package built for one solution cannot restore a different
                        // one.
                        if (packageSolutionId != solutionId)
                        {
                            isValid = false;
                            message = String.Format("Solution {0} cannot be restored using this package. The solution in the package does not match the selected solution.", sourceSolution.Name);
                            diagnosticsLevel = ValidationErrorLevel.Error;
                            helpLink = "Deployment Errors/KB000023.aspx";
                            kbArticle = "KB000023";
                        }
                        else
                        {
                            message = String.Format("Solution {0} can be restored using this package.", sourceSolution.Name);
                        }
                        break;

                    default:
                        // Any import type other than Import and RestoreFrom is rejected.
                        isValid = false;
                        message = "The selected import type is not supported.";
                        diagnosticsLevel = ValidationErrorLevel.Error;
                        helpLink = "Deployment Errors/KB000016.aspx";
                        kbArticle = "KB000016";
                        break;
                }
                // Each path through the switch adds exactly one entry, at Success level when the
                // check passed.
                context.Errors.Add(new ValidationError(message, diagnosticsLevel, "package validator", kbArticle, helpLink));
            }
            catch (Exception ex)
            {
                isValid = false;
                context.Errors.Add(new ValidationError(ex.Message, ValidationErrorLevel.Error, "package validator"));
            }

            return isValid;
        }

        /// <summary>
        /// A package with no element ending in "Solution", or a solution element without an Id
        /// child, throws here, and the catch in ValidateImportType reports the exception.
        /// </summary>
        private Guid GetSolutionIdFromPackage(DeploymentPackage package)
        {
            Guid guid = Guid.Empty;
            XDocument doc;
            // The using block disposes the reader once the XDocument is loaded; the document keeps
            // the parsed content.
            using (var reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
            {
                doc = XDocument.Load(reader);
            }

            XNamespace metadata = "http://galvirix.com/sequence/2008/03/metadata";
            // Takes the first child of the root whose local name ends in "Solution", whatever its
            // namespace.
            var solutionElement = doc.Root.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith("Solution"));
            GuidUtil.TryParse(solutionElement.Element(metadata + "Id").Value, out guid);

            return guid;
        }
    }
}
