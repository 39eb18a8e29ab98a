using System.ServiceProcess;

namespace ELRALIN.Core.Component
{
    /// <summary>
    /// Hosts the Scheduler service; the process must be started by the Service Control Manager, not
    /// run directly.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        private static void Main()
        {
            ServiceBase[] servicesToRun;
            servicesToRun = new ServiceBase[]
            {
                new Scheduler()
            };
            // Blocks until the service stops.
            ServiceBase.Run(servicesToRun);
        }
    }
}
