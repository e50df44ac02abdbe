using System.Collections.Specialized;

namespace SelleZo.Sequence.Jobs.Runtime
{
    /// <summary>
    /// Creates the job management service host component of the host.
    /// </summary>
    public sealed class JobManagementServiceJobHostComponentFactory : JobHostComponentFactory
    {
        public override IJobHostComponent CreateComponent(JobHostContext context, NameValueCollection config)
        {
            return new JobManagementServiceJobHostComponent(context);
        }
    }
}
