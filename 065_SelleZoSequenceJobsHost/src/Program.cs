using System.ServiceProcess;

namespace SelleZo.Sequence.Jobs.Host
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
			{
                 new HostService()
			};
            // Blocks until the service stops, and only works when the service control manager
            // started the process.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
