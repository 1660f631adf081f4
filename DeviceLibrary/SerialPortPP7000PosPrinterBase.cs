/*
 * Drives a serial receipt printer. InitPrinter opens the port with
 * OnDataReceivedPP7000PrinterStatusDriven as the receive handler, and that handler turns incoming
 * bytes into status codes passed to the constructor's delegate. Event code 3 delivers a full
 * initial state that is reported in full before _InitialStatusGotPP7000 is signalled, and event
 * code 2 delivers 4-byte blocks that are compared with _LastStatus so only changed flags are
 * reported. Print and the Epson helper write through WriteComm, and the statistic overrides supply
 * request bytes, counter indexes and reply formatting to the base class.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    public class SerialPortPP7000PosPrinterBase : SerialPortPP7000SocketListner
    {
        /// <summary>
        /// Status is one of the Status constants below; busy and error flag how that code should be
        /// read.
        /// </summary>
        public delegate void PrinterStatusReceived(int Status, bool busy, bool error);
        /// <summary>
        /// Built over WriteCommEpson, so every Epson command goes out on the same port as normal
        /// print data.
        /// </summary>
        public PrinterEpsonCommands Epson;
        private PrinterStatusReceived PrinterStatusReceivedDelegate;
        private int _PendingStatus;

        /// <summary>
        /// Holds the last reported value of each tracked bit group; SetNewStatus compares against
        /// it and updates only the bits it reported.
        /// </summary>
        private byte[] _LastStatus;
        /// <summary>
        /// Scratch copy of the 4-byte block being decoded; the callback overwrites all four bytes
        /// before each SetNewStatus call.
        /// </summary>
        private byte[] _NewStatus;
        /// <summary>
        /// A ManualResetEvent stays signalled after Set until Reset is called, so every wait that
        /// starts after the initial state arrives returns at once.
        /// </summary>
        public ManualResetEvent _InitialStatusGotPP7000;

        /// <summary>
        /// Codes passed as the delegate's first argument: the positive ones report device state,
        /// the negative ones report error classes and the busy indication.
        /// </summary>
        private const int StatusOnline = 2001;
        private const int StatusOffOffline = 2004;
        private const int StatusCoverOpen = 11;
        private const int StatusCoverOK = 12;
        private const int StatusReceiptEmpty = 24;
        private const int StatusReceiptNearEmpty = 25;
        private const int StatusReceiptPaperOK = 26;
        private const int StatusNoError = -1;
        private const int StatusFatalError = -2;
        private const int StatusNonFatalError = -3;
        private const int StatusRecoverableError = -4;
        private const int StatusCommunicationError = -5;
        private const int StatusBusy = -6;

        public SerialPortPP7000PosPrinterBase(PrinterStatusReceived StatusGot)
        {
            Epson = new PrinterEpsonCommands(WriteCommEpson);
            PrinterStatusReceivedDelegate = StatusGot;
            _PendingStatus = 0;
            // Starting all ones makes every tracked bit look set. For example, a first block with
            // byte 0 bit 0x08 clear differs from 0xFF & 0x08 and reports StatusOnline, while a
            // block with that bit set reports nothing for it.
            _LastStatus = new byte[4] { 0xff, 0xff, 0xff, 0xff };
            _NewStatus = new byte[4] { 0x16, 0x12, 0x12, 0x12 };
            _InitialStatusGotPP7000 = new ManualResetEvent(false);
        }

        /// <summary>
        /// Accepts only the twelve counter names and maps them to 16 through 27 in the listed
        /// order. Any other name, including the general identity statistics, throws
        /// PosControlException with ErrorCode.Illegal.
        /// </summary>
        public override byte GetCanbeUpdateStaticticIndex(string stat)
        {
            byte index = 0;
            switch (stat)
            {
                case "HoursPoweredCount":
                    index = 16;
                    break;
                case "CommunicationErrorCount":
                    index = 17;
                    break;
                case "BarcodePrintedCount":
                    index = 18;
                    break;
                case "MaximumTempReachedCount":
                    index = 19;
                    break;
                case "NVRAMWriteCount":
                    index = 20;
                    break;
                case "PaperCutCount":
                    index = 21;
                    break;
                case "FailedPaperCutCount":
                    index = 22;
                    break;
                case "PrinterFaultCount":
                    index = 23;
                    break;
                case "ReceiptCharacterPrintedCount":
                    index = 24;
                    break;
                case "ReceiptCoverOpenCount":
                    index = 25;
                    break;
                case "ReceiptLineFeedCount":
                    index = 26;
                    break;
                case "ReceiptLinePrintedCount":
                    index = 27;
                    break;
                default:
                    throw new PosControlException("Invalid statistic ", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
            }

            return index;
        }

        /// <summary>
        /// Writes a statistic's request id into the caller's buffer and returns how many leading
        /// bytes are meaningful. buff must hold at least four bytes, and buff[0] is left untouched.
        /// Most names put one id byte at buff[3] and return 4, for example "PaperCutCount" gives
        /// buff[3] = 21. ManufacturerName, ModelName and FirmwareRevision instead put two ASCII
        /// letters at buff[1] and buff[2] and return 3. The counter ids match
        /// GetCanbeUpdateStaticticIndex.
        /// </summary>
        public override byte GetStaticticIndex(ref byte[] buff, string stat)
        {
            byte indexCount = 0;
            switch (stat)
            {
                //////////////////////////////////general
                case "UnifiedPOSVersion":
                    buff[3] = 1;
                    indexCount = 4;
                    break;
                case "DeviceCategory":
                    buff[3] = 2;
                    indexCount = 4;
                    break;
                case "ManufacturerName":
                    buff[1] = (byte)'I';
                    buff[2] = (byte)'B';
                    indexCount = 3;
                    break;
                case "ModelName":
                    buff[1] = (byte)'I';
                    buff[2] = (byte)'C';
                    indexCount = 3;
                    break;
                case "SerialNumber":
                    buff[3] = 5;
                    indexCount = 4;
                    break;
                case "ManufactureDate":
                    buff[3] = 6;
                    indexCount = 4;
                    break;
                case "MechanicalRevision":
                    buff[3] = 7;
                    indexCount = 4;
                    break;
                case "FirmwareRevision":
                    buff[1] = (byte)'I';
                    buff[2] = (byte)'A';
                    indexCount = 3;
                    break;
                case "Interface":
                    buff[3] = 8;
                    indexCount = 4;
                    break;
                case "InstallationDate":
                    buff[3] = 9;
                    indexCount = 4;
                    break;
                //////////////////////////////////specific
                case "HoursPoweredCount":
                    buff[3] = 16;
                    indexCount = 4;
                    break;
                case "CommunicationErrorCount":
                    buff[3] = 17;
                    indexCount = 4;
                    break;
                case "BarcodePrintedCount":
                    buff[3] = 18;
                    indexCount = 4;
                    break;
                case "MaximumTempReachedCount":
                    buff[3] = 19;
                    indexCount = 4;
                    break;
                case "NVRAMWriteCount":
                    buff[3] = 20;
                    indexCount = 4;
                    break;
                case "PaperCutCount":
                    buff[3] = 21;
                    indexCount = 4;
                    break;
                case "FailedPaperCutCount":
                    buff[3] = 22;
                    indexCount = 4;
                    break;
                case "PrinterFaultCount":
                    buff[3] = 23;
                    indexCount = 4;
                    break;
                case "ReceiptCharacterPrintedCount":
                    buff[3] = 24;
                    indexCount = 4;
                    break;
                case "ReceiptCoverOpenCount":
                    buff[3] = 25;
                    indexCount = 4;
                    break;
                case "ReceiptLineFeedCount":
                    buff[3] = 26;
                    indexCount = 4;
                    break;
                case "ReceiptLinePrintedCount":
                    buff[3] = 27;
                    indexCount = 4;
                    break;

                default:
                    throw new PosControlException("Invalid statistic ", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
            }

            return indexCount;
        }

        /// <summary>
        /// Returns 0 for every name and rejects none; index lookups with a buffer go through the
        /// ref overload above.
        /// </summary>
        public override byte GetStaticticIndex(string stat)
        {
            return 0;
        }

        /// <summary>
        /// Resets the same twelve counters, by name, that GetCanbeUpdateStaticticIndex accepts.
        /// </summary>
        public override void ResetStat()
        {
            base.ResetStat("HoursPoweredCount");
            base.ResetStat("CommunicationErrorCount");
            base.ResetStat("BarcodePrintedCount");
            base.ResetStat("MaximumTempReachedCount");
            base.ResetStat("NVRAMWriteCount");
            base.ResetStat("PaperCutCount");
            base.ResetStat("FailedPaperCutCount");
            base.ResetStat("PrinterFaultCount");
            base.ResetStat("ReceiptCharacterPrintedCount");
            base.ResetStat("ReceiptCoverOpenCount");
            base.ResetStat("ReceiptLineFeedCount");
            base.ResetStat("ReceiptLinePrintedCount");
        }

        /// <summary>
        /// Writes the same value to all twelve counters one at a time, sleeping 100 ms after each,
        /// so the call blocks for at least 1.2 seconds.
        /// </summary>
        public override void UpdateStat(Object val)
        {
            UpdateStat("HoursPoweredCount", val);
            Thread.Sleep(100);
            UpdateStat("CommunicationErrorCount", val);
            Thread.Sleep(100);
            UpdateStat("BarcodePrintedCount", val);
            Thread.Sleep(100);
            UpdateStat("MaximumTempReachedCount", val);
            Thread.Sleep(100);
            UpdateStat("NVRAMWriteCount", val);
            Thread.Sleep(100);
            UpdateStat("PaperCutCount", val);
            Thread.Sleep(100);
            UpdateStat("FailedPaperCutCount", val);
            Thread.Sleep(100);
            UpdateStat("PrinterFaultCount", val);
            Thread.Sleep(100);
            UpdateStat("ReceiptCharacterPrintedCount", val);
            Thread.Sleep(100);
            UpdateStat("ReceiptCoverOpenCount", val);
            Thread.Sleep(100);
            UpdateStat("ReceiptLineFeedCount", val);
            Thread.Sleep(100);
            UpdateStat("ReceiptLinePrintedCount", val);
            Thread.Sleep(100);
        }

        /// <summary>
        /// Turns a raw reply into the string reported for stat, using ExtractString and then
        /// per-statistic normalizing. Counter values come back as decimal int text or "". Names not
        /// handled below are returned as extracted.
        /// </summary>
        public override String ValidateBytes(byte[] info, String stat)
        {
            String valReceived = ExtractString(info);
            if (stat == "DeviceCategory")
            {
                // The comparison is case-insensitive, but any other category text is returned
                // upper-cased.
                valReceived = valReceived.ToUpper();
                if (valReceived == "POS PRINTER")
                {
                    valReceived = "PosPrinter";
                }
            }
            if ((stat == "ManufactureDate") || (stat == "InstallationDate"))
            {
                // A value of six or fewer characters returns "". An eight-character value ABCDEFGH
                // becomes ABCD/EF/GH.
                if (valReceived.Length > 6)
                {
                    // The slash at 6 goes in first so that position 4 still refers to the original
                    // characters.
                    valReceived = valReceived.Insert(6, "/");
                    valReceived = valReceived.Insert(4, "/");
                }
                else
                {
                    return "";
                }
            }
            if (stat == "Interface")
            {
                valReceived = valReceived.ToUpper();
                // Once the value is replaced by "USB" the later searches cannot match it, so USB
                // wins over RS232, and RS232 wins over PARALLEL.
                if (valReceived.IndexOf("USB") >= 0) valReceived = "USB";
                if (valReceived.IndexOf("RS232") >= 0) valReceived = "RS232";
                if (valReceived.IndexOf("PARALLEL") >= 0) valReceived = "PARALLEL";
            }
            if ((stat == "HoursPoweredCount")
                || (stat == "CommunicationErrorCount")
                || (stat == "BarcodePrintedCount")
                || (stat == "MaximumTempReachedCount")
                || (stat == "NVRAMWriteCount")
                || (stat == "PaperCutCount")
                || (stat == "FailedPaperCutCount")
                || (stat == "PrinterFaultCount")
                || (stat == "ReceiptCharacterPrintedCount")
                || (stat == "ReceiptCoverOpenCount")
                || (stat == "ReceiptLineFeedCount")
                || (stat == "ReceiptLinePrintedCount")
                )
            {
                // Parse failures, including text that overflows Int64, are caught here and
                // reported as "".
                try
                {
                    Int64 val = Int64.Parse(valReceived);
                    // Clamps to the int range, so "3000000000" is returned as "2147483647".
                    if (val > 2147483647) val = 2147483647;
                    if (val < -2147483648) val = -2147483648;
                    return System.Convert.ToString((int)val, 10);
                }
                catch (Exception)
                {
                    return "";
                }
            }
            else
            {
                return valReceived;
            }
        }


        /// <summary>
        /// Skips the first reply byte and widens each of the next m_dataLength - 2 bytes to a char
        /// without any text decoding. This relies on the inherited m_dataLength describing bytes. A
        /// length below 2 makes the array size negative, and a buffer that is too short raises an
        /// index error; both are caught and return "". With m_dataLength 6, bytes[1] through
        /// bytes[4] become a 4-character string.
        /// </summary>
        String ExtractString(byte[] bytes)
        {
            try
            {
                char[] infoChars = new char[m_dataLength - 2];
                for (int i = 0; i < (m_dataLength - 2); i++)
                {
                    infoChars[i] = (char)bytes[i + 1];
                }
                return new String(infoChars, 0, infoChars.Length);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Counts bytes of 32 or more, so control bytes are excluded and bytes above 127 are
        /// counted. Print returns this value.
        /// </summary>
        int NoOfPrintableChars(byte[] data)
        {
            int i = 0;
            for (int m = 0; m < data.Length; m++)
                if (data[m] >= 32) i++;
            return i;
        }

        /// <summary>
        /// Each char is cast to byte, which keeps only its low 8 bits; for example, U+20AC becomes
        /// 0xAC.
        /// </summary>
        byte[] ConvertStrToByte(String convString)
        {

            int i = 0;
            byte[] bytes = new byte[convString.Length];
            foreach (char c in convString)
            {
                bytes[i++] = (byte)c;
            }

            return bytes;
        }
        /// <summary>
        /// Returns the printable-byte count when WriteComm succeeds and -1 when it fails; the
        /// byte[] overload behaves the same way.
        /// </summary>
        public int Print(String data)
        {
            byte[] buffer;

            buffer = this.ConvertStrToByte(data);
            if (WriteComm(buffer, buffer.Length, (int)DataType.Normal))
                return NoOfPrintableChars(buffer);
            else
                return -1;

        }
        public int Print(byte[] buffer)
        {
            if (WriteComm(buffer, buffer.Length, (int)DataType.Normal))
                return NoOfPrintableChars(buffer);
            else
                return -1;

        }

        public bool InitPrinter(String path, int baud, String parity)
        {
            // Registering the status handler here routes all status traffic from the port into the
            // decoding below.
            if (OpenRequiredDevice(path, OnDataReceivedPP7000PrinterStatusDriven, 3, baud))
                return true;
            else
                return false;
        }
        /// <summary>
        /// CloseDevice runs in finally, so the port is closed even when StoreStat throws; that
        /// exception still propagates to the caller.
        /// </summary>
        public void UnInitPrinter()
        {
            try
            {
                base.StoreStat();
            }
            finally
            {
                CloseDevice();
            }
        }

        /// <summary>
        /// Adapts WriteComm to the two-argument writer that PrinterEpsonCommands takes, always
        /// using DataType.Normal.
        /// </summary>
        bool WriteCommEpson(byte[] buff, int count)
        {
            return WriteComm(buff, count, (int)DataType.Normal);
        }

        /// <summary>
        /// Dispatches on the event code. For code 2 the data must be whole 4-byte blocks: a count
        /// of 8 decodes two blocks in order, while a count of 6 drops the whole batch. Code 3 with
        /// any data is taken as the initial state. Code 4 reports busy or not busy from the first
        /// byte only.
        /// </summary>
        void OnDataReceivedPP7000PrinterStatusDriven(byte[] RxData, int count, int dwEvents)
        {
            if (dwEvents == 2)
            {
                if (count % 4 == 0)
                {
                    Debug.WriteLine("State change enter");
                    for (int i = 0; i < (count / 4); i++)
                    {
                        _NewStatus[0] = RxData[4 * i];
                        _NewStatus[1] = RxData[4 * i + 1];
                        _NewStatus[2] = RxData[4 * i + 2];
                        _NewStatus[3] = RxData[4 * i + 3];

                        SetNewStatus();
                    }
                    Debug.WriteLine("State change exit");
                }
            }
            if (dwEvents == 3)
            {
                if (count > 0) SetInitialState(RxData);
            }
            else if (dwEvents == 4)
            {
                // Only 0x01 means busy; every other value is reported as not busy. Byte 0 is read
                // without checking count.
                if (RxData[0] == 0x01)
                {
                    Debug.WriteLine("Busy");
                    PrinterStatusReceivedDelegate(StatusBusy, true, false);
                }
                else
                {
                    PrinterStatusReceivedDelegate(StatusBusy, false, false);
                    Debug.WriteLine("OK");
                }
            }

        }

        /// <summary>
        /// Reports only transitions against _LastStatus, flag group by flag group, in a fixed
        /// order: offline, cover, errors, paper near end, paper end. Byte 3 of the block is not
        /// examined.
        /// </summary>
        void SetNewStatus()
        {
            //Offline status
            if ((_NewStatus[0] & 0x08) != (_LastStatus[0] & 0x08))
            {
                if ((_NewStatus[0] & 0x08) != 0)
                {
                    PrinterStatusReceivedDelegate(StatusOffOffline, false, true);
                    // Only this bit changes, so the cover bit in byte 0 keeps its own remembered
                    // value.
                    _LastStatus[0] = (_LastStatus[0] |= 0x08);
                }
                else
                {
                    PrinterStatusReceivedDelegate(StatusOnline, false, false);
                    _LastStatus[0] = (byte)(_LastStatus[0] & ~0x08);
                }
            }
            //Cover status
            if ((_NewStatus[0] & 0x20) != (_LastStatus[0] & 0x20))
            {
                if ((_NewStatus[0] & 0x20) != 0)
                {
                    PrinterStatusReceivedDelegate(StatusCoverOpen, false, true);
                    _LastStatus[0] = (_LastStatus[0] |= 0x20);
                }
                else
                {
                    PrinterStatusReceivedDelegate(StatusCoverOK, false, false);
                    // After the cover closes, a not-busy report is sent together with
                    // StatusCoverOK.
                    PrinterStatusReceivedDelegate(StatusBusy, false, false);
                    _LastStatus[0] = (byte)(_LastStatus[0] & ~0x20);
                }
            }
            //Common Errors
            if ((_NewStatus[1] & 0x6D) !=
                (_LastStatus[1] & 0x6D))
            {
                // Any change within mask 0x6D produces at most one report, picked by priority:
                // fatal 0x04, non-fatal 0x08, recoverable 0x20, then communication 0x40. A change
                // in bit 0x01 alone matches no branch, so it updates _LastStatus[1] without a
                // callback.
                if ((_NewStatus[1] & 0x04) != 0)
                    PrinterStatusReceivedDelegate(StatusFatalError, false, true);
                else if ((_NewStatus[1] & 0x08) != 0)
                    PrinterStatusReceivedDelegate(StatusNonFatalError, false, true);
                else if ((_NewStatus[1] & 0x20) != 0)
                    PrinterStatusReceivedDelegate(StatusRecoverableError, false, true);
                else if ((_NewStatus[1] & 0x40) != 0)
                    PrinterStatusReceivedDelegate(StatusCommunicationError, false, true);
                else if ((_NewStatus[1] & 0x6D) == 0)
                    PrinterStatusReceivedDelegate(StatusNoError, false, false);

                _LastStatus[1] = (byte)(0x6D & _NewStatus[1]);
            }

            // Paper Near End Detection
            if ((_NewStatus[2] & 0x03) != (_LastStatus[2] & 0x03))
            {
                if ((_NewStatus[2] & 0x03) != 0)
                    PrinterStatusReceivedDelegate(StatusReceiptNearEmpty, false, true);
                else
                    PrinterStatusReceivedDelegate(StatusReceiptPaperOK, false, false);

                // Each byte 2 bit pair is merged into _LastStatus[2] separately, so one pair's
                // update keeps the other's remembered bits. For example, with last 0x0C and new
                // 0x01, near-end is reported and last becomes 0x0D. The end check then reports
                // paper OK and sets last to 0x01.
                _LastStatus[2] = (byte)((_LastStatus[2] & 0x0C) | (_NewStatus[2] & 0x03));

            }

            // Paper End Detection
            if ((_NewStatus[2] & 0x0C) != (_LastStatus[2] & 0x0C))
            {
                if ((_NewStatus[2] & 0x0C) != 0)
                    PrinterStatusReceivedDelegate(StatusReceiptEmpty, false, true);
                else
                    PrinterStatusReceivedDelegate(StatusReceiptPaperOK, false, false);

                _LastStatus[2] = (byte)((_LastStatus[2] & 0x03) | (_NewStatus[2] & 0x0C));
            }
        }

        /// <summary>
        /// Reports every flag unconditionally from a layout that differs from the 4-byte blocks.
        /// Byte 0 bit 0x08 means offline, byte 1 bit 0x04 means cover open, and byte 2 bits 0xED
        /// report offline again. In byte 3, 0x0C means near end and 0x60 means paper end.
        /// _LastStatus is not updated, so later blocks are still compared against earlier values.
        /// state must hold at least four bytes.
        /// </summary>
        void SetInitialState(byte[] state)
        {
            Debug.WriteLine("SetInitialState called.");

            if ((state[0] & 0x08) != 0)
                PrinterStatusReceivedDelegate(StatusOffOffline, false, true);
            else
                PrinterStatusReceivedDelegate(StatusOnline, false, false);

            if ((state[1] & 0x04) != 0)
                PrinterStatusReceivedDelegate(StatusCoverOpen, false, true);
            else
                PrinterStatusReceivedDelegate(StatusCoverOK, false, false);

            if ((state[2] & 0xED) != 0)
                PrinterStatusReceivedDelegate(StatusOffOffline, false, true);

            if ((state[3] & 0x0C) != 0)
                PrinterStatusReceivedDelegate(StatusReceiptNearEmpty, false, true);
            else
                PrinterStatusReceivedDelegate(StatusReceiptPaperOK, false, false);

            // When both byte 3 pairs are clear, StatusReceiptPaperOK is reported a second time
            // here.
            if ((state[3] & 0x60) != 0)
                PrinterStatusReceivedDelegate(StatusReceiptEmpty, false, true);
            else if ((state[3] & 0x0C) == 0)
                PrinterStatusReceivedDelegate(StatusReceiptPaperOK, false, false);

            // Set comes last, so a waiter resumes only after every initial-state callback has
            // returned.
            _InitialStatusGotPP7000.Set();

        }

        /// <summary>
        /// Sends this three-byte sequence with data type 4 instead of DataType.Normal and ignores
        /// the result of WriteComm.
        /// </summary>
        public void InitializeStatus()
        {
            byte[] stat = { 0x20, (byte)'5', (byte)'\'' };
            int count = 3;
            WriteComm(stat, count, 4);
        }

    }
}
