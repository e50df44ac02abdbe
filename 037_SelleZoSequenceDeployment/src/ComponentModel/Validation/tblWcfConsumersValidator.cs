/*
 * Checks whether the package's tblWcfConsumers rows would break the server's unique name key on
 * WCF service consumers. Validate loads the server's consumer definitions through the context's
 * provider and reads the package file into a DataTable. It then compares every row's fldName and
 * fldGuid with them. Each row adds one Info or Error entry to context.Errors, and any collision
 * makes the method return false.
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
    using SelleZo.Sequence.ServiceModel;
    using SelleZo.Sequence.Utility;

    sealed class tblWcfConsumersValidator : DeploymentValidator
    {
        internal tblWcfConsumersValidator(DeploymentPackage package)
            : base(package)
        {
        }

        internal override bool Validate(ValidationContext context)
        {
            bool result = true;

            // A package without this file passes with no entries.
            if (this.package.FileExists("SystemTables\\tblWcfConsumers.xml"))
            {
                IEnumerable<ServiceConsumerDefinition> serverConsumers = ServiceConsumerDefinition.GetServiceConsumers(context.Provider);

                // ReadXml takes the column layout and types of this empty table from the file. The
                // casts below need fldName as a string and fldGuid as a Guid.
                DataTable packageConsumers = new DataTable("tblWcfConsumers");

                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(this.package.GetFileStream("SystemTables\\tblWcfConsumers.xml")))
                {
                    // No catch surrounds this method's work, so file or cast failures propagate to
                    // the caller of Validate.
                    packageConsumers.ReadXml(reader);
                }

                foreach (DataRow row in packageConsumers.Rows)
                {
                    string consumerName = (string)row["fldName"];
                    Guid rowId = (Guid)row["fldGuid"];

                    // Same name (ordinal, case-sensitive) and a different Id means a collision.
                    // For example, package ("Billing", G1) against server ("Billing", G3) gives
                    // Error naming G3, while ("Billing", G1) on both sides gives Info. Only the
                    // first colliding consumer is reported.
                    ServiceConsumerDefinition serverConsumer = serverConsumers.FirstOrDefault(current => current.Name == consumerName && current.Id != rowId);
                    ValidationError error = null;
                    if (serverConsumer == null)
                    {
                        error = new ValidationError(
                                string.Format("WCF Service Consumer {0} will not cause a unique key violation in tblWcfConsumers.", consumerName),
                                ValidationErrorLevel.Info,
                                "tblWcfConsumers validator"
                            );

                    }
                    else
                    {
                        // The loop continues after a collision so every conflicting row is listed.
                        result = false;

                        error = new ValidationError(
                                string.Format("WCF Service Consumer {0} (fldGuid={1}) will cause a unique key violation in tblWcfConsumers, because a row with the same value in fldName and different value in fldGuid ({2}) already exists in tblWcfConsumers.", consumerName, rowId, serverConsumer.Id),
                                ValidationErrorLevel.Error,
                                "tblWcfConsumers validator",
                                "KB000019",
                                "Deployment Errors/KB000019.aspx"
                            );
                    }

                    context.Errors.Add(error);
                }
            }

            return result;
        }
    }
}
