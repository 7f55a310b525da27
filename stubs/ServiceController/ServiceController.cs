// Stand-in for the Windows service manager, which these machines lack.
// The installed services are the names in the environment variable SERVICES, separated by ';'.
using System.Linq;

namespace System.ServiceProcess
{
    /// <summary>
    /// Unlike the real class, only ServiceName is offered.
    /// </summary>
    public class ServiceController
    {
        private ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; }

        public static ServiceController[] GetServices()
        {
            var services = Environment.GetEnvironmentVariable("SERVICES") ?? "";
            return services.Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(name => new ServiceController(name))
                .ToArray();
        }
    }
}
