/*
 * Predicts whether the tblCrm2011Connections rows in a package would break the server's unique
 * name key. It compares each row's fldName and fldGuid against the CRM connection definitions read
 * through the context's provider. Each compared row yields one Info or Error entry, and any clash
 * makes Validate return false. The whole check is wrapped in a catch, so a failure becomes a "not
 * validated" entry plus a false result instead of an exception. A server that reports no
 * connections skips the comparison entirely.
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

    class tblCrm2011ConnectionsValidator : DeploymentValidator
    {
        internal tblCrm2011ConnectionsValidator(DeploymentPackage package)
            : base(package)
        {
        }

        internal override bool Validate(ValidationContext context)
        {
            bool result = true;

            if (this.package.FileExists("SystemTables\\tblCrm2011Connections.xml"))
            {
                // Any other exception fails the table and is reported as an error.
                try
                {
                    // Null marks "no server connections"; it stays null only when the lookup
                    // throws ItemDoesNotExistException.
                    IEnumerable<CrmConnectionDefinition> serverConnections = null;

                    try
                    {
                        // This calls the same CrmConnectionDefinition.GetConnections that the
                        // tblCrmConnections check uses, so both tables are compared against one
                        // server list.
                        serverConnections = CrmConnectionDefinition.GetConnections(context.Provider);

                    }
                    catch (ItemDoesNotExistException)
                    {
                    }

                    // When the lookup found nothing, the package file is never read, no entries
                    // are added and the result stays true.
                    if (serverConnections != null)
                    {
                        // The empty table gets its columns and types from the file through
                        // ReadXml. An unreadable file, or a missing or non-string fldName or
                        // non-Guid fldGuid, throws into the outer catch.
                        DataTable packageConnections = new DataTable("tblCrm2011Connections");

                        using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(this.package.GetFileStream("SystemTables\\tblCrm2011Connections.xml")))
                        {
                            packageConnections.ReadXml(reader);
                        }

                        foreach (DataRow row in packageConnections.Rows)
                        {
                            string connectionName = (string)row["fldName"];
                            Guid rowId = (Guid)row["fldGuid"];

                            // Same name with a different id counts as a clash. Same name with the
                            // same id is the row already on the server. For example, package
                            // ("Sales", G1) against server ("Sales", G7) gives an Error naming G7,
                            // while against ("Sales", G1) it gives Info. Matching is ordinal and
                            // case-sensitive, and only the first server match is reported.
                            CrmConnectionDefinition serverConnection = serverConnections.FirstOrDefault(current => current.Name == connectionName && current.Id != rowId);

                            ValidationError error = null;
                            if (serverConnection == null)
                            {
                                error = new ValidationError(
                                        string.Format("Connection to CRM 2011 (and later version) {0} will not cause a unique key violation in tblCrm2011Connections.", connectionName),
                                        ValidationErrorLevel.Info,
                                        "tblCrm2011Connections validator"
                                    );

                            }
                            else
                            {
                                // Errors added before an exception stay in context.Errors, next
                                // to the one the catch reports.
                                result = false;

                                error = new ValidationError(
                                        string.Format("Connection to CRM 2011 (and later version) {0} (fldGuid={1}) will cause a unique key violation in tblCrm2011Connections, because a row with the same value in fldName and different value in fldGuid ({2}) already exists in tblCrm2011Connections.", connectionName, rowId, serverConnection.Id),
                                        ValidationErrorLevel.Error,
                                        "tblCrm2011Connections validator",
                                        "KB000009",
                                        "Deployment Errors/KB000009.aspx"
                                    );
                            }

                            // Exactly one entry is added per package row, whatever its outcome.
                            context.Errors.Add(error);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure partway through stops the loop at that row, so later rows get no
                    // entry. AddNotValidatedError then records the table name with the exception.
                    result = false;
                    AddNotValidatedError(context, "tblCrm2011Connections", ex);
                }
            }

            return result;
        }
    }
}
