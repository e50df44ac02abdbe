using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.ComponentModel.Validation
{
	/// <summary>
	/// Base for validators that work on an already opened package; the package must not be null.
	/// </summary>
	internal abstract class DeploymentValidator : BaseDeploymentValidator 
	{
		
		#region DeploymentValidator

		protected DeploymentPackage package;

		internal DeploymentValidator(DeploymentPackage package)
		{
			Guard.ArgumentNotNull("package", package);
			this.package = package;
		}

		/// <summary>
		/// Reports a system table of the package that could not be validated, with the error that
		/// stopped it, as an error of the table's validator.
		/// </summary>
		protected static void AddNotValidatedError(ValidationContext context, string tableName, Exception error)
		{
			context.Errors.Add(new ValidationError(
					string.Format("{0} could not be validated: {1}", tableName, error.Message),
					ValidationErrorLevel.Error,
					tableName + " validator"
				));
		}

		#endregion
	}
}
