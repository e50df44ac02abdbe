/*
 * Compares the tblCrmConnections rows of a deployment package with the CRM connections already
 * defined on the server, to find rows whose insertion would break a unique name key. A row whose
 * fldName exists on the server under a different fldGuid is an Error; any other row is Info.
 * Validate returns false on the first clash but still reports every row. Lookup and parsing
 * failures are caught and turned into a "not validated" entry.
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

    class tblCrmConnectionsValidator : DeploymentValidator
    {
        internal tblCrmConnectionsValidator(DeploymentPackage package)
            : base(package)
        {
        }

        internal override bool Validate(ValidationContext context)
        {
            bool result = true;

            if (this.package.FileExists("SystemTables\\tblCrmConnections.xml"))
            {
                // Any other exception fails the table and is reported as an error.
                try
                {
                    // Stays null if the server lookup reports ItemDoesNotExistException, which
                    // switches the comparison off.
                    IEnumerable<CrmConnectionDefinition> serverConnections = null;

                    try
                    {
                        // This reads the same CrmConnectionDefinition list as the
                        // tblCrm2011Connections check.
                        serverConnections = CrmConnectionDefinition.GetConnections(context.Provider);
                    }
                    catch (ItemDoesNotExistException)
                    {
                    }

                    // With no server list there is nothing to clash with. The file is left unread,
                    // no entries are added and true is returned.
                    if (serverConnections != null)
                    {
                        DataTable packageConnections = new DataTable("tblCrmConnections");

                        // ReadXml builds the columns of the empty table from the file. Parse
                        // errors and bad casts on fldName or fldGuid below are handled by the
                        // outer catch, not the caller.
                        using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(this.package.GetFileStream("SystemTables\\tblCrmConnections.xml")))
                        {
                            packageConnections.ReadXml(reader);
                        }

                        foreach (DataRow row in packageConnections.Rows)
                        {
                            string connectionName = (string)row["fldName"];
                            Guid rowId = (Guid)row["fldGuid"];

                            // A server connection clashes when its Name equals the row's name
                            // (ordinal ==) and its Id differs. For example, package row ("Hub",
                            // G3) against server ("Hub", G4) gives Error, and against ("Hub", G3)
                            // gives Info. Only the first match found is named in the message.
                            CrmConnectionDefinition serverConnection = serverConnections.FirstOrDefault(current => current.Name == connectionName && current.Id != rowId);

                            ValidationError error = null;
                            if (serverConnection == null)
                            {
                                error = new ValidationError(
                                        string.Format("Connection to CRM 4.0 {0} will not cause a unique key violation in tblCrmConnections.", connectionName),
                                        ValidationErrorLevel.Info,
                                        "tblCrmConnections validator"
                                    );

                            }
                            else
                            {
                                // One clash is enough for false, but the loop continues so the
                                // remaining rows are still reported.
                                result = false;

                                error = new ValidationError(
                                        string.Format("Connection to CRM 4.0 {0} (fldGuid={1}) will cause a unique key violation in tblCrmConnections, because a row with the same value in fldName and different value in fldGuid ({2}) already exists in tblCrmConnections.", connectionName, rowId, serverConnection.Id),
                                        ValidationErrorLevel.Error,
                                        "tblCrmConnections validator",
                                        "KB000009",
                                        "Deployment Errors/KB000009.aspx"
                                    );
                            }

                            context.Errors.Add(error);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception other than the swallowed lookup one ends up here. Rows before
                    // the failure keep their entries, the rest get none, and the table is reported
                    // as not validated.
                    result = false;
                    AddNotValidatedError(context, "tblCrmConnections", ex);
                }
            }

            return result;
        }
    }
}
