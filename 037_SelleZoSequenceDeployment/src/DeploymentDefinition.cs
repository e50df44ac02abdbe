/*
 * Abstract base that holds a deployment's package path, shared resources path and log file name;
 * LogFile stays empty until CreateTraceLog sets it.
 */
using System;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Deployment
{
	public abstract class DeploymentDefinition: IDisposable
	{
		/// <summary>
		/// Because the constructor is internal, only types in this assembly can derive from this
		/// class.
		/// </summary>
		internal DeploymentDefinition(string packagePath, string sharedResourcesPath)
		{
			this.PackagePath = packagePath;
			this.LogFile = string.Empty;
			this.SharedResorcesPath = sharedResourcesPath;
		}

		internal void CreateTraceLog(string fileName)
		{
			this.LogFile = fileName;
		}

		internal string PackagePath { get; private set; }

		public string LogFile { get; private set; }

		public string SharedResorcesPath { get; private set; }

		public void Dispose()
		{
		}
	}
}
