/*
 * Exposes a read-only MonitorState whose value type is chosen by the implementer.
 */
using SoftwareHouse.CrossFire.Common.Core;
using Watchdog.NextGenConnectedProgram.Common.Objects.MonitorStates;

namespace Watchdog.NextGenConnectedProgram.Common.Objects
{
    public interface ITrackable<TEnum> where TEnum: struct
    {
        TEnum  MonitorState { get; }
    }
}
