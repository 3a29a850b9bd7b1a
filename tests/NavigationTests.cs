/*
 * Checks the video hardware tree extender in two ways. One test walks the tree from its root, a
 * null node type, through folder, server and camera. At each level both display and creation must
 * offer exactly the next type, and the camera level must offer none. The other test checks the
 * folder captions, and that the folder image list is a 32-bit list holding no images.
 */
using System;
using System.Windows.Forms;
using SoftwareHouse.CrossFire.Client.NavigationFramework;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.VideoObjects;
using Watchdog.NextGenConnectedProgram.Common.Objects;
using Watchdog.NextGenConnectedProgram.VideoClientComponent.ClientNavigation.Client;
using Xunit;

namespace Watchdog.Tests
{
    /// <summary>
    /// Job 22: the hardware tree extender's folders.
    /// </summary>
    public class NavigationTests
    {
        private readonly WatchdogHardrwareExtender extender = new WatchdogHardrwareExtender();

        [Fact]
        public void EachTreeLevelOffersTheNextTypeToShowAndCreate()
        {
            Assert.Equal(HardwareTreeType.Video, extender.SupportedTreeType);
            // Each pair is a parent node type and the types expected under it: a null first item
            // is the root, and a null second item is a leaf with no children.
            var levels = new[]
            {
                Tuple.Create((Type)null, new[] { typeof(VideoFolder) }),
                Tuple.Create(typeof(VideoFolder), new[] { typeof(VideoServerObject) }),
                Tuple.Create(typeof(VideoServerObject), new[] { typeof(VideoCameraObject) }),
                Tuple.Create(typeof(VideoCameraObject), (Type[])null),
            };
            foreach (var level in levels)
            {
                Assert.Equal(level.Item2, extender.SupportedTypesForNode(level.Item1));
                // The overload that takes an ObjectKey, here the key of video server 5, must give
                // the same answer as the overload that takes only the type.
                Assert.Equal(level.Item2, extender.SupportedTypesForNode(level.Item1, new ObjectKey(typeof(VideoServerObject), 5)));
                Assert.Equal(level.Item2, extender.SupportedTypesForCreation(level.Item1));
            }
        }

        [Fact]
        public void FoldersAreLabelledFromTheResourcesWithAnEmpty32BitImageList()
        {
            Assert.Equal("Video Servers", extender.DisplayTextForClassFolder(typeof(VideoServerObject)));
            Assert.Equal("Video Camera", extender.DisplayTextForClassFolder(typeof(VideoCameraObject)));
            // For the folder type itself, the caption is expected to be the bare type name.
            Assert.Equal("VideoFolder", extender.DisplayTextForClassFolder(typeof(VideoFolder)));
            using (ImageList images = extender.ClassFoldersImageList)
            {
                Assert.Equal(ColorDepth.Depth32Bit, images.ColorDepth);
                Assert.Empty(images.Images);
            }
        }
    }
}
