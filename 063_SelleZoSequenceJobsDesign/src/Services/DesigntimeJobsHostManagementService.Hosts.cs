using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Jobs.Design.Services
{
    // The job hosts, read from the JobHosts query of the jobs data model (sys.internal:Jobs).
    public sealed partial class DesigntimeJobsHostManagementService
    {
        private IList<JobHostConfiguration> GetJobHostConfigurations()
        {
            var hosts = new List<JobHostConfiguration>();
            var dataContext = GetJobsDataContext();
            foreach (Linq.IDataRow row in GetJobHostsQuery(dataContext))
            {
                hosts.Add(CreateJobHostConfigurationFromRow(row));
            }
            return hosts;
        }

        /// <summary>
        /// Null when no host has the id.
        /// </summary>
        private JobHostConfiguration GetJobHostConfigurationById(string jobHostId)
        {
            return GetJobHostConfigurations().FirstOrDefault(h => string.Equals(h.Id, jobHostId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Null when no host has the name.
        /// </summary>
        private JobHostConfiguration GetJobHostConfigurationByName(string jobHostName)
        {
            return GetJobHostConfigurations().FirstOrDefault(h => string.Equals(h.ServiceName, jobHostName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The hosts run the commands that the job host components register; a command type that no
        /// component registered is supported by no host.
        /// </summary>
        IEnumerable<JobHostConfiguration> IJobHostAdministrationService.GetJobHostsWithCommandType(Type type)
        {
            Utility.Guard.ArgumentNotNull("type", type);

            if (Host == null || !Host.RegisteredCommands.Any(c => type.IsAssignableFrom(c)))
            {
                return new List<JobHostConfiguration>();
            }
            return GetJobHostConfigurations();
        }
    }
}
