/*
 * Each validator adds its findings to the context and returns false when a check fails.
 */
namespace SelleZo.Sequence.Deployment.ComponentModel.Validation
{
	internal abstract class BaseDeploymentValidator
	{
		#region BaseDeploymentValidator

		internal abstract bool Validate(ValidationContext context);

		#endregion
	}
}
