/*
 * Checks whether the package's tblMessageBehaviorTypes rows would violate the server's unique name
 * key. Validate fetches the server's message behavior types through the context's provider, loads
 * the package file into a DataTable, and matches each row by fldName and fldGuid. Each row gives
 * one Info or Error entry in context.Errors. The method returns false when any row shares a name
 * with a server type of a different id.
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
    using SelleZo.Sequence.Messaging;
    using SelleZo.Sequence.Utility;

    sealed class tblMessageBehaviorTypesValidator : DeploymentValidator
    {
        internal tblMessageBehaviorTypesValidator(DeploymentPackage package)
            : base(package)
        {
            // The constructor assigns the package field here as well as passing it to the base
            // constructor. Validate reads the file through this field.
            this.package = package;
        }

        internal override bool Validate(ValidationContext context)
        {
            bool result = true;

            // Without the file there is nothing to check, so no entries are added and true is
            // returned.
            if (this.package.FileExists("SystemTables\\tblMessageBehaviorTypes.xml"))
            {
                MessageBehaviorTypeCollection serverMessageBehaviorTypes = MessageBehaviorType.GetMessageBehaviorTypes(context.Provider);

                DataTable packageMessageBehaviorTypes = new DataTable("tblMessageBehaviorTypes");

                // ReadXml fills the empty table with the columns and types described in the file.
                // Nothing here catches, so parse or cast failures on fldName or fldGuid leave
                // Validate as exceptions.
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(this.package.GetFileStream("SystemTables\\tblMessageBehaviorTypes.xml")))
                {
                    packageMessageBehaviorTypes.ReadXml(reader);
                }

                foreach (DataRow row in packageMessageBehaviorTypes.Rows)
                {
                    string messageBehaviorTypeName = (string)row["fldName"];
                    Guid rowId = (Guid)row["fldGuid"];

                    // The cast exposes the collection as IEnumerable<MessageBehaviorType> so
                    // LINQ's FirstOrDefault can search it. A clash is an equal name (ordinal ==)
                    // with a different Id. For example, package ("Retry", G1) against server
                    // ("Retry", G5) gives an Error naming G5, while ("Retry", G1) on both sides
                    // gives Info.
                    MessageBehaviorType serverMessageBehaviorType = ((IEnumerable<MessageBehaviorType>)serverMessageBehaviorTypes).FirstOrDefault(current => current.Name == messageBehaviorTypeName && current.Id != rowId);
                    ValidationError error = null;
                    if (serverMessageBehaviorType == null)
                    {
                        error = new ValidationError(
                                String.Format("Message Behavior Type {0} will not cause a unique key violation in tblMessageBehaviorTypes.", messageBehaviorTypeName),
                                ValidationErrorLevel.Info,
                                "tblMessageBehaviorTypes validator"
                            );

                    }
                    else
                    {
                        // A single clash makes the result false. The loop still runs to the end so
                        // every row is reported.
                        result = false;

                        error = new ValidationError(
                                String.Format("Message Behavior Type {0} (fldGuid={1}) will cause a unique key violation in tblMessageBehaviorTypes, because a row with the same value in fldName and different value in fldGuid ({2}) already exists in tblMessageBehaviorTypes.", messageBehaviorTypeName, rowId, serverMessageBehaviorType.Id),
                                ValidationErrorLevel.Error,
                                "tblMessageBehaviorTypes validator",
                                "KB000008",
                                "Deployment Errors/KB000008.aspx"
                            );
                    }

                    context.Errors.Add(error);
                }
            }

            return result;
        }
    }
}
