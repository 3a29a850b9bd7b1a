/*
 * Plugs a fixed three-level video hierarchy into the CrossFire hardware tree: folders at the top
 * level, video servers inside folders, and cameras inside servers. The tree asks
 * SupportedTypesForNode which child types a node type may hold, and the creation choices reuse
 * that same answer. Servers and cameras get resource labels, with the type name as the fallback,
 * and the folder image list is returned empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Client.NavigationFramework;
using System.Windows.Forms;
using Watchdog.NextGenConnectedProgram.Common.Objects;
using SoftwareHouse.CrossFire.Common.VideoObjects;
using SoftwareHouse.CrossFire.Client.Core;

namespace Watchdog.NextGenConnectedProgram.VideoClientComponent.ClientNavigation.Client
{
    public class WatchdogHardrwareExtender : CrossFireTreeExtender
    {
        public WatchdogHardrwareExtender() : base()
        { 
        }

        /// <summary>
        /// Limits this extender to the video hardware tree.
        /// </summary>
        public override HardwareTreeType SupportedTreeType
        {
            get { return HardwareTreeType.Video; }
        }

        public override Type[] SupportedTypesForNode(Type node)
        {
            // A null node is treated as the top level, where only video folders may appear.
            if (node == null)
            {
                return new Type[] { typeof(VideoFolder) };
            }
            if (node == typeof(VideoFolder))
            {
                return new Type[] { typeof(VideoServerObject)};
            }
            // A video server node offers cameras as children; camera nodes and any other node get
            // null.
            if (node == typeof(VideoServerObject))
            {
                var result = new List<Type>();
                result.Add(typeof(VideoCameraObject));
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// This overload ignores the key and answers exactly as the type-only overload does, so
        /// both must be changed together when the hierarchy changes.
        /// </summary>
        public override Type[] SupportedTypesForNode(Type node, ObjectKey key)
        {
            if (node == null)
            {
                return new Type[] { typeof(VideoFolder) };
            }
            if (node == typeof(VideoFolder))
            {
                return new Type[] { typeof(VideoServerObject)};
            }
            if (node == typeof(VideoServerObject))
            {
                var result = new List<Type>();
                result.Add(typeof(VideoCameraObject));
                return result.ToArray();
            }            
            return null;
        }

        /// <summary>
        /// Creation is offered for exactly the types that may appear under the node, so a video
        /// server node allows cameras to be created and a camera node nothing.
        /// </summary>
        public override Type[] SupportedTypesForCreation(Type node)
        {
            return SupportedTypesForNode(node);
        }

        public override ImageList ClassFoldersImageList
        {
            get 
            {
                // Each get builds a new 32-bit image list and adds no images to it, so callers
                // always receive an empty list.
                ImageList Images = new ImageList();
                Images.ColorDepth = ColorDepth.Depth32Bit;
                var licence = ClientComponentsManager.TheCurrentLicense;

                return Images;
            }
        }

        public override string DisplayTextForClassFolder(Type node)
        {
            // Servers and cameras get localized labels from the project resources.
            if (node == typeof(VideoServerObject))
            {
                return Watchdog.NextGenConnectedProgram.VideoClientComponent.ClientNavigation.Client.Properties.Resources.VideoServerObjectLabel;
            }
            if (node == typeof(VideoCameraObject))
            {
                return Watchdog.NextGenConnectedProgram.VideoClientComponent.ClientNavigation.Client.Properties.Resources.VideoCameraObjectLabel;
            }
            // Any other type falls back to its simple type name, so VideoFolder is shown as
            // "VideoFolder".
            return node.Name;
        }
    }
}
