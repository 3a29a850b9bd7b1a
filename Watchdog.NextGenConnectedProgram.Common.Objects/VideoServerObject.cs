/*
 * Extends the platform video server with two persisted boolean settings and a default protocol.
 * Initialize selects the Custom protocol before passing control to the base initialization. Each
 * added property reads and writes the object's indexer under its own property name. When nothing
 * has been stored, each getter returns the same default as its attribute. Clone returns a shallow
 * copy.
 */
using SoftwareHouse.CrossFire.Common.VideoObjects.DataServiceObjects;
using SoftwareHouse.CrossFire.Common.VideoObjects;

using SoftwareHouse.CrossFire.Common.DataServiceLayer;
using SoftwareHouse.CrossFire.Common.Shared;
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.Serialization;
using SoftwareHouse.CrossFire.Common.VideoObjectDefinitions;
using SoftwareHouse.CrossFire.Common.DataServiceLayer.ObjectQueries;
using SoftwareHouse.CrossFire.Common.ObjectDefinitions.Collections;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.ObjectDefinitions;
using Watchdog.NextGenConnectedProgram.Common.Objects.Properties;

namespace Watchdog.NextGenConnectedProgram.Common.Objects
{
    [PersistentClass("WatchdogVideoServer", false)]
    [DataContract(Namespace = "Watchdog.NextGenConnectedProgram.Common.Objects")]
    [ClassDescription(typeof(VideoServerObject), "VideoServerObjectDescription")]
    public class VideoServerObject : VideoServer
    {
        #region - Constructor -

        /// <summary>
        /// Clone the Object
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone copies fields shallowly, so reference-typed fields are shared
            // between the original and the copy.
            return this.MemberwiseClone();
        }

        public VideoServerObject()
        {
        }

        #endregion

        #region - Initialize -

        /// <summary>
        /// Set Default properties for Video Server.
        /// </summary>
        /// <param name="loadContainer">if set to <c>true</c> [load container].</param>
        protected override void Initialize(bool loadContainer)
        {
            // This is set before base.Initialize, so the protocol is already Custom while the base
            // class initializes.
            VideoProtocolEnum = VideoProtocolType.Custom;
            base.Initialize(loadContainer);
        }

        #endregion

        # region - IsSecureConnection Property -

        /// <summary>
        /// The indexer key used below is the same string as this persisted property name.
        /// </summary>
        [PersistentProperty("IsSecureConnection", DbType.Boolean, Nullable = true, IsIndex = false, DefaultValue = true)]
        [UserInterfaceProperty(ControlType = "SoftwareHouse.CrossFire.Client.ClientComponentsFramework.ControlLibrary.CheckBox")]
        [UserSelectable(UserSelectableParams.User)]
        [ToolTipText(typeof(VideoServerObject), "VideoServerObjectIsSecureConnectionToolTipText")]
        public virtual bool IsSecureConnection
        {
            get
            {
                object storedValue = this["IsSecureConnection"];

                // A null stored value reads as true, matching DefaultValue. A stored value that is
                // not a bool would make the cast below throw InvalidCastException.
                if (storedValue == null)
                {
                    return true;
                }
                else
                {
                    return (bool)storedValue;
                }
            }
            set
            {
                this["IsSecureConnection"] = value;
            }
        }
        # endregion

        # region - Server Cameras Only Property -
        [PersistentProperty("ServerCamerasOnly", DbType.Boolean, Nullable = true, IsIndex = false, DefaultValue = false)]
        [UserInterfaceProperty(ControlType = "SoftwareHouse.CrossFire.Client.ClientComponentsFramework.ControlLibrary.CheckBox")]
        [UserSelectable(UserSelectableParams.User)]
        [ToolTipText(typeof(VideoServerObject), "VideoServerObjectServerCamerasOnlyToolTipText")]
        public virtual bool ServerCamerasOnly
        {
            get
            {
                object storedValue = this["ServerCamerasOnly"];

                // A null stored value reads as false, matching this property's DefaultValue.
                if (storedValue == null)
                {
                    return false;
                }
                else
                {
                    return (bool)storedValue;
                }
            }
            set
            {
                this["ServerCamerasOnly"] = value;
            }
        }
        #endregion

    }
}
