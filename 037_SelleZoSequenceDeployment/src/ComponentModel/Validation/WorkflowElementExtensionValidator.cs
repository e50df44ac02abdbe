/*
 * Reads the package's workflow elements XML and checks each element whose name begins with
 * "Extension_" against the workflow element extensions known to the target's workflow definition
 * service. It records Info for every extension it finds and Error for each one it does not.
 * Validation fails if any extension is missing.
 */
namespace SelleZo.Sequence.Deployment.ComponentModel.Validation
{
	using System;
	using System.Linq;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Utility;
	using ValidationErrorLevel = SelleZo.Sequence.ComponentModel.ValidationErrorLevel;

	internal sealed class WorkflowElementExtensionValidator : DeploymentValidator
	{

		internal WorkflowElementExtensionValidator(DeploymentPackage package)
			: base(package)
		{
		}

		internal override bool Validate(ValidationContext context)
		{
			bool result = true;
			// A package without the workflow elements file passes with no messages.
			if (package.FileExists(Rs.FileNameWorkflowElements))
			{
                // The workflow definition service is obtained through the engine that the
                // validation context's service provider supplies.
                IWorkflowEngine engine = (IWorkflowEngine)context.Provider.GetService(typeof(IWorkflowEngine));
                var workflowDefinitionService = ((IServiceProviderEx)engine).GetService<IWorkflowDefinitionService>();
				using (var reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
				{
					while (reader.Read())
					{
						reader.MoveToContent();
						// The prefix is matched regardless of case.
						if (reader.LocalName.StartsWith("Extension_", StringComparison.InvariantCultureIgnoreCase))
						{
                            // The full element name, prefix included, is compared with each
                            // extension's PropertyAccessorName, ignoring case.
                            var extensionMetadata = workflowDefinitionService.ExtensionManager.Extensions.FirstOrDefault(ext => reader.LocalName.Equals(ext.PropertyAccessorName, StringComparison.OrdinalIgnoreCase));
							ValidationError validationError = null;
							if (extensionMetadata != null)
							{
								validationError = new ValidationError(String.Format("WorkflowElementExtension {0} is defined in the target environment.", extensionMetadata.DisplayName), ValidationErrorLevel.Info, "workflow element extension validator");
							}
							else
							{
								// Substring(10) strips the 10-character "Extension_" prefix, so
								// "Extension_Approval" is reported as "Approval".
								validationError = new ValidationError(String.Format("WorkflowElementExtension with ID '{0}' is not defined in the target environment.", reader.LocalName.Substring(10)), ValidationErrorLevel.Error, "workflow element extension validator", "KB000022", @"Deployment Errors/KB000022.aspx");
								// The loop keeps reading after a failure, so every missing
								// extension gets its own error.
								result = false;
							}
							context.Errors.Add(validationError);
						}
					}
				}
			}
			return result;
		}
	}
}
