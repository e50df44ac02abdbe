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

		#endregion
	}
}
