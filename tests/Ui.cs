using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace Watchdog.Tests
{
    /// <summary>
    /// Runs test bodies on one STA thread with WinForms, the way the host runs the plug-in's
    /// controls, and reaches the controls the host would use through their fields.
    /// </summary>
    public static class Ui
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private static readonly Thread thread = Start();
        private static Exception unhandled;

        /// <summary>
        /// Runs the body on the UI thread with a Dialogs watcher; closes the forms it left open.
        /// </summary>
        public static void Run(Action<Dialogs> body)
        {
            Exception error = null;
            var done = new ManualResetEventSlim();
            work.Add(() =>
            {
                Form[] before = Application.OpenForms.Cast<Form>().ToArray();
                var dialogs = new Dialogs();
                try
                {
                    body(dialogs);
                    error = unhandled;
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    unhandled = null;
                    foreach (Form form in Application.OpenForms.Cast<Form>().Except(before).ToArray())
                    {
                        form.Close();
                        form.Dispose();
                    }
                    dialogs.Dispose();
                    done.Set();
                }
            });
            if (!done.Wait(TimeSpan.FromSeconds(60)))
            {
                throw new TimeoutException("The UI thread did not finish the test body.");
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>
        /// Shows the control in a form, as the host does after setting its DataObject, so its Load runs.
        /// </summary>
        public static Form Show(Control control)
        {
            var form = new Form { Width = 1000, Height = 750 };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Show();
            return form;
        }

        /// <summary>
        /// Pumps messages until the condition holds or the time is up; gives the condition.
        /// </summary>
        public static bool Until(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition() && DateTime.Now < end)
            {
                Pump(10);
            }
            return condition();
        }

        public static void Pump(int milliseconds)
        {
            Application.DoEvents();
            Thread.Sleep(milliseconds);
            Application.DoEvents();
        }

        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return (T)field.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// Raises an event as user input would, through the control's protected On... method.
        /// </summary>
        public static void Raise(object target, string method, EventArgs args)
        {
            target.GetType().GetMethod(method, Members, null, new[] { args.GetType() }, null).Invoke(target, new object[] { args });
        }

        private static Thread Start()
        {
            var ui = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                Application.ThreadException += (sender, e) => unhandled = unhandled ?? e.Exception;
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            return ui;
        }
    }

    /// <summary>
    /// Closes the message boxes the code shows, keeping their texts, and answers a save dialog
    /// with SaveAs when one is set.
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };

        public Dialogs()
        {
            timer.Tick += (sender, e) => Answer();
            timer.Start();
        }

        public List<string> Texts { get; } = new List<string>();

        public string SaveAs { get; set; }

        public void Dispose()
        {
            timer.Dispose();
        }

        private void Answer()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                string type = form.GetType().Name;
                if (type == "MessageBoxForm")
                {
                    Texts.Add(Ui.Field<string>(form, "msgbox_text"));
                    form.Close();
                }
                else if (type == "DialogForm" && SaveAs != null)
                {
                    object dialog = Ui.Field<object>(form, "owner");
                    Ui.Field<ComboBox>(dialog, "fileNameComboBox").Text = SaveAs;
                    SaveAs = null;
                    Ui.Field<Button>(dialog, "openSaveButton").PerformClick();
                }
            }
        }
    }
}
