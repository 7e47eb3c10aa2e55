/*
 * Entry point that hands one SvcSoMatomo instance to the Windows service control manager.
 */
using System.ServiceProcess;

namespace SvcSoMatomo
{
    static class Program
    {
        /// <summary>
        /// Point d'entree
        /// </summary>
        static void Main()
        {
            ServiceBase[] servicesAEmarrer;
            servicesAEmarrer = new ServiceBase[] { new SvcSoMatomo() };
            // Run blocks until the service has stopped.
            ServiceBase.Run(servicesAEmarrer);
        }
    }
}
