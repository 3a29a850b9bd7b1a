using Watchdog.NextGenConnectedProgram.Common.Objects.MonitorStates;
using SoftwareHouse.CrossFire.Common.ClientInterfaceLayer;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.DataServiceLayer;
using SoftwareHouse.CrossFire.Common.DataServiceLayer.ObjectQueries;
using SoftwareHouse.CrossFire.Common.ObjectDefinitions;
using SoftwareHouse.CrossFire.Common.ObjectDefinitions.Collections;
using SoftwareHouse.CrossFire.Common.Shared;
using SoftwareHouse.CrossFire.Common.VideoObjects;
using SoftwareHouse.CrossFire.Common.VideoObjects.DataServiceObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;
using Watchdog.NextGenConnectedProgram.Common.Objects.Properties;

namespace Watchdog.NextGenConnectedProgram.Common.Objects
{
    #region VideoCameraObject

    /// <summary>
    /// Video Camera object.
    /// </summary>
    [DataContract(Namespace = "Watchdog.NextGenConnectedProgram.Common.Objects")]
    [ClassDescription(typeof(VideoCameraObject), "VideoCameraDescription")]
    public class VideoCameraObject : VideoCamera
    {
        # region - Constructor -

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoCameraObject"/> class.
        /// </summary>
        public VideoCameraObject()
        {
        }

        #endregion

        # region - Initialize -

        /// <summary>
        /// Set Default properties for Video Camera.
        /// </summary>
        /// <param name="loadContainer">if set to <c>true</c> [load container].</param>
        protected override void Initialize(bool loadContainer)
        {
            totalCameras = 10000;
            base.Initialize(loadContainer);
        }

        #endregion

        # region - Enabled Property -
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="VideoCameraObject"/> is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        [PersistentProperty("Enabled", DbType.Boolean, Nullable = true, IsIndex = false, DefaultValue = true)]
        [UserSelectable(UserSelectableParams.User)]
        [UserInterfaceProperty(ControlType = "SoftwareHouse.CrossFire.Client.ClientComponentsFramework.ControlLibrary.CheckBox", QuickSearch = false)]
        [ToolTipText(typeof(VideoCamera), "VideoCameraEnabledToolTipText")]
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;
            }
        }
        # endregion

        # region - Recording Property -
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="VideoCameraObject"/> is recording.
        /// </summary>
        /// <value>
        ///   <c>true</c> if recording; otherwise, <c>false</c>.
        /// </value>

        [PersistentProperty("Recording", DbType.Boolean, Nullable = true, IsIndex = false, DefaultValue = false)]
        [NoAuditDetail(NoAuditDetailAttributeOptions.DoNotLogAdd | NoAuditDetailAttributeOptions.DoNotLogUpdate)]
        [UserSelectable(UserSelectableParams.User | UserSelectableParams.State)]
        [UserInterfaceProperty(ControlType = "SoftwareHouse.CrossFire.Client.ClientComponentsFramework.ControlLibrary.CheckBox", QuickSearch = false)]
        [ToolTipText(typeof(VideoCamera), "VideoCameraRecordingToolTipText")]
        public virtual bool Recording
        {
            get
            {
                return base.Recording;
            }
            set
            {
                base.Recording = value;
            }
        }
        # endregion

        # region - Videoloss Property -
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="VideoCameraObject"/> is videoloss.
        /// </summary>
        /// <value>
        ///   <c>true</c> if videoloss; otherwise, <c>false</c>.
        /// </value>
        [PersistentProperty("Videoloss", DbType.Boolean, Nullable = true, IsIndex = false, DefaultValue = false)]
        [NoAuditDetail(NoAuditDetailAttributeOptions.DoNotLogAdd | NoAuditDetailAttributeOptions.DoNotLogUpdate)]
        [UserSelectable(UserSelectableParams.User | UserSelectableParams.State)]
        [UserInterfaceProperty(ControlType = "SoftwareHouse.CrossFire.Client.ClientComponentsFramework.ControlLibrary.CheckBox", QuickSearch = false)]
        [ToolTipText(typeof(VideoCamera), "VideoCameraVideolossToolTipText")]
        public override bool Videoloss
        {
            get
            {
                return base.Videoloss;
            }
            set
            {
                base.Videoloss = value;
            }
        }
        # endregion

        # region - Advanced Property -
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="VideoCameraObject"/> is advanced.
        /// </summary>
        /// <value>
        ///   <c>true</c> if advanced; otherwise, <c>false</c>.
        /// </value>
        [PersistentProperty("Advanced", DbType.Boolean, Nullable = true, IsIndex = false, DefaultValue = false)]
        [UserSelectable(UserSelectableParams.Stamp)]
        public override bool Advanced
        {
            get
            {
                return base.Advanced;
            }
            set
            {
                base.Advanced = value;
            }
        }
        # endregion

        # region - Alarmin Property -

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="VideoCameraObject"/> is alarmin.
        /// </summary>
        /// <value>
        ///   <c>true</c> if alarmin; otherwise, <c>false</c>.
        /// </value>
        [PersistentProperty("Alarmin", DbType.Boolean, Nullable = true, IsIndex = false, DefaultValue = false)]
        [UserSelectable(UserSelectableParams.Stamp)]
        public override bool Alarmin
        {
            get
            {
                return base.Alarmin;
            }
            set
            {
                base.Alarmin = value;
            }
        }
        # endregion

        # region - Light Property -
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="VideoCameraObject"/> is light.
        /// </summary>
        /// <value>
        ///   <c>true</c> if light; otherwise, <c>false</c>.
        /// </value>
        [PersistentProperty("Light", DbType.Boolean, Nullable = true, IsIndex = false, DefaultValue = false)]
        [UserSelectable(UserSelectableParams.Stamp)]
        public override bool Light
        {
            get
            {
                return base.Light;
            }
            set
            {
                base.Light = value;
            }
        }
        # endregion

        # region - Museum Property -
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="VideoCameraObject"/> is museum.
        /// </summary>
        /// <value>
        ///   <c>true</c> if museum; otherwise, <c>false</c>.
        /// </value>
        [PersistentProperty("Museum", DbType.Boolean, Nullable = true, IsIndex = false, DefaultValue = false)]
        [UserSelectable(UserSelectableParams.Stamp)]
        public override bool Museum
        {
            get
            {
                return base.Museum;
            }
            set
            {
                base.Museum = value;
            }
        }
        # endregion

        # region - Motion Property -
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="VideoCameraObject"/> is motion.
        /// </summary>
        /// <value>
        ///   <c>true</c> if motion; otherwise, <c>false</c>.
        /// </value>
        [PersistentProperty("Motion", DbType.Boolean, Nullable = true, IsIndex = false, DefaultValue = false)]
        [UserSelectable(UserSelectableParams.Stamp)]
        public override bool Motion
        {
            get
            {
                return base.Motion;
            }
            set
            {
                base.Motion = value;
            }
        }
        # endregion

        # region - Perimeter Property -
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="VideoCameraObject"/> is perimeter.
        /// </summary>
        /// <value>
        ///   <c>true</c> if perimeter; otherwise, <c>false</c>.
        /// </value>
        [PersistentProperty("Perimeter", DbType.Boolean, Nullable = true, IsIndex = false, DefaultValue = false)]
        [UserSelectable(UserSelectableParams.Stamp)]
        public override bool Perimeter
        {
            get
            {
                return base.Perimeter;
            }
            set
            {
                base.Perimeter = value;
            }
        }
        # endregion

        # region - Override Property -
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="VideoCameraObject"/> is override.
        /// </summary>
        /// <value>
        ///   <c>true</c> if override; otherwise, <c>false</c>.
        /// </value>
        [PersistentProperty("Override", DbType.Boolean, Nullable = true, IsIndex = false, DefaultValue = false)]
        [UserSelectable(UserSelectableParams.Stamp)]
        public override bool Override
        {
            get
            {
                return base.Override;
            }
            set
            {
                base.Override = value;
            }
        }
        # endregion

        # region - Full Screen Property -
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="VideoCameraObject"/> is full screen.
        /// </summary>
        /// <value>
        ///   <c>true</c> if full screen; otherwise, <c>false</c>.
        /// </value>
        [PersistentProperty("FullScreen", DbType.Boolean, Nullable = true, IsIndex = false, DefaultValue = false)]
        [UserSelectable(UserSelectableParams.Stamp)]
        public override bool FullScreen
        {
            get
            {
                return base.FullScreen;
            }
            set
            {
                base.FullScreen = value;
            }
        }
        # endregion

        /// <summary>
        /// Clone the Object
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        protected override void Delete()
        {
            try
            {
                object[] CallParms = new object[2];
                CallParms[0] = this.ServerID;
                CallParms[1] = this.Number;
                string WhereString = "ParentID = ? and CameraID = ?";

                IDataServiceCollection dataServiceCollection = ClientServerConnection.Instance.FindCollection(typeof(WatchdogVideoCameraObjectEx), WhereString, CallParms) as IDataServiceCollection;

                if (dataServiceCollection != null)
                {
                    try
                    {
                        foreach (IDataServiceObject dataServiceObject in dataServiceCollection)
                        {
                            ClientServerConnection.Instance.DeleteObject(dataServiceObject.ObjectKey);
                        }
                    }
                    finally
                    {
                        dataServiceCollection.Dispose();
                    }
                }
            }
            catch (Exception exception)
            {
                System.Diagnostics.Trace.WriteLine("VideoCameraObject.Delete Exception: " + exception.ToString());

            }

            base.Delete();

        }

        /// <summary>
        /// Find a specific Video Camera Object
        /// </summary>
        public static VideoCameraObject FindObjectByAddress(int cameraID, int serverObjectId)
        {
            try
            {
                object[] searchParams = new object[2] { cameraID, serverObjectId };

                object objFound = ClientServerConnection.Instance.FindObject(typeof(VideoCameraObject), "Number = ? and ServerID = ?", searchParams);

                if (objFound != null)
                {
                    return objFound as VideoCameraObject;
                }

            }
            catch (Exception exception)
            {
                System.Diagnostics.Trace.WriteLine("VideoCameraObject.FindObjectByAddress Exception: " + exception.ToString());
            }

            return null;

        }

        public static bool SetObjectValue(int objectId, string fieldName, object fieldValue)
        {

            try
            {

                ServerResult serverResult = ClientServerConnection.Instance.UpdateObject(
                                                        new ObjectKey(typeof(VideoCameraObject), objectId),
                                                        new string[] { fieldName },
                                                        new object[] { fieldValue });

                if (serverResult.Fault != null || serverResult.Exception != null)
                {
                    if (serverResult.Fault != null)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format("VideoCameraObject.SetObjectValue Fault: {0}", serverResult.Fault.ToString()));
                    }

                    if (serverResult.Exception != null)
                    {
                        System.Diagnostics.Trace.WriteLine("VideoCameraObject.SetObjectValue Exception: " + serverResult.Exception.ToString());
                    }

                }
                else
                {
                    return true;
                }

            }
            catch (Exception exception)
            {

                System.Diagnostics.Trace.WriteLine(string.Format("VideoCameraObject.SetObjectValue Exception: {0}.  Exception Details: {1}\n Stack trace: {2}", fieldName, exception.Message, exception.StackTrace));

            }

            return false;
        }
    }

    #endregion

}
