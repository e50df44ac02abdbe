/*
 * Checks whether the package's tblSAPConsumers rows would collide with SAP consumers already
 * defined on the server. Validate gets the server consumers through the context's provider, reads
 * the package file into a DataTable, and pairs each row's fldName with a server consumer of a
 * different id. It adds one Info or Error entry per row and returns false on any collision. A
 * server with no consumers skips the check, and other failures become a "not validated" entry with
 * a false result.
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
    using SelleZo.Sequence.SAPConnector;
    using SelleZo.Sequence.Utility;

    sealed class tblSAPConsumersValidator : DeploymentValidator
    {
        internal tblSAPConsumersValidator(DeploymentPackage package)
            : base(package)
        {
        }

        internal override bool Validate(ValidationContext context)
        {
            bool result = true;

            if (this.package.FileExists("SystemTables\\tblSAPConsumers.xml"))
            {
                // Any other exception fails the table and is reported as an error.
                try
                {
                    // Left null when the server lookup throws ItemDoesNotExistException, which
                    // disables the comparison.
                    IEnumerable<SAPConsumerDefinition> serverConsumers = null;

                    try
                    {
                        // Only ItemDoesNotExistException is absorbed here; anything else goes to
                        // the outer catch.
                        serverConsumers = SAPConsumerDefinition.GetConsumers(context.Provider);
                    }
                    catch (ItemDoesNotExistException)
                    {
                    }

                    // With no server consumers the file is not read, no entries are added and the
                    // result remains true.
                    if (serverConsumers != null)
                    {
                        DataTable packageConsumers = new DataTable("tblSAPConsumers");

                        // The empty table is shaped by ReadXml from the file's own column
                        // definitions. Parse errors, and casts on missing or null fldName or
                        // fldGuid values, are caught by the outer catch.
                        using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(this.package.GetFileStream("SystemTables\\tblSAPConsumers.xml")))
                        {
                            packageConsumers.ReadXml(reader);
                        }

                        foreach (DataRow row in packageConsumers.Rows)
                        {
                            string consumerName = (string)row["fldName"];
                            Guid rowId = (Guid)row["fldGuid"];

                            // A collision is a server consumer with the same name (ordinal ==) and
                            // a different Id. For example, package ("Orders", G2) against server
                            // ("Orders", G8) gives Error naming G8, and against ("Orders", G2)
                            // gives Info. Only the first server match is named.
                            SAPConsumerDefinition serverConsumer = serverConsumers.FirstOrDefault(current => current.Name == consumerName && current.Id != rowId);

                            ValidationError error = null;
                            if (serverConsumer == null)
                            {
                                error = new ValidationError(
                                        string.Format("SAP Consumer {0} will not cause a unique key violation in tblSAPConsumers.", consumerName),
                                        ValidationErrorLevel.Info,
                                        "tblSAPConsumers validator"
                                    );

                            }
                            else
                            {
                                // False after the first collision, but each remaining row is still
                                // checked and reported.
                                result = false;

                                error = new ValidationError(
                                        string.Format("SAP Consumer {0} (fldGuid={1}) will cause a unique key violation in tblSAPConsumers, because a row with the same value in fldName and different value in fldGuid ({2}) already exists in tblSAPConsumers.", consumerName, rowId, serverConsumer.Id),
                                        ValidationErrorLevel.Error,
                                        "tblSAPConsumers validator",
                                        "KB000010",
                                        "Deployment Errors/KB000010.aspx"
                                    );
                            }

                            context.Errors.Add(error);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Rows processed before the exception keep their entries and later rows get
                    // none. The table is then reported as not validated.
                    result = false;
                    AddNotValidatedError(context, "tblSAPConsumers", ex);
                }
            }

            return result;
        }
    }
}
