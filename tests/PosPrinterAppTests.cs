/*
 * Drives the printer form through its buttons and handlers on the two printers the explorer lists.
 * It reads what each action sent from that printer's record file beside the test assembly. The
 * nested App selects a printer by its list text in Start and marks the record's length at that
 * moment. Printed then waits for the record to stop growing and returns only what came after the
 * mark, and Answer fills the form's file dialog with FileToOpen. Tests that change shared state,
 * such as a plugged port, the default code page or the status file, restore it in finally so later
 * tests start from the same setup.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.PointOfService;
using Xunit;

namespace Tests
{
    // PosPrinterApp (008) driven through its own buttons and handlers (see FormDriver), on the stand-in printers: what
    // it prints is read from the port server's record (out/<printer>.txt); its file dialog is answered with the test's file.
    public class PosPrinterAppTests
    {
        const string PP5200 = "Posiflex PP5200 Parallel POS Printer";
        const string PP7000 = "Posiflex PP7000 USB POS Printer";
        const string Unsupported = "Specified barcode system is not supported";

        class App : FormDriver<PosPrinterApp.MainForm>
        {
            /// <summary>
            /// Set by a test before the click that opens the file dialog, so Answer has a name to
            /// enter.
            /// </summary>
            public string FileToOpen;
            /// <summary>
            /// Path of the chosen printer's record, set by Start.
            /// </summary>
            string record;
            /// <summary>
            /// Length of the record when Start ran. Printed skips everything before it.
            /// </summary>
            long recordStart;

            // Mono's file dialog: the file name box is its editable combo box.
            protected override void Answer(Form dialog)
            {
                // Only the file dialog is answered, recognised by its type name. Other dialogs are
                // left alone here.
                if (dialog.GetType().Name == "DialogForm")
                {
                    // Single requires exactly one editable drop-down combo box and exactly one
                    // Open button, and throws otherwise.
                    dialog.Controls.OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = FileToOpen;
                    dialog.Controls.OfType<Button>().Single(b => b.Text == "Open").PerformClick();
                }
            }

            public PosPrinter Printer
            {
                // The form's private field for the printer it opened. It is null before Open.
                get { return Get<PosPrinter>("selectedPosPrinter"); }
            }

            // Open, claim and enable the printer as a user does.
            public PosPrinter Start(string serviceObject)
            {
                TreeView tree = Get<TreeView>("trvPosPrn");
                // First throws if no node has that text, so a printer missing from the list fails
                // here.
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().First(n => n.Text == serviceObject);
                Click("btnOpen");
                Click("btnClaim");
                Get<CheckBox>("chkDeviceEnabled").Checked = true;
                Call("chkDeviceEnabled_Click");
                // Messages are cleared rather than asserted empty, because with two printers
                // listed the form shows a message when it starts, as the listing test checks.
                Messages.Clear();
                // pp5200.txt for PP5200 and pp7000.txt for the other printer. The record keeps
                // growing from test to test.
                record = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (serviceObject == PP5200 ? "pp5200" : "pp7000") + ".txt");
                recordStart = Length;
                return Printer;
            }

            long Length
            {
                // Returns 0 until the port server creates the file, so a missing record counts as
                // nothing printed.
                get { return File.Exists(record) ? new FileInfo(record).Length : 0; }
            }

            // What the printer printed since Start, once the port server has written it: the record has grown and
            // then stayed the same for 300 ms (or 5 s have passed); nothing if the printer has printed nothing yet.
            public string Printed
            {
                get
                {
                    // Each pass pumps 300 ms, at most 16 times, about 5 s. Traced with recordStart
                    // 100: the first pass reads 100, which equals recordStart, so the loop pumps
                    // again. It then sees 150, so the record is still growing, and pumps again.
                    // The next pass sees 150 again and exits, having read 150 while it was stable
                    // and past the mark.
                    for (long length = -1, i = 0; i < 16 && (length != Length || length == recordStart); i++, Pump(300))
                        length = Length;
                    if (!File.Exists(record))
                        return "";
                    // FileShare.ReadWrite lets the record be read while the port server still
                    // holds it open for writing.
                    using (FileStream file = new FileStream(record, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        file.Seek(recordStart, SeekOrigin.Begin);
                        return new StreamReader(file).ReadToEnd();
                    }
                }
            }

            public override void Dispose()
            {
                PosPrinter printer = Printer;
                // Closing through the form's button, only while the printer is still open, frees
                // it for the next test.
                if (printer != null && printer.State != ControlState.Closed)
                    Click("btnClose");
                base.Dispose();
            }
        }

        [Fact]
        public void ListsBothCaldanexPrinters()
        {
            using (App app = new App())
            {
                // Sorted so the check does not depend on the order in which the explorer found the
                // printers.
                var listed = app.Get<TreeView>("trvPosPrn").Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(n => n);
                Assert.Equal(new[] { PP5200, PP7000 }, listed);
                // Two printers from the same service give a single message when the form starts.
                Assert.Equal(new[] { "There are more than one Caldanex PosPrinter devices in your system\r\nSelect the device you want to use" }, app.Messages);
                Assert.True(app.Get<Button>("btnOpen").Enabled);
            }
        }

        // A printer pulled out or plugged in while the form runs comes to the list from the explorer's watcher
        // thread, whose calls to the form's controls throw here as they do under a debugger.
        [Fact]
        public void ListFollowsThePrintersPluggedInAndOut()
        {
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                using (App app = new App())
                {
                    TreeView tree = app.Get<TreeView>("trvPosPrn");
                    App.Plug("LPT1", null);
                    // With LPT1 unplugged, the watcher's update leaves PP7000 as the only printer
                    // in the list.
                    app.PumpUntil(() => tree.Nodes.Count == 1);
                    Assert.Equal(new[] { PP7000 }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                    // Plugged back with Hardware[3, 1], the same value finally restores.
                    App.Plug("LPT1", Installer.Program.Hardware[3, 1]);
                    app.PumpUntil(() => tree.Nodes.Count == 2);
                    Assert.Equal(2, tree.Nodes.Count);
                }
            }
            finally
            {
                // Restored even if the test fails, so later tests find both printers.
                App.Plug("LPT1", Installer.Program.Hardware[3, 1]);
                Control.CheckForIllegalCrossThreadCalls = false;
            }
        }

        [Fact]
        public void PrintNormalTakesTypedEscAsTheEscapeCharacterAndFeedsALine()
        {
            using (App app = new App())
            {
                app.Start(PP7000);
                app.Type("txtToPrint", "Hello ESC|bCapp");
                app.Click("btnnormal");
                Assert.Empty(app.Messages);
                // ESC typed as three letters becomes the escape character, so |bC turns bold on
                // before app. The normal print then ends with a newline and a one-line feed.
                Assert.Contains("Hello [bold 1]app\n[feed 1]\n", app.Printed);
            }
        }

        /// <summary>
        /// Each case gives the symbology as the list's text, the data typed, and the record text
        /// expected. In Code128Parsed, {C switches Code 128 to its digit-pair set, so the 12 that
        /// follows is sent as the single value 12, which the record shows as the form feed
        /// character \f.
        /// </summary>
        [Theory]
        [InlineData("EanJan13", "4901234567894", "[align 49][upside down 0][barcode height 50][barcode width 2][hri position 50]\n[barcode EAN13 4901234567894]\n")]
        [InlineData("QRCode2", "caldanex", "[align 49][upside down 0]\n[qrcode caldanex]\n")]
        [InlineData("Code128Parsed", "{A12{C12", "[hri position 50]\n[barcode CODE128 {A12{C\f]\n")]
        public void PrintsTheBarCodeNamedInTheForm(string symbology, string data, string printed)
        {
            using (App app = new App())
            {
                app.Start(PP5200);
                app.Get<ComboBox>("comAlignment").Text = "Center";
                app.Get<ComboBox>("comTxtPosition").Text = "Below";
                app.Get<ComboBox>("comBarCode").Text = symbology;
                app.Type("txtWidth", "2");
                // The control names are spelled as the form has them.
                app.Type("txtHight", "50");
                app.Type("txtToPrint", data);
                app.Click("btnBarCode");
                Assert.Empty(app.Messages);
                // EAN13 gets alignment, upside-down, height, width and HRI position before the
                // code. The QR code gets only alignment and upside-down, and Code128Parsed only
                // the HRI position.
                Assert.Contains(printed, app.Printed);
            }
        }

        // The form's default " Unknown" and its list's "UnKnown" name no symbology the printer prints: it says so.
        [Fact]
        public void ARefusedBarCodeShowsWhy()
        {
            using (App app = new App())
            {
                app.Start(PP5200);
                // This first click uses the form's default symbology text.
                app.Click("btnBarCode");
                // Index 0 is the list's UnKnown entry, refused the same way.
                app.Get<ComboBox>("comBarCode").SelectedIndex = 0;
                app.Click("btnBarCode");
                app.Get<ComboBox>("comBarCode").Text = "EanJan13";
                // Letters are not valid EAN13 data.
                app.Type("txtToPrint", "ABC");
                app.Click("btnBarCode");
                app.Get<ComboBox>("comBarCode").Text = "Code39";
                // A width that is not a number.
                app.Type("txtWidth", "wide");
                app.Click("btnBarCode");
                // One message per click, in click order.
                Assert.Equal(new[] { Unsupported, Unsupported, "Input string is not in correct format", "Width parameter is invalid." }, app.Messages);
                // None of the four refused codes reached the printer.
                Assert.DoesNotContain("[barcode", app.Printed);
            }
        }

        [Fact]
        public void PrintsTheBitmapChosenInTheFileDialog()
        {
            string file = Path.Combine(Path.GetTempPath(), "posprinterapp-test.bmp");
            // A 24 by 8 all-black bitmap saved to a temporary file for the dialog to pick.
            using (Bitmap bitmap = new Bitmap(24, 8))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(Color.Black);
                bitmap.Save(file, ImageFormat.Bmp);
            }
            using (App app = new App())
            {
                app.Start(PP7000);
                // Set before the click, so Answer has the name when the dialog opens.
                app.FileToOpen = file;
                // The width typed matches the bitmap's width, and the record shows the full 24x8
                // bitmap.
                app.Type("txtWidth", "24");
                app.Click("btnPrntBitmap");
                Assert.Empty(app.Messages);
                Assert.Contains("[bitmap 24x8]\n", app.Printed);
            }
        }

        [Fact]
        public void DirectIOSendsTheCommandChosenInTheList()
        {
            using (App app = new App())
            {
                app.Start(PP5200);
                app.Get<ComboBox>("comDirectIO").SelectedIndex = 5;	// UnderlineOn
                app.Click("btnDirectIO");
                app.Get<ComboBox>("comDirectIO").SelectedIndex = 6;	// UnderlineOff
                app.Click("btnDirectIO");
                app.Type("txtToPrint", "x");
                app.Click("btnnormal");
                Assert.Empty(app.Messages);
                // Underline on and off reach the printer ahead of the text, with nothing between
                // them.
                Assert.Contains("[underline 1][underline 0]x\n", app.Printed);
            }
        }

        [Fact]
        public void DrawerKickButtonsKickPin2AndPin5()
        {
            using (App app = new App())
            {
                app.Start(PP7000);
                app.Click("btnDrawerKickOutPin2");
                app.Click("btnDrawerKickOutPin5");
                Assert.Empty(app.Messages);
                // Each button kicks its own pin, in click order.
                Assert.Contains("[drawer kick pin 2]\n[drawer kick pin 5]\n", app.Printed);
                System.Threading.Thread.Sleep(3500);	// the drawer closes by itself again, for the next test
            }
        }

        // A default code page the printer does not take (CP1256, as the Device Manager offers it) fails the enable:
        // the box stays unchecked, and a default is not set while the printer is disabled; both say why.
        [Fact]
        public void ARefusedEnableOrDefaultCharacterSetShowsWhy()
        {
            // The configuration entry is found before the form starts, so finally can restore it.
            ServiceObjectInfo so = PosConfiguration.Find(PP5200);
            using (App app = new App())
            {
                try
                {
                    // Set before Start, so Start's own enable already fails. Start clears that
                    // message, so the test enables again to capture it.
                    PosConfiguration.SetProperty(so, "LPT1", "DefaultCodePage", "1256");
                    app.Start(PP5200);
                    CheckBox enabled = app.Get<CheckBox>("chkDeviceEnabled");
                    enabled.Checked = true;
                    app.Call("chkDeviceEnabled_Click");
                    Assert.False(enabled.Checked);
                    // Both the box and the printer stay disabled after the refused enable.
                    Assert.False(app.Printer.DeviceEnabled);
                    app.Click("btnSetDefaultCharacterSet");
                    // One message comes from the refused enable and one from the default set while
                    // disabled.
                    Assert.Equal(new[] { "The specified code page is not supported by the service object", "The device is not enabled" }, app.Messages);
                }
                finally
                {
                    // 437 is written back, so this printer enables in the tests that follow.
                    PosConfiguration.SetProperty(so, "LPT1", "DefaultCodePage", "437");
                }
            }
        }

        [Fact]
        public void TheCharacterSetChosenAndMadeDefaultIsSelectedAtTheNextEnable()
        {
            using (App app = new App())
            {
                app.Start(PP5200);
                try
                {
                    app.Get<ComboBox>("comCharList").SelectedIndex = 2;	// CP850
                    // Index 2 of the list sets 850 on the printer.
                    Assert.Equal(850, app.Printer.CharacterSet);
                    app.Click("btnSetDefaultCharacterSet");
                    app.Click("btnClose");
                    app.Start(PP5200);
                    // After closing and starting again, the enable selects the saved default in
                    // the list.
                    Assert.Equal(2, app.Get<ComboBox>("comCharList").SelectedIndex);
                    Assert.Empty(app.Messages);
                }
                finally
                {
                    // Writes 437 back under DefaultCodePage through UpdateStatistic, so later
                    // tests do not start with 850.
                    app.Printer.UpdateStatistic("DefaultCodePage", "437");
                }
            }
        }

        [Fact]
        public void FormattingSettingsReachThePrinter()
        {
            using (App app = new App())
            {
                PosPrinter printer = app.Start(PP5200);
                app.Type("txtData", "42");
                // Each value is typed into the shared data field and applied by its own button.
                app.Click("btnCharsOnline");
                app.Type("txtData", "48");
                app.Click("btnLineHight");
                app.Type("txtData", "30");
                app.Click("btnLineSpasing");
                app.Get<CheckBox>("chkMapCharSet").Checked = true;
                app.Get<CheckBox>("chkLetterQuality").Checked = true;
                app.Get<ComboBox>("comSpecialRotation").SelectedIndex = 3;	// 180
                app.Get<CheckBox>("chkIdleFlag").Checked = true;
                app.Type("txtToPrint", "x");
                app.Click("btnnormal");
                Assert.Empty(app.Messages);
                // Every setting made through the form reached the printer's properties.
                Assert.Equal(new object[] { 42, 48, 30, true, true, Rotation.Rotate180 },
                    new object[] { printer.RecLineChars, printer.RecLineHeight, printer.RecLineSpacing, printer.MapCharacterSet, printer.RecLetterQuality, printer.RotateSpecial });
                // An idle printer reports idle at once and clears the flag: the box shows it cleared.
                Assert.False(app.Get<CheckBox>("chkIdleFlag").Checked);
                // The record shows the font, character size and the line spacing of 30 ahead of
                // the printed x.
                Assert.Contains("[font 0][char size 1][line spacing 30]x\n", app.Printed);
            }
        }

        [Fact]
        public void RotateAndTransactionPrintFollowTheirLists()
        {
            using (App app = new App())
            {
                app.Start(PP7000);
                app.Get<ComboBox>("comRotatePrint").SelectedIndex = 1;	// Right90
                // Right90 is chosen and applied before the transaction starts.
                app.Click("btnRotatePrint");
                app.Get<ComboBox>("comTransactionPrint").SelectedIndex = 1;	// Transaction
                app.Click("btnTransaction");
                app.Type("txtToPrint", "held");
                app.Click("btnnormal");
                app.Click("btnCutRecipt");
                // Inside the transaction the printer holds the text, so even a cut prints nothing
                // of it yet.
                Assert.DoesNotContain("held", app.Printed);
                app.Get<ComboBox>("comTransactionPrint").SelectedIndex = 0;	// Normal
                // Choosing Normal and clicking again ends the transaction and prints everything
                // held.
                app.Click("btnTransaction");
                app.Get<ComboBox>("comRotatePrint").SelectedIndex = 2;	// Left90
                app.Click("btnRotatePrint");
                // Left90 is refused with a message, and the rotation stays Right90.
                Assert.Equal(new[] { "The printer does not print rotated left" }, app.Messages);
                // The held text comes out rotated, followed by the feed and the cut that were
                // asked for inside the transaction.
                Assert.Contains("[rotate 49][upside down 0]held\n[feed 1]\n[cut]\n", app.Printed);
            }
        }

        [Fact]
        public void StatusFieldsFollowThePrinterUntilItIsClosed()
        {
            // Status file beside the printer's record. The text written to it changes the status
            // the printer reports.
            string status = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pp5200.status");
            using (App app = new App())
            {
                app.Start(PP5200);
                app.Click("btnCheckHealth");
                // The health check's result text is shown in its own field.
                Assert.Equal("External HCheck: Successful", app.Get<TextBox>("txtCheckHealthText").Text);
                try
                {
                    File.WriteAllText(status, "cover-open");
                    app.Pump(1500);
                    // 1.5 s of pumped messages lets the form show the new status.
                    Assert.Equal("Online;CoverOpen;", app.Get<TextBox>("txtStatus").Text);
                }
                finally
                {
                    // Deleted even on failure, so later tests see the cover closed.
                    File.Delete(status);
                }
                app.Pump(1500);
                // Once the file is gone, the status shown returns to online alone.
                Assert.Equal("Online;", app.Get<TextBox>("txtStatus").Text);
                app.Click("btnClose");
                // Closing updates the claimed and state fields at once.
                Assert.Equal(new[] { "False", "Closed" }, new[] { app.Get<TextBox>("txtClaimed").Text, app.Get<TextBox>("txtState").Text });
                Assert.Empty(app.Messages);
            }
        }

        [Fact]
        public void StatisticsAndPropertiesWindowsShowThePrinter()
        {
            using (App app = new App())
            {
                app.Start(PP7000);
                app.Click("btnStatistics");
                app.Click("btnProperties");
                // Both windows open as their own forms and are found in Application.OpenForms.
                Form statistics = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "StatisticsForm");
                // Each ListView row maps a statistic's name to the value in its second column.
                // ToDictionary throws on a repeated name.
                var shown = ((ListView)statistics.Controls["lvwStatistics"]).Items.Cast<ListViewItem>().ToDictionary(i => i.Text, i => i.SubItems[1].Text);
                Assert.Equal("PP7000", shown["ModelName"]);
                Form properties = Application.OpenForms.OfType<PosPrinterApp.PropertiesForm>().Single();
                Assert.Contains("CapRecBarCode : True", properties.Controls["txtCapabilities"].Text);
                // The device name appears as a whole line of the properties text.
                Assert.Contains("\r\nDeviceName : " + PP7000 + "\r\n", properties.Controls["txtDeviceProp"].Text);
                Assert.Empty(app.Messages);
            }
        }
    }
}
