/*
 * Drives the device manager's MainForm the way a user would: it sets its private combo boxes,
 * grids and buttons through reflection and clicks them. The results are checked where applications
 * see them, in PosExplorer and PosConfiguration. The form does its work on worker threads and
 * reports progress in the first panel of its status bar. WaitFor therefore pumps the form's
 * messages until that panel starts with an expected text, answering message boxes on the way.
 * Handlers that show boxes on the form's own thread are clicked through ClickAnswering instead.
 * Start deletes the configuration file before each test, so devices added by earlier tests are
 * gone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using Microsoft.PointOfService;
using WeposCtrlMgr;
using Xunit;

namespace Tests
{
    // The Caldanex Device Manager (009) driven through its own handlers, as a user clicks it; what it
    // writes through WMI is checked where the applications find it: PosExplorer.
    public class WeposCtrlMgrTests
    {
        /// <summary>
        /// The two drawer service object names differ only by a hyphen. Listed looks only for this
        /// one.
        /// </summary>
        const string Drawer = "Posiflex Printer Driven Cash Drawer Series";
        const string PP5200Drawer = "Posiflex Printer-Driven Cash Drawer Series";
        /// <summary>
        /// A device path as the port list shows it. The removal test sorts it ordinally among the
        /// ports that remain.
        /// </summary>
        const string CR4200 = @"\\?\hid#vid_0d3a&pid_0201#6&1a2b3c4d&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}";
        /// <summary>
        /// Includes non-public members so that the form's and the message boxes' private fields can
        /// be read.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// A misspelled field name makes GetField return null, and GetValue then throws.
        /// </summary>
        static T Get<T>(MainForm form, string field) { return (T)typeof(MainForm).GetField(field, Any).GetValue(form); }
        /// <summary>
        /// The grids are bound to the tables of the form's "deviceParaDataSet", such as "Logical
        /// Names" and "Properties".
        /// </summary>
        static DataTable Table(MainForm form, string name) { return Get<DataSet>(form, "deviceParaDataSet").Tables[name]; }

        // Lets the form's worker threads reach the window until the status bar says the work is done; the message
        // boxes they show meanwhile are answered, their texts kept in messages.
        static void WaitFor(MainForm form, string status, List<string> messages = null)
        {
            // Waits 20 s at most, then reports the status it got stuck on.
            DateTime end = DateTime.Now.AddSeconds(20);
            // Matched by prefix, so a status with more text after it still counts.
            while (!Get<StatusBar>(form, "statusBar").Panels[0].Text.StartsWith(status, StringComparison.Ordinal))
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Waiting for '" + status + "', status is '" + Get<StatusBar>(form, "statusBar").Panels[0].Text + "'");
                // Message boxes are recognised by type name, and they are closed only when a list
                // is passed to keep their texts.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => messages != null && f.GetType().Name == "MessageBoxForm").ToList())
                {
                    messages.Add((string)box.GetType().GetField("msgbox_text", Any).GetValue(box));
                    // The box may belong to a worker thread, so Close runs on that box's own
                    // thread.
                    box.Invoke((MethodInvoker)box.Close);
                }
                // This test thread is the form's thread. Without DoEvents the workers' calls back
                // into the form never run and the status never changes.
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        // Clicks a button whose handler shows message boxes on the form's thread; they are answered, their texts returned.
        static List<string> ClickAnswering(MainForm form, string button)
        {
            var messages = new List<string>();
            // A Windows Forms timer ticks on this thread even while a box runs its modal loop
            // inside PerformClick, so it can answer boxes that block the click.
            var closer = new System.Windows.Forms.Timer { Interval = 100 };
            closer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    messages.Add((string)box.GetType().GetField("msgbox_text", Any).GetValue(box));
                    // The box is on this thread, so it is closed directly.
                    box.Close();
                }
            };
            closer.Start();
            Get<Button>(form, button).PerformClick();
            // PerformClick has returned, so no further box from this click can appear.
            closer.Stop();
            return messages;
        }

        static DeviceInfo Listed(string path)
        {
            // Uses a new PosExplorer each call, so it sees the configuration as it is now. Returns
            // null when no such drawer is listed.
            return new PosExplorer().GetDevices(DeviceType.CashDrawer).Cast<DeviceInfo>().FirstOrDefault(d => d.ServiceObjectName == Drawer && d.HardwarePath == path);
        }

        // Starts the manager on a fresh configuration file and shows the cash drawers.
        static MainForm Start()
        {
            // Installs first so the service objects are registered, then removes the configuration
            // left by earlier tests.
            Setup.Install();
            File.Delete(PosConfiguration.File);
            var form = new MainForm();
            form.Show();
            WaitFor(form, "Please select a device type");
            // Choosing a class starts the device listing on a worker thread.
            Get<ComboBox>(form, "DeviceClassCmb").SelectedItem = "CashDrawer";
            WaitFor(form, "Found all CashDrawers");
            return form;
        }

        // Adds the drawer on COM1 as a user does: service object, port, baud, parity, name, a logical
        // name and a property typed in the grids.
        static MainForm StartWithDrawerOnCom1()
        {
            MainForm form = Start();
            Get<ComboBox>(form, "SoNameCmb").SelectedItem = Drawer;
            Get<ComboBox>(form, "PortCmb").SelectedItem = "COM1";
            Get<ComboBox>(form, "BaudCmb").SelectedItem = "9600";
            Get<ComboBox>(form, "ParityCmb").SelectedItem = "Even";
            Get<TextBox>(form, "NameTxtb").Text = "Back till";
            // The logical-names table takes one value per row and the properties table a name and
            // a value.
            Table(form, "Logical Names").Rows.Add("BackDrawer");
            Table(form, "Properties").Rows.Add("BeepTimeout", "500");
            // The same button adds a new device and updates the selected one.
            Get<Button>(form, "AddDeviceButton").PerformClick();
            WaitFor(form, "Device added");
            return form;
        }

        static void Select(MainForm form, string path)
        {
            // The class and port lists run in parallel, one row per device. The first row holding
            // the path selects the matching row in the class list.
            Get<ListBox>(form, "DeviceClassListBox").SelectedIndex = Get<ListBox>(form, "PortListBox").Items.IndexOf(path);
            WaitFor(form, "Info retrieved");
        }

        [Fact]
        public void AddedDeviceIsOnePosExplorerCreatesWithItsPropertiesAndName()
        {
            using (MainForm form = StartWithDrawerOnCom1())
            {
                // The new device is appended at the end of the port list.
                Assert.Equal("COM1", Get<ListBox>(form, "PortListBox").Items.Cast<string>().Last());
                DeviceInfo device = Listed("COM1");
                Assert.NotNull(device);
                var expected = new[] { "BaudRate=9600", "BeepTimeout=500", "Name=Back till", "Parity=Even", "Port=COM1" };
                // Sorted so that storage order does not matter. The grid's BeepTimeout is stored
                // next to the settings taken from the boxes.
                Assert.Equal(expected, PosConfiguration.Properties(PosConfiguration.Find(Drawer), "COM1").Select(p => p.Key + "=" + p.Value).OrderBy(p => p));
                // The logical name typed in the grid becomes the created device's DeviceName.
                Assert.Equal("BackDrawer", new PosExplorer().CreateInstance(device).DeviceName);
                Assert.Equal("Logical Names (1)", Get<Label>(form, "logicalNamesLabel").Text);
                Assert.Equal("Properties (1)", Get<Label>(form, "propertiesLabel").Text);
            }
        }

        [Fact]
        public void ShownDeviceIsUpdatedWithItsChangesAndDeletedRows()
        {
            using (MainForm form = StartWithDrawerOnCom1())
            {
                Select(form, "COM1");
                Assert.Equal("9600", Get<ComboBox>(form, "BaudCmb").SelectedItem);
                Assert.Equal(new[] { "BackDrawer" }, Table(form, "Logical Names").Rows.Cast<DataRow>().Select(r => r[0]));
                // Five rows: the four settings from the boxes plus BeepTimeout.
                Assert.Equal(5, Table(form, "Properties").Rows.Count);
                Assert.Equal("Logical Names (1)", Get<Label>(form, "logicalNamesLabel").Text);
                // What the form does once the update is written runs on the form's thread.
                var threads = new List<Thread>();
                // Each change to the edit group's Enabled state records the thread it happened on.
                Get<GroupBox>(form, "edit").EnabledChanged += delegate { threads.Add(Thread.CurrentThread); };

                Get<ComboBox>(form, "BaudCmb").SelectedItem = "19200";
                var menu = Get<ContextMenu>(form, "RowDeleteContextMenu");
                // Points the properties grid at the BeepTimeout row, which Find locates through
                // the table's primary key.
                Get<DataGrid>(form, "dataGrid1").CurrentRowIndex = Table(form, "Properties").Rows.IndexOf(Table(form, "Properties").Rows.Find("BeepTimeout"));
                // One menu item is clicked twice, and its text is set before each click to name
                // the deletion wanted.
                menu.MenuItems[0].Text = "Delete property";
                menu.MenuItems[0].PerformClick();
                Get<DataGrid>(form, "dataGrid2").CurrentRowIndex = 0;
                menu.MenuItems[0].Text = "Delete logical name";
                menu.MenuItems[0].PerformClick();
                Table(form, "Logical Names").Rows.Add("Till2");
                Get<Button>(form, "AddDeviceButton").PerformClick();
                // After an update the form reselects the device, so the wait is for the info to be
                // retrieved again.
                WaitFor(form, "Info retrieved");

                var props = PosConfiguration.Properties(PosConfiguration.Find(Drawer), "COM1");
                Assert.Equal("19200", props["BaudRate"]);
                Assert.False(props.ContainsKey("BeepTimeout"));
                Assert.Equal("Till2", new PosExplorer().CreateInstance(Listed("COM1")).DeviceName);
                Assert.NotEmpty(threads);
                // Every recorded change ran on this thread, which is the form's thread.
                Assert.All(threads, t => Assert.Same(Thread.CurrentThread, t));

                // An update the form cannot prepare (the baud rate changed in its box and in the grid) is refused
                // once, and the configuration file is left as it was.
                Get<ComboBox>(form, "BaudCmb").SelectedItem = "38400";
                // The baud rate is now set both in its box and in the grid.
                Table(form, "Properties").Rows.Find("BaudRate")["Property Value"] = "38400";
                List<string> messages = ClickAnswering(form, "AddDeviceButton");
                // Refused with exactly one message.
                Assert.Single(messages);
                Assert.Equal("Device not updated", Get<StatusBar>(form, "statusBar").Panels[0].Text);
                Assert.Equal("19200", PosConfiguration.Properties(PosConfiguration.Find(Drawer), "COM1")["BaudRate"]);
            }
        }

        // A printer added with name, baud rate, parity and character set; first with the baud rate typed in the grid
        // too, which the form refuses and stays usable.
        [Fact]
        public void PrinterIsAddedWithAllItsSettings()
        {
            using (MainForm form = Start())
            {
                Get<ComboBox>(form, "DeviceClassCmb").SelectedItem = "PosPrinter";
                WaitFor(form, "Found all PosPrinters");
                Get<ComboBox>(form, "SoNameCmb").SelectedItem = "Posiflex PP7000 USB POS Printer";
                Get<ComboBox>(form, "PortCmb").SelectedItem = "COM1";
                Get<ComboBox>(form, "BaudCmb").SelectedItem = "9600";
                Get<ComboBox>(form, "ParityCmb").SelectedItem = "None";
                // Index 2 is stored as DefaultCodePage=850.
                Get<ComboBox>(form, "CharacterSetCmb").SelectedIndex = 2;	// CP850
                Get<TextBox>(form, "NameTxtb").Text = "Kitchen";
                // This grid row clashes with the baud rate box, so the first add is refused.
                Table(form, "Properties").Rows.Add("BaudRate", "9600");
                Assert.Single(ClickAnswering(form, "AddDeviceButton"));
                Assert.Equal("Device not added", Get<StatusBar>(form, "statusBar").Panels[0].Text);
                // Both groups are enabled again after the refusal.
                Assert.True(Get<GroupBox>(form, "edit").Enabled && Get<GroupBox>(form, "info").Enabled);

                // The clashing row is cleared before the add is retried.
                Table(form, "Properties").Clear();
                Table(form, "Logical Names").Rows.Add("Kitchen");
                Get<Button>(form, "AddDeviceButton").PerformClick();
                WaitFor(form, "Device added");
                var expected = new[] { "BaudRate=9600", "DefaultCodePage=850", "Name=Kitchen", "Parity=None", "Port=COM1" };
                Assert.Equal(expected, PosConfiguration.Properties(PosConfiguration.Find("Posiflex PP7000 USB POS Printer"), "COM1").Select(p => p.Key + "=" + p.Value).OrderBy(p => p));
            }
        }

        // A configuration file the WMI provider cannot read: listing the devices of a class shows the error and
        // gives the form back.
        [Fact]
        public void DevicesThatCannotBeListedAreReported()
        {
            using (MainForm form = Start())
            {
                try
                {
                    // The root element is never closed, so the file cannot be parsed. It is
                    // written inside try so that finally removes it.
                    File.WriteAllText(PosConfiguration.File, "<PointOfServiceConfig>");
                    var messages = new List<string>();
                    Get<ComboBox>(form, "DeviceClassCmb").SelectedItem = "PosPrinter";
                    WaitFor(form, "Device list not refreshed", messages);
                    Assert.Single(messages);
                    Assert.True(Get<GroupBox>(form, "edit").Enabled);
                }
                finally
                {
                    File.Delete(PosConfiguration.File);
                }
            }
        }

        [Fact]
        public void RemovedDeviceLeavesPosExplorerAndTheOtherDeviceOfItsServiceObjectStays()
        {
            using (MainForm form = StartWithDrawerOnCom1())
            {
                Select(form, "COM1");
                Get<Button>(form, "RemoveButton").PerformClick();
                WaitFor(form, "Device successfully removed");
                Assert.Null(Listed("COM1"));
                // The added device is gone. The three devices that remain are listed in ordinal
                // order.
                Assert.Equal(new[] { "COM3", "LPT1", CR4200 }, Get<ListBox>(form, "PortListBox").Items.Cast<string>().OrderBy(p => p, StringComparer.Ordinal));
                Assert.Equal(3, Get<ListBox>(form, "DeviceClassListBox").Items.Count);
            }
        }

        // LPT1, named as the service objects take it, holds the PP5200 with its plug-and-play drawer: adding that
        // drawer is refused, the PP7000's drawer service object is added beside it, checked and removed.
        [Fact]
        public void HealthCheckOfTheAddedDeviceRunsItsServiceObject()
        {
            using (MainForm form = Start())
            {
                // LPT1 is offered as a port.
                Assert.Contains("LPT1", Get<ComboBox>(form, "PortCmb").Items.Cast<string>());
                var messages = new List<string>();
                // The drawer service object with the hyphen is tried first and must be refused.
                // The other one must then be added.
                foreach (string so in new[] { PP5200Drawer, Drawer })
                {
                    Get<ComboBox>(form, "SoNameCmb").SelectedItem = so;
                    Get<ComboBox>(form, "PortCmb").SelectedItem = "LPT1";
                    Get<Button>(form, "AddDeviceButton").PerformClick();
                    // Both attempts share one message list, so only the refusal adds a message.
                    WaitFor(form, so == Drawer ? "Device added" : "Device not added", messages);
                }
                Assert.Equal(new[] { "The device already exists: LPT1" }, messages);
                Assert.NotNull(Listed("LPT1"));
                ListBox classes = Get<ListBox>(form, "DeviceClassListBox"), ports = Get<ListBox>(form, "PortListBox");
                // Single throws unless exactly one row pairs LPT1 with the drawer service object
                // just added.
                classes.SelectedIndex = Enumerable.Range(0, ports.Items.Count).Single(i => (string)ports.Items[i] == "LPT1" && (string)classes.Items[i] == Drawer);
                WaitFor(form, "Info retrieved");

                // The check on LPT1 reaches the PP5200 port server, so its record in the base
                // directory should show the kick.
                string record = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pp5200.txt");
                long length = File.Exists(record) ? new FileInfo(record).Length : 0;
                string shown = null;
                var closer = new System.Windows.Forms.Timer { Interval = 100 };
                closer.Tick += delegate
                {
                    // Every form other than the main one is the result box; its title and text are
                    // kept together.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                    {
                        shown = box.Text + ": " + box.GetType().GetField("msgbox_text", Any).GetValue(box);
                        box.Close();
                    }
                };
                closer.Start();
                Get<Button>(form, "HealthCheckButton").PerformClick();
                closer.Stop();
                Assert.Equal("Health Check Result: Success", shown);
                Assert.Equal("Done", Get<StatusBar>(form, "statusBar").Panels[0].Text);
                // Reads only what was written after the earlier length.
                Assert.Contains("[drawer kick", File.ReadAllText(record).Substring((int)length));

                Get<Button>(form, "RemoveButton").PerformClick();
                WaitFor(form, "Device successfully removed");
                Assert.Null(Listed("LPT1"));
                // Both LPT1 rows read the same: the port list takes off the first, its selection moves up a row and
                // the form shows that device.
                WaitFor(form, "Info retrieved");
            }
        }

        // A health check that fails (another application holds the printer) gives the button back: once the printer
        // is free, the check is made again.
        [Fact]
        public void HealthCheckIsMadeAgainAfterItFails()
        {
            using (MainForm form = Start())
            {
                Get<ComboBox>(form, "DeviceClassCmb").SelectedItem = "PosPrinter";
                WaitFor(form, "Found all PosPrinters");
                Select(form, "COM3");
                // A separate instance opens and claims the COM3 printer without waiting, so the
                // form's health check cannot claim it.
                PosCommon printer = Setup.Create(DeviceType.PosPrinter, d => d.HardwarePath == "COM3");
                printer.Open();
                printer.Claim(0);
                // The failed check shows two message boxes.
                Assert.Equal(2, ClickAnswering(form, "HealthCheckButton").Count);
                Assert.Equal("Check health failed!!", Get<StatusBar>(form, "statusBar").Panels[0].Text);
                // Closing releases the claim, so the second check succeeds with a single message.
                printer.Close();
                Assert.Equal(new[] { "External HCheck: Successful" }, ClickAnswering(form, "HealthCheckButton"));
            }
        }

        [Fact]
        public void SelectedServiceObjectShowsItsProductPicture()
        {
            using (MainForm form = Start())
            {
                // Reads the picture the form shows before any service object is chosen.
                var picture = Get<PictureBox>(form, "pictureBox");
                System.Drawing.Image before = picture.Image;
                Get<ComboBox>(form, "SoNameCmb").SelectedItem = Drawer;
                Assert.NotNull(picture.Image);
                Assert.NotSame(before, picture.Image);
                // The printers' pictures, chosen by the names their service objects carry.
                Get<ComboBox>(form, "DeviceClassCmb").SelectedItem = "PosPrinter";
                WaitFor(form, "Found all PosPrinters");
                var shown = new List<System.Drawing.Image>();
                foreach (string printer in new[] { "Posiflex PP7000 USB POS Printer", "Posiflex PP5200 Parallel POS Printer", "Posiflex PP7000 USB POS Printer" })
                {
                    before = picture.Image;
                    Get<ComboBox>(form, "SoNameCmb").SelectedItem = printer;
                    // Each selection must replace the picture shown.
                    Assert.NotSame(before, picture.Image);
                    shown.Add(picture.Image);
                }
                // Chosen again, a printer shows the picture the form already holds.
                Assert.Same(shown[0], shown[2]);
            }
        }

        [Fact]
        public void BackupWritesThePropertiesAndLogicalNamesIntoTheFolder()
        {
            // The temporary folder is created if it does not exist and is reused by later runs.
            string folder = Path.Combine(Path.GetTempPath(), "wepos-backup");
            Directory.CreateDirectory(folder);
            // One property and one logical name are written to backup.dat in the folder.
            new BackupOp(new Hashtable { { "BaudRate", "9600" } }, new ArrayList { "Till1" }).Backup(folder);
            using (FileStream file = File.OpenRead(Path.Combine(folder, "backup.dat")))
            {
                // The file is read back with BinaryFormatter into a BackupOp, and its non-public
                // fields are read through reflection.
                var backup = (BackupOp)new BinaryFormatter().Deserialize(file);
                Assert.Equal("9600", ((Hashtable)typeof(BackupOp).GetField("BackupProperties", Any).GetValue(backup))["BaudRate"]);
                Assert.Equal("Till1", ((ArrayList)typeof(BackupOp).GetField("BackupLogicalNames", Any).GetValue(backup))[0]);
            }
        }
    }
}
