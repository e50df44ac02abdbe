/*
 * Checks, before a package is imported, whether its credential rows would clash with the
 * credentials already on the server. Validate reads the server's credential definitions through
 * the context's provider and loads the package's tblCredentials file into a DataTable. It then
 * matches each row by fldName and fldGuid. Every package row adds exactly one Info or Error entry
 * to context.Errors, and the method returns false if at least one row clashes.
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
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Utility;

    sealed class tblCredentialsValidator : DeploymentValidator
    {
        internal tblCredentialsValidator(DeploymentPackage package)
            : base(package)
        {
        }

        internal override bool Validate(ValidationContext context)
        {
            bool result = true;

            // A package without this file has nothing to compare: no entries are added and the
            // result stays true.
            if (this.package.FileExists("SystemTables\\tblCredentials.xml"))
            {
                IEnumerable<CredentialDefinition> serverCredentials = CredentialDefinition.GetCredentials(context.Provider);

                // The table starts with no columns, so ReadXml has to take the columns and their
                // types from the file itself. The casts below rely on fldName being a string and
                // fldGuid a Guid.
                DataTable packageCredentials = new DataTable("tblCredentials");

                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(this.package.GetFileStream("SystemTables\\tblCredentials.xml")))
                {
                    // Nothing in this method catches exceptions, so an unreadable file, or a
                    // missing or null fldName or fldGuid, throws out of Validate.
                    packageCredentials.ReadXml(reader);
                }

                foreach (DataRow row in packageCredentials.Rows)
                {
                    string credentialName = (string)row["fldName"];
                    Guid rowId = (Guid)row["fldGuid"];
                    // A clash is a server credential with the same name but a different id. For
                    // example, package row ("Ops", G1) against server row ("Ops", G2) gives an
                    // Error that names G2. Against ("Ops", G1) it is the same row, so it gives
                    // Info. The == comparison is ordinal and case-sensitive, and only the first
                    // matching server credential is reported.
                    CredentialDefinition serverCredential = serverCredentials.FirstOrDefault(current => current.Name == credentialName && current.Id != rowId);
                    ValidationError error = null;
                    if (serverCredential == null)
                    {
                        error = new ValidationError(
                                string.Format("Account Credentials {0} will not cause a unique key violation in tblCredentials.", credentialName),
                                ValidationErrorLevel.Info,
                                "tblCredentials validator"
                            );

                    }
                    else
                    {
                        // The loop goes on after a clash, so every conflicting row gets its own
                        // Error entry.
                        result = false;

                        error = new ValidationError(
                                string.Format("Account Credentials {0} (fldGuid={1}) will cause a unique key violation in tblCredentials, because a row with the same value in fldName and different value in fldGuid ({2}) already exists in tblCredentials.", credentialName, rowId, serverCredential.Id),
                                ValidationErrorLevel.Error,
                                "tblCredentials validator",
                                "KB000001",
                                "Deployment Errors/KB000001.aspx"
                            );
                    }

                    context.Errors.Add(error);
                }
            }

            return result;
        }
    }
}
