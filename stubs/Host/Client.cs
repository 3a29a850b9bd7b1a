// Stand-in for the absent host framework: client component registration, save events, the
// navigation tree extender base and the shared video types the plug-in's components use.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.VideoObjectDefinitions;

namespace SoftwareHouse.CrossFire.Client.Core
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ClientComponentAttribute : Attribute
    {
        public ClientComponentAttribute(Type serverType)
        {
            ServerType = serverType;
        }

        public Type ServerType { get; private set; }

        public string DefaultVerb { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ClientComponentEditUIAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ClientComponentViewUIAttribute : Attribute
    {
    }

    public class SaveObjectEventArgs : EventArgs
    {
    }

    public class SavedObjectEventArgs : SaveObjectEventArgs
    {
        public SavedObjectEventArgs(ObjectKey savedItemObjectKey)
        {
            SavedItemObjectKey = savedItemObjectKey;
        }

        public ObjectKey SavedItemObjectKey { get; private set; }
    }

    public interface IClientComponentControlBuilder
    {
    }

    public interface IClientComponentControlEvents
    {
    }

    public static class ClientComponentsManager
    {
        /// <summary>
        /// The host's licence; this stand-in holds none.
        /// </summary>
        public static object TheCurrentLicense { get; private set; }
    }
}

namespace SoftwareHouse.CrossFire.Client.VideoClientComponents
{
    public class SharedVideoCamera
    {
        public string Name { get; set; }
        public int Number { get; set; }
        public VideoCameraType VideoCameraType { get; set; }
    }

    public class SharedPreset
    {
        public SharedPreset(string name, object presetValue)
        {
            Name = name;
            PresetValue = presetValue;
        }

        public string Name { get; private set; }

        public object PresetValue { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Executors are the verbs the host offers for a component's objects, keyed by executor name.
    /// </summary>
    public abstract class ClientComponentBase
    {
        private const string Framework = "SoftwareHouse.CrossFire.Client.ClientComponentsFramework.";

        /// <summary>
        /// Executor name to the verb the host shows for it.
        /// </summary>
        public Dictionary<string, string> Executors { get; } = new Dictionary<string, string>();

        public virtual void RegisterExecutors()
        {
            Executors[Framework + "NewExecutor"] = "New";
            Executors[Framework + "NewFromTemplateExecutor"] = "New from Template";
            Executors[Framework + "EditExecutor"] = "Edit";
            Executors[Framework + "ViewExecutor"] = "View";
            Executors[Framework + "PopupViewExecutor"] = "Popup View";
            Executors[Framework + "ViewCurrentTabExecutor"] = "View in Current Tab";
            Executors[Framework + "DeleteExecutor"] = "Delete";
        }
    }

    public class VideoCameraClientComponentBase : ClientComponentBase
    {
        public virtual Type ServerType
        {
            get { return null; }
        }
    }

    public class VideoServerClientComponentBase : ClientComponentBase
    {
        public virtual Type CameraType
        {
            get { return null; }
        }
    }
}

namespace SoftwareHouse.CrossFire.Client.NavigationFramework
{
    public enum HardwareTreeType { Video }

    public abstract class CrossFireTreeExtender
    {
        public abstract HardwareTreeType SupportedTreeType { get; }

        public abstract Type[] SupportedTypesForNode(Type node);

        public abstract Type[] SupportedTypesForNode(Type node, ObjectKey key);

        public abstract Type[] SupportedTypesForCreation(Type node);

        public abstract ImageList ClassFoldersImageList { get; }

        public abstract string DisplayTextForClassFolder(Type node);
    }
}
