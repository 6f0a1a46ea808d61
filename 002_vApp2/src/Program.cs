/*
 * Runs the process as a Windows service, handing one vApp2Service instance to ServiceBase.Run.
 */
using System.Security.Principal;
using System.ServiceProcess;

namespace vApp2
{
    internal static class Program
    {
        private static void Main()
        {
            ServiceBase.Run(new ServiceBase[]
            {
                new vApp2Service()
            });
        }
    }
}
