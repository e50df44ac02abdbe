/*
 * Deployment definition for an export; only assembly code can create one, as
 * CreateExportDefinitions does.
 */
using System;

namespace SelleZo.Sequence.Deployment.Solutions
{
	public class SolutionExportDefinition : SolutionDeploymentDefinition
	{
		internal SolutionExportDefinition(string packagePath, string sharedResourcesPath, Guid solutionId) : base(packagePath, sharedResourcesPath, solutionId)
		{
		}
	}
}
