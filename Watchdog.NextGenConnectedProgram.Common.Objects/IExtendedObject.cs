/*
 * Declares the identity, naming, enable, template and partition members shared by extended
 * objects. GUID is read-only; all the other members have setters.
 */
using System;
using SoftwareHouse.CrossFire.Common.Core;

namespace Watchdog.NextGenConnectedProgram.Common.Objects
{
    public interface IExtendedObject
    {
        string ExternalObjectID { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        bool Enabled { get; set; }
        Guid GUID { get; }
        ObjectKey PartitionKey { get; set; }
        int PartitionID { get; set; }
        bool Template { get; set; }

    }
}
