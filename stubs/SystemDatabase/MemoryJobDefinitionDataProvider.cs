using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SelleZo.Sequence.Jobs.Design.Data;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of the job definitions that the jobs designer edits, kept in memory.
	/// It is listed by name (the class is internal, as the store contract is):
	/// "SystemDatabase.MemoryJobDefinitionDataProvider, SystemDatabase".
	/// </summary>
	internal sealed class MemoryJobDefinitionDataProvider : IJobDefinitionDataProvider
	{
		internal static readonly List<JobDefinitionMetadata> Rows = new List<JobDefinitionMetadata>();

		public void Initialize(NameValueCollection config)
		{
		}

		public void AddJobDefinition(JobDefinitionMetadata jobDefinition) { lock (Rows) Rows.Add(jobDefinition); }

		public void DeleteJobDefinition(Guid jobId) { lock (Rows) Rows.RemoveAll(r => r.Id == jobId); }

		public JobDefinitionMetadata GetJobDefinition(Guid jobId) { lock (Rows) return Rows.FirstOrDefault(r => r.Id == jobId); }

		public JobDefinitionMetadata GetJobDefinition(string name) { lock (Rows) return Rows.FirstOrDefault(r => r.Name == name); }

		public IList<JobDefinitionMetadata> GetJobDefinitions() { lock (Rows) return Rows.ToList(); }

		public IList<JobDefinitionMetadata> GetJobDefinitions(string jobHostName) { lock (Rows) return Rows.Where(r => r.HostName == jobHostName).ToList(); }

		public void UpdateJobDefinition(JobDefinitionMetadata jobDefinition) { lock (Rows) Rows[Rows.FindIndex(r => r.Id == jobDefinition.Id)] = jobDefinition; }
	}
}
