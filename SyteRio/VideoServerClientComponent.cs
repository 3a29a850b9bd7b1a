/*
 * Links video server objects to a client component whose default verb is the edit executor. The
 * base class registers its executors first, and then three view executors are removed from that
 * set. Each request for the edit UI builds a new editor control, and the component reports
 * VideoCameraObject as its camera type.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SoftwareHouse.CrossFire.Client.Core;
using SoftwareHouse.CrossFire.Client.VideoClientComponents.Shared;
using SoftwareHouse.CrossFire.Client.ClientComponentsFramework;
using SyteRio;
using SoftwareHouse.CrossFire.Client.VideoClientComponents;
using SoftwareHouse.CrossFire.Common.Interfaces;
using Watchdog.NextGenConnectedProgram.Common.Objects;
using SoftwareHouse.CrossFire.Common.VideoObjects;

namespace SyteRio
{
    [ClientComponentAttribute(typeof(VideoServerObject), DefaultVerb = "SoftwareHouse.CrossFire.Client.ClientComponentsFramework.EditExecutor")]
    public sealed class VideoServerClientComponent : SoftwareHouse.CrossFire.Client.VideoClientComponents.VideoServerClientComponentBase
    {
        public VideoServerClientComponent()
        {

        }

        /// <summary>
        /// Gives the edit user interface of the client component.
        /// </summary>
        /// <returns>A new video server editor</returns>
        [ClientComponentEditUIAttribute]
        public System.Windows.Forms.Control ClientComponentEditUI
        {
            get
            {
                // A new editor is built on every get, so callers never share one control instance.
                return new VideoServerObjectEditor();
            }
        }

        public override void RegisterExecutors()
        {
            // This call must come first, because the removals below only work on executors the
            // base has already registered.
            base.RegisterExecutors();
            base.Executors.Remove("SoftwareHouse.CrossFire.Client.ClientComponentsFramework.ViewExecutor");
            base.Executors.Remove("SoftwareHouse.CrossFire.Client.ClientComponentsFramework.PopupViewExecutor");
            base.Executors.Remove("SoftwareHouse.CrossFire.Client.ClientComponentsFramework.ViewCurrentTabExecutor");
        }

        public override Type CameraType
        {
            // This is the camera type used for cameras under a video server.
            get { return typeof(VideoCameraObject); }
        }
    }
}
