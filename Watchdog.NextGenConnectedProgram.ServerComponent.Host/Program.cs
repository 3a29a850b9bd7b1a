/*
 * Chooses how to run: in an interactive session it runs the service as a console program through
 * RunAsConsole; otherwise it hands a Service to the service control manager.
 */
using System;
using System.ServiceProcess;

namespace Watchdog.NextGenConnectedProgram.ServerComponent.Host
{
    static class Program
    {
        static void Main(string[] args)
        {
            if (Environment.UserInteractive)
            {
                Service service = new Service();
                service.RunAsConsole(args);
            }
            else
            {
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[] { new Service() };
                ServiceBase.Run(ServicesToRun);
            }
        }
    }
}
