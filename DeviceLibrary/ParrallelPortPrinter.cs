/*
 * Drives a parallel-port POS printer on top of ParallelPortSocketListner. InitPrinter opens the
 * port and registers OnDataReceivePosPrinter, which the base calls for every incoming packet that
 * is not a statistics reply or a disconnect notice. Status packets become calls on the delegate
 * given to the constructor. For change packets, SetNewStatus compares each 4-byte frame with the
 * bits saved in _LastStatus, so only changes are reported. The statistics overrides map statistic
 * names to the request and update bytes the base class sends, and turn raw replies into strings.
 * Print and InitializeStatus write through the base WriteComm, while the Epson helper writes
 * through WriteCommEpson.
 */
namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
	using System;
	using System.Diagnostics;
	using System.Threading ;


	/// <summary>
	/// ParrallelPortPrinter drives a POS printer on the parallel port using ESC POS commands.
	/// </summary>
    public class ParrallelPortPrinter
         : ParallelPortSocketListner,IDisposable
	{
        /// <summary>
        /// Receivers get a status code, a busy flag and an error flag. The code is an
        /// AsteriskDevice constant, a sum with BASE_ERROR, or -1 when SetNewStatus sees the byte-1
        /// error bits all clear. The busy flag is true only for the single-byte 0x01 reply.
        /// </summary>
        public delegate void PrinterStatusReceived(int Status, bool busy, bool error);

        /// <summary>
        /// Command builder created in the constructor; everything it sends goes through
        /// WriteCommEpson as DATA_PRINTER_COMMAND data.
        /// </summary>
        public PrinterEpsonCommands Epson;
        
        /// <summary>
        /// Flag to indicate the reception Printer status
        /// </summary>		
	    private int _PendingStatus = 0;

        /// <summary>
        /// Flag to indicate the reception Printer status
        /// </summary>		
        private byte[] _LastStatus = { 0xff, 0xff, 0xff, 0xff };
        
        /// <summary>
        /// Flag to indicate the reception Printer status
        /// </summary>		
        private byte[] _NewStatus = { (byte)0x16, (byte)0x12, (byte)0x12, (byte)0x12 };

        /// <summary>
        /// Set once by the constructor and called from the data handlers below for every status
        /// notification.
        /// </summary>
        PrinterStatusReceived PrinterStatusReceivedDelegate = null;

        /// <summary>
        /// Created unsignaled and set only at the end of SetInitialState; nothing in this class
        /// resets it, so once set it stays set.
        /// </summary>
        public ManualResetEvent _InitialStatusGot = new ManualResetEvent(false);

        /// <summary>
        /// Constructor requires the delegate for status notifications
        /// </summary>
        /// <param name="StatusGot">Delegate to Device Layer to be for status changed 
        /// by driver for all devices and status available at intialistion for the printer
        /// </param>
        public ParrallelPortPrinter(PrinterStatusReceived StatusGot)
        {
            // WriteCommEpson calls WriteCommEx directly, so Epson writes do not wait for the mutex
            // that WriteComm takes around its writes.
            Epson = new PrinterEpsonCommands(new PrinterEpsonCommands.SendCommandsDelegate(WriteCommEpson));

            PrinterStatusReceivedDelegate = StatusGot;
        }


        /// <summary>
        /// InitPrinter has all the initialization code for the POSPrinter
        /// it opens the parallel port device for communication.
        /// </summary>
        /// <returns class="default">If the initialization is success 
        /// </returns>
        public bool InitPrinter(String path)
        {
            // The base stores OnDataReceivePosPrinter and forwards to it every packet whose header
            // is neither CUSTOM_COMMAND nor STATE_CHANGE; the base consumes those two itself for
            // statistics replies and disconnects.
            if (OpenRequiredDevice(path,new OnDataTransmission(OnDataReceivePosPrinter),(int)PortDataType.TYPE_PARALLEL) == true)
                return true;
            else
                return false;
        }
        /// <summary>
        /// UnInitPrinter has all the deinitialization code for the POSPrinter
        /// it calls StoreStat and closesthe device
        /// </summary>
        public void UnInitPrinter()
        {
            // CloseDevice sits in finally so the port is closed even when StoreStat throws, for
            // example when the base has already recorded a disconnect and WriteCommEx refuses to
            // write.
            try
            {
                StoreStat();
            }
            finally
            {
                CloseDevice();
            }
        }
        #region DeviceStatistics Related Methods
        // device statistics handling 
        /// <summary>
        /// GetCanbeUpdateStaticticIndex returns the Index that can be updated
        /// eg: HoursPowered, CommunicationErrors
        /// Any other stat returns an Invalide Statistic exception
        /// </summary>
        /// <param name="setparam">Index to be updated
        /// </param>
        /// <returns>index at which that byte should be kept
        /// </returns>
        public override byte GetCanbeUpdateStaticticIndex(string stat)
        {
            byte _Index = 0;
            // The returned code becomes byte 3 of the 15-byte update command built by the base
            // UpdateStat. Codes 16 to 27 match those GetStaticticIndex puts in the read request
            // for the same names, and only these twelve counters are writable.
            switch (stat)
            {
                case "HoursPoweredCount":				//HoursPowered
                    _Index = 16;
                    break;
                case "CommunicationErrorCount":				//CommunicationErrors
                    _Index = 17;
                    break;
                case "BarcodePrintedCount":				//BarcodePrinted
                    _Index = 18;
                    break;
                case "MaximumTempReachedCount":				//MaximumTempReached
                    _Index = 19;
                    break;
                case "NVRAMWriteCount":				//NVRAMWriteCount
                    _Index = 20;
                    break;
                case "PaperCutCount":				//PaperCut
                    _Index = 21;
                    break;
                case "FailedPaperCutCount":				//FailedPaperCut
                    _Index = 22;
                    break;
                case "PrinterFaultCount":				//PrinterFault
                    _Index = 23;
                    break;
                case "ReceiptCharacterPrintedCount":				//ReceiptCharacterPrinted
                    _Index = 24;
                    break;
                case "ReceiptCoverOpenCount":				//ReceiptCoverOpen
                    _Index = 25;
                    break;
                case "ReceiptLineFeedCount":				//ReceiptLineFeed
                    _Index = 26;
                    break;
                case "ReceiptLinePrintedCount":				//ReceiptLinePrinted
                    _Index = 27;
                    break;
                default:
                    // Informational names such as ModelName land here, so UpdateStat and ResetStat
                    // throw for them after the value check passes and before anything is written.
                    throw new PosControlException("Invalid statistic ", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
            }
            return _Index;
        }

        /// <summary>
        /// The base GetHardwareInfo uses the ref-buffer overload below; this one returns 0 for any
        /// name.
        /// </summary>
        public override byte GetStaticticIndex(string stat)
        {
            return 0;
        }
        /// <summary>
        /// GetStaticticIndex returns the Index that can be written
        /// eg: HoursPowered, CommunicationErrors, all other info statistics
        /// Any other stat returns an Invalid Statistic exception
        /// </summary>
        /// <param name="setparam">Index to be updated
        /// </param>
        /// <param name="buff">byte array to be formulated and returned.
        /// </param>
        /// <returns>Actual length to copy for opost command
        /// </returns>
        public override byte GetStaticticIndex(ref byte[] buff, String stat)
        {
            Byte _Index = 0;
            // The base passes a buffer preset to 0x1d 0x67 0x34 0x00 and sends only as many
            // leading bytes as this returns. Most names set byte 3 and return 4. ManufacturerName,
            // ModelName and FirmwareRevision instead overwrite bytes 1 and 2 and return 3, so byte
            // 3 is not sent; ModelName, for example, sends 0x1d, 'I', 'C'.
            switch (stat)
            {
                // info stats
                case "UnifiedPOSVersion":
                    buff[3] = 1;
                    _Index = 4;
                    break;
                case "DeviceCategory":
                    buff[3] = 2;
                    _Index = 4;
                    break;
                case "ManufacturerName":
                    buff[1] = (Byte)'I';
                    buff[2] = (Byte)'B';
                    _Index = 3;
                    break;
                case "ModelName":
                    buff[1] = (Byte)'I';
                    buff[2] = (Byte)'C';
                    _Index = 3;
                    break;
                case "SerialNumber":
                    buff[3] = 5;
                    _Index = 4;
                    break;
                case "ManufactureDate":
                    buff[3] = 6;
                    _Index = 4;
                    break;
                case "MechanicalRevision":
                    buff[3] = 7;
                    _Index = 4;
                    break;
                case "FirmwareRevision":
                    buff[1] = (Byte)'I';
                    buff[2] = (Byte)'A';
                    _Index = 3;
                    break;
                case "Interface":
                    buff[3] = 8;
                    _Index = 4;
                    break;
                case "InstallationDate":
                    buff[3] = 9;
                    _Index = 4;
                    break;

                // device statistics handling 
                case "HoursPoweredCount":				//HoursPowered
                    buff[3] = 16;
                    _Index = 4;
                    break;
                case "CommunicationErrorCount":				//CommunicationErrors
                    buff[3] = 17;
                    _Index = 4;
                    break;
                case "BarcodePrintedCount":				//BarcodePrinted
                    buff[3] = 18;
                    _Index = 4;
                    break;
                case "MaximumTempReachedCount":				//MaximumTempReached
                    buff[3] = 19;
                    _Index = 4;
                    break;
                case "NVRAMWriteCount":				//NVRAMWriteCount
                    buff[3] = 20;
                    _Index = 4;
                    break;
                case "PaperCutCount":				//PaperCut
                    buff[3] = 21;
                    _Index = 4;
                    break;
                case "FailedPaperCutCount":				//FailedPaperCut
                    buff[3] = 22;
                    _Index = 4;
                    break;
                case "PrinterFaultCount":				//PrinterFault
                    buff[3] = 23;
                    _Index = 4;
                    break;
                case "ReceiptCharacterPrintedCount":				//ReceiptCharacterPrinted
                    buff[3] = 24;
                    _Index = 4;
                    break;
                case "ReceiptCoverOpenCount":				//ReceiptCoverOpen
                    buff[3] = 25;
                    _Index = 4;
                    break;
                case "ReceiptLineFeedCount":				//ReceiptLineFeed
                    buff[3] = 26;
                    _Index = 4;
                    break;
                case "ReceiptLinePrintedCount":				//ReceiptLinePrinted
                    buff[3] = 27;
                    _Index = 4;
                    break;
                default:
                    // Unknown names throw before the base enters its retry loop, so nothing is
                    // written for them.
                    throw new PosControlException("Invalid statistic ", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
            }

            return _Index;
        }


        /// <summary>
        /// Resets all statistics for the device
        /// </summary>
        public override void ResetStat()
        {
            // Each call goes through the base UpdateStat with "0", which unlocks the device,
            // writes, locks it again and sleeps 100 ms. Resetting all twelve counters therefore
            // takes at least 1.2 s.
            ResetStat("HoursPoweredCount");
            ResetStat("CommunicationErrorCount");
            ResetStat("BarcodePrintedCount");
            ResetStat("MaximumTempReachedCount");
            ResetStat("NVRAMWriteCount");
            ResetStat("PaperCutCount");
            ResetStat("FailedPaperCutCount");
            ResetStat("PrinterFaultCount");
            ResetStat("ReceiptCharacterPrintedCount");
            ResetStat("ReceiptCoverOpenCount");
            ResetStat("ReceiptLineFeedCount");
            ResetStat("ReceiptLinePrintedCount");
        }

        /// <summary>
        /// Updates the values for all stats for the device
        /// </summary>
        /// <param name="val">value to be updated for all stats</param>
        public override void UpdateStat(Object val)
        {
            // Each base UpdateStat already sleeps 100 ms after relocking, so these extra sleeps
            // make it about 200 ms per counter. The value is checked before each write, so an
            // invalid value throws on the first counter and no counter is updated.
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
        /// validateBytes validates the each Stasticics response and retuns a UTF String
        /// </summary>
        /// <param name="info">Buffer containing the information</param>
        /// <param name="stat">type of Staticitics</param>
        public override string ValidateBytes(byte[] info, string stat)
        {
            // The base GetHardwareInfo calls this with the last statistics reply. An empty result
            // there counts as a failed read and is retried, up to two attempts in all.
            string str = ExtractString(info);
            if (stat == "DeviceCategory")
            {
                // Compared in upper case so any casing of the reply matches; any other reply is
                // returned upper-cased.
                str = str.ToUpper();
                if (str == "POS PRINTER")
                    str = "PosPrinter";
            }
            if ((stat == "ManufactureDate") || (stat == "InstallationDate"))
            {
                // Replies longer than six characters get a slash after the fourth and after the
                // sixth character. Inserting at 6 first keeps index 4 in place, so 12345678
                // becomes 123456/78 and then 1234/56/78. Shorter replies return empty and are
                // retried.
                if (str.Length > 6)
                {
                    str = str.Insert(6, "/");
                    str = str.Insert(4, "/");
                }
                else
                    return "";
            }
            if (stat == "Interface")
            {
                // The checks run in sequence and each can overwrite the previous result, so a
                // reply containing both RS232 and PARALLEL yields PARALLEL. A reply containing
                // none of the three is returned upper-cased.
                str = str.ToUpper();
                if (str.IndexOf("USB") >= 0)
                    str = "USB";
                if (str.IndexOf("RS232") >= 0)
                    str = "RS232";
                if (str.IndexOf("PARALLEL") >= 0)
                    str = "PARALLEL";
            }
            // Only these two counters are clamped into the Int32 range: 3000000000 parses as Int64
            // and comes back as 2147483647. A non-numeric reply returns an empty string, which the
            // caller treats as a failed read. All other statistics pass through as extracted.
            if ((stat == "HoursPoweredCount") || (stat == "CommunicationErrorCount"))
            {
                // Convert first the String to Signed Long
                // Check for the Limits 

                try
                {
                    Int64 val = Int64.Parse(str);

                    if (val > Int32.MaxValue)
                        val = Int32.MaxValue;

                    if (val < Int32.MinValue)
                        val = Int32.MinValue;

                    return System.Convert.ToString((Int32)val, 10);
                }
                catch (Exception)
                {
                    return "";
                }
            }
            else
                return str;
        }
        #endregion

        /// <summary>
        /// Converts the Byte-Array to a string
        /// </summary>
        /// <param name="bytes">Array of bytes</param>
        /// <returns>String</returns>
        private String ExtractString(Byte[] bytes)
        {
            try
            {
                // m_dataLength is set by the base receive handler to the reply length. The first
                // byte and one trailing byte are dropped, and each byte between them becomes one
                // char. A length of 2 gives an empty string. A length below 2, or a buffer shorter
                // than m_dataLength - 1, throws, and the catch turns that into an empty string.
                Char[] c = new Char[m_dataLength - 2];

                for (int i = 0; i < m_dataLength - 2; i++)
                    c[i] = (char)bytes[i + 1];

                return new String(c, 0, c.Length);
            }
            catch (Exception)
            {
                return "";
            }
        }
		
		#region CommandFining supporting methods

        /// <summary>
        /// Writes Comm for the Epson class
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        bool WriteCommEpson(byte[] buff, int count)
        {
            // Tags Epson output as DATA_PRINTER_COMMAND. Like every WriteCommEx call, it throws
            // PosControlException once the base has recorded a disconnect, rather than returning
            // false.
            return WriteCommEx(buff, count, (int) PortDataType.DATA_PRINTER_COMMAND);
        }

        #endregion // CommandFining supporting methods

        public void InitializeStatus()
        {
            byte[] InitStatusCmd = { 0x20, 0x35, 0x27 };// Printer Control Request 

            int Length = InitStatusCmd.Length;
            // Sent as DATA_PRINTER_STATUS through the mutex-guarded WriteComm; the returned
            // success flag is not used here.
            WriteComm(InitStatusCmd, Length, (int) PortDataType.DATA_PRINTER_STATUS);
        }

        private void OnDataReceivePosPrinter(byte[] RxData, int count, int dwEvents)
        {
            // This test stands apart from the if/else-if chain below, which checks the other
            // headers.
            if (dwEvents == (int)PortHedder.EVENT_PRINTER_STATUS_CHANGE)
            {
                // Status-change payloads are a sequence of 4-byte frames. A count of 8 is handled
                // as bytes 0-3 and then 4-7, each copied into _NewStatus and passed to
                // SetNewStatus in order. Counts not divisible by four produce only the debug
                // trace.
                if ((count % 4) == 0)
                {
                    Debug.WriteLine("State change enter");
                    for (int i = 0; i < (count / 4); i++)
                    {
                        _NewStatus[0] = RxData[0 + 4 * i];
                        _NewStatus[1] = RxData[1 + 4 * i];
                        _NewStatus[2] = RxData[2 + 4 * i];
                        _NewStatus[3] = RxData[3 + 4 * i];
                        SetNewStatus();
                    }
                    Debug.WriteLine("State change exit");
                }
                Debug.WriteLine(count);
            }

            if (dwEvents == (int) PortHedder.EVENT_PRINTER_STATUS_INIT)
            {
                SetInitialState(RxData);
     
            }
            else if (dwEvents == (int) PortHedder.DATA_PRINTER_STATUS)
            {
                // Only single-byte replies are acted on: 0x01 busy, 0x00 ready, 0x03 cover open as
                // an error, 0x02 cover closed. Any other byte or length raises no notification.
                if (count == 1)
                {
                    if (RxData[0] == 0x01)
                    {
                        Debug.WriteLine("Busy");
                        // ERROR_BUSY is sent for both busy and ready; the busy flag tells them
                        // apart.
                        PrinterStatusReceivedDelegate(AsteriskDevice.ERROR_BUSY, true, false);
                    }
                    else if (RxData[0] == 0x00)
                    {
                        PrinterStatusReceivedDelegate(AsteriskDevice.ERROR_BUSY, false, false);
                        Debug.WriteLine("OK");
                    }
                    else if (RxData[0] == 0x03)
                    {
                        Debug.WriteLine("Cover open");
                        PrinterStatusReceivedDelegate(AsteriskDevice.BASE_ERROR + AsteriskDevice.PTR_SUE_COVER_OK, false, true);
                    }
                    else if (RxData[0] == 0x02)
                    {
                        PrinterStatusReceivedDelegate(AsteriskDevice.PTR_SUE_COVER_OK, false, false);
                        Debug.WriteLine("Cover closed");
                    }
                }
            }
        }

        /// <summary>
        /// Compares bit groups of the frame in _NewStatus with _LastStatus, notifies only the
        /// groups that changed, then records the new bits. _LastStatus starts as all 0xff, so on
        /// the first frame every clear bit counts as a change; a byte 0 with bit 0x08 clear reports
        /// PS_ONLINE at once. Byte 3 of the frame is not examined.
        /// </summary>
        private void SetNewStatus()
        {
            // if new status pump the event with the new state and save the new state
            if ((_NewStatus[0] & 8) != (_LastStatus[0] & 8))
            {
                if ((_NewStatus[0] & 8) != 0)
                {
                    PrinterStatusReceivedDelegate(AsteriskDevice.PS_OFF_OFFLINE, false, true);
                    // Only bit 0x08 of _LastStatus[0] is changed, so the cover bit 0x20 checked
                    // below keeps its own history.
                    _LastStatus[0] |= 8;
                }
                else
                {
                    PrinterStatusReceivedDelegate(AsteriskDevice.PS_ONLINE, false, false);
                    _LastStatus[0] &= 0xF7;
                }
            }

            if ((_NewStatus[0] & 32) != (_LastStatus[0] & 32))
            {
                if ((_NewStatus[0] & 32) != 0)
                {
                    PrinterStatusReceivedDelegate(AsteriskDevice.BASE_ERROR + AsteriskDevice.PTR_SUE_COVER_OK, false, true);
                    _LastStatus[0] |= 0x20;
                }
                else
                {
                    PrinterStatusReceivedDelegate(AsteriskDevice.PTR_SUE_COVER_OK, false, false);
                    // A closing cover also reports ERROR_BUSY with busy false, clearing any busy
                    // state reported earlier.
                    PrinterStatusReceivedDelegate(AsteriskDevice.ERROR_BUSY, false, false);
                    _LastStatus[0] &= 0xdf;
                }
            }
            // Mask 109 is 0x6D, covering bits 0x01, 0x04, 0x08, 0x20 and 0x40. When any of them
            // changes, only the first set bit in the order 0x04, 0x08, 0x20, 0x40 is reported, and
            // -1 means all clear. A change that leaves only bit 0x01 set reports nothing but is
            // still stored.
            if ((_NewStatus[1] & 109) != (_LastStatus[1] & 109))
            {
                if ((_NewStatus[1] & 4) != 0)
                    PrinterStatusReceivedDelegate(AsteriskDevice.BASE_ERROR + AsteriskDevice.ERROR_FATAL, false, true);
                else if ((_NewStatus[1] & 8) != 0)
                    PrinterStatusReceivedDelegate(AsteriskDevice.BASE_ERROR + AsteriskDevice.ERROR_NON_FATAL, false, true);
                else if ((_NewStatus[1] & 32) != 0)
                    PrinterStatusReceivedDelegate(AsteriskDevice.BASE_ERROR + AsteriskDevice.ERROR_RECOVERABLE, false, true);
                else if ((_NewStatus[1] & 64) != 0)
                    PrinterStatusReceivedDelegate(AsteriskDevice.BASE_ERROR + AsteriskDevice.ERROR_COMMUNICATION, false, true);
                else if ((_NewStatus[1] & 109) == 0)
                    PrinterStatusReceivedDelegate(-1, false, false);
                // Only the masked bits are stored, so the other bits of byte 1 never count as
                // changes.
                _LastStatus[1] = (byte)((109 & _NewStatus[1]));
            }
            // The two bit pairs of byte 2 are tracked separately: 0x03 for near-empty and 0x0C for
            // empty. Each update rewrites only its own pair in _LastStatus[2], so the comparison
            // that follows still sees the other pair's previous value.
            if ((_NewStatus[2] & 3) != (_LastStatus[2] & 3))
            {
                if ((_NewStatus[2] & 3) != 0)
                    PrinterStatusReceivedDelegate(AsteriskDevice.PTR_SUE_REC_NEAREMPTY, false, true);
                else
                    PrinterStatusReceivedDelegate(AsteriskDevice.PTR_SUE_REC_PAPEROK, false, false);
                _LastStatus[2] = (byte)((_LastStatus[2] & 0x0C) | (_NewStatus[2] & 0x03));
            }
            if ((_NewStatus[2] & 12) != (_LastStatus[2] & 12))
            {
                if ((_NewStatus[2] & 12) != 0)
                    PrinterStatusReceivedDelegate(AsteriskDevice.PTR_SUE_REC_EMPTY, false, true);
                else
                    PrinterStatusReceivedDelegate(AsteriskDevice.PTR_SUE_REC_PAPEROK, false, false);
                _LastStatus[2] = (byte)((_LastStatus[2] & 0x03) | (_NewStatus[2] & 0x0C));
            }
        }

        /// <summary>
        /// Reports every condition once, whether or not it changed. The frame is read with a
        /// different layout from the change frames, with the cover in byte 1 and paper in byte 3,
        /// and needs at least four bytes. _LastStatus is left untouched. The ManualResetEvent is
        /// set only after all notifications have been delivered.
        /// </summary>
        private void SetInitialState(Byte[] state)
        {
            Debug.WriteLine("SetInitialState called.");
            // if values are zero pump the error event with status initialized
            if ((state[0] & 8) != 0)		// paper absent		8
                PrinterStatusReceivedDelegate(AsteriskDevice.PS_OFF_OFFLINE, false, true);
            else
                PrinterStatusReceivedDelegate(AsteriskDevice.PS_ONLINE, false, false);
            if ((state[1] & 4) != 0)		// cover open
                PrinterStatusReceivedDelegate(AsteriskDevice.BASE_ERROR + AsteriskDevice.PTR_SUE_COVER_OK, false, true);
            else
                PrinterStatusReceivedDelegate(AsteriskDevice.PTR_SUE_COVER_OK, false, false);
            // Mask 237 (0xED) covers every bit of byte 2 except 0x02 and 0x10. Any of them set
            // reports offline, while a clear byte raises no event here.
            if ((state[2] & 237) != 0) // 1110 1101
                PrinterStatusReceivedDelegate(AsteriskDevice.PS_OFF_OFFLINE, false, true);

            if ((state[3] & 0x0C) != 0)
                PrinterStatusReceivedDelegate(AsteriskDevice.PTR_SUE_REC_NEAREMPTY, false, true);
            else
                PrinterStatusReceivedDelegate(AsteriskDevice.PTR_SUE_REC_PAPEROK, false, false);
            // When both 0x0C and 0x60 are clear, PAPEROK is reported by this chain and by the one
            // above.
            if ((state[3] & 0x60) != 0)
                PrinterStatusReceivedDelegate(AsteriskDevice.PTR_SUE_REC_EMPTY, false, true);
            else if ((state[3] & 0x0C) == 0)
                PrinterStatusReceivedDelegate(AsteriskDevice.PTR_SUE_REC_PAPEROK, false, false);
            // event is to be fired
            _InitialStatusGot.Set();
        }

        /// <summary>
        /// Counts bytes at or above 0x20, so control bytes are left out: 'A', 'B', 0x0A counts 2.
        /// Bytes above 0x7F are counted.
        /// </summary>
        private int NoOfPrintableChars(Byte[] data)
        {
            int count = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] >= 0x20)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Each char is cast to byte, keeping only its low 8 bits, so characters above U+00FF lose
        /// their high byte; the array is as long as the string.
        /// </summary>
        private Byte[] ConvertStrToByte(String convString)
        {
            int count = 0;
            Byte[] buffer = new Byte[convString.Length];

            foreach (Char el in convString)
            {
                buffer[count++] = (Byte)el;
            }
            return buffer;
        }
	   /// <summary>
		/// write data to printer
		/// </summary>
		/// <param name="data">data to be printed</param>
		/// <returns>Length of data printed</returns>
        public int Print(String data)
		{
            // Returns the number of bytes at or above 0x20, not the number of bytes written. It
            // returns -1 when the write fails or the WriteComm mutex is not obtained within 2 s.
            Byte[] buff = ConvertStrToByte(data);
            if (WriteComm(buff, buff.Length, (int)PortDataType.DATA_PRINTER_COMMAND))
                return NoOfPrintableChars(buff);
            return -1;
		}

        public int Print(byte[] buffer)
        {
            if (WriteComm(buffer, buffer.Length, (int)PortDataType.DATA_PRINTER_COMMAND))
                return NoOfPrintableChars(buffer);
            return -1;
        }

        /// <summary>
        /// Releases nothing; closing the port is done by UnInitPrinter.
        /// </summary>
        public void Dispose()
        {
        }
	}
}
