using System.ServiceProcess;

namespace SelleZo.Sequence.WindowsServices.BRS
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // ServiceBase.Run blocks until the service control manager stops every service in the
            // array.
            ServiceBase.Run(new ServiceBase[] { new BackgroundRuntimeService() }); 
        }
    }
}
