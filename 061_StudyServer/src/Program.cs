using System.ServiceProcess;

namespace StudyServer
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the process
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;

            ServicesToRun = new ServiceBase[] 
            { 
                new StudyService() 
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
