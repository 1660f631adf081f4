using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.PointOfService;

namespace Tests
{
    // A program's main form driven through its own buttons and handlers, on the stand-in devices. Needs a display
    // (xvfb-run). The message boxes the program shows are answered by a timer of the test's own (it ticks in the
    // box's modal loop), their texts (Mono's MessageBoxForm.msgbox_text) kept.
    class FormDriver<TForm> : IDisposable where TForm : Form, new()
    {
        public readonly TForm Form;
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, so it also runs inside a message box's
        /// modal loop.
        /// </summary>
        readonly Timer answer = new Timer { Interval = 100 };

        // Shown as Application.Run shows it: Load lists the devices.
        public FormDriver()
        {
            // Installed before the form exists, since Load lists the devices when the form is
            // shown.
            Setup.Install();
            answer.Tick += delegate
            {
                // A copy, because closing a box changes OpenForms while it is walked.
                foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
                    if (box.GetType().Name == "MessageBoxForm")
                    {
                        // A private field of Mono's box; on another runtime this reflection fails.
                        Messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        box.Close();
                    }
                    else
                        Answer(box);
            };
            answer.Start();
            Form = new TForm();
            Form.Show();
        }

        // Another dialog the program shows (a file dialog) is answered here.
        protected virtual void Answer(Form dialog)
        {
        }

        public T Get<T>(string field)
        {
            // Private fields are looked up by name: a renamed field gives a NullReferenceException
            // here.
            return (T)typeof(TForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public void Click(string button)
        {
            Get<Button>(button).PerformClick();
        }

        // A handler the form wires to something other than a button click (check box, text box, list).
        public void Call(string handler)
        {
            // Handlers get a null sender, so only handlers that ignore it can be called this way.
            typeof(TForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { null, EventArgs.Empty });
        }

        public void Type(string box, string text)
        {
            Get<TextBox>(box).Text = text;
        }

        public string Text(string box)
        {
            return Get<TextBox>(box).Text;
        }

        public void Pump(int ms)
        {
            // DoEvents every 20 ms runs the form's timers and the calls posted to it, on the test
            // thread.
            for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; System.Threading.Thread.Sleep(20))
                Application.DoEvents();
        }

        // Pumps until done holds, 5 s at most.
        public void PumpUntil(Func<bool> done)
        {
            // 250 rounds of 20 ms; done is checked before each round.
            for (int i = 0; i < 250 && !done(); i++)
                Pump(20);
        }

        // Plugs in (id given) or pulls out (id null) the plug-and-play hardware at a device path, as the installer
        // stand-in lists it; a running PosExplorer reports it within a second, from its watcher thread.
        public static void Plug(string path, string id)
        {
            lock (Microsoft.Win32.Registry.LocalMachine)
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\POSfor.NET\Hardware"))
                    if (id == null)
                        key.DeleteValue(path, false);
                    else
                        key.SetValue(path, id);
        }

        // The closed form's PosExplorer would go on watching the devices, reading the registry and the configuration
        // file every second (beside the later tests that change them) and reporting to the closed form from its timer
        // thread; the program never takes its handlers off, the driver does, and the watch stops.
        public virtual void Dispose()
        {
            PosExplorer explorer = Get<PosExplorer>("posExpl");
            if (explorer != null)
            {
                // A delegate built from the form and the handler's name equals the one the form
                // added, so -= removes it.
                explorer.DeviceAddedEvent -= (DeviceChangedEventHandler)Delegate.CreateDelegate(typeof(DeviceChangedEventHandler), Form, "posExpl_DeviceAddedEvent");
                explorer.DeviceRemovedEvent -= (DeviceChangedEventHandler)Delegate.CreateDelegate(typeof(DeviceChangedEventHandler), Form, "posExpl_DeviceRemovedEvent");
            }
            // A copy again, since closing forms changes OpenForms.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                f.Close();
            answer.Dispose();
        }
    }
}
