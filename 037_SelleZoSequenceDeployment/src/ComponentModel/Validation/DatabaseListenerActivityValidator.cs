/*
 * For each DatabaseListenerActivity in the workflow elements file that opts out of the default
 * connection, tests that its named connection is in the package's tblConnectionString table and
 * can be opened. The table is read from the package into a DataTable. The row's provider name
 * selects a DbProviderFactory, and the stored connection string is decrypted before a connection
 * is opened. Successes and failures are both recorded in the context. Validate returns false on a
 * missing table file, a missing connection or a failed open.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Runtime;
using System.Data;
using System.Data.Common;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.ComponentModel.Validation
{
	internal sealed class DatabaseListenerActivityValidator : DeploymentValidator 
	{
		#region DatabaseListenerActivityValidator

		internal DatabaseListenerActivityValidator(DeploymentPackage package) : base(package)
		{
		}

		internal override bool Validate(ValidationContext context)
		{
			bool isValid = true;

			#region Load Workflow.xml file

			XDocument xml = null;
			// Nothing here catches failures while loading this file, so they reach the caller.
			using (var reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
				xml = XDocument.Load(reader);
			XNamespace metadata = "http://galvirix.com/sequence/2008/03/metadata";

			#endregion

			#region Get the DatabaseListenerActivity elements that use custom connection strings

			var databaseListenerActivities = from element in xml.Root.Element(metadata + "Workflow").Element(metadata + "Activities").Elements(metadata + "DatabaseListenerActivity")
											 where element.Element(metadata + "SourceDataSource") != null
													&& element.Element(metadata + "SourceDataSource").Element(metadata + "UseDefaultConnection") != null
													&& element.Element(metadata + "SourceDataSource").Element(metadata + "UseDefaultConnection").Value == bool.FalseString.ToLower()
											 select element;

			#endregion

			// The query is deferred, so it runs here and again in the foreach. With no matching
			// activity, the connection table file is not required at all.
			if (databaseListenerActivities.Any())
			{
				if (package.FileExists("SystemTables\\tblConnectionString.xml"))
				{
					#region Load the tblConnectionString.xml from the package

					DataTable tblConnectionString = new DataTable("tblConnectionString");
					using (var reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream("SystemTables\\tblConnectionString.xml")))
					{
						tblConnectionString.ReadXml(reader);
					}


					#endregion

					foreach (XElement activity in databaseListenerActivities)
					{
						#region Activity vars

						// Both elements must exist; a missing one throws, and no catch here
						// handles it.
						string activityName = activity.Element(metadata + "Name").Value;
						string connectionName = activity.Element(metadata + "SourceDataSource").Element(metadata + "ConnectionName").Value;

						#endregion

						// Names match case-insensitively; with no matching row this is null and
						// an error is recorded for the activity.
						DataRow connectionRow = tblConnectionString.AsEnumerable().FirstOrDefault(r => r["fldName"].ToString().Equals(connectionName, StringComparison.OrdinalIgnoreCase));
						if (connectionRow == null)
						{
							isValid = false;
							context.Errors.Add(new ValidationError(string.Format("The connection {0} defined for Database Listener Activity {1} does not exist in the package.", connectionName, activityName),
								ValidationErrorLevel.Error, "database listener activity validator"));
							continue;
						}
						// Provider lookup and decryption sit outside the try, so their failures
						// end the whole Validate call rather than marking one activity as failed.
						DbProviderFactory factory = DbProviderFactories.GetFactory(connectionRow["fldProvider"].ToString());
						string connectionString = Cryptography.Decrypt(connectionRow["fldConnectionString"].ToString());
						ValidationError validationError = null;
						// The connection is opened only to test it and is disposed at once; no
						// command is run.
						using (DbConnection connection = factory.CreateConnection())
						{
							connection.ConnectionString = connectionString;
							try
							{
								connection.Open();
								validationError = new ValidationError(string.Format("The connection {0} defined for Database Listener Activity {1} can be opened.", connectionName, activityName),
									ValidationErrorLevel.Success, "database listener activity validator");
							}
							catch (Exception ex)
							{
								isValid = false;
								validationError = new ValidationError(string.Format("The connection {0} defined for Database Listener Activity {1} cannot be opened for the following reason: {2}.", connectionName, activityName, ex.Message),
									ValidationErrorLevel.Error, "database listener activity validator", "KB000011",
                                    "Deployment Errors/KB000011.aspx");
							}
						}
						// Adds one entry per activity: the Success entry when the connection
						// opened, otherwise the Error.
						context.Errors.Add(validationError);
					}
				}
				else
				{
					isValid = false;
					ValidationError validationError = new ValidationError("The file SystemTables\\tblConnectionString.xml does not exist in the package.", ValidationErrorLevel.Error, "database listener activity validator", "KB000006",
                                    "KB000006.aspx");
					context.Errors.Add(validationError);
				}
			}
			return isValid;
		}

		#endregion
	}
}
