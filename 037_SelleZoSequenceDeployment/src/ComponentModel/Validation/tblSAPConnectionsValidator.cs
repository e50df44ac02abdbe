/*
 * Predicts whether the tblSAPConnections rows in a package would break the server's unique name
 * key. It compares each row's fldName and fldGuid with the SAP connection definitions returned
 * through the context's provider. Every compared row adds an Info or Error entry, and a clash
 * makes Validate return false. If the server reports no connections, the check is skipped. Any
 * other failure is caught and reported as the table being not validated.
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

    sealed class tblSAPConnectionsValidator : DeploymentValidator
    {
        internal tblSAPConnectionsValidator(DeploymentPackage package)
            : base(package)
        {
        }

        internal override bool Validate(ValidationContext context)
        {
            bool result = true;

            if (this.package.FileExists("SystemTables\\tblSAPConnections.xml"))
            {
                // Any other exception fails the table and is reported as an error.
                try
                {
                    // Null means the server has no connection list to compare with. It stays null
                    // only when GetConnections throws ItemDoesNotExistException.
                    IEnumerable<SAPConnectionDefinition> serverConnections = null;

                    try
                    {
                        // The inner catch swallows only ItemDoesNotExistException. Every other
                        // exception falls through to the outer catch.
                        serverConnections = SAPConnectionDefinition.GetConnections(context.Provider);

                    }
                    catch (ItemDoesNotExistException)
                    {
                    }

                    // When skipped, no entries are added and true is returned, so a missing server
                    // list never blocks deployment here.
                    if (serverConnections != null)
                    {
                        DataTable packageConnections = new DataTable("tblSAPConnections");

                        // ReadXml gives the empty table the columns and types declared in the
                        // file. A malformed file, or a null or missing fldName or fldGuid, throws
                        // into the outer catch.
                        using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(this.package.GetFileStream("SystemTables\\tblSAPConnections.xml")))
                        {
                            packageConnections.ReadXml(reader);
                        }

                        foreach (DataRow row in packageConnections.Rows)
                        {
                            string connectionName = (string)row["fldName"];
                            Guid rowId = (Guid)row["fldGuid"];

                            // Equal name (ordinal, case-sensitive) with a different Id is a clash.
                            // For example, package ("ERP", G1) against server ("ERP", G9) gives
                            // Error with G9 in the message, and against ("ERP", G1) gives Info.
                            // Only the first matching server connection is reported.
                            SAPConnectionDefinition serverConnection = serverConnections.FirstOrDefault(current => current.Name == connectionName && current.Id != rowId);

                            ValidationError error = null;
                            if (serverConnection == null)
                            {
                                error = new ValidationError(
                                        string.Format("SAP Connection {0} will not cause a unique key violation in tblSAPConnections.", connectionName),
                                        ValidationErrorLevel.Info,
                                        "tblSAPConnections validator"
                                    );

                            }
                            else
                            {
                                // Reporting continues past a clash so all conflicting rows appear.
                                result = false;

                                error = new ValidationError(
                                        string.Format("SAP Connection {0} (fldGuid={1}) will cause a unique key violation in tblSAPConnections, because a row with the same value in fldName and different value in fldGuid ({2}) already exists in tblSAPConnections.", connectionName, rowId, serverConnection.Id),
                                        ValidationErrorLevel.Error,
                                        "tblSAPConnections validator",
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
                    // The loop stops at the failing row; entries added earlier stay. The result is
                    // false and AddNotValidatedError records the table name and exception.
                    result = false;
                    AddNotValidatedError(context, "tblSAPConnections", ex);
                }
            }

            return result;
        }
    }
}
