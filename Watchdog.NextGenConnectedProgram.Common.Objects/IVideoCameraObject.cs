/*
 * Combines the platform object contract, the extended-object members and online/offline state
 * tracking for a camera, and adds a yes/no CustomTrigger setting.
 */
using SoftwareHouse.CrossFire.Common.DataServiceLayer;
using SoftwareHouse.CrossFire.Common.ObjectDefinitions;
using Watchdog.NextGenConnectedProgram.Common.Objects.MonitorStates;

namespace Watchdog.NextGenConnectedProgram.Common.Objects
{
    public interface IVideoCameraObject : IObject, IExtendedObject, ITrackable<OnlineOfflineMonitorState>
    {
        YesNoType CustomTrigger { get; set; }
    }
}
