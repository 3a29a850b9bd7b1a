/*
 * Extends the platform object and extended-object contracts with an integer CameraID that can be
 * read and written.
 */
using SoftwareHouse.CrossFire.Common.DataServiceLayer;
using SoftwareHouse.CrossFire.Common.ObjectDefinitions;

namespace Watchdog.NextGenConnectedProgram.Common.Objects
{
    public interface IWatchdogVideoCameraObjectEx : IObject, IExtendedObject
    {
        int CameraID { get; set; }
    }
}
