/*
 * Defines the monitor state values. Both enums use 0 for Unknown, and each has a Fault value.
 */
namespace Watchdog.NextGenConnectedProgram.Common.Objects.MonitorStates
{
    public enum OnlineOfflineMonitorState
    {
        Unknown = 0,
        Online = 1,
        Offline = 2,
        Fault = 3,
    }

    public enum ObjectMonitorState
    {
        Unknown = 0,
        Normal = 1,
        Fault = 2,
    }
}
