using System;
using System.Linq;
using System.Windows.Forms;
using SoftwareHouse.CrossFire.Client.ClientComponentsFramework.ControlLibrary;
using SoftwareHouse.CrossFire.Common.DataServiceLayer;
using Watchdog.NextGenConnectedProgram.Common.Objects;
using Watchdog.NextGenConnectedProgram.VideoClientComponent.Client.Actions;
using Xunit;

namespace Watchdog.Tests
{
    /// <summary>
    /// Job 21: the bookmark action editor's server and camera choice.
    /// </summary>
    public class BookmarkEditorTests
    {
        [Fact]
        public void ChoosingAServerThenACameraFillsTheActionsKeysAndNames()
        {
            Ui.Run(dialogs =>
            {
                VideoServerObject server = Store.Server(1);
                VideoCameraObject camera = Store.Camera(server, 1, "Camera " + Guid.NewGuid().ToString("N"));
                var editor = new BookmarkObjectEditor(null, null, null, null);
                Ui.Show(editor);
                SelectionControl cameras = Ui.Field<SelectionControl>(editor, "WatchdogCameraSelection");
                Assert.False(cameras.Visible);

                Choose(Ui.Field<SelectionControl>(editor, "WatchdogServerSelection"), server);
                Assert.Equal(server.ObjectKey, editor.VideoServerObjectKey);
                Assert.Equal(server.Name, editor.VideoServerName);
                Assert.True(cameras.Visible);

                Choose(cameras, camera);
                Assert.Equal(camera.ObjectKey, editor.VideoCameraObjectKey);
                Assert.Equal(camera.Name, editor.VideoCameraName);
                Assert.Equal(camera.Name, cameras.Text);
            });
        }

        /// <summary>
        /// Picks the object in the selection control's list, as the user would.
        /// </summary>
        private static void Choose(SelectionControl selection, DataServiceObject item)
        {
            ComboBox list = Ui.Field<ComboBox>(selection, "objectsComboBox");
            list.SelectedItem = list.Items.Cast<DataServiceObject>().Single(o => o.Equals(item));
        }
    }
}
