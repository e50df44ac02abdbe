/*
 * Checks whether the package's tblExternalAssemblies rows would collide with external service
 * consumers already on the server. Validate loads the server definitions through the context's
 * provider by calling GetExternalServices, and reads the package file into a DataTable. It then
 * matches every row by name and id. One Info or Error entry per row goes to context.Errors, and
 * false is returned if any row collides.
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

    sealed class tblExternalAssembliesValidator : DeploymentValidator
    {
        internal tblExternalAssembliesValidator(DeploymentPackage package)
            : base(package)
        {
        }

        internal override bool Validate(ValidationContext context)
        {
            bool result = true;

            // No file in the package means no entries and a true result.
            if (this.package.FileExists("SystemTables\\tblExternalAssemblies.xml"))
            {
                IEnumerable<ExternalAssemblyDefinition> serverExternalAssemblies = ExternalAssemblyDefinition.GetExternalServices(context.Provider);

                // The empty table takes its columns and types from the file when ReadXml runs. The
                // casts below depend on fldName being a string and fldGuid a Guid.
                DataTable packageExternalAssemblies = new DataTable("tblExternalAssemblies");

                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(this.package.GetFileStream("SystemTables\\tblExternalAssemblies.xml")))
                {
                    // This method has no catch, so parse errors and failed casts propagate to
                    // whoever calls Validate.
                    packageExternalAssemblies.ReadXml(reader);
                }

                foreach (DataRow row in packageExternalAssemblies.Rows)
                {
                    string exernalAssemblyName = (string)row["fldName"];
                    Guid rowId = (Guid)row["fldGuid"];

                    // A collision needs an equal name (ordinal, case-sensitive) and a different
                    // id. For example, package ("Ledger", G1) with server ("Ledger", G2) gives an
                    // Error naming G2, while the same name with G1 on both sides gives Info. If
                    // several server entries collide, only the first is reported.
                    ExternalAssemblyDefinition serverExternalAssembly = serverExternalAssemblies.FirstOrDefault(current => current.Name == exernalAssemblyName && current.Id != rowId);
                    ValidationError error = null;
                    if (serverExternalAssembly == null)
                    {
                        error = new ValidationError(
                                string.Format("External Service Consumer {0} will not cause a unique key violation in tblExternalAssemblies.", exernalAssemblyName),
                                ValidationErrorLevel.Info,
                                "tblExternalAssemblies validator"
                            );

                    }
                    else
                    {
                        // The result turns false but the loop keeps going, so each colliding row
                        // is listed.
                        result = false;

                        error = new ValidationError(
                                string.Format("External Service Consumer {0} (fldGuid={1}) will cause a unique key violation in tblExternalAssemblies, because a row with the same value in fldName and different value in fldGuid ({2}) already exists in tblExternalAssemblies.", exernalAssemblyName, rowId, serverExternalAssembly.Id),
                                ValidationErrorLevel.Error,
                                "tblExternalAssemblies validator",
                                "KB000005",
                                "Deployment Errors/KB000005.aspx"
                            );
                    }

                    context.Errors.Add(error);
                }
            }

            return result;
        }
    }
}
