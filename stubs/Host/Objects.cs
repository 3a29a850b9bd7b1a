// Stand-in for the absent host framework: the host's own object classes, interfaces and video
// objects that the plug-in builds on. Video object values live in the property bag.
using SoftwareHouse.CrossFire.Common.DataServiceLayer;
using SoftwareHouse.CrossFire.Common.VideoObjectDefinitions;

namespace SoftwareHouse.CrossFire.Common.Objects
{
    public class Partition : DataServiceObject
    {
    }

    public class ActionItem : DataServiceObject
    {
    }

    public class XFEvent : DataServiceObject
    {
    }
}

namespace SoftwareHouse.CrossFire.Common.Interfaces
{
    public interface IServerAction
    {
        string ConfigurationType { get; set; }
    }

    public interface IActionExecutor
    {
        void Execute();
    }
}

namespace SoftwareHouse.CrossFire.Common.VideoObjectDefinitions
{
    public enum VideoServerAlarm { CommRestore, Commloss }

    public enum VideoCameraType { Fixed, Ptz }

    public interface IVideoServer
    {
        bool Enabled { get; }
        string IPAddress { get; }
        string UserID { get; }
        string DecodedPassword { get; }
        int RemotePort { get; }
        int LivePort { get; }
        bool Online { get; set; }
        bool Commloss { get; set; }
        bool CommRestore { get; set; }
        VideoServerAlarm VideoServerAlarm { get; set; }
    }

    public interface IVideoCamera
    {
        int ServerID { get; }
        int Number { get; }
    }
}

namespace SoftwareHouse.CrossFire.Common.VideoObjects
{
    public enum VideoProtocolType { Custom }

    public class VideoServer : DataServiceObject, IVideoServer
    {
        public VideoProtocolType VideoProtocolEnum { get { return (VideoProtocolType)(this["VideoProtocolEnum"] ?? VideoProtocolType.Custom); } set { this["VideoProtocolEnum"] = value; } }
        public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
        public bool Enabled { get { return (bool)(this["Enabled"] ?? true); } set { this["Enabled"] = value; } }
        public string IPAddress { get { return (string)this["IPAddress"]; } set { this["IPAddress"] = value; } }
        public string UserID { get { return (string)this["UserID"]; } set { this["UserID"] = value; } }
        public string DecodedPassword { get { return (string)this["DecodedPassword"]; } set { this["DecodedPassword"] = value; } }
        public int RemotePort { get { return (int)(this["RemotePort"] ?? 0); } set { this["RemotePort"] = value; } }
        public int LivePort { get { return (int)(this["LivePort"] ?? 0); } set { this["LivePort"] = value; } }
        public int AlarmPort { get { return (int)(this["AlarmPort"] ?? 0); } set { this["AlarmPort"] = value; } }
        public int PollPeriod { get { return (int)(this["PollPeriod"] ?? 30); } set { this["PollPeriod"] = value; } }
        public bool Online { get { return (bool)(this["Online"] ?? false); } set { this["Online"] = value; } }
        public bool Commloss { get { return (bool)(this["Commloss"] ?? false); } set { this["Commloss"] = value; } }
        public bool CommRestore { get { return (bool)(this["CommRestore"] ?? false); } set { this["CommRestore"] = value; } }
        public VideoServerAlarm VideoServerAlarm { get { return (VideoServerAlarm)(this["VideoServerAlarm"] ?? VideoServerAlarm.Commloss); } set { this["VideoServerAlarm"] = value; } }
    }

    public class VideoCamera : DataServiceObject, IVideoCamera
    {
        protected int totalCameras;

        public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
        public int ServerID { get { return (int)(this["ServerID"] ?? 0); } set { this["ServerID"] = value; } }
        public int Number { get { return (int)(this["Number"] ?? 0); } set { this["Number"] = value; } }
        public int ParentObjectID { get { return (int)(this["ParentObjectID"] ?? 0); } set { this["ParentObjectID"] = value; } }
        public VideoCameraType VideoCameraType { get { return (VideoCameraType)(this["VideoCameraType"] ?? VideoCameraType.Fixed); } set { this["VideoCameraType"] = value; } }
        public bool Recording { get { return Flag("Recording"); } set { this["Recording"] = value; } }
        public virtual bool Enabled { get { return Flag("Enabled"); } set { this["Enabled"] = value; } }
        public virtual bool Videoloss { get { return Flag("Videoloss"); } set { this["Videoloss"] = value; } }
        public virtual bool Advanced { get { return Flag("Advanced"); } set { this["Advanced"] = value; } }
        public virtual bool Alarmin { get { return Flag("Alarmin"); } set { this["Alarmin"] = value; } }
        public virtual bool Light { get { return Flag("Light"); } set { this["Light"] = value; } }
        public virtual bool Museum { get { return Flag("Museum"); } set { this["Museum"] = value; } }
        public virtual bool Motion { get { return Flag("Motion"); } set { this["Motion"] = value; } }
        public virtual bool Perimeter { get { return Flag("Perimeter"); } set { this["Perimeter"] = value; } }
        public virtual bool Override { get { return Flag("Override"); } set { this["Override"] = value; } }
        public virtual bool FullScreen { get { return Flag("FullScreen"); } set { this["FullScreen"] = value; } }

        private bool Flag(string name)
        {
            return (bool)(this[name] ?? false);
        }
    }

    public class VideoFolder
    {
    }
}

namespace SoftwareHouse.CrossFire.Common.Shared
{
    public sealed class NamespacePlaceholder
    {
    }
}

namespace SoftwareHouse.CrossFire.Common.DataServiceLayer.ObjectQueries
{
    public sealed class NamespacePlaceholder
    {
    }
}

namespace SoftwareHouse.CrossFire.Common.ObjectDefinitions.Collections
{
    public sealed class NamespacePlaceholder
    {
    }
}

namespace SoftwareHouse.CrossFire.Common.VideoObjects.DataServiceObjects
{
    public sealed class NamespacePlaceholder
    {
    }
}

namespace SoftwareHouse.CrossFire.Client.VideoClientComponents.Shared
{
    public sealed class NamespacePlaceholder
    {
    }
}
