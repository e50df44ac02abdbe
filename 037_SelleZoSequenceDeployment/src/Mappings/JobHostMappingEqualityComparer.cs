using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Deployment.Mappings
{
    /// <summary>
    /// Two mappings are equal when they have the same job ID, whatever their job names or host
    /// names.
    /// </summary>
    [Serializable()]
    public sealed class JobHostMappingEqualityComparer : IEqualityComparer<JobHostMapping>
    {
        public bool Equals(JobHostMapping x, JobHostMapping y)
        {
            if (x != null && y != null)
                return x.JobId == y.JobId;
            else
                return x == null && y == null;
        }

        /// <summary>
        /// Hashes the job ID only, so equal mappings with different names or host names hash
        /// alike.
        /// </summary>
        public int GetHashCode(JobHostMapping obj)
        {
            return obj.JobId.GetHashCode();
        }
    }
}
