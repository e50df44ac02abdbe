using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Sql;

namespace SelleZo.Sequence.Jobs.Design.Data.Sql
{
    /// <summary>
    /// SQL Server store of the designer's job definitions: one row of tblJobs per job, the table the
    /// job hosts read their jobs from (SelleZo.Sequence.Jobs.Data's spJobs_GetJobs and spJobs_GetJob
    /// return its fldGuid, fldName, fldHostName, fldDescription, fldSettingsXml, fldCommandXml,
    /// fldTriggerXml and fldUpdatedAt). fldHostGroupName is the designer's own; the table is in
    /// JobDefinitions.sql beside this file. fldUpdatedAt is stamped by the server on every write, so
    /// a host sees a job as changed after the designer saves it. Listed under the engine's
    /// persistence providers; the connection is the persistence database's. Transient SQL Server
    /// errors are retried.
    /// </summary>
    internal sealed class SqlJobDefinitionDataProvider : IJobDefinitionDataProvider
    {
        private const string SelectJobs =
            "SELECT fldGuid, fldName, fldHostGroupName, fldHostName, fldDescription, fldSettingsXml, fldCommandXml, fldTriggerXml, fldUpdatedAt FROM tblJobs";

        private readonly SelleZo.Sequence.Runtime.Retry retry = SelleZo.Sequence.Runtime.Retry.Create(SelleZo.Sequence.Runtime.Retry.FixedRetryBackoff, SqlDbRetryErrorPolicy.Instance);

        private DataProvider provider;

        internal SqlJobDefinitionDataProvider()
        {
        }

        public void Initialize(NameValueCollection config)
        {
            this.provider = DataProviderFactory.Create(config);
        }

        public void AddJobDefinition(JobDefinitionMetadata jobDefinition)
        {
            this.Execute(
                "INSERT INTO tblJobs (fldGuid, fldName, fldHostGroupName, fldHostName, fldDescription, fldSettingsXml, fldCommandXml, fldTriggerXml, fldUpdatedAt) " +
                "VALUES (@jobId, @name, @hostGroupName, @hostName, @description, @settingsXml, @commandXml, @triggerXml, GETUTCDATE())",
                jobDefinition);
        }

        /// <summary>
        /// The definition's row is replaced by id; every stored member is the definition's.
        /// </summary>
        public void UpdateJobDefinition(JobDefinitionMetadata jobDefinition)
        {
            this.Execute(
                "UPDATE tblJobs SET fldName = @name, fldHostGroupName = @hostGroupName, fldHostName = @hostName, fldDescription = @description, " +
                "fldSettingsXml = @settingsXml, fldCommandXml = @commandXml, fldTriggerXml = @triggerXml, fldUpdatedAt = GETUTCDATE() WHERE fldGuid = @jobId",
                jobDefinition);
        }

        public void DeleteJobDefinition(Guid jobId)
        {
            this.retry.Execute(() =>
            {
                using (DbCommand command = this.provider.CreateSqlStringCommand("DELETE FROM tblJobs WHERE fldGuid = @jobId"))
                {
                    command.AddInParameter("@jobId", DbType.Guid, jobId);
                    return this.provider.ExecuteNonQuery(command);
                }
            });
        }

        /// <summary>
        /// Null when no job has the id.
        /// </summary>
        public JobDefinitionMetadata GetJobDefinition(Guid jobId)
        {
            IList<JobDefinitionMetadata> jobs = this.Read(SelectJobs + " WHERE fldGuid = @jobId", "@jobId", DbType.Guid, jobId);
            return jobs.Count > 0 ? jobs[0] : null;
        }

        /// <summary>
        /// Null when no job has the name.
        /// </summary>
        public JobDefinitionMetadata GetJobDefinition(string name)
        {
            IList<JobDefinitionMetadata> jobs = this.Read(SelectJobs + " WHERE fldName = @name", "@name", DbType.String, name);
            return jobs.Count > 0 ? jobs[0] : null;
        }

        public IList<JobDefinitionMetadata> GetJobDefinitions()
        {
            return this.Read(SelectJobs, null, DbType.String, null);
        }

        public IList<JobDefinitionMetadata> GetJobDefinitions(string jobHostName)
        {
            return this.Read(SelectJobs + " WHERE fldHostName = @hostName", "@hostName", DbType.String, jobHostName);
        }

        private void Execute(string commandText, JobDefinitionMetadata jobDefinition)
        {
            this.retry.Execute(() =>
            {
                using (DbCommand command = this.provider.CreateSqlStringCommand(commandText))
                {
                    command.AddInParameter("@jobId", DbType.Guid, jobDefinition.Id);
                    command.AddInParameter("@name", DbType.String, jobDefinition.Name);
                    command.AddInParameter("@hostGroupName", DbType.String, jobDefinition.HostGroupName);
                    command.AddInParameter("@hostName", DbType.String, jobDefinition.HostName);
                    command.AddInParameter("@description", DbType.String, jobDefinition.Description);
                    command.AddInParameter("@settingsXml", DbType.String, jobDefinition.SettingsXml);
                    command.AddInParameter("@commandXml", DbType.String, jobDefinition.CommandXml);
                    command.AddInParameter("@triggerXml", DbType.String, jobDefinition.TriggerXml);
                    return this.provider.ExecuteNonQuery(command);
                }
            });
        }

        /// <summary>
        /// The rows of the query, with its one parameter when a name is given.
        /// </summary>
        private IList<JobDefinitionMetadata> Read(string commandText, string parameterName, DbType parameterType, object value)
        {
            return this.retry.Execute(() =>
            {
                var jobs = new List<JobDefinitionMetadata>();
                using (DbCommand command = this.provider.CreateSqlStringCommand(commandText))
                {
                    if (parameterName != null)
                    {
                        command.AddInParameter(parameterName, parameterType, value);
                    }
                    using (IDataReader reader = this.provider.ExecuteReader(command))
                    {
                        while (reader.Read())
                        {
                            jobs.Add(new JobDefinitionMetadata
                            {
                                Id = reader.Get<Guid>("fldGuid"),
                                Name = reader.Get<string>("fldName"),
                                HostGroupName = reader.Get<string>("fldHostGroupName"),
                                HostName = reader.Get<string>("fldHostName"),
                                Description = reader.Get<string>("fldDescription"),
                                SettingsXml = reader.Get<string>("fldSettingsXml"),
                                CommandXml = reader.Get<string>("fldCommandXml"),
                                TriggerXml = reader.Get<string>("fldTriggerXml"),
                                UpdatedAt = reader.Get<DateTime>("fldUpdatedAt")
                            });
                        }
                    }
                }
                return (IList<JobDefinitionMetadata>)jobs;
            });
        }
    }
}
