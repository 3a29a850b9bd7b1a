/*
 * Registers a client component for VideoCameraObject that supplies an editor control and a viewer
 * control as its user interface, and makes the edit executor its default verb. After the base
 * class registers its executors, the override takes out the new and new-from-template executors,
 * so the component no longer offers those two ways of creating a camera.
 */
using SoftwareHouse.CrossFire.Client.Core;
using SoftwareHouse.CrossFire.Client.VideoClientComponents;
using System;
using System.Collections.Generic;
using Watchdog.NextGenConnectedProgram.Common.Objects;

namespace SyteRio
{
    [ClientComponentAttribute(typeof(VideoCameraObject), DefaultVerb = "SoftwareHouse.CrossFire.Client.ClientComponentsFramework.EditExecutor")]
    public sealed class VideoCameraClientComponent : VideoCameraClientComponentBase
    {
        public VideoCameraClientComponent() { }

        [ClientComponentEditUI]
        public System.Windows.Forms.Control ClientComponentEditUI
        {
            // Each read builds a new editor instance, so every caller gets its own control.
            get { return new VideoCameraObjectEditor(); }
        }

        [ClientComponentViewUI]
        public System.Windows.Forms.Control ClientComponentViewUI
        {
            get { return new VideoCameraObjectViewer(); }
        }       

        public override void RegisterExecutors()
        {
            base.RegisterExecutors();
            // Removal runs after the base call so that the entries it registered can be taken out
            // of Executors.
            base.Executors.Remove("SoftwareHouse.CrossFire.Client.ClientComponentsFramework.NewExecutor");

            //Remove the New from Template Executors.
            base.Executors.Remove("SoftwareHouse.CrossFire.Client.ClientComponentsFramework.NewFromTemplateExecutor");
        }

        public override Type ServerType
        {
            get
            {
                return typeof (VideoCameraObject);
            }
        }
    }
}
