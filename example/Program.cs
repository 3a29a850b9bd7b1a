// Example host: does the host framework's part for the plug-in over the stand-in in stubs/Host,
// and no more. Usage: Example.exe <VMS address> <port> <user> <password>
using System;
using System.Linq;
using System.Windows.Forms;
using SoftwareHouse.CrossFire.Client.Core;
using SoftwareHouse.CrossFire.Client.VideoClientComponents;
using SoftwareHouse.CrossFire.Common.ClientInterfaceLayer;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.DataServiceLayer;
using SoftwareHouse.CrossFire.Common.VideoObjects;
using SyteRio;
using Watchdog.NextGenConnectedProgram.Common.Objects;
using Watchdog.NextGenConnectedProgram.VideoClientComponent.Client.Actions;
using Watchdog.NextGenConnectedProgram.VideoClientComponent.ClientNavigation.Client;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// The components' executor names are this prefix plus the executor's name, and ShowVerbs
        /// looks these names up to decide which buttons to show.
        /// </summary>
        private const string Framework = "SoftwareHouse.CrossFire.Client.ClientComponentsFramework.";

        private static readonly WatchdogHardrwareExtender extender = new WatchdogHardrwareExtender();
        private static readonly VideoServerClientComponent serverComponent = new VideoServerClientComponent();
        private static readonly VideoCameraClientComponent cameraComponent = new VideoCameraClientComponent();
        private static readonly TreeView tree = new TreeView { Dock = DockStyle.Fill };
        private static readonly FlowLayoutPanel verbs = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
        /// <summary>
        /// Holds the four command-line values (address, port, user, password), which ShowVerbs uses
        /// to prefill a new server.
        /// </summary>
        private static string[] vms;

        [STAThread]
        public static int Main(string[] args)
        {
            // A wrong argument count prints the usage and exits with 2. A normal run returns 0
            // after the main window closes.
            if (args.Length != 4)
            {
                Console.WriteLine("Usage: Example.exe <VMS address> <port> <user> <password>");
                return 2;
            }
            vms = args;
            ClientServerConnection.Instance.ConnectToServer();
            // ShowVerbs offers New, Edit, View and Delete only for executor names present in each
            // component's Executors, so these registrations must run before any node can be
            // selected.
            serverComponent.RegisterExecutors();
            cameraComponent.RegisterExecutors();
            tree.ImageList = extender.ClassFoldersImageList;
            // A node's Tag is a folder Type, a VideoServerObject or a VideoCameraObject, and
            // ShowVerbs picks its buttons by that kind.
            tree.AfterSelect += (sender, e) => ShowVerbs(e.Node.Tag);
            var main = new Form { Text = "Example host", Width = 640, Height = 500 };
            main.Controls.Add(tree);
            // WinForms lays out docked controls starting from the last one added. So the verbs
            // strip takes the bottom first and the tree fills what is left; in the other order the
            // tree would cover the buttons.
            main.Controls.Add(verbs);
            FillTree();
            Application.Run(main);
            return 0;
        }

        private static void FillTree()
        {
            // The whole tree is rebuilt from the store each time, which is why every save and
            // delete calls this. The previous selection is lost and everything is expanded again.
            tree.Nodes.Clear();
            AddFolders(tree.Nodes, null);
            tree.ExpandAll();
        }

        /// <summary>
        /// Class folders as the extender names them, with the stored servers and their cameras.
        /// </summary>
        private static void AddFolders(TreeNodeCollection nodes, Type node)
        {
            // A null node asks for the top-level folders. A null answer from the extender is
            // treated as no folders.
            foreach (Type type in extender.SupportedTypesForNode(node) ?? new Type[0])
            {
                TreeNode folder = nodes.Add(extender.DisplayTextForClassFolder(type));
                folder.Tag = type;
                // VideoFolder folders recurse with their own type as the node. Only the
                // VideoServerObject folder is filled with stored objects; any other type stays an
                // empty folder.
                if (type == typeof(VideoFolder))
                {
                    AddFolders(folder.Nodes, type);
                }
                else if (type == typeof(VideoServerObject))
                {
                    foreach (VideoServerObject server in Find(typeof(VideoServerObject), null))
                    {
                        TreeNode serverNode = folder.Nodes.Add(server.Name);
                        serverNode.Tag = server;
                        // Cameras are placed under the server whose ObjectID equals their
                        // ServerID.
                        foreach (VideoCameraObject camera in Find(typeof(VideoCameraObject), "ServerID = ?", server.ObjectID))
                        {
                            serverNode.Nodes.Add(camera.Name).Tag = camera;
                        }
                    }
                }
            }
        }

        private static DataServiceCollection Find(Type type, string where, params object[] args)
        {
            return (DataServiceCollection)ClientServerConnection.Instance.FindCollection(type, where, args);
        }

        private static void ShowVerbs(object selected)
        {
            verbs.Controls.Clear();
            // Only folder nodes, whose Tag is a Type, can offer New, and the extender decides
            // which types can be created under them.
            Type[] creatable = selected is Type ? extender.SupportedTypesForCreation((Type)selected) : null;
            if (creatable != null && creatable.Contains(typeof(VideoServerObject)) && serverComponent.Executors.ContainsKey(Framework + "NewExecutor"))
            {
                // With the arguments host1 8080 u p, the new server is named "VMS host1" and gets
                // remote and live port 8080. int.Parse throws at click time if the port is not a
                // number.
                Verb("New server", () => EditServer(new VideoServerObject { Name = "VMS " + vms[0], IPAddress = vms[0], RemotePort = int.Parse(vms[1]), LivePort = int.Parse(vms[1]), UserID = vms[2], DecodedPassword = vms[3], IsSecureConnection = false }));
            }
            if (selected is VideoServerObject && serverComponent.Executors.ContainsKey(Framework + "EditExecutor"))
            {
                Verb("Edit", () => EditServer((VideoServerObject)selected));
            }
            if (selected is VideoCameraObject)
            {
                // The camera is copied into a local so the button lambdas keep this node's object.
                var camera = (VideoCameraObject)selected;
                if (cameraComponent.Executors.ContainsKey(Framework + "EditExecutor"))
                {
                    Verb("Edit", () => EditCamera(camera));
                }
                if (cameraComponent.Executors.ContainsKey(Framework + "ViewExecutor"))
                {
                    Verb("View", () => ViewCamera(camera));
                }
                if (cameraComponent.Executors.ContainsKey(Framework + "DeleteExecutor"))
                {
                    Verb("Delete", () =>
                    {
                        // The tree is refilled after the delete so the deleted camera's node goes
                        // away.
                        ClientServerConnection.Instance.DeleteObject(camera.ObjectKey);
                        FillTree();
                    });
                }
            }
            // These two action buttons appear for every selection, including none.
            Verb("Bookmark action", () => EditAction(true));
            Verb("Generic event action", () => EditAction(false));
        }

        private static void Verb(string text, Action action)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (sender, e) => action();
            verbs.Controls.Add(button);
        }

        private static void EditServer(VideoServerObject server)
        {
            // The edit control comes from the component and is cast to the server editor.
            // DataObject is set before the window is shown.
            var editor = (VideoServerEditControl)serverComponent.ClientComponentEditUI;
            editor.DataObject = server;
            Show(editor, "Save", () => SaveServer(editor));
        }

        /// <summary>
        /// The host's save: Saving, persist the server and the imported cameras, then Saved.
        /// </summary>
        private static void SaveServer(VideoServerEditControl editor)
        {
            // Saving is raised before the persist, and Saved only after it succeeds. On a fault,
            // no camera is stored and Saved is not raised.
            editor.Saving(editor, new SaveObjectEventArgs());
            ServerResult result = ClientServerConnection.Instance.PersistObject(editor.DataObject, null);
            if (result.Fault != null)
            {
                MessageBox.Show(result.Fault.Message, "Save");
                return;
            }
            // Imported cameras are stored only after the server, because each one needs the
            // server's ObjectID, which a new server gets from PersistObject. The results of the
            // camera saves are not checked.
            foreach (SharedVideoCamera shared in editor.ImportedCameras)
            {
                // Each camera is a new instance of the component's CameraType, filled with the
                // shared camera's name, number and type.
                var camera = (VideoCamera)Activator.CreateInstance(serverComponent.CameraType);
                camera.Name = shared.Name;
                camera.Number = shared.Number;
                camera.VideoCameraType = shared.VideoCameraType;
                camera.ServerID = camera.ParentObjectID = editor.DataObject.ObjectID;
                ClientServerConnection.Instance.PersistObject(camera, null);
            }
            // The list is cleared so that pressing Save a second time does not store the same
            // cameras again.
            editor.ImportedCameras.Clear();
            // PersistObject's OperationResult is cast to the server's ObjectKey for the Saved
            // event.
            editor.Saved(editor, new SavedObjectEventArgs((ObjectKey)result.OperationResult));
            FillTree();
        }

        private static void EditCamera(VideoCameraObject camera)
        {
            var editor = (VideoCameraEditControl)cameraComponent.ClientComponentEditUI;
            editor.DataObject = camera;
            Show(editor, "Save", () =>
            {
                // The object saved is the one taken from the tree node, which the editor was bound
                // to.
                ClientServerConnection.Instance.PersistObject(camera, null);
                FillTree();
            });
        }

        private static void ViewCamera(VideoCameraObject camera)
        {
            var viewer = (VideoCameraViewControl)cameraComponent.ClientComponentViewUI;
            viewer.DataObject = camera;
            // A viewer gets no action button, only Close.
            Show(viewer, null, null);
        }

        private static void EditAction(bool bookmark)
        {
            // The editor is built with all four arguments null.
            var editor = new BookmarkObjectEditor(null, null, null, null);
            Show(editor, "Execute", () =>
            {
                // Both action kinds copy the server and camera keys and names chosen in the
                // editor, and they differ only in the action type that is executed.
                if (bookmark)
                {
                    new BookmarkAction { ServerObjectKey = editor.VideoServerObjectKey, ServerObjectName = editor.VideoServerName, CameraObjectKey = editor.VideoCameraObjectKey, CameraObjectName = editor.VideoCameraName }.Execute();
                }
                else
                {
                    new GenericEventAction { ServerObjectKey = editor.VideoServerObjectKey, ServerObjectName = editor.VideoServerName, CameraObjectKey = editor.VideoCameraObjectKey, CameraObjectName = editor.VideoCameraName }.Execute();
                }
            });
        }

        /// <summary>
        /// A window holding a component's control, with an optional action button and Close.
        /// </summary>
        private static void Show(Control control, string action, Action run)
        {
            // The window adds room around the control for the frame and the button strip. For
            // example, a 300x200 control gives a 330x290 window.
            var window = new Form { Text = control.GetType().Name, Width = control.Width + 30, Height = control.Height + 90 };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
            if (action != null)
            {
                var actionButton = new Button { Text = action };
                actionButton.Click += (sender, e) => run();
                buttons.Controls.Add(actionButton);
            }
            var closeButton = new Button { Text = "Close" };
            // Close shuts only this window; the main window and its message loop keep running.
            closeButton.Click += (sender, e) => window.Close();
            buttons.Controls.Add(closeButton);
            control.Dock = DockStyle.Fill;
            window.Controls.Add(control);
            window.Controls.Add(buttons);
            // The window is modeless, so several editors can be open at once next to the tree.
            window.Show();
        }
    }
}
