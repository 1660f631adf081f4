/*
 * Drives the line display form through its own controls and handlers on the display the explorer
 * lists, then checks what reached the device through pd2300.txt using the Line and Setting helpers
 * from LineDisplayTests. The nested App wraps the form. Start opens, claims and enables the
 * selected display and blanks its screen. Choose picks combo box items by their text. Dispose
 * closes the display so the next test can open it again. Every test builds a fresh App in a using
 * block, so Dispose runs even when an assertion fails, and most tests finish by asserting that the
 * form collected no messages.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.PointOfService;
using Xunit;
using static Tests.LineDisplayTests;

namespace Tests
{
    // LineDisplayApp (003) driven through its own buttons and handlers (see FormDriver), on the PD2300 stand-in,
    // whose screen and settings are read back from pd2300.txt (LineDisplayTests' helpers).
    public class LineDisplayAppTests
    {
        /// <summary>
        /// Adds the steps these tests repeat to FormDriver's Click, Call, Get and Type, which reach
        /// the form's controls, handlers and private fields by name.
        /// </summary>
        class App : FormDriver<LineDisplayApp.mainForm>
        {
            // Open, claim and enable the listed display as a user does.
            public LineDisplay Start()
            {
                // Each step uses the button a user would press, so the form's own handlers and
                // status fields run. The order is open, then claim, then enable, because a display
                // must be open to be claimed and claimed to be enabled.
                Click("btnOpen");
                Click("btnClaim");
                // Setting Checked from code raises CheckedChanged but not Click, so the form's
                // Click handler is then called by name to enable the device as a real click would.
                Get<CheckBox>("chkDeviceEnabled").Checked = true;
                Call("chkDeviceEnabled_Click");
                // A message here means opening, claiming or enabling failed, and the rest of the
                // test would then act on a display that is not ready.
                Assert.Empty(Messages);
                LineDisplay display = Get<LineDisplay>("selectedLineDisplay");
                // The screen file keeps whatever the previous test left on it, so it is cleared
                // before any test reads Line.
                display.ClearText();
                return display;
            }

            public void Choose(string list, string item)
            {
                ComboBox combo = Get<ComboBox>(list);
                // IndexOf gives -1 for text that is not in the list, and SelectedIndex -1 clears
                // the selection rather than throwing. A misspelled item therefore shows up as a
                // failed assertion later, not here.
                combo.SelectedIndex = combo.Items.IndexOf(item);
            }

            public override void Dispose()
            {
                LineDisplay display = Get<LineDisplay>("selectedLineDisplay");
                // The field stays null in a test that never opened the display. Closing through
                // the form's button, and only while the display is still open, leaves it free for
                // the next test's Open.
                if (display != null && display.State != ControlState.Closed)
                    Click("btnClose");
                base.Dispose();
            }
        }

        /// <summary>
        /// The text the explorer shows for the display, which is also the node text in the form's
        /// tree.
        /// </summary>
        const string PD2300 = "Posiflex USB Pole Display Series";

        [Fact]
        public void ListsThePD2300()
        {
            using (App app = new App())
            {
                // Exactly one node with this text means exactly one display is attached.
                Assert.Equal(new[] { PD2300 }, app.Get<TreeView>("trvLineDisplay").Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.True(app.Get<Button>("btnOpen").Enabled);
            }
        }

        // With two displays attached Open stays enabled for the one selected; a display pulled out or plugged in
        // while the form runs comes to the list from the explorer's watcher thread, whose calls to the form's
        // controls throw here as they do under a debugger.
        [Fact]
        public void ListFollowsTheDisplaysPluggedInAndOut()
        {
            // A second hardware entry is built from the first by changing part of its first value
            // while keeping the same second value. The explorer therefore sees two entries of the
            // same display.
            string second = Installer.Program.Hardware[1, 0].Replace("2b3c4d5e", "3c4d5e6f"), id = Installer.Program.Hardware[1, 1];
            // This setting is static for the whole process. Any control touched off the UI thread
            // now throws, so it is switched off again in finally to keep later tests unaffected.
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                // Plugged in before the form starts, so the tree is built with two nodes from the
                // start.
                App.Plug(second, id);
                using (App app = new App())
                {
                    TreeView tree = app.Get<TreeView>("trvLineDisplay");
                    Assert.Equal(2, tree.Nodes.Count);
                    Assert.True(app.Get<Button>("btnOpen").Enabled);
                    App.Plug(second, null);
                    // Null unplugs the entry. The change arrives on the watcher thread, so the
                    // test pumps the message loop until the tree shows it rather than reading the
                    // tree at once.
                    app.PumpUntil(() => tree.Nodes.Count == 1);
                    Assert.Equal(1, tree.Nodes.Count);
                    App.Plug(second, id);
                    app.PumpUntil(() => tree.Nodes.Count == 2);
                    Assert.Equal(2, tree.Nodes.Count);
                    // No messages means the watcher's updates reached the tree without a
                    // cross-thread exception surfacing in the form.
                    Assert.Empty(app.Messages);
                }
            }
            finally
            {
                // Unplugged even when the test fails, because ListsThePD2300 expects a single
                // display.
                App.Plug(second, null);
                Control.CheckForIllegalCrossThreadCalls = false;
            }
        }

        // CRLF becomes a line feed, CR a carriage return, ESC the escape byte that starts a device command.
        [Fact]
        public void DisplayTextTurnsTheTokensIntoControlCharacters()
        {
            using (App app = new App())
            {
                app.Start();
                // Traced: AB goes on row 0, and the CRLF token moves on so CD starts row 1 at
                // column 0. CR then brings the cursor back to column 0, and X overwrites C, giving
                // XD.
                app.Type("txtDisplayText", "ABCRLFCDCRX");
                app.Click("btnDisplayText");
                Assert.Equal("AB                  ", Line(0));
                Assert.Equal("XD                  ", Line(1));
                // After X the cursor is at column 1 of row 1, over D, and the form shows D's ASCII
                // code 68.
                app.Click("btnReadCharAtCursor");
                Assert.Equal("68", app.Text("txtOutCharacter"));
                // The ESC token sends the escape byte, so %0 runs as a device command, and the
                // setting shows user-defined characters switched off.
                app.Type("txtDisplayText", "ESC%0");
                app.Click("btnDisplayText");
                Assert.Equal("off", Setting("user-defined characters"));
                Assert.Empty(app.Messages);
            }
        }

        // X Position is the column, Y Position the row.
        [Fact]
        public void DisplayTextAtTakesColumnAndRow()
        {
            using (App app = new App())
            {
                app.Start();
                app.Type("txtDisplayText", "AT");
                // X Position 5 and Y Position 1 put AT on the second line after five spaces.
                app.Type("txtX", "5");
                app.Type("txtY", "1");
                app.Click("btnDisplayTextAt");
                Assert.Equal("     AT             ", Line(1));
            }
        }

        [Fact]
        public void ScrollTakesTheDirectionAndUnits()
        {
            using (App app = new App())
            {
                LineDisplay display = app.Start();
                // The text is written straight through the display object on row 1, column 0, so
                // the scroll has something to move.
                display.DisplayTextAt(1, 0, "ABC", DisplayTextMode.Normal);
                app.Choose("comBoxDirection", "Up");
                // Up moves row 1 to row 0, so ABC now leads the first line.
                app.Click("btnScrollText");
                Assert.Equal("ABC                 ", Line(0));
                app.Choose("comBoxDirection", "Left");
                app.Type("txtUnit", "2");
                // Left by 2 units drops the first two columns of the line, so ABC becomes C.
                app.Click("btnScrollText");
                Assert.Equal("C                   ", Line(0));
            }
        }

        [Fact]
        public void EmptyScrollUnitsShowTheFormatError()
        {
            string expected = null;
            // The runtime's own FormatException text for an empty string is captured here, so the
            // test does not depend on its wording or language.
            try { Convert.ToInt32(""); } catch (FormatException ex) { expected = ex.Message; }
            using (App app = new App())
            {
                app.Start();
                app.Type("txtUnit", "");
                app.Click("btnScrollText");
                // The form converts the empty unit field and shows that exception's message as its
                // only message.
                Assert.Equal(new[] { expected }, app.Messages);
            }
        }

        // The window list follows the windows: created, selected, refreshed and destroyed without a message.
        [Fact]
        public void WindowsAreCreatedSelectedRefreshedAndDestroyed()
        {
            using (App app = new App())
            {
                LineDisplay display = app.Start();
                ComboBox windows = app.Get<ComboBox>("comBoxCreateWindow");
                // Create adds window 1 and makes it current, and the form lists it after window 0.
                app.Click("btnCreateWindow");
                Assert.Equal(new[] { "0", "1" }, windows.Items.Cast<string>());
                Assert.Equal(1, display.CurrentWindow);
                app.Type("txtDisplayText", "ABCDE");
                app.Click("btnDisplayText");
                // Only ABC of ABCDE shows, from column 3: window 1's viewport covers three columns
                // of row 0.
                Assert.Equal("   ABC              ", Line(0));
                // Choosing an item switches the current window on selection, without a button.
                app.Choose("comBoxCreateWindow", "0");
                Assert.Equal(0, display.CurrentWindow);
                app.Type("txtDisplayText", "XY");
                app.Click("btnDisplayText");
                Assert.Equal("XY                  ", Line(0));
                app.Choose("comBoxCreateWindow", "1");
                // Refresh repaints window 1's viewport over window 0's text. XY stays at the start
                // and ABC comes back from column 3.
                app.Click("btnRefreshWindow");
                Assert.Equal("XY ABC              ", Line(0));
                // A second Create gives window 2, which becomes current and shows in the same
                // three columns, so FGH replaces ABC.
                app.Click("btnCreateWindow");
                app.Type("txtDisplayText", "FGH");
                app.Click("btnDisplayText");
                Assert.Equal("XY FGH              ", Line(0));
                // The middle window goes; the last one is refreshed by its number, not its place in the list.
                app.Choose("comBoxCreateWindow", "1");
                app.Click("btnDestroyWindow");
                Assert.Equal(new[] { "0", "2" }, windows.Items.Cast<string>());
                Assert.Equal("0", windows.Text);
                // After window 1 is destroyed, the form falls back to window 0 both in its list
                // text and on the device.
                Assert.Equal(0, display.CurrentWindow);
                app.Type("txtDisplayText", "Z");
                app.Click("btnDisplayText");
                // Z follows XY in window 0. The whole line now shows window 0's text, so FGH stays
                // hidden until window 2 is refreshed.
                Assert.Equal("XYZ                 ", Line(0));
                app.Choose("comBoxCreateWindow", "2");
                app.Click("btnRefreshWindow");
                Assert.Equal("XYZFGH              ", Line(0));
                Assert.Empty(app.Messages);
            }
        }

        // Place starts the marquee from the text (Walk would start from a blank viewport).
        [Fact]
        public void MarqueeRunsWithTheChosenTypeFormatAndWait()
        {
            using (App app = new App())
            {
                app.Start();
                app.Click("btnCreateWindow");
                // A 300 ms unit wait leaves the first frame on screen long enough to be read
                // before the text moves.
                app.Type("txtUWait", "300");
                app.Choose("comBoxMarqueeType", "Init");
                app.Type("txtDisplayText", "HELLO");
                app.Click("btnDisplayText");
                // Init holds HELLO in window 1 but shows nothing, so the line stays blank.
                Assert.Equal("                    ", Line(0));
                app.Choose("comBoxMarqueeFormat", "Place");
                app.Choose("comBoxMarqueeType", "Left");
                // With Place, switching to Left shows the text at once in window 1's three
                // columns, as HEL from column 3.
                Assert.Equal("   HEL              ", Line(0));
                // One unit wait later the text has moved one column left: ELL.
                WaitFor(() => Line(0) == "   ELL              ");
                app.Choose("comBoxMarqueeType", "None");
                // None stops the marquee, and the window shows its text from the start again.
                Assert.Equal("   HEL              ", Line(0));
                Assert.Empty(app.Messages);
            }
        }

        [Fact]
        public void DisplayPropertiesComeFromTheirFields()
        {
            using (App app = new App())
            {
                LineDisplay display = app.Start();
                // Typing into the field sets the property at once, without a button. Brightness 50
                // reaches the device as setting 2.
                app.Type("txtBR", "50");
                Assert.Equal("2", Setting("brightness"));
                app.Type("txtBlinkRate", "370");
                app.Choose("comBoxDisplayText", "Blink");
                app.Click("btnDisplayText");
                // The blink rate reaches the device only once text is displayed in Blink mode,
                // where 370 shows as setting 10.
                Assert.Equal("10", Setting("blink"));
                app.Type("txtICW", "20");
                // The inter-character wait is read back from the control rather than the device
                // file.
                Assert.Equal(20, display.InterCharacterWait);
                Assert.Empty(app.Messages);
            }
        }

        // Enabling shows the display's character set; choosing one in the list sets it.
        [Fact]
        public void CharacterSetListFollowsTheDisplay()
        {
            using (App app = new App())
            {
                LineDisplay display = app.Start();
                ComboBox list = app.Get<ComboBox>("comCharList");
                // Right after enabling, the list selects its first entry for the display's current
                // character set.
                Assert.Equal(0, list.SelectedIndex);
                list.SelectedIndex = 2;
                Assert.Equal(850, display.CharacterSet);
                // Index 2 of the list sets 850 on the control, and the device stores it as code
                // page 2.
                Assert.Equal("2", Setting("code page"));
            }
        }

        // Row by row, the first check box of a row is the glyph's leftmost dot (the SO packs 5 bits a row).
        [Fact]
        public void DefineGlyphSendsTheCheckedDots()
        {
            using (App app = new App())
            {
                app.Start();
                app.Get<CheckBox>("GlyphChkBox1_1").Checked = true;
                app.Get<CheckBox>("GlyphChkBox2_2").Checked = true;
                // Three dots, one in each of the first three rows, each one column further right
                // than the row above.
                app.Get<CheckBox>("GlyphChkBox3_3").Checked = true;
                app.Click("btnDefineGlyph");
                // The glyph is defined under code 41, the value the setting lists.
                Assert.Equal("41", Setting("defined glyphs"));
                // The last line of pd2300.log is read as the bytes just written to the device for
                // the glyph.
                Assert.Equal("out: 1B 26 41 41 10 00 00 00", File.ReadAllLines(Path.Combine(Dir, "pd2300.log")).Last());
            }
        }

        // Parameter 2 is a comma-separated byte list.
        [Fact]
        public void DirectIOCommandsTakeTheirParameters()
        {
            using (App app = new App())
            {
                LineDisplay display = app.Start();
                // Text is written directly, so CLEAR_SCREEN has something to clear.
                display.DisplayText("text", DisplayTextMode.Normal);
                app.Choose("comboDirectIOCommand", "CLEAR_SCREEN");
                app.Click("btnDirectIO");
                Assert.Equal("                    ", Line(0));
                app.Choose("comboDirectIOCommand", "MOVE_CURSER_SPECIFIED");
                app.Type("txtParam2", "6,1");
                app.Click("btnDirectIO");
                // Column 6 and row 1 typed as 6,1 go out as 07 and 02 after the command bytes, as
                // the last logged write shows.
                Assert.Equal("out: 1F 24 07 02", File.ReadAllLines(Path.Combine(Dir, "pd2300.log")).Last());
                app.Choose("comboDirectIOCommand", "BYTE_ARRAY");
                app.Type("txtParam2", "65,66");
                app.Click("btnDirectIO");
                // 65 and 66 are the ASCII codes for A and B. They land at column 6 of row 1, where
                // the cursor command left the cursor.
                Assert.Equal("      AB            ", Line(1));
                Assert.Empty(app.Messages);
            }
        }

        [Fact]
        public void PropertiesWindowShowsEveryProperty()
        {
            using (App app = new App())
            {
                app.Start();
                app.Click("btnProperties");
                // The properties window opens as its own form. Single fails unless exactly one
                // such form is open.
                Form form = Application.OpenForms.Cast<Form>().Single(f => f is LineDisplayApp.PropertiesForm);
                // The device properties text ends with the screen mode list 2x20, two rows of
                // twenty columns, which matches the lines Line reads.
                Assert.EndsWith("ScreenModeList : 2x20", form.Controls["txtDeviceProp"].Text);
                Assert.Empty(app.Messages);
            }
        }

        [Fact]
        public void RefreshTimerShowsTheDisplayState()
        {
            using (App app = new App())
            {
                // The display is only opened here. The claim comes from the test itself, not from
                // a button.
                app.Click("btnOpen");
                // Claimed behind the form's back: only the refresh timer brings it to the status fields.
                app.Get<LineDisplay>("selectedLineDisplay").Claim(1000);
                Assert.Equal("False", app.Text("txtClaim"));
                app.Pump(500);
                // The field still shows False right after the claim. Half a second of pumped
                // messages lets the form's timer run and show True.
                Assert.Equal("True", app.Text("txtClaim"));
            }
        }
    }
}
