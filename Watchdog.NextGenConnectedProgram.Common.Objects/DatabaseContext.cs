/*
 * Lazily created shared context holding one data set of video server objects; Create builds it
 * with its set on the first call and returns that same instance on later calls.
 */
using Renvenor.Database;

namespace Watchdog.NextGenConnectedProgram.Common.Objects
{
    public class DatabaseContext
    {
        private static DatabaseContext instance;

        private DatabaseContext() { }

        public DbDataSet<VideoServerObject> WatchdogVideoServerSet { get; set; }

        public static DatabaseContext Create()
        {
            if (instance == null)
            {
                instance = new DatabaseContext();
                instance.WatchdogVideoServerSet = new DbDataSet<VideoServerObject>();
            }
            return instance;
        }
    }
}
