using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.PointOfService.BaseServiceObjects;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    /// <summary>
    /// What the Posiflex PP5200 and PP7000 printer service objects share: each POS printer call becomes the
    /// driver's PrinterEpsonCommands, and the status the driver reports becomes the printer's properties.
    /// </summary>
    public abstract class PosiflexPosPrinter : PosPrinterBase
    {
        /// <summary>
        /// Read from the driver into the statistics on every enable, not only the first.
        /// </summary>
        private static readonly string[] DeviceStatistics = {
            "UnifiedPOSVersion", "DeviceCategory", "ManufacturerName", "ModelName", "SerialNumber", "ManufactureDate",
            "MechanicalRevision", "FirmwareRevision", "Interface", "InstallationDate", "HoursPoweredCount",
            "CommunicationErrorCount", "BarcodePrintedCount", "MaximumTempReachedCount", "NVRAMWriteCount", "PaperCutCount",
            "FailedPaperCutCount", "PrinterFaultCount", "ReceiptCharacterPrintedCount", "ReceiptCoverOpenCount",
            "ReceiptLineFeedCount", "ReceiptLinePrintedCount" };
        /// <summary>
        /// Indexed by the driver's negative error value: -1 gives "" and -5 gives "Communication
        /// error".
        /// </summary>
        private static readonly string[] Errors = { "", "Fatal error", "Non-fatal error", "Recoverable error", "Communication error" };
        private const string DefaultCodePage = "DefaultCodePage";
        // UnifiedPOS escape sequence: ESC | [number] [lower case letters] upper case letter
        private static readonly Regex EscapeSequence = new Regex("\x1b\\|(\\d*)([a-z]*[A-Z])");

        private SocketListner m_Driver;
        protected PrinterEpsonCommands Epson;
        private PrinterEpsonCommands.SendCommandsDelegate m_Send;
        private MemoryStream m_Transaction;
        private bool m_Immediate;
        /// <summary>
        /// One logo per PrinterLogoLocation, indexed by its int value; an empty logo prints
        /// nothing.
        /// </summary>
        private string[] m_Logos = { "", "", "" };
        /// <summary>
        /// Bitmap number to { file name, width, alignment }, kept only in memory.
        /// </summary>
        private Dictionary<int, object[]> m_Bitmaps = new Dictionary<int, object[]>();
        /// <summary>
        /// The last RotatePrint value, with its Barcode and Bitmap flags; every enable sets it back
        /// to Normal.
        /// </summary>
        private PrintRotation m_Rotation = PrintRotation.Normal;
        private String _CheckHealthText = "";

        protected PosiflexPosPrinter(string description)
        {
            this.Properties.DeviceDescription = description;
            this.Properties.CapPowerReporting = true;
            this.Properties.CapRecPresent = true;
            this.Properties.CapRecBarCode = true;
            this.Properties.CapRecBitmap = true;
            this.Properties.CapRecBold = true;
            this.Properties.CapRecUnderline = true;
            this.Properties.CapRecRight90 = true;
            this.Properties.CapRecRotate180 = true;
            this.Properties.CapRecEmptySensor = true;
            this.Properties.CapRecNearEndSensor = true;
            this.Properties.CapCoverSensor = true;
            this.Properties.CapMapCharacterSet = true;
            this.Properties.CapTransaction = true;
            this.Properties.RecLineCharsList = "42,56";
            this.Properties.RecLineWidth = 512;		// PrinterEpsonCommands.Printbmp prints up to 64 bytes a row
            this.Properties.RecBarCodeRotationList = "0,180";
            this.Properties.RecBitmapRotationList = "0,180";
            this.Properties.CharacterSet = 437;
        }

        /// <summary>
        /// Takes the driver; what the printer commands write goes through this service object, which keeps
        /// it back while a transaction is open.
        /// </summary>
        protected void Attach(SocketListner driver, PrinterEpsonCommands epson)
        {
            m_Driver = driver;
            Epson = epson;
            // Keep the driver's own writer before replacing it: Send calls it to reach the
            // printer, and taking it after the swap would make Send call itself.
            m_Send = epson.WriteToPrinter;
            epson.WriteToPrinter = Send;
        }

        protected abstract bool InitPrinter();
        protected abstract void UnInitPrinter();
        protected abstract void RequestStatus();

        /// <summary>
        /// The drivers report UnifiedPOS status and power values, and their own negative error values
        /// (-1 no error ... -5; -6 is busy).
        /// </summary>
        protected void OnPrinterStatus(int Status, bool busy, bool error)
        {
            switch (Status)
            {
                case StatusCoverOpen: this.Properties.CoverOpen = true; break;
                case StatusCoverOK: this.Properties.CoverOpen = false; break;
                case StatusRecEmpty: this.Properties.RecEmpty = true; break;
                case StatusRecNearEmpty: this.Properties.RecNearEnd = true; break;
                case StatusRecPaperOK: this.Properties.RecEmpty = false; this.Properties.RecNearEnd = false; break;
                case StatusPowerOnline: this.Properties.PowerState = PosControlPowerState.Online; break;
                case StatusPowerOffOffline: this.Properties.PowerState = PosControlPowerState.OffOffline; break;
                default:
                    // -Status - 1 maps -1..-5 to Errors[0..4]; -6 (busy) and lower fall outside
                    // and leave ErrorString as it was.
                    if (Status < 0 && -Status <= Errors.Length)
                        this.Properties.ErrorString = Errors[-Status - 1];
                    break;
            }
        }

        private bool Send(byte[] buff, int count)
        {
            // Immediate output skips an open transaction and goes out ahead of what it holds.
            if (m_Transaction == null || m_Immediate)
                return m_Send(buff, count);
            m_Transaction.Write(buff, 0, count);
            return true;
        }

        public override void Open()
        {
            base.Open();
            try
            {
                m_Driver.StartServer(this.DevicePath);
                System.Threading.Thread.Sleep(300);
                if (!InitPrinter())
                    throw new PosControlException("The printer at " + this.DevicePath + " does not answer", ErrorCode.NoHardware);
            }
            catch
            {
                // Any failure, including an unanswered InitPrinter, closes the device again so
                // Open never leaves it half open.
                base.Close();
                throw;
            }
        }

        public override bool DeviceEnabled
        {
            get
            {
                return base.DeviceEnabled;
            }
            set
            {
                // Disabling, or enabling what is already enabled, sends nothing to the printer.
                if (!value || base.DeviceEnabled)
                {
                    base.DeviceEnabled = value;
                    return;
                }
                // Enabled first because the setters below call VerifyState, which needs the device
                // enabled.
                base.DeviceEnabled = true;
                try
                {
                    Epson.InitializePrinter();
                    m_Rotation = PrintRotation.Normal;
                    // These go through the overrides below and so send font, size and spacing: 42
                    // chars selects font 1, 24 dots size 1.
                    this.Properties.RecLineChars = 42;
                    this.Properties.RecLineHeight = 24;
                    this.Properties.RecLineSpacing = 30;
                    Epson.SetAutomaticStatusBack(true);
                    RequestStatus();
                    foreach (string stat in DeviceStatistics)
                        this.SetStatisticValue(stat, m_Driver.GetHardwareInfo(stat));
                    // Without a configured code page 437 is used; a value that isn't a number
                    // throws and the catch disables the device again.
                    string codePage = this.GetConfigurationProperty(DefaultCodePage) ?? "437";
                    this.SetStatisticValue(DefaultCodePage, codePage);
                    this.CharacterSet = Convert.ToInt32(codePage);
                }
                catch
                {
                    // Any failure leaves the device disabled, so the next enable runs the whole
                    // setup again.
                    base.DeviceEnabled = false;
                    throw;
                }
            }
        }

        public override void Close()
        {
            // Disable before UnInitPrinter; base.Close runs even if UnInitPrinter throws.
            if (this.DeviceEnabled)
                this.DeviceEnabled = false;
            try
            {
                UnInitPrinter();
            }
            finally
            {
                base.Close();
            }
        }

        public override string CheckHealth(HealthCheckLevel level)
        {
            this.VerifyState(true, true);
            if (level == HealthCheckLevel.Internal)
                _CheckHealthText = "Internal HCheck: " + (this.CoverOpen ? "Cover open" : this.RecEmpty ? "Paper empty" : "Successful");
            else if (level == HealthCheckLevel.External)
            {
                // ESC|1lF feeds one line after the text; while a transaction is open this is held
                // with the rest.
                PrintNormal(PrinterStation.Receipt, "*** " + this.DeviceDescription + " health check ***\x1b|1lF");
                _CheckHealthText = "External HCheck: Successful";
            }
            else
                throw new PosControlException("The specified health check level is not supported by the service object", ErrorCode.Illegal);
            return _CheckHealthText;
        }

        public override string CheckHealthText
        {
            get { return _CheckHealthText; }
        }

        public override DirectIOData DirectIO(int command, int data, object obj)
        {
            this.VerifyState(true, true);
            // An obj that is not a byte array reaches DirectData as null; data and obj come back
            // unchanged.
            Epson.DirectData(command, data, obj as byte[]);
            return new DirectIOData(data, obj);
        }

        #region Settings sent to the printer
        public override int CharacterSet
        {
            set
            {
                this.VerifyState(true, true);
                // Sent before it is stored, so a failing command leaves CharacterSet as it was.
                Epson.SetCodepage(value);
                base.CharacterSet = value;
            }
        }

        public override int RecLineChars
        {
            set
            {
                this.VerifyState(true, true);
                if (value < 1 || value > 56)
                    throw new PosControlException("Line chars must be one of " + this.RecLineCharsList, ErrorCode.Illegal);
                // Any value from 1 to 56 is taken: up to 42 selects font 1, 43 to 56 font 2, and
                // RecLineChars keeps the value asked.
                Epson.SetFont(value <= 42 ? 1 : 2);
                base.RecLineChars = value;
            }
        }

        // Line height in dots: the printer prints characters 1 to 8 times their height of 24 dots.
        public override int RecLineHeight
        {
            set
            {
                this.VerifyState(true, true);
                // Rounds to the nearest multiple of 24 within 1 to 8 times: 30 gives 24, 36 gives
                // 48, 0 gives 24, 500 gives 192.
                int times = Math.Max(1, Math.Min(8, (value + 12) / 24));
                Epson.SetCharactorSize(0, times - 1);
                base.RecLineHeight = 24 * times;
            }
        }

        public override int RecLineSpacing
        {
            set
            {
                this.VerifyState(true, true);
                if (value < 0 || value > 255)
                    throw new PosControlException("Line spacing must be 0 to 255 dots", ErrorCode.Illegal);
                Epson.SetLineSpacing(value);
                base.RecLineSpacing = value;
            }
        }

        public override Rotation RotateSpecial
        {
            set
            {
                if (value != Rotation.Normal && value != Rotation.Rotate180)
                    throw new PosControlException("Bar codes and bitmaps rotate by " + this.RecBarCodeRotationList + " only", ErrorCode.Illegal);
                base.RotateSpecial = value;
            }
        }
        #endregion

        #region Printing
        /// <summary>
        /// Prints text in the character set and turns the UnifiedPOS escape sequences into printer commands;
        /// with print false only checks that every escape sequence is supported.
        /// </summary>
        private void PrintData(string data, bool print, bool inLogo)
        {
            int at = 0;
            foreach (Match m in EscapeSequence.Matches(data))
            {
                // The text before each sequence goes out first, so text and commands keep their
                // order.
                if (print)
                    PrintText(data.Substring(at, m.Index - at));
                at = m.Index + m.Length;
                // -1 means no number was given; each case picks its own default.
                int n = m.Groups[1].Value.Length > 0 ? Int32.Parse(m.Groups[1].Value) : -1;
                string code = m.Groups[2].Value;
                bool known = true;
                switch (code)
                {
                    case "lF": if (print) Epson.LineFeed(n < 0 ? 1 : n); break;
                    case "tL":
                    // inLogo keeps a logo that holds ESC|tL or ESC|bL from printing logos again,
                    // which would never end.
                    case "bL": if (print && !inLogo) PrintData(m_Logos[code == "tL" ? (int)PrinterLogoLocation.Top : (int)PrinterLogoLocation.Bottom], true, true); break;
                    // A bitmap number never set is unsupported when validating and skipped when
                    // printing.
                    case "B": known = m_Bitmaps.ContainsKey(n); if (print && known) PrintStoredBitmap(m_Bitmaps[n]); break;
                    case "P":
                    case "fP": if (print) Epson.PaperCut(n < 0 ? 100 : n, 0); break;
                    case "bC": if (print) Epson.SetBold(true); break;
                    case "uC": if (print) Epson.SetUnderline(true); break;
                    case "N": if (print) { Epson.SetBold(false); Epson.SetUnderline(false); } break;
                    // -1, -2 and -3 are left, centre and right, the values the bar code and bitmap
                    // alignment arguments are passed in.
                    case "lA": if (print) Epson.SetJustification(-1); break;
                    case "cA": if (print) Epson.SetJustification(-2); break;
                    case "rA": if (print) Epson.SetJustification(-3); break;
                    default: known = false; break;
                }
                // Only validation rejects an unknown sequence; printing drops it, since at has
                // already moved past it.
                if (!known && !print)
                    throw new PosControlException("The escape sequence ESC|" + m.Groups[1].Value + code + " is not supported", ErrorCode.Illegal);
            }
            if (print)
                PrintText(data.Substring(at));
        }

        private void PrintText(string text)
        {
            if (text.Length == 0)
                return;
            byte[] bytes;
            // Otherwise each character keeps only its low byte: 'é' (U+00E9) becomes 0xE9, and
            // anything above U+00FF loses its high bits.
            if (this.MapCharacterSet)
                bytes = Encoding.GetEncoding(this.CharacterSet).GetBytes(text);
            else
                bytes = Array.ConvertAll(text.ToCharArray(), c => (byte)c);
            // WriteToPrinter is Send since Attach, so text obeys an open transaction.
            Epson.WriteToPrinter(bytes, bytes.Length);
        }

        private void PrintStoredBitmap(object[] bitmap)
        {
            PrintBitmapImpl(PrinterStation.Receipt, (string)bitmap[0], (int)bitmap[1], (int)bitmap[2]);
        }

        protected override void PrintNormalImpl(PrinterStation station, string data)
        {
            PrintData(data, true, false);
        }

        protected override void PrintImmediateImpl(PrinterStation station, string data)
        {
            m_Immediate = true;
            try
            {
                PrintData(data, true, false);
            }
            finally
            {
                // Cleared in finally so a failed immediate print doesn't leave later output
                // bypassing the transaction.
                m_Immediate = false;
            }
        }

        protected override void ValidateDataImpl(PrinterStation station, string data)
        {
            PrintData(data, false, false);
        }

        // The printer sets the width of the bars, not of the whole code: the width asked is the module
        // width, brought into the range the symbology allows.
        protected override void PrintBarCodeImpl(PrinterStation station, string data, BarCodeSymbology symbology, int height, int width, int alignment, BarCodeTextPosition textPosition)
        {
            Epson.SetJustification(alignment);
            Epson.UpsideDownPrint(UpsideDown(PrintRotation.Barcode));
            try
            {
                int other = symbology - BarCodeSymbology.Other;
                if (other == 2 || other == 3)		// QR code model 1 or 2
                {
                    Epson.SetQRCodeSymbolMode(other == 2 ? PrinterEpsonCommands.QRCODE_MODE_1 : PrinterEpsonCommands.QRCODE_MODE_2);
                    // Width is clamped per symbology: QR module 1 to 16, PDF417 2 to 8, others 2
                    // to 6; width 20 on a QR code gives 16.
                    Epson.SetQRCodeSymbolModuleSize((byte)Math.Max(1, Math.Min(16, width)));
                    Epson.SetQRCodeErrorCorrectionLevel(PrinterEpsonCommands.QRCODE_ERROR_CORRECTION_LEVEL_M);
                    Epson.SendQRCodeSymbolData(data);
                    Epson.PrintQRCode();
                }
                else if (symbology == BarCodeSymbology.Pdf417)
                {
                    Epson.SetModuleWidth_PDF417((byte)Math.Max(2, Math.Min(8, width)));
                    Epson.SendPDF417SymbolData(data);
                    Epson.PrintPDF417();
                }
                else
                {
                    Epson.SetBarCodeHeight(height);
                    Epson.SetBarCodeWidth(Math.Max(2, Math.Min(6, width)));
                    Epson.SelectHriCharPosition(textPosition);
                    Epson.PrintBarCode(data, symbology);
                }
            }
            finally
            {
                // Runs even if printing fails: text goes back to the orientation RotatePrint set,
                // not to normal, and justification to left.
                Epson.UpsideDownPrint(UpsideDown(0));
                Epson.SetJustification(-1);
            }
        }

        protected override void PrintBitmapImpl(PrinterStation station, string fileName, int width, int alignment)
        {
            // Checked again at print time, since a file stored by SetBitmap may since be gone.
            if (!File.Exists(fileName))
                throw new PosControlException("The bitmap file " + fileName + " does not exist", ErrorCode.NoExist);
            Epson.SetJustification(alignment);
            Epson.UpsideDownPrint(UpsideDown(PrintRotation.Bitmap));
            try
            {
                Epson.Printbmp(fileName, width);
            }
            finally
            {
                Epson.UpsideDownPrint(UpsideDown(0));
                Epson.SetJustification(-1);
            }
        }

        // Text (kind 0) prints upside down while RotatePrint asks Rotate180; a bar code or bitmap (kind Barcode or
        // Bitmap) when RotateSpecial asks it, or RotatePrint asks Rotate180 with the kind's flag.
        private bool UpsideDown(PrintRotation kind)
        {
            // Example: after RotatePrint(Rotate180 | Barcode) bar codes and text print upside
            // down, bitmaps only if RotateSpecial is Rotate180.
            if (kind != 0 && this.RotateSpecial == Rotation.Rotate180)
                return true;
            return (kind == 0 || (m_Rotation & kind) != 0) &&
                (m_Rotation & ~(PrintRotation.Barcode | PrintRotation.Bitmap)) == PrintRotation.Rotate180;
        }

        protected override void SetBitmapImpl(int bitmapNumber, PrinterStation station, string fileName, int width, int alignment)
        {
            if (!File.Exists(fileName))
                throw new PosControlException("The bitmap file " + fileName + " does not exist", ErrorCode.NoExist);
            if (Epson.IsBitmapTooBig(fileName, width))
                throw new PosControlException("The bitmap is too big for the printer", ErrorCode.Illegal);
            // Replaces a bitmap of the same number; only the file name is kept, so the file is
            // read again at each print.
            m_Bitmaps[bitmapNumber] = new object[] { fileName, width, alignment };
        }

        protected override void SetLogoImpl(PrinterLogoLocation location, string data)
        {
            m_Logos[(int)location] = data;
        }

        protected override void RotatePrintImpl(PrinterStation station, PrintRotation rotation)
        {
            // Only the direction goes to the printer; the Barcode and Bitmap flags stay in
            // m_Rotation for UpsideDown.
            PrintRotation direction = rotation & ~(PrintRotation.Barcode | PrintRotation.Bitmap);
            if (direction == PrintRotation.Left90)
                throw new PosControlException("The printer does not print rotated left", ErrorCode.Illegal);
            m_Rotation = rotation;
            // Normal turns both off; Right90 and Rotate180 each turn one on and the other off.
            Epson.ClockwiseRotate(direction == PrintRotation.Right90);
            Epson.UpsideDownPrint(direction == PrintRotation.Rotate180);
        }

        protected override void TransactionPrintImpl(PrinterStation station, PrinterTransactionControl control)
        {
            // Opening again drops whatever the open transaction held.
            if (control == PrinterTransactionControl.Transaction)
                m_Transaction = new MemoryStream();
            else if (m_Transaction != null)
            {
                byte[] output = m_Transaction.ToArray();
                // Cleared before sending so the transaction is closed even if the send throws; the
                // bytes go out in one write past Send.
                m_Transaction = null;
                if (output.Length > 0)
                    m_Send(output, output.Length);
            }
        }

        protected override void CutPaperImpl(int percentage)
        {
            Epson.PaperCut(percentage, 0);
        }

        protected override void ClearOutputImpl()
        {
            // Drops the held output and closes the transaction, so later prints go straight to the
            // printer.
            m_Transaction = null;
        }
        #endregion

        #region Statistics
        // DefaultCodePage is kept in the device's configuration; the other statistics in the printer.
        private void StoreStatistic(string name, object value)
        {
            if (name == DefaultCodePage)
                this.SetConfigurationProperty(DefaultCodePage, Convert.ToString(value));
            else
                m_Driver.UpdateStat(name, value);
        }

        public override void UpdateStatistic(string name, object value)
        {
            // The base value is set first; if the driver throws, it keeps the new value.
            base.UpdateStatistic(name, value);
            StoreStatistic(name, value);
        }

        public override void UpdateStatistics(Statistic[] statistics)
        {
            base.UpdateStatistics(statistics);
            foreach (Statistic s in statistics)
                StoreStatistic(s.Name, s.Value);
        }

        public override void ResetStatistic(string statistic)
        {
            base.ResetStatistic(statistic);
            // DefaultCodePage lives in the configuration, so the driver has nothing of it to
            // reset.
            if (statistic != DefaultCodePage)
                m_Driver.ResetStat(statistic);
        }

        public override void ResetStatistics()
        {
            base.ResetStatistics();
            m_Driver.ResetStat();
        }
        #endregion
    }
}
