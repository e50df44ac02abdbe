/*
 * Checks an uploaded deployment package before import. It confirms that the file exists and opens
 * as a package, that the expected content files are present, and that the chosen import type fits
 * the package's workflow and the workflows already defined. Validate opens the DeploymentPackage,
 * then runs ValidatePackageContent, which ends with ValidateSystemTableFilesExist, and then
 * ValidateImportType. The import check reads the workflow id, space id and name from the workflow
 * elements file, looks them up through the workflow definition service, and asks source control
 * whether another user holds a checkout. Findings of every level, successes included, go into
 * context.Errors.
 */
using System;
using System.IO;
using SelleZo.Sequence.ComponentModel;
using System.Xml.XPath;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.SourceControl;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.ComponentModel.Validation
{
	internal sealed class PackageValidator : BaseDeploymentValidator 
	{
		string packagePath;
		/// <summary>
		/// Selects which branch of ValidateImportType runs.
		/// </summary>
		ImportType importType;
		/// <summary>
		/// The workflow picked by the user; Guid.Empty means none, which leaves selectedWorkflow
		/// null in ValidateImportType.
		/// </summary>
		Guid workflowId;

		#region PackageValidator

		internal PackageValidator(string packagePath, ImportType importType, Guid workflowId)
		{
			// Only the path is guarded; importType and workflowId are taken as given.
			Guard.ArgumentNotNull("packagePath", packagePath);
			this.packagePath = packagePath;
			this.importType = importType;
			this.workflowId = workflowId;
		}

		internal override bool Validate(ValidationContext context)
		{
			bool isValid = true;

			if (File.Exists(packagePath))
			{
				try
				{
					// Any exception here or from the two checks below is reported as an invalid
					// zip file. This includes one thrown while reading a missing system tables
					// file.
					DeploymentPackage package = new DeploymentPackage(packagePath, true);
					// Recorded as soon as the package opens, before its content is checked.
					var validationError = new ValidationError("The uploaded file is a valid zip file.", ValidationErrorLevel.Success, "package validator");
					context.Errors.Add(validationError);	
					// Both checks run even when the first fails, so every finding is listed; &=
					// keeps false once either returns false.
					isValid &= this.ValidatePackageContent(package, context);
					isValid &= this.ValidateImportType(package, context);
				}
				catch (Exception ex)
				{
					isValid = false;
					ValidationError validationError = new ValidationError(string.Format("Invalid zip file. {0}", ex.Message), ValidationErrorLevel.Error, "package validator", "KB000007",
                                    "Deployment Errors/KB000007.aspx");
					context.Errors.Add(validationError);
				}
			}
			else
			{
				isValid = false;
				ValidationError validationError = new ValidationError(string.Format("The deployment package is not found at {0}", packagePath), ValidationErrorLevel.Error, "package validator", "KB000012",
                                    "Deployment Errors/KB000012.aspx");
				context.Errors.Add(validationError);
			}


			return isValid;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Records one entry per expected file. A missing file sets the result false even when it
		/// is reported only at Warning level, as for images, permissions, roles and external files.
		/// </summary>
		bool ValidatePackageContent(DeploymentPackage package, ValidationContext context)
		{
			bool isValid = true;
			ValidationError validationError = null;
			string url = "Deployment Errors/KB000006.aspx";
			string code = "KB000006";
			if (package.FileExists(Rs.FileNameSystemTables)) {
				validationError = new ValidationError(string.Format("File {0} exists in the package.", Rs.FileNameSystemTables), ValidationErrorLevel.Success, "package validator");
			} else {
				isValid = false;
				validationError = new ValidationError(string.Format("File {0} does not exists in the package.", Rs.FileNameSystemTables), ValidationErrorLevel.Error, "package validator", code, url);
			}
			context.Errors.Add(validationError);

			if (package.FileExists(Rs.FileNameWorkflowElements)) {
				validationError = new ValidationError(string.Format("File {0} exists in the package.", Rs.FileNameWorkflowElements), ValidationErrorLevel.Success, "package validator");
			} else {
				isValid = false;
				validationError = new ValidationError(string.Format("File {0} does not exists in the package.", Rs.FileNameWorkflowElements), ValidationErrorLevel.Error, "package validator", code, url);
			}
			context.Errors.Add(validationError);

			if (package.FileExists(Rs.FileNameImages)) {
				validationError = new ValidationError(string.Format("File {0} exists in the package.", Rs.FileNameImages), ValidationErrorLevel.Success, "package validator");
			} else {
				isValid = false;
				validationError = new ValidationError(string.Format("File {0} does not exists in the package.", Rs.FileNameImages), ValidationErrorLevel.Warning, "package validator", code, url);
			}
			context.Errors.Add(validationError);

			// Either database objects file satisfies the check; when both exist, only the workflow
			// one is reported.
			if (package.FileExists(Rs.FileNameWorkflowDatabaseObjects))
			{
				validationError = new ValidationError(string.Format("File {0} exists in the package.", Rs.FileNameWorkflowDatabaseObjects), ValidationErrorLevel.Success, "package validator");
			}
			else if (package.FileExists(Rs.FileNameDatabaseObjects)) 
			{
				validationError = new ValidationError(string.Format("File {0} exists in the package.", Rs.FileNameDatabaseObjects), ValidationErrorLevel.Success, "package validator");
			}
			else
			{
				isValid = false;
				validationError = new ValidationError(string.Format("Neither file {0} nor file {1} exists in the package.", Rs.FileNameDatabaseObjects, Rs.FileNameWorkflowDatabaseObjects), ValidationErrorLevel.Error, "package validator", code, url);
			}
			context.Errors.Add(validationError);

			ProductVersion pv820;
			// Threshold version parsed from a fixed string. Packages below it are checked for the
			// permissions file; packages at or above it are checked for the roles-and-rules and
			// role-based permissions files.
			ProductVersion.TryParse("8.3.0.0", out pv820);

			if (package.ProductVersion < pv820)
			{
				//legacy
				if (package.FileExists(Rs.FileNamePermissions)) {
					validationError = new ValidationError(string.Format("File {0} exists in the package.", Rs.FileNamePermissions), ValidationErrorLevel.Success, "package validator");
				} else {
					isValid = false;
					validationError = new ValidationError(string.Format("File {0} does not exists in the package.", Rs.FileNamePermissions), ValidationErrorLevel.Warning, "package validator", code, url);
				}
			}

			if (package.ProductVersion >= pv820)
			{
				if (package.FileExists(Rs.FileNameRolesAndRules))
				{
					validationError = new ValidationError(string.Format("File {0} exists in the package.", Rs.FileNameRolesAndRules), ValidationErrorLevel.Success, "package validator");
				}
				else
				{
					isValid = false;
					validationError = new ValidationError(string.Format("File {0} does not exists in the package.", Rs.FileNameRolesAndRules), ValidationErrorLevel.Warning, "package validator", code, url);
				}
				// Adds the roles-and-rules entry; the role-based permissions entry is added after
				// the branch.
				context.Errors.Add(validationError);

				if (package.FileExists(Rs.FileNameRoleBasedPermissions))
				{
					validationError = new ValidationError(string.Format("File {0} exists in the package.", Rs.FileNameRoleBasedPermissions), ValidationErrorLevel.Success, "package validator");
				}
				else
				{
					isValid = false;
					validationError = new ValidationError(string.Format("File {0} does not exists in the package.", Rs.FileNameRoleBasedPermissions), ValidationErrorLevel.Warning, "package validator", code, url);
				}
			}
			// Adds whichever entry was built last: the permissions entry for older packages, the
			// role-based permissions entry for newer ones.
			context.Errors.Add(validationError);

			if (package.FileExists(Rs.FileNameExternalFiles)) {
				validationError = new ValidationError(string.Format("File {0} exists in the package.", Rs.FileNameExternalFiles), ValidationErrorLevel.Success, "package validator");
			} else {
				isValid = false;
				validationError = new ValidationError(string.Format("File {0} does not exists in the package.", Rs.FileNameExternalFiles), ValidationErrorLevel.Warning, "package validator", code, url);
			}
			context.Errors.Add(validationError);

			// The non-short-circuit & makes the system table check run even when a file above was
			// missing.
			return isValid & ValidateSystemTableFilesExist(package, context);
		}

		/// <summary>
		/// Every table marked scripted in the system tables file must have its own XML file in the
		/// package, under the folder named by Rs.XmlElementSystemTables.
		/// </summary>
		bool ValidateSystemTableFilesExist(DeploymentPackage package, ValidationContext context)
		{
			bool isValid = true;
			XDocument xml = null;
			string url = "Deployment Errors/KB000006.aspx";
			string code = "KB000006";
			// Assumes the system tables file exists; if it is missing, loading throws and Validate
			// reports the exception.
			using (var reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameSystemTables)))
				xml = XDocument.Load(reader);
			var systemTables = from table in xml.Root.Elements("Table")
							   where table.Attribute("scripted").Value == bool.TrueString.ToLower()
							   select table.Attribute("name").Value;
			ValidationError validationError = null;
			foreach (string table in systemTables)
			{
				// For example, table tblX gives "<folder>\tblX.xml", where the folder comes from
				// Rs.XmlElementSystemTables.
				string fileName = string.Format("{0}\\{1}.xml", Rs.XmlElementSystemTables, table);
				if (package.FileExists(fileName)) {
					validationError = new ValidationError(string.Format("File {0} exists in the package.", fileName), ValidationErrorLevel.Success, "package validator");
				} else {
					isValid = false;
					validationError = new ValidationError(string.Format("File {0} does not exists in the package.", fileName), ValidationErrorLevel.Error, "package validator", code, url);
				}
				context.Errors.Add(validationError);
			}

			return isValid;
		}

		/// <summary>
		/// Adds exactly one entry saying whether the package's workflow fits the chosen import
		/// type, or one error without a code if anything throws.
		/// </summary>
		bool ValidateImportType(DeploymentPackage package, ValidationContext context)
		{
			bool isValid = true;
			try
			{
				IWorkflowEngine engine = (IWorkflowEngine)context.Provider.GetService(typeof(IWorkflowEngine));
				IWorkflowDefinitionService wfDefinitionService = ((IServiceProviderEx)engine).GetService<IWorkflowDefinitionService>();
				// Each helper reloads the workflow elements file; a missing node or text that is
				// not a GUID throws and ends in the catch below.
				Guid packageWorkflowId = this.GetWorkflowIdFromPackage(package);
				Guid packageWorkflowSpaceId = this.GetWorkflowSpaceIdFromPackage(package);
				string packageWorkflowName = GetWorkflowNameFromPackage(package);
				Workflow selectedWorkflow = null;
				Workflow packageWorkflow = null;
				WorkflowSpace workflowSpace = null;
				// Lookups run only for non-empty ids, so either workflow stays null when its id is
				// empty or not defined.
				if (workflowId != Guid.Empty)
					wfDefinitionService.TryGetWorkflow(workflowId, out selectedWorkflow);
				if (packageWorkflowId != Guid.Empty)
					wfDefinitionService.TryGetWorkflow(packageWorkflowId, out packageWorkflow);

				string message = null;
				string url = null;
				string code = null;
				ValidationErrorLevel level = ValidationErrorLevel.Success;
				switch (importType)
				{
					case ImportType.Import:
						#region ImportType.Import

						// A plain import needs the package's workflow id to be new to the system.
						if (packageWorkflow != null)
						{
							isValid = false;
							message = string.Format("The workflow '{0}' already exists.", packageWorkflow.Name);
							level = ValidationErrorLevel.Error;
							url = "Deployment Errors/KB000022.aspx";
							code = "KB000022";
						}
						else
						{
							// When the package's workflow space already exists with an active
							// workflow, import is allowed only if that active workflow is not
							// checked out by another user.
							if (packageWorkflowSpaceId != Guid.Empty
								&& wfDefinitionService.TryGetWorkflowSpace(packageWorkflowSpaceId, out workflowSpace)
								&& workflowSpace.ActiveWorkflow != null)
							{
								Workflow activeWorkflow = workflowSpace.ActiveWorkflow;
								// The out parameters replace isValid, level, message, url and code
								// wholesale.
								ValidateActiveWorkflowCanBeChanged(engine, activeWorkflow, packageWorkflowName, workflowSpace.Name, out isValid, out level, out message, out url, out code);

							}
							else
							{
								message = "The workflow in this package may be imported.";
							}

						}						
						break;

					#endregion ImportType.Import

					case ImportType.RestoreFrom:
						#region ImportType.RestoreFrom

						// Restoring needs the package to hold the very workflow the user selected;
						// ids are compared, not names.
						if (packageWorkflowId != workflowId)
						{
							isValid = false;
							message = string.Format("The workflow '{0}' cannot be restored using this package. The workflow in the package does not match the selected workflow.", selectedWorkflow.Name);
							level = ValidationErrorLevel.Error;
							url = "Deployment Errors/KB000023.aspx";
							code = "KB000023";
						}
						else
						{
							WorkflowElementSourceControlStatus status = null;
							// With equal ids, packageWorkflow is the selected workflow, so its
							// checkout status decides.
							if (IsWorkflowCheckedOutByOther(engine, packageWorkflow, out status))
							{
								// The owner is looked up by the checked-out user id to put a
								// display name in the message.
								IUserInfo owner = ((IServiceProviderEx)engine).GetService<IObsService>().GetUserByUserId(status.CheckedOutByUserId);
								isValid = false;
								message = string.Format("The workflow '{0}' is checked out by {1}.", selectedWorkflow.Name, owner.DisplayName);
								level = ValidationErrorLevel.Error;
								url = "Deployment Errors/KB000023a1.aspx";
								code = "KB000023a1";
							}
							else
							{
								message = string.Format("The workflow '{0}' can be restored using this package.", selectedWorkflow.Name);
							}
						}
						break;

					#endregion ImportType.RestoreFrom

					// Duplicating requires a selected workflow that exists and lies in the
					// package's workflow space. If that space has an active workflow, it must not
					// be checked out by another user.
					case ImportType.ImportAsDuplicatedWorkflow:
						#region ImportType.ImportAsDuplicatedWorkflow

						if (selectedWorkflow == null)
						{
							isValid = false;
							message = "This package cannot be imported as duplicated version of non-existing workflow.";
							level = ValidationErrorLevel.Error;
							url = "Deployment Errors/KB000018.aspx";
							code = "KB000018";
						}
						else if (selectedWorkflow.Space.Id != packageWorkflowSpaceId)
						{
							isValid = false;
							message = string.Format("The workflow in this package does not belong to '{0}' workflow space and cannot be imported into it.", selectedWorkflow.Space.Name);
							level = ValidationErrorLevel.Error;
							url = "Deployment Errors/KB000017.aspx";
							code = "KB000017";
						}
						else if (selectedWorkflow.Space.ActiveWorkflow != null)
						{
							var manager = selectedWorkflow.Space;
							var active = selectedWorkflow.Space.ActiveWorkflow;
							ValidateActiveWorkflowCanBeChanged(engine, active, packageWorkflowName, manager.Name, out isValid, out level, out message, out url, out code);
						}
						else
						{
							message = string.Format("The workflow in this package may be imported into '{0}' workflow space.", selectedWorkflow.Space.Name);
						}
						break;

					#endregion ImportType.ImportAsDuplicatedWorkflow

					// Any other ImportType value is rejected.
					default:
						isValid = false;
						message = "The selected import type is not supported.";
						level = ValidationErrorLevel.Error;
						url = "Deployment Errors/KB000016.aspx";
						code = "KB000016";
						break;
				}

				// Success paths leave code and url null, so the entry carries no help link.
				context.Errors.Add(new ValidationError(message, level, "package validator", code, url));
			}
			catch (Exception ex)
			{
				// Any exception from the steps above is recorded as a single error without a code.
				isValid = false;
				context.Errors.Add(new ValidationError(ex.Message, ValidationErrorLevel.Error, "package validator"));
			}
			return isValid;

		}
		/// <summary>
		/// Determines whether [is workflow checked out by other] [the specified engine].
		/// </summary>
		/// <param name="engine">The engine.</param>
		/// <param name="workflow">The workflow.</param>
		/// <param name="sourceControlStatus">The status.</param>
		/// <returns>
		/// 	<c>true</c> if [is workflow checked out by other] [the specified engine]; otherwise, <c>false</c>.
		/// </returns>
		bool IsWorkflowCheckedOutByOther(IWorkflowEngine engine, Workflow workflow, out WorkflowElementSourceControlStatus sourceControlStatus)
		{
			// Without a source control service, nothing counts as checked out and the status stays
			// null.
			var sourceControlService = ((IServiceProviderEx)engine).GetService<ISourceControlService>();
			bool result = false;
			sourceControlStatus = null;
			if (sourceControlService != null)
			{
				sourceControlStatus = sourceControlService.IsCheckedOut(workflow);
				// A checkout by the current user does not block. For example, a workflow checked
				// out by user 5 blocks when user 7 is logged on, but not when user 5 is.
				if (sourceControlStatus.IsCheckedOut && sourceControlStatus.CheckedOutByUserId != engine.GetCurrentUser().CurrentUserInfo.UserId)
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Validates if active workflow can be changed.
		/// </summary>
		/// <param name="engine">The workflow engine.</param>
		/// <param name="activeWorkflow">The active workflow.</param>
		/// <param name="importedWorkflowName">The name of new workflow.</param>
		/// <param name="importedWorklowSpaceName">The name of worklow space of imported worlflow.</param>
		/// <param name="isValid">The validation flag.</param>
		/// <param name="errorLevel">The result error level.</param>
		/// <param name="message">The result message.</param>
		/// <param name="url">The result help url.</param>
		/// <param name="errorCode">The result error code.</param>
		void ValidateActiveWorkflowCanBeChanged(IWorkflowEngine engine, Workflow activeWorkflow, string importedWorkflowName, string importedWorklowSpaceName,
			out bool isValid, out ValidationErrorLevel errorLevel, out string message, out string url, out string errorCode)
		{
			// Starts from success with a null message, url and code; only a checkout by another
			// user changes them. Otherwise the caller records a Success entry with no text.
			WorkflowElementSourceControlStatus status = null;
			isValid = true;
			errorLevel = ValidationErrorLevel.Success;
			message = null;
			url = null;
			errorCode = null;
			if (IsWorkflowCheckedOutByOther(engine, activeWorkflow, out status))
			{
				IUserInfo owner = ((IServiceProviderEx)engine).GetService<IObsService>().GetUserByUserId(status.CheckedOutByUserId);
				isValid = false;
				message = string.Format("The workflow '{0}' is imported into the workflow space '{1}', but the current active workflow of this workflow space is checked out by {2}.", importedWorkflowName, importedWorklowSpaceName, owner.DisplayName);
				errorLevel = ValidationErrorLevel.Error;
				url = "Deployment Errors/KB000023a1.aspx";
				errorCode = "KB000023a1";
			}
		}

		/// <summary>
		/// Gets the id of the workflow space of imported workflow.
		/// </summary>
		/// <param name="package">The deployment package.</param>
		/// <returns>The workflow space id.</returns>
		Guid GetWorkflowSpaceIdFromPackage(DeploymentPackage package)
		{
			Guid result = Guid.Empty;
			XPathNavigator packageNavigator = null;
			using (var reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
				packageNavigator = new XPathDocument(reader).CreateNavigator();

			// The prefix seq is bound to the serializer's namespace so the XPath matches qualified
			// elements; // takes the first WorkflowSpace/Id anywhere in the file.
			var manager = new XmlNamespaceManager(packageNavigator.NameTable);
			manager.AddNamespace("seq", XmlWorkflowElementSerializer.NamespaceURI);
			// The Id node's InnerXml is parsed as a Guid. A missing node throws
			// NullReferenceException, and text that is not a GUID throws FormatException.
			result = new Guid(packageNavigator.SelectSingleNode("//seq:WorkflowSpace/seq:Id", manager).InnerXml);
			return result;
		}

		/// <summary>
		/// Gets the id of imported workflow.
		/// </summary>
		/// <param name="package">The package.</param>
		/// <returns>The workflow id.</returns>
		Guid GetWorkflowIdFromPackage(DeploymentPackage package)
		{
			Guid result = Guid.Empty;
			XPathNavigator packageNavigator = null;
			using (var reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
				packageNavigator = new XPathDocument(reader).CreateNavigator();

			var manager = new XmlNamespaceManager(packageNavigator.NameTable);
			manager.AddNamespace("seq", XmlWorkflowElementSerializer.NamespaceURI);
			// Same lookup as for the space id, reading the first Workflow/Id instead.
			result = new Guid(packageNavigator.SelectSingleNode("//seq:Workflow/seq:Id", manager).InnerXml);
			return result;
		}

		/// <summary>
		/// Gets the name of the workflow.
		/// </summary>
		/// <param name="package">The package.</param>
		/// <returns>The workflow name.</returns>
		string GetWorkflowNameFromPackage(DeploymentPackage package)
		{
			XPathNavigator packageNavigator = null;
			using (var reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
				packageNavigator = new XPathDocument(reader).CreateNavigator();

			var manager = new XmlNamespaceManager(packageNavigator.NameTable);
			manager.AddNamespace("seq", XmlWorkflowElementSerializer.NamespaceURI);
			// Returns the Name node's InnerXml as is, markup included.
			return packageNavigator.SelectSingleNode("//seq:Workflow/seq:Name", manager).InnerXml;
		}
		#endregion
	}
}
