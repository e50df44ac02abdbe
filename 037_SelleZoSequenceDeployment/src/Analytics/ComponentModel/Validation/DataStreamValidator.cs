/*
 * Checks that a deployment package carries a data stream definition. Validate opens the file named
 * by Rs.FileNameWorkflowElements through XmlReaderUtil.CreateSafeXmlReader, loads it as an
 * XDocument and passes it to ValidateDataStream. ValidateDataStream looks among the root's direct
 * child elements for one whose local name ends in "DataStream". A missing file, an exception while
 * resolving the service or loading, or no matching element adds a ValidationError to
 * context.Errors and makes Validate return false.
 */
namespace SelleZo.Sequence.Deployment.Analytics.ComponentModel.Validation
{
    using System;
    using System.Linq;
    using System.Xml.Linq;

    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.ComponentModel;
    using ValidationContext = SelleZo.Sequence.Deployment.ComponentModel.ValidationContext;
    using ValidationError = SelleZo.Sequence.Deployment.ComponentModel.ValidationError;
    using SelleZo.Sequence.DataStreams.Runtime;
    using SelleZo.Sequence.Deployment;
    using SelleZo.Sequence.Deployment.ComponentModel.Validation;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Deployment.ComponentModel;

    internal sealed class DataStreamValidator : DeploymentValidator
    {
        private static XNamespace metadata = (XNamespace)"http://vendor.example/sequence/2008/03/metadata";

        internal DataStreamValidator(DeploymentPackage package)
            : base(package)
        {            
        }

        /// <summary>
        /// Problems reach the caller through context.Errors, not as exceptions: the catch turns any
        /// exception from the service lookup, reading or loading into an error that carries
        /// ex.Message.
        /// </summary>
        internal override bool Validate(ValidationContext context)
        {
            bool isValid = true;
            XDocument doc = null;

            // Validate data stream
            if (package.FileExists(Rs.FileNameWorkflowElements))
            {
                try
                {
                    // The definition service is reached through the workflow engine service cast
                    // to IServiceProviderEx, so a failed cast or a null engine throws here and
                    // ends in the catch.
                    IDataStreamDefinitionService service = ((IServiceProviderEx)context.Provider.GetService(typeof(IWorkflowEngine)))
                        .GetService<IDataStreamDefinitionService>();

                    DataStreams.DataStream dataStream = null;
                    using (var reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
                    {
                        doc = XDocument.Load(reader);
                    }

                    isValid = ValidateDataStream(context, service, doc, out dataStream);
                }
                catch (Exception ex)
                {
                    isValid = false;
                    ValidationError error = new ValidationError(ex.Message, ValidationErrorLevel.Error, "dashboard suite validator");
                    context.Errors.Add(error);
                }
            }
            else
            {
                // Workflow definition file was not found in the package
                isValid = false;
                // Unlike the error raised from an exception, the missing-file error also carries a
                // knowledge-base code and a help page path.
                ValidationError error = new ValidationError(
                    string.Format("The file {0} does not exist in the package.", Rs.FileNameWorkflowElements),
                    ValidationErrorLevel.Error, "dashboard suite validator", "KB000006",
                    "Deployment Errors/KB000006.aspx");

                context.Errors.Add(error);
            }

            return isValid;
        }

        /// <summary>
        /// Only direct children of the root are checked, and EndsWith is case-sensitive: a root
        /// holding a SalesDataStream element passes, but the same element nested one level deeper,
        /// or one named DataStreams, does not.
        /// </summary>
        private bool ValidateDataStream(ValidationContext context, IDataStreamDefinitionService service, XDocument doc,
            out DataStreams.DataStream dataStream)
        {
            bool isValid = true;
            dataStream = null;

            // Check if the package has at least one data stream definition
            if (doc.Root.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith("DataStream")) == null)
            {
                isValid = false;
                ValidationError error = new ValidationError("There is no definition of a dashboard suite in this package.",
                    ValidationErrorLevel.Error, "dashboard suite validator", "KB000029",
                    "Deployment Errors/KB000029.aspx");

                context.Errors.Add(error);
            }

            return isValid;
        }

    }
}
