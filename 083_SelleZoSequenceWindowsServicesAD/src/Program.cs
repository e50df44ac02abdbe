/*
 * Entry point that hands one ADSynchronizationService instance to the Service Control Manager
 * through ServiceBase.Run.
 */
using System.ServiceProcess;

namespace SelleZo.Sequence.WindowsServices.ADSS
{
    static class Program
    {
        /// <summary>
        /// Sequence synchronization service.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun = new ServiceBase[] 
			{ 
                new ADSynchronizationService()
			};
            ServiceBase.Run(ServicesToRun);
        }
    }
}
