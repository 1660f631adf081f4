/*
 * Drives the CashDrawerApp main form the way a user does. The nested App driver selects a service
 * object in the form's tree, presses the form's buttons and calls its handlers by name. Each test
 * then checks the form's private fields, its text boxes and the message-box texts the driver has
 * collected. Every test builds a fresh App in a using block, so its Dispose always runs. Dispose
 * closes any drawer the test left open, then the base driver unhooks the explorer and closes every
 * open form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.PointOfService;
using Xunit;

namespace Tests
{
    // CashDrawerApp (002) driven through its own buttons and handlers, on the stand-in drawers (see FormDriver).
    public class CashDrawerAppTests
    {
        /// <summary>
        /// The service object names as the tree lists them; this one and the next differ only by a
        /// hyphen, so swapping them selects the other drawer model.
        /// </summary>
        const string PP7000 = "Posiflex Printer Driven Cash Drawer Series";
        const string PP5200 = "Posiflex Printer-Driven Cash Drawer Series";
        const string CR4200 = "Posiflex USB Cash Drawer Series";

        class App : FormDriver<CashDrawerApp.MainForm>
        {
            public IEnumerable<string> Listed
            {
                // Node texts are read each time the property is enumerated, so the condition
                // passed to PumpUntil sees the tree as it is at that moment.
                get { return Get<TreeView>("trvCaDr").Nodes.Cast<TreeNode>().Select(n => n.Text); }
            }

            // Open, claim and enable the drawer as a user does.
            public CashDrawer Start(string serviceObject)
            {
                // Clearing first makes the Assert.Empty at the end blame only a message box raised
                // by this open, claim and enable sequence.
                Messages.Clear();
                TreeView tree = Get<TreeView>("trvCaDr");
                // First throws if the name is not listed, so the test fails before any button is
                // pressed.
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().First(n => n.Text == serviceObject);
                Click("btnOpen");
                Click("btnClaim");
                // Setting Checked raises CheckedChanged, not Click, so the click handler is then
                // invoked by name and sees the box already ticked.
                Get<CheckBox>("chkDeviceEnabled").Checked = true;
                Call("chkDeviceEnabled_Click");
                Assert.Empty(Messages);
                // Hands back the form's own drawer instance, so tests can later check that the
                // form still holds the same one.
                return Get<CashDrawer>("selectedCaDr");
            }

            public override void Dispose()
            {
                // Closes through the form's button only while the drawer is still open, and before
                // base.Dispose closes the form that owns the button.
                CashDrawer drawer = Get<CashDrawer>("selectedCaDr");
                if (drawer != null && drawer.State != ControlState.Closed)
                    Click("btnClose");
                base.Dispose();
            }
        }

        [Fact]
        public void ListsTheCaldanexDrawersOnly()
        {
            using (App app = new App())
            {
                // Every attached cash drawer: the CR4200 and PP7000 ids hold vid_0d3a, the PP5200's
                // (LPTENUM\PosiflexPP5200E106) posiflexpp5200e106.
                var all = new PosExplorer().GetDevices(DeviceType.CashDrawer).Cast<DeviceInfo>().Select(d => d.ServiceObjectName).ToList();
                Assert.Contains(PP5200, app.Listed);
                Assert.Contains(PP7000, app.Listed);
                // Both sides are sorted, so the tree's order does not matter, but a duplicate or
                // missing entry still fails the check.
                Assert.Equal(all.OrderBy(n => n), app.Listed.OrderBy(n => n));
                Assert.True(app.Get<Button>("btnOpen").Enabled);
            }
        }

        // A drawer pulled out or plugged in while the form runs comes to the list from the explorer's watcher
        // thread, whose calls to the form's controls throw here as they do under a debugger.
        [Fact]
        public void ListFollowsTheDrawersPluggedInAndOut()
        {
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                using (App app = new App())
                {
                    // Hardware[0, 0] is the device path and Hardware[0, 1] its id; passing null as
                    // the id pulls the device out.
                    App.Plug(Installer.Program.Hardware[0, 0], null);
                    // PumpUntil pumps messages for up to 5 s, so the watcher's update can reach
                    // the tree; the assertion after it reports a timeout.
                    app.PumpUntil(() => !app.Listed.Contains(CR4200));
                    Assert.DoesNotContain(CR4200, app.Listed);
                    App.Plug(Installer.Program.Hardware[0, 0], Installer.Program.Hardware[0, 1]);
                    app.PumpUntil(() => app.Listed.Contains(CR4200));
                    Assert.Contains(CR4200, app.Listed);
                }
            }
            finally
            {
                // Plugs the device back in even after a failed assertion, so later tests find
                // CR4200 listed; the flag is then set to false, not to its earlier value.
                App.Plug(Installer.Program.Hardware[0, 0], Installer.Program.Hardware[0, 1]);
                Control.CheckForIllegalCrossThreadCalls = false;
            }
        }

        // Released, the drawer stays open: Open waits for Close.
        [Fact]
        public void OpenWaitsForCloseAfterRelease()
        {
            using (App app = new App())
            {
                CashDrawer drawer = app.Start(PP7000);
                app.Click("btnRelease");
                app.Click("btnOpen");
                // Same, not Equal: the second Open press must not replace the form's drawer
                // object.
                Assert.Same(drawer, app.Get<CashDrawer>("selectedCaDr"));
                app.Click("btnClose");
                Assert.True(app.Get<Button>("btnOpen").Enabled);
                Assert.Empty(app.Messages);
            }
        }

        [Fact]
        public void OpenDrawerThenWaitForCloseFollowsTheDrawer()
        {
            using (App app = new App())
            {
                CashDrawer drawer = app.Start(PP7000);
                app.Click("btnOpenDrawer");
                // OpenDrawer reports the drawer open at once through the form's field.
                Assert.Equal("True", app.Text("txtOpen"));
                app.Get<Timer>("tmrDataRefresh").Enabled = false;
                app.Click("btnWait4DrClose");
                // WaitForDrawerClose has returned, so the drawer itself already reads closed while
                // txtOpen still shows the old value.
                Assert.False(drawer.DrawerOpened);
                // Only the drawer's StatusUpdateEvent, brought to the form's thread, sets the field now.
                app.Pump(500);
                Assert.Equal("False", app.Text("txtOpen"));
                Assert.Empty(app.Messages);
            }
        }

        [Fact]
        public void WaitForCloseWithANonNumberShowsTheError()
        {
            string expected = null;
            // The expected text comes from the same Convert call, so the test does not depend on
            // the runtime's wording or culture.
            try { Convert.ToInt32("soon"); } catch (FormatException ex) { expected = ex.Message; }
            using (App app = new App())
            {
                app.Start(PP7000);
                app.Get<TextBox>("txtTimeOut").Text = "soon";
                app.Click("btnWait4DrClose");
                // Exactly one message box, holding that exception's message.
                Assert.Equal(new[] { expected }, app.Messages);
            }
        }

        [Fact]
        public void RefreshTimerShowsTheDrawerState()
        {
            using (App app = new App())
            {
                TreeView tree = app.Get<TreeView>("trvCaDr");
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().First(n => n.Text == PP7000);
                app.Click("btnOpen");
                // Claimed behind the form's back: only the refresh timer brings it to the status fields.
                app.Get<CashDrawer>("selectedCaDr").Claim(1000);
                // Read right after the direct claim, before any tick could run.
                Assert.Equal("False", app.Text("txtClimed"));
                app.Pump(1500);
                Assert.Equal("True", app.Text("txtClimed"));
            }
        }

        [Fact]
        public void StatisticsWindowListsTheDrawerStatistics()
        {
            using (App app = new App())
            {
                CashDrawer drawer = app.Start(PP7000);
                app.Click("btnStatistics");
                // Single fails if no statistics window, or more than one, is open.
                Form form = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "StatisticsForm");
                ListView list = (ListView)form.Controls["lvwStatistics"];
                // Keyed by statistic name; ToDictionary throws if a name appears twice in the
                // list.
                var shown = list.Items.Cast<ListViewItem>().ToDictionary(i => i.Text, i => i.SubItems[1].Text);
                var xml = new System.Xml.XmlDocument();
                xml.LoadXml(drawer.RetrieveStatistics());
                // The window shows one row for each Statistic element in the drawer's own
                // statistics XML.
                Assert.Equal(xml.GetElementsByTagName("Statistic").Count, shown.Count);
                Assert.Equal("PP7000", shown["ModelName"]);
                // Start enables the drawer without opening it, so the good-open counter is still
                // 0.
                Assert.Equal("0", shown["DrawerGoodOpenCount"]);
            }
        }
    }
}
