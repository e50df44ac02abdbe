/*
 * Checks whether the package's tblWebServiceListeners rows would break the server's unique name
 * key on web service listeners. Validate reads the server's listener definitions through the
 * context's provider and loads the package file into a DataTable. It then compares each row's
 * fldName and fldGuid with those listeners. Each row yields one Info or Error entry, and any
 * collision makes the method return false.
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

    sealed class tblWebServiceListenersValidator : DeploymentValidator
    {
        internal tblWebServiceListenersValidator(DeploymentPackage package)
            : base(package)
        {
        }

        internal override bool Validate(ValidationContext context)
        {
            bool result = true;

            // No file in the package means nothing to check: no entries and a true result.
            if (this.package.FileExists("SystemTables\\tblWebServiceListeners.xml"))
            {
                IEnumerable<WebServiceListenerDefinition> serverWebServiceListeners = WebServiceListenerDefinition.GetWebServiceListeners(context.Provider);

                // ReadXml gives this empty table the columns and types the file describes. fldName
                // must come out as a string and fldGuid as a Guid for the casts below.
                DataTable packageWebServiceListeners = new DataTable("tblWebServiceListeners");

                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(this.package.GetFileStream("SystemTables\\tblWebServiceListeners.xml")))
                {
                    // Nothing catches exceptions here, so parse errors and failed casts reach the
                    // caller of Validate.
                    packageWebServiceListeners.ReadXml(reader);
                }

                foreach (DataRow row in packageWebServiceListeners.Rows)
                {
                    string listenerName = (string)row["fldName"];
                    Guid rowId = (Guid)row["fldGuid"];

                    // Equal name (ordinal, case-sensitive) with a different Id is a collision. For
                    // example, package ("Inbound", G1) against server ("Inbound", G4) gives Error
                    // naming G4, and ("Inbound", G1) on both sides gives Info. Only the first
                    // colliding server listener is named.
                    WebServiceListenerDefinition serverWebServiceListener = serverWebServiceListeners.FirstOrDefault(current => current.Name == listenerName && current.Id != rowId);
                    ValidationError error = null;
                    if (serverWebServiceListener == null)
                    {
                        error = new ValidationError(
                                string.Format("Web Service Listener {0} will not cause a unique key violation in tblWebServiceListeners.", listenerName),
                                ValidationErrorLevel.Info,
                                "tblWebServiceListeners validator"
                            );

                    }
                    else
                    {
                        // After a collision the loop keeps running so every conflicting row is
                        // reported.
                        result = false;

                        error = new ValidationError(
                                string.Format("Web Service Listener {0} (fldGuid={1}) will cause a unique key violation in tblWebServiceListeners, because a row with the same value in fldName and different value in fldGuid ({2}) already exists in tblWebServiceListeners.", listenerName, rowId, serverWebServiceListener.Id),
                                ValidationErrorLevel.Error,
                                "tblWebServiceListeners validator",
                                "KB000021",
                                "Deployment Errors/KB000021.aspx"
                            );
                    }

                    context.Errors.Add(error);
                }
            }

            return result;
        }
    }
}
