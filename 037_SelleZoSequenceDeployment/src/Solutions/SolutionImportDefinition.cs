/*
 * Deployment definition for an import, adding the import type, which Import checks against
 * existing solutions, and member mappings that callers attach through SetMappings.
 */
using SelleZo.Sequence.Deployment.Mappings;
using System;

namespace SelleZo.Sequence.Deployment.Solutions
{
	public class SolutionImportDefinition : SolutionDeploymentDefinition
	{
		public SolutionImportType ImportType
		{
			get;
			private set;
		}

		/// <summary>
		/// Readable only inside this assembly; stays null until SetMappings is called.
		/// </summary>
		internal MemberMappingCollection[] Mappings
		{
			get;
			private set;
		}

		internal SolutionImportDefinition(string packagePath, string sharedResourcesPath, Guid solutionId, SolutionImportType importType) : base(packagePath, sharedResourcesPath, solutionId)
		{
			this.ImportType = importType;
		}

		public void SetMappings(MemberMappingCollection[] mappings)
		{
			this.Mappings = mappings;
		}
	}
}
