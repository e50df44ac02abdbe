using System;
using System.ServiceModel;
using SelleZo.Sequence.Jobs.Management;

namespace SelleZo.Sequence.Jobs.Runtime
{
    /// <summary>
    /// Serves the host's <see cref="JobManagementService"/> at the host's management URI while the
    /// host is open (basic HTTP), guarded by the management service behaviour over the host's secret
    /// key (Base64), which refuses a call whose access token the key did not sign.
    /// </summary>
    internal sealed class JobManagementServiceJobHostComponent : JobHostComponent
    {
        private readonly JobHostContext context;
        private ServiceHost serviceHost;

        internal JobManagementServiceJobHostComponent(JobHostContext context)
        {
            this.context = context;
        }

        public override void Open()
        {
            serviceHost = new ServiceHost(new JobManagementService(context.Manager), new Uri(context.ManagementServiceUri));
            serviceHost.AddServiceEndpoint(typeof(IJobManagementService), new BasicHttpBinding(), string.Empty);
            serviceHost.Description.Behaviors.Add(new JobManagementServiceBehaviorAttribute(Convert.FromBase64String(context.SecretKey)));
            serviceHost.Open();

            base.Open();
        }

        public override void Close()
        {
            if (serviceHost != null)
            {
                serviceHost.Close();
                serviceHost = null;
            }

            base.Close();
        }
    }
}
