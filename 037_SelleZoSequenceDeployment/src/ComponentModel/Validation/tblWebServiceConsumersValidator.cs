/*
 * Checks whether the package's tblWebServiceConsumers rows would collide with web service
 * consumers already on the server. Validate gets the server definitions through the context's
 * provider, loads the package file into a DataTable, and matches each row by fldName and fldGuid.
 * One Info or Error entry per row is added to context.Errors. The method returns false if any
 * package row shares its name with a server consumer of a different id.
 */
namespace SelleZo.Sequence.Deployment.ComponentModel.Validation
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Xml;
    using SelleZo.Sequence.ComponentModel;
    using ValidationContext = SelleZo.Sequence.Deployment.ComponentModel.ValidationContext;
    using ValidationError = SelleZo.Sequence.Deployment.ComponentModel.ValidationError;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Web.Services;

    sealed class tblWebServiceConsumersValidator : DeploymentValidator
    {
        internal tblWebServiceConsumersValidator(DeploymentPackage package)
            : base(package)
        {
        }

        internal override bool Validate(ValidationContext context)
        {
            bool result = true;

            // If the package lacks this file, no entries are added and true is returned.
            if (this.package.FileExists("SystemTables\\tblWebServiceConsumers.xml"))
            {
                IEnumerable<WebServiceConsumerDefinition> serverWebServiceConsumers = WebServiceConsumerDefinition.GetWebServiceConsumers(context.Provider);

                // The table starts empty and receives its columns and types from the file via
                // ReadXml. The casts below depend on those types.
                DataTable packageWebServiceConsumers = new DataTable("tblWebServiceConsumers");

                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(this.package.GetFileStream("SystemTables\\tblWebServiceConsumers.xml")))
                {
                    // There is no catch here, so a malformed file or a missing or null fldName or
                    // fldGuid throws out of Validate.
                    packageWebServiceConsumers.ReadXml(reader);
                }

                foreach (DataRow row in packageWebServiceConsumers.Rows)
                {
                    string consumerName = (string)row["fldName"];
                    Guid rowId = (Guid)row["fldGuid"];

                    // A collision is an equal name (ordinal ==) paired with a different Id. For
                    // example, package ("Quotes", G1) against server ("Quotes", G6) gives Error
                    // naming G6, and ("Quotes", G1) on both sides gives Info. When several server
                    // consumers collide, only the first is reported.
                    WebServiceConsumerDefinition serverWebServiceConsumer = serverWebServiceConsumers.FirstOrDefault(current => current.Name == consumerName && current.Id != rowId);
                    ValidationError error = null;
                    if (serverWebServiceConsumer == null)
                    {
                        error = new ValidationError(
                                string.Format("Web Service Consumer {0} will not cause a unique key violation in tblWebServiceConsumers.", consumerName),
                                ValidationErrorLevel.Info,
                                "tblWebServiceConsumers validator"
                            );

                    }
                    else
                    {
                        // The result becomes false, yet every remaining row is still checked and
                        // reported.
                        result = false;

                        error = new ValidationError(
                                string.Format("Web Service Consumer {0} (fldGuid={1}) will cause a unique key violation in tblWebServiceConsumers, because a row with the same value in fldName and different value in fldGuid ({2}) already exists in tblWebServiceConsumers.", consumerName, rowId, serverWebServiceConsumer.Id),
                                ValidationErrorLevel.Error,
                                "tblWebServiceConsumers validator",
                                "KB000020",
                                "Deployment Errors/KB000020.aspx"
                            );
                    }

                    context.Errors.Add(error);
                }
            }

            return result;
        }
    }
}
