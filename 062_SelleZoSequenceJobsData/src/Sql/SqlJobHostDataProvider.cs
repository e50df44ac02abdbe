/*
 * SQL Server implementation of job-host data access. It calls spJobs_* stored procedures through
 * the async Provider extensions and maps the result rows to JobHostData and JobData. Each reader
 * is disposed by a using block. GetJobsAsync and GetJobAsync share CreateJobFromReader for column
 * mapping. UpdateJobStartedAsync returns the procedure's @historyId output, and
 * UpdateJobCompletedAsync sends job.LastHistoryId back as @historyId. Transient-error detection
 * comes from SqlDbRetryErrorPolicy.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Jobs.Data.Sql
{
    internal sealed class SqlJobHostDataProvider : JobHostDataProvider
    {
        internal SqlJobHostDataProvider()
        {
        }

        protected override IRetryErrorDetectionPolicy ErrorDetection { get { return SqlDbRetryErrorPolicy.Instance; } }

        /// <summary>
        /// Reads only the first row. Id is copied from the argument rather than from the row, and
        /// the method returns null when the procedure yields no row.
        /// </summary>
        protected override async Task<JobHostData> GetJobHostAsync(Guid id)
        {
            using (var reader = await Provider.ExecuteReaderAsync(CommandType.StoredProcedure, "spJobs_GetJobHostDetails", Provider.CreateInParameter("@jobHostId", DbType.Guid, id))
                                                .ConfigureAwait(false))
            {
                if (reader.Read())
                {
                    var jobHost = new JobHostData
                    {
                        Id = id,
                        Name = reader.Get<string>("fldName"),
                        DisplayName = reader.Get<string>("fldName"),
                        ManagementServiceUri = reader.Get<string>("fldManagementServiceUri"),
                        SecretKey = reader.Get<string>("fldSecretKey")
                    };
                    return jobHost;
                }
            }

            return null;
        }

        protected override async Task<IEnumerable<JobData>> GetJobsAsync(string hostName)
        {
            List<JobData> jobs = new List<JobData>();

            // The reader is cast to SqlDataReader, the type CreateJobFromReader takes; a reader of
            // any other type makes the cast throw InvalidCastException.
            var res = await Provider.ExecuteReaderAsync(CommandType.StoredProcedure, "spJobs_GetJobs", Provider.CreateInParameter("@jobHostName", DbType.String, hostName))
                                    .ConfigureAwait(false);
            using (var reader = (SqlDataReader)res)
            {
                while (await reader.ReadAsync())
                {
                    JobData job = CreateJobFromReader(reader);

                    jobs.Add(job);
                }
            }

            // With no rows, the result is an empty list, not null.
            return jobs;
        }

        /// <summary>
        /// hostName is not sent to the procedure but checked afterwards, ignoring case. For
        /// example, a row with HostName "WEB01" passes for "Web01" but returns null for "Web02", so
        /// a job on another host reads as not found. If several rows come back, each is checked,
        /// and the last is returned only when all of them match.
        /// </summary>
        protected override async Task<JobData> GetJobAsync(Guid jobId, string hostName)
        {
            JobData job = null;

            var res = await Provider.ExecuteReaderAsync(CommandType.StoredProcedure, "spJobs_GetJob", Provider.CreateInParameter("@jobId", DbType.Guid, jobId))
                .ConfigureAwait(false);
            using (var reader = (SqlDataReader)res)
            {
                while (await reader.ReadAsync())
                {
                    job = CreateJobFromReader(reader);

                    if (!string.Equals(job.HostName, hostName, StringComparison.OrdinalIgnoreCase))
                    {
                        return null;
                    }
                }
            }

            // Still null if the reader returned no row.
            return job;
        }

        protected override async Task<int> UpdateJobStartedAsync(JobData job)
        {
            // The command is built by hand instead of through the params overloads, because the
            // output parameter must stay reachable on command.Parameters after execution.
            using (var command = Provider.CreateStoredProcCommand("spJobs_UpdateJobStarted"))
            {
                command.AddInParameter("@jobId", DbType.Guid, job.Id);
                command.AddInParameter("@runTime", DbType.DateTime, job.LastRunTime);
                command.AddOutParameter("@historyId", DbType.Int32);

                await Provider.ExecuteNonQueryAsync(command)
                    .ConfigureAwait(false);

                // Read only after the awaited call completes, since SqlClient fills output
                // parameters once execution finishes.
                var historyId = command.Parameters["@historyId"].GetValue<int>();

                return historyId;
            }
        }

        protected override async Task UpdateJobCompletedAsync(JobData job)
        {
            // The cast requires Provider to create SqlParameter instances. Setting SqlDbType.Time
            // directly fixes the server type of the TimeSpan duration instead of relying on how
            // DbType.Time is mapped.
            var durationParam = (SqlParameter)Provider.CreateInParameter("@lastRunDuration", DbType.Time, job.LastRunDuration);
            durationParam.SqlDbType = SqlDbType.Time;
            // LastRunResult is sent as the enum member's name, which CreateJobFromReader later
            // parses back with Enum.TryParse.
            await Provider.ExecuteNonQueryAsync(CommandType.StoredProcedure, "spJobs_UpdateJobCompleted", Provider.CreateInParameter("@jobId", DbType.Guid, job.Id),
                                                                                                           Provider.CreateInParameter("@historyId", DbType.Int32, job.LastHistoryId),
                                                                                                           Provider.CreateInParameter("@lastRunTime", DbType.DateTime, job.LastRunTime),
                                                                                                           Provider.CreateInParameter("@lastRunResult", DbType.String, job.LastRunResult.ToString()),
                                                                                                           durationParam,
                                                                                                           Provider.CreateInParameter("@lastRunError", DbType.String, job.LastRunError))
               .ConfigureAwait(false);
        }

        /// <summary>
        /// Maps the current row by column name. Last-run time and duration are read as nullable
        /// types, so a job that has never run keeps them empty.
        /// </summary>
        private static JobData CreateJobFromReader(SqlDataReader reader)
        {
            JobResult lastRunResult;
            // The return value of TryParse is ignored. A null or unrecognised fldLastRunResult
            // leaves lastRunResult at default(JobResult), while a name written by
            // UpdateJobCompletedAsync parses back to the same member.
            Enum.TryParse(reader.Get<string>("fldLastRunResult"), out lastRunResult);

            JobData job = new JobData
            {
                Id = reader.Get<Guid>("fldGuid"),
                Name = reader.Get<string>("fldName"),
                HostName = reader.Get<string>("fldHostName"),
                Description = reader.Get<string>("fldDescription"),
                SettingsXml = reader.Get<string>("fldSettingsXml"),
                CommandXml = reader.Get<string>("fldCommandXml"),
                TriggerXml = reader.Get<string>("fldTriggerXml"),
                UpdatedAt = reader.Get<DateTime>("fldUpdatedAt"),
                LastRunTime = reader.Get<DateTime?>("fldLastRunTime"),
                LastRunResult = lastRunResult,
                LastRunDuration = reader.Get<TimeSpan?>("fldLastRunDuration"),
                LastRunError = reader.Get<string>("fldLastRunError")
            };

            return job;
        }
    }
}
