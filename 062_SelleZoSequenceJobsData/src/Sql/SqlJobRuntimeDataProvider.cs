/*
 * SQL Server lookup of listener activities for a job host, optionally narrowed to one job. Both
 * overrides go through one private method. It packs the registered activity type ids into a
 * table-valued parameter and calls spJobs_GetListenerActivities with the host name, the job name
 * and that table. Each returned row is mapped to a JobListenerActivityMetadata. With no registered
 * types, it skips the database and returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Jobs.Runtime.Data;

namespace SelleZo.Sequence.Jobs.Data.Sql
{
	internal sealed class SqlJobRuntimeDataProvider : JobRuntimeDataProvider
	{
        protected override IRetryErrorDetectionPolicy ErrorDetection { get { return SqlDbRetryErrorPolicy.Instance; } }

        /// <summary>
        /// Passes null as jobName. With three arguments, the call resolves to the private overload
        /// below, not back to this method.
        /// </summary>
        protected override Task<IEnumerable<JobListenerActivityMetadata>> GetJobListenerActivityIdsAsync(string jobHostName, IEnumerable<Guid> registeredActivityTypes)
		{
			return this.GetJobListenerActivityIdsAsync(jobHostName, null, registeredActivityTypes);
		}

        protected override Task<IEnumerable<JobListenerActivityMetadata>> GetJobListenerActivityIdsByJobNameAsync(string jobHostName, string jobName, IEnumerable<Guid> registeredActivityTypes)
        {
            return this.GetJobListenerActivityIdsAsync(jobHostName, jobName, registeredActivityTypes);
        }

        /// <summary>
        /// registeredActivityTypes must not be null, because a foreach over null throws
        /// NullReferenceException.
        /// </summary>
        private async Task<IEnumerable<JobListenerActivityMetadata>> GetJobListenerActivityIdsAsync(string jobHostName, string jobName, IEnumerable<Guid> registeredActivityTypes)
        {
            List<JobListenerActivityMetadata> listenerActivityIds = new List<JobListenerActivityMetadata>();
            const string spName = "spJobs_GetListenerActivities";
            const string hostNameParameter = "jobHostName";
            const string jobNameParameter = "jobName";
            const string activityTypesTableParameter = "activityTypes";
            // One Guid column named ActivityType, with one row per id; three ids give a three-row
            // table.
            var typeIdsTable = new DataTable();
            typeIdsTable.Columns.Add("ActivityType", typeof(Guid));
            foreach (var type in registeredActivityTypes)
            {
                typeIdsTable.Rows.Add(type);
            }
            // With empty input no query runs, and the method returns the empty list without
            // touching Provider.
            if (typeIdsTable.Rows.Count > 0)
            {
                // The cast requires Provider to create a SqlParameter, because
                // SqlDbType.Structured and TypeName exist only there. TypeName must name the
                // server table type that the procedure declares.
                var paramToFetchTypeIds = (SqlParameter)this.Provider.CreateParameter(activityTypesTableParameter);
                paramToFetchTypeIds.SqlDbType = SqlDbType.Structured;
                paramToFetchTypeIds.Value = typeIdsTable;
                paramToFetchTypeIds.TypeName = "[dbo].[ActivityTypesTableParameter]";
                var res = await Provider.ExecuteReaderAsync(spName, Provider.CreateInParameter(hostNameParameter, DbType.String, jobHostName),
                                                                     Provider.CreateInParameter(jobNameParameter, DbType.String, jobName),
                                                                     paramToFetchTypeIds)
                                                                .ConfigureAwait(false);
                // A reader of a type other than SqlDataReader makes this cast throw
                // InvalidCastException.
                using (var reader = (SqlDataReader)res)
                {
                    while (await reader.ReadAsync())
                    {
                        // Each row becomes one entry, so any duplicate rows from the procedure
                        // stay duplicated in the list.
                        listenerActivityIds.Add(new JobListenerActivityMetadata
                        {
                            WorkflowSpaceId = reader.Get<Guid>("WorkflowSpaceId"),
                            WorkflowId = reader.Get<Guid>("WorkflowId"),
                            ActivityId = reader.Get<Guid>("ActivityId"),
                            JobId = reader.Get<Guid>("JobId")
                        });
                    }
                }
            }

            return listenerActivityIds;
        }
    }
}
