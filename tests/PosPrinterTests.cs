using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using Microsoft.PointOfService;
using Xunit;

namespace Tests
{
    // The PP5200 and PP7000 printer service objects as PosPrinterApp runs them: PosExplorer -> service object ->
    // ParrallelPortPrinter / SerialPortPP7000PosPrinterBase + PrinterEpsonCommands -> ClientSocket -> the port
    // server stand-in, which records what each printer prints in <name>.txt beside it.
    public class PosPrinterTests
    {
        const string PP5200 = "Posiflex PP5200 Parallel POS Printer";
        const string PP7000 = "Posiflex PP7000 USB POS Printer";
        const char ESC = (char)0x1B;

        static string PortServerFile(string serviceObject, string extension)
        {
            string folder = Environment.GetEnvironmentVariable("PORTSERVER_DIR");
            if (string.IsNullOrEmpty(folder))
                folder = AppDomain.CurrentDomain.BaseDirectory;
            return Path.Combine(folder, (serviceObject == PP5200 ? "pp5200" : "pp7000") + extension);
        }

        static PosCommon Create(string serviceObject, DeviceType type)
        {
            return Setup.Create(type, d => d.ServiceObjectName == serviceObject);
        }

        static PosPrinter Create(string serviceObject)
        {
            return (PosPrinter)Create(serviceObject, DeviceType.PosPrinter);
        }

        // Opens, claims and enables the printer, runs the job, closes; returns what the printer printed meanwhile.
        static string Print(string serviceObject, Action<PosPrinter> job)
        {
            string record = PortServerFile(serviceObject, ".txt");
            long start = File.Exists(record) ? new FileInfo(record).Length : 0;
            PosPrinter printer = Create(serviceObject);
            printer.Open();
            try
            {
                printer.Claim(1000);
                printer.DeviceEnabled = true;
                job(printer);
            }
            finally
            {
                printer.Close();
            }
            using (FileStream file = File.OpenRead(record))
            {
                file.Seek(start, SeekOrigin.Begin);
                return new StreamReader(file).ReadToEnd();
            }
        }

        static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
        }

        [Theory]
        [InlineData(PP5200)]
        [InlineData(PP7000)]
        public void PrintsALineAndFeeds(string serviceObject)
        {
            // As MainForm.btnnormal_Click builds it: "ESC" typed stands for the escape character.
            string typed = "Hello ESC|bCprinter";
            string printed = Print(serviceObject, p => p.PrintNormal(PrinterStation.Receipt, typed.Replace("ESC", ESC.ToString()) + ESC + "|1lF"));
            Assert.Contains("Hello [bold 1]printer\n[feed 1]\n", printed);
        }

        [Theory]
        [InlineData(PP5200, "EanJan13", "4901234567894", "EAN13")]
        [InlineData(PP7000, "EanJan8", "4901234", "EAN8")]
        public void PrintsABarCodeNamedAsTheProgramNamesIt(string serviceObject, string name, string data, string symbology)
        {
            BarCodeSymbology type = (BarCodeSymbology)Enum.Parse(typeof(BarCodeSymbology), name);
            string printed = Print(serviceObject, p =>
            {
                p.PrintBarCode(PrinterStation.Receipt, data, type, 50, 2, -2, BarCodeTextPosition.Below);
                // A refused bar code leaves the printer as it found it: the next line prints left.
                Assert.Throws<PosControlException>(() => p.PrintBarCode(PrinterStation.Receipt, "12345", type, 50, 2, -2, BarCodeTextPosition.Below));
                p.PrintNormal(PrinterStation.Receipt, "left\n");
                // Text rotated: a bar code turns with it only when its flag asks it, and the text after it stays rotated.
                p.RotatePrint(PrinterStation.Receipt, PrintRotation.Rotate180);
                p.PrintBarCode(PrinterStation.Receipt, data, type, 50, 2, -1, BarCodeTextPosition.Below);
                p.RotatePrint(PrinterStation.Receipt, PrintRotation.BarcodeRotate180);
                p.PrintBarCode(PrinterStation.Receipt, data, type, 50, 2, -1, BarCodeTextPosition.Below);
                p.PrintNormal(PrinterStation.Receipt, "rotated\n");
            });
            string code = "[barcode height 50][barcode width 2][hri position 50]\n[barcode " + symbology + " " + data + "]\n";
            Assert.Contains("[align 49][upside down 0]" + code, printed);
            Assert.Contains("[hri position 50][upside down 0][align 48]left\n", printed);
            Assert.Contains("[upside down 1][align 48][upside down 0]" + code + "[upside down 1][align 48]", printed);
            Assert.Contains("[align 48][upside down 1]" + code + "[upside down 1][align 48]rotated\n", printed);
        }

        [Theory]
        [InlineData(PP5200)]
        [InlineData(PP7000)]
        public void PrintsABitmap(string serviceObject)
        {
            string file = Path.Combine(Path.GetTempPath(), "printer-test.bmp");
            using (Bitmap bitmap = new Bitmap(16, 8))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(Color.White);
                for (int i = 0; i < 8; i++)
                    bitmap.SetPixel(i, i, Color.Black);
                bitmap.Save(file, ImageFormat.Bmp);
            }
            string printed = Print(serviceObject, p => p.PrintBitmap(PrinterStation.Receipt, file, 16, -1));
            Assert.Contains("[bitmap 16x8]\n", printed);
        }

        [Theory]
        [InlineData(PP5200)]
        [InlineData(PP7000)]
        public void CutsThePaper(string serviceObject)
        {
            Assert.Contains("[cut]\n", Print(serviceObject, p => p.CutPaper(95)));
        }

        // The drawer service object of the same printer sees the drawer open, and waits until it closes again.
        [Theory]
        [InlineData(PP5200, "Posiflex Printer-Driven Cash Drawer Series")]
        [InlineData(PP7000, "Posiflex Printer Driven Cash Drawer Series")]
        public void KicksTheDrawerThroughDirectIO9(string serviceObject, string drawerServiceObject)
        {
            CashDrawer drawer = (CashDrawer)Create(drawerServiceObject, DeviceType.CashDrawer);
            drawer.Open();
            try
            {
                drawer.DeviceEnabled = true;
                string printed = Print(serviceObject, p =>
                {
                    p.DirectIO(9, 0, new byte[] { 100, 100 });
                    p.DirectIO(9, 1, new byte[] { 100, 100 });
                    WaitFor(() => drawer.DrawerOpened);
                    Assert.True(drawer.DrawerOpened);
                });
                Assert.Contains("[drawer kick pin 2]\n[drawer kick pin 5]\n", printed);
                drawer.WaitForDrawerClose(10000, 1000, 100, 1000);
            }
            finally
            {
                drawer.Close();
            }
        }

        [Theory]
        [InlineData(PP5200)]
        [InlineData(PP7000)]
        public void ReportsTheCoverAndThePaperSensors(string serviceObject)
        {
            string status = PortServerFile(serviceObject, ".status");
            List<int> updates = new List<int>();
            Print(serviceObject, p =>
            {
                p.StatusUpdateEvent += (s, e) => { lock (updates) updates.Add(e.Status); };
                try
                {
                    File.WriteAllText(status, "cover-open");
                    WaitFor(() => { lock (updates) return updates.Contains(PosPrinter.StatusCoverOpen); });
                    Assert.True(p.CoverOpen);
                }
                finally
                {
                    File.Delete(status);
                }
                WaitFor(() => { lock (updates) return updates.Contains(PosPrinter.StatusCoverOK); });
                Assert.False(p.CoverOpen);
                // Paper near end, then empty (the near-end sensor clear), then paper again: each change is reported.
                try
                {
                    File.WriteAllText(status, "near-end");
                    WaitFor(() => p.RecNearEnd);
                    Assert.True(p.RecNearEnd);
                    File.WriteAllText(status, "paper-empty");
                    WaitFor(() => p.RecEmpty);
                    Assert.Equal(new[] { true, false }, new[] { p.RecEmpty, p.RecNearEnd });
                }
                finally
                {
                    File.Delete(status);
                }
                WaitFor(() => !p.RecEmpty);
                Assert.False(p.RecEmpty || p.RecNearEnd);
            });
        }

        // Paper near its end when the printer is enabled: the status asked at enable reports it, and only it.
        [Theory]
        [InlineData(PP7000)]
        public void ReportsPaperNearEndFoundAtEnable(string serviceObject)
        {
            string status = PortServerFile(serviceObject, ".status");
            bool[] paper = null;
            File.WriteAllText(status, "near-end");
            try
            {
                Thread.Sleep(300);      // the port server reads the file every 100 ms
                Print(serviceObject, p => paper = new[] { p.RecNearEnd, p.RecEmpty });
            }
            finally
            {
                File.Delete(status);
            }
            Assert.Equal(new[] { true, false }, paper);
        }

        [Theory]
        [InlineData(PP5200, "PP5200")]
        [InlineData(PP7000, "PP7000")]
        public void RetrievesTheStatisticsOfThePrinter(string serviceObject, string model)
        {
            string statistics = null;
            Print(serviceObject, p => statistics = p.RetrieveStatistics());
            Assert.Contains("<Name>ModelName</Name><Value>" + model + "</Value>", statistics);
            Assert.Contains("<Name>DeviceCategory</Name><Value>PosPrinter</Value>", statistics);
        }

        [Fact]
        public void TheDefaultCodePageIsTheOneSetAtTheNextEnable()
        {
            Print(PP7000, p => { p.CharacterSet = 850; p.UpdateStatistic("DefaultCodePage", p.CharacterSet.ToString()); });
            int characterSet = 0;
            try
            {
                Assert.Contains("[codepage 2]x\n", Print(PP7000, p => { characterSet = p.CharacterSet; p.PrintNormal(PrinterStation.Receipt, "x\n"); }));
                Assert.Equal(850, characterSet);
            }
            finally
            {
                Print(PP7000, p => p.UpdateStatistic("DefaultCodePage", "437"));
            }
        }

        [Fact]
        public void TransactionPrintHoldsTheOutputUntilItEnds()
        {
            string record = PortServerFile(PP7000, ".txt"), held = "held " + DateTime.Now.Ticks;
            string printed = Print(PP7000, p =>
            {
                p.TransactionPrint(PrinterStation.Receipt, PrinterTransactionControl.Transaction);
                p.PrintNormal(PrinterStation.Receipt, held + ESC + "|1lF");
                p.CutPaper(100);
                Thread.Sleep(300);
                Assert.DoesNotContain(held, File.ReadAllText(record));
                p.TransactionPrint(PrinterStation.Receipt, PrinterTransactionControl.Normal);
            });
            Assert.Contains(held + "\n[feed 1]\n[cut]\n", printed);
        }

        static ErrorCode Error(Action action)
        {
            return Assert.Throws<PosControlException>(action).ErrorCode;
        }

        [Fact]
        public void ThePrinterMustBeClaimedAndEnabledToPrint()
        {
            PosPrinter printer = Create(PP5200);
            printer.Open();
            try
            {
                Assert.Equal(ErrorCode.NotClaimed, Error(() => printer.DeviceEnabled = true));
                printer.Claim(1000);
                Assert.Equal(ErrorCode.Disabled, Error(() => printer.PrintNormal(PrinterStation.Receipt, "x")));
                printer.DeviceEnabled = true;
                Assert.Equal(ErrorCode.Illegal, Error(() => printer.PrintNormal(PrinterStation.Slip, "x")));
                Assert.Equal(ErrorCode.Illegal, Error(() => printer.ValidateData(PrinterStation.Receipt, ESC + "|2xZ")));
                printer.Release();
                Assert.False(printer.DeviceEnabled);
            }
            finally
            {
                printer.Close();
            }
        }
    }
}
