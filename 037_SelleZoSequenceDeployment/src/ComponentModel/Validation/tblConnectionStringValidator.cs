/*
 * Predicts unique-key conflicts on connection names before the package's tblConnectionString rows
 * are imported. Each row is compared with the connections already defined through the workflow
 * definition service's data manager. A row conflicts when an existing connection has the same name
 * but a different id. Each row adds a Success or Error entry.
 */
using System;
using System.Linq;
using System.Data;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.ComponentModel.Validation
{
	internal sealed class tblConnectionStringValidator : DeploymentValidator 
	{
		#region tblConnectionStringValidator

		internal tblConnectionStringValidator(DeploymentPackage package) : base(package)
		{
		}

		internal override bool Validate(ValidationContext context)
		{
			bool isValid = true;

			// A package without this file passes unchecked.
			if (package.FileExists("SystemTables\\tblConnectionString.xml")) 
			{
				var systemConnectionStrings = DbConnectionDefinition.GetConnections(((IServiceProviderEx)(IWorkflowEngine)context.Provider.GetService(typeof(IWorkflowEngine))).GetService<IWorkflowDefinitionService>().DataManager);
				DataTable tblConnectionString = new DataTable("tblConnectionString");
				using (var reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream("SystemTables\\tblConnectionString.xml")))
				{
					tblConnectionString.ReadXml(reader);
				}
				foreach (DataRow packageConnectionString in tblConnectionString.Rows)
				{
					// The direct casts need fldName as a string and fldGuid as a Guid; another
					// type or DBNull throws, and nothing here catches it.
					string name = (string)packageConnectionString["fldName"];
					Guid rowId = (Guid)packageConnectionString["fldGuid"];
					// Names compare case-sensitively. For example, package row "Orders" with id X
					// conflicts with an existing "Orders" whose id is Y, but not with one whose id
					// is X.
					var matchingConnection = systemConnectionStrings.FirstOrDefault(current => current.Name == name && current.Id != rowId);
					ValidationError error = null;
					if (matchingConnection == null)
					{
						error = new ValidationError(String.Format("Connection String {0} will not cause a unique key violation in tblConnectionString.", name),
							ValidationErrorLevel.Success, "tblConnectionString validator");
					}
					else
					{
						isValid = false;
						error = new ValidationError(String.Format("Connection String {0} (fldGuid={1}) will cause a unique key violation in tblConnectionString, because a row with the same value in fldName and different value in fldGuid ({2}) already exists in tblConnectionString.", name, rowId, matchingConnection.Id),
							ValidationErrorLevel.Error, "tblConnectionString validator", "KB000003",
                            "Deployment Errors/KB000003.aspx");

					}
					context.Errors.Add(error);
					
				}
			}
			return isValid;
		}

		#endregion
	}
}
