using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Jobs;
using SelleZo.Sequence.Jobs.Data;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of job hosts, their jobs and the jobs' run history (what 062's
	/// SqlJobHostDataProvider reads and writes), kept in memory for the life of the process. Listed by name (the class is
	/// internal, as the store contract is): "SystemDatabase.MemoryJobHostDataProvider, SystemDatabase". The host rows come
	/// from its "hosts" attribute ("id|name|management service URI|secret key (Base64)", separated by ';'); an unknown host
	/// id reads as null. The job rows are those in <see cref="Jobs"/>, read by their host's name. The start of a run adds a
	/// history row (numbered from 1) and sets the job's last run time; its completion fills that row and the job's last
	/// run result, duration and error.
	/// </summary>
	internal sealed class MemoryJobHostDataProvider : IJobHostDataProvider, IDataProvider, IRetryErrorDetectionPolicy
	{
		static readonly List<JobHostData> hosts = new List<JobHostData>();

		/// <summary>The stored jobs.</summary>
		public static readonly List<JobData> Jobs = new List<JobData>();

		/// <summary>The stored runs of the jobs, in the order they started.</summary>
		public static readonly List<HistoryRow> History = new List<HistoryRow>();

		public void Initialize(NameValueCollection config)
		{
			lock (hosts)
			{
				hosts.Clear();
				foreach (string entry in (config["hosts"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] fields = entry.Trim().Split('|');
					hosts.Add(new JobHostData { Id = new Guid(fields[0]), Name = fields[1], DisplayName = fields[1], ManagementServiceUri = fields[2], SecretKey = fields[3] });
				}
			}
		}

		public IRetryErrorDetectionPolicy ErrorDetection { get { return this; } }

		/// <summary>No error of the memory store is worth a retry.</summary>
		public bool IsTransient(Exception error) { return false; }

		public Task<JobHostData> GetJobHostAsync(Guid id)
		{
			lock (hosts)
			{
				JobHostData host = hosts.FirstOrDefault(h => h.Id == id);
				return Task.FromResult(host == null ? null : new JobHostData { Id = host.Id, Name = host.Name, DisplayName = host.DisplayName, ManagementServiceUri = host.ManagementServiceUri, SecretKey = host.SecretKey });
			}
		}

		public Task<IEnumerable<JobData>> GetJobsAsync(string hostName)
		{
			lock (Jobs)
				return Task.FromResult<IEnumerable<JobData>>(Jobs.Where(j => string.Equals(j.HostName, hostName, StringComparison.OrdinalIgnoreCase)).Select(Copy).ToList());
		}

		public Task<JobData> GetJobAsync(Guid id, string hostName)
		{
			lock (Jobs)
			{
				JobData job = Jobs.FirstOrDefault(j => j.Id == id && string.Equals(j.HostName, hostName, StringComparison.OrdinalIgnoreCase));
				return Task.FromResult(job == null ? null : Copy(job));
			}
		}

		public Task<int> UpdateJobStartedAsync(JobData job)
		{
			lock (History)
			lock (Jobs)
			{
				var row = new HistoryRow { Id = History.Count + 1, JobId = job.Id, RunTime = job.LastRunTime };
				History.Add(row);
				foreach (JobData stored in Jobs.Where(j => j.Id == job.Id))
					stored.LastRunTime = job.LastRunTime;
				return Task.FromResult(row.Id);
			}
		}

		public Task UpdateJobCompletedAsync(JobData job)
		{
			lock (History)
			lock (Jobs)
			{
				foreach (HistoryRow row in History.Where(r => r.Id == job.LastHistoryId && r.JobId == job.Id))
				{
					row.Completed = true;
					row.Result = job.LastRunResult;
					row.Duration = job.LastRunDuration;
					row.Error = job.LastRunError;
				}
				foreach (JobData stored in Jobs.Where(j => j.Id == job.Id))
				{
					stored.LastRunTime = job.LastRunTime;
					stored.LastRunResult = job.LastRunResult;
					stored.LastRunDuration = job.LastRunDuration;
					stored.LastRunError = job.LastRunError;
				}
			}
			return Task.FromResult<object>(null);
		}

		static JobData Copy(JobData job)
		{
			return new JobData
			{
				Id = job.Id, Name = job.Name, HostGroupName = job.HostGroupName, HostName = job.HostName, Description = job.Description,
				SettingsXml = job.SettingsXml, CommandXml = job.CommandXml, TriggerXml = job.TriggerXml, UpdatedAt = job.UpdatedAt,
				LastRunTime = job.LastRunTime, LastRunResult = job.LastRunResult, LastRunDuration = job.LastRunDuration, LastRunError = job.LastRunError,
			};
		}

		/// <summary>A stored run of a job: its start, and once it completed, its result, duration and error.</summary>
		internal sealed class HistoryRow
		{
			public int Id;
			public Guid JobId;
			public DateTime? RunTime;
			public bool Completed;
			public JobResult Result;
			public TimeSpan? Duration;
			public string Error;
		}
	}
}
