// Stand-in for the absent host framework: the application server the data layer is bound to.
namespace ACVS.Enterprise.Common.Services
{
    public class CoreApplicationServer
    {
        /// <summary>
        /// Names the in-memory store; nothing is ever dialled.
        /// </summary>
        public string ApplicationServerUri { get; set; }

        public int DefaultPartitionId { get; set; }
    }

    public class ApplicationServerClient
    {
        public static ApplicationServerClient Instance { get; } = new ApplicationServerClient();

        public CoreApplicationServer ApplicationServer { get; } = new CoreApplicationServer { ApplicationServerUri = "inmemory://store", DefaultPartitionId = 1 };
    }
}
