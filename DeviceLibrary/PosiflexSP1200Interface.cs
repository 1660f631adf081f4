using System;
using Microsoft.Win32;
using Microsoft.PointOfService;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    /// <summary>
    /// Wraps the SP1200 HID signature pad. Commands go out as feature reports: byte 0 is the report
    /// ID 0 and byte 1 is the command code. Pen data arrives as input reports, read on a background
    /// thread started by OpenSP1200Device.
    /// </summary>
    public class PosiflexSP1200Interface:USBDriver
    {
        /// <summary>
        /// I/O delay: 25ms after writing data.
        /// </summary>
        private const int IO_DELAY = 25;

        private FireDataEventSP1200Interface m_FireEventSP1200Interface;
        /// <summary>
        /// Called on the receive thread. Event 0x02 carries a pen point as high/low bytes of X and
        /// Y; event 0x03 means the pen lifted and carries 0xFF in all four bytes.
        /// </summary>
        public delegate void FireDataEventSP1200Interface(byte Event, byte Xhi, byte Xlo, byte Yhi, byte Ylo);

        //variables
        private bool m_bIsThreadActive = false;
        private string m_FormPath;
        private int eventIndex;
        Thread m_hThread;
        /// <summary>
        /// The Sign, Accept and Clear rectangles are filled by FormSetting from the registry. Each
        /// corner is a pair of 16-bit values, so every field holds 0..65535.
        /// </summary>
        public long m_SignLowerX;
        public long m_SignLowerY;
        public long m_SignUpperX;
        public long m_SignUpperY;
        public long m_AcceptUpperX;
        public long m_AcceptUpperY;
        public long m_AcceptLowerX;
        public long m_AcceptLowerY;
        public long m_ClearLowerX;
        public long m_ClearLowerY;
        public long m_ClearUpperX;
        public long m_ClearUpperY;

        [DllImport("PosifleSP1200SignatureGetIndexString.dll", SetLastError = true)]
        internal static extern int ToggleBackLight(IntPtr m_handle);
        [DllImport("PosifleSP1200SignatureGetIndexString.dll", SetLastError = true)]
        internal static extern int ToggleBuzzer(IntPtr m_handle);
        [DllImport("PosifleSP1200SignatureGetIndexString.dll", SetLastError = true)]
        internal static extern int CalibrationMode(IntPtr m_handle);
        [DllImport("PosifleSP1200SignatureGetIndexString.dll", SetLastError = true)]
        internal static extern int ClearArea(IntPtr m_handle);
        [DllImport("PosifleSP1200SignatureGetIndexString.dll", SetLastError = true)]
        internal static extern int SleepMode(IntPtr m_handle);
        [DllImport("PosifleSP1200SignatureGetIndexString.dll", SetLastError = true)]
        internal static extern int ResetDevice(IntPtr m_handle);
        [DllImport("kernel32.dll")]
        internal static extern bool CancelIo(IntPtr hFile);

        //1 event is for thread stop and 2nd event for receive data.
        private ManualResetEvent[] m_IOCompleteEvent = { new ManualResetEvent(false), new ManualResetEvent(false) };
        
        public PosiflexSP1200Interface()
        {}
        #region "#implementing for abstract class on USBDriver";

        /// <summary>
        /// This function returns Indexvalue for the stat(Statistics) Passed 
        /// this method is overided from USBDriver Parent class
        /// </summary>
        /// <param name="stat">string: stat</param>
        /// <returns>byte</returns>
        public override byte GetStaticticIndex(string stat)
        {
            // Indexes run 1..14. An unknown name throws Illegal, so 0 is never returned.
            byte retValue = 0;
            switch (stat)
            {
                case "UnifiedPOSVersion":
                    retValue = 1;
                    break;
                case "DeviceCategory":
                    retValue = 2;
                    break;
                case "ManufacturerName":
                    retValue = 3;
                    break;
                case "ModelName":
                    retValue = 4;
                    break;
                case "SerialNumber":
                    retValue = 5;
                    break;
                case "ManufactureDate":
                    retValue = 6;
                    break;
                case "MechanicalRevision":
                    retValue = 7;
                    break;
                case "FirmwareRevision":
                    retValue = 8;
                    break;
                case "Interface":
                    retValue = 9;
                    break;
                case "InstallationDate":
                    retValue = 10;
                    break;
                case "HoursPoweredCount":
                    retValue = 11;
                    break;
                case "CommunicationErrorCount":
                    retValue = 12;
                    break;
                case "GoodSignatureReadCount":
                    retValue = 13;
                    break;
                case "FailedSignatureReadCount":
                    retValue = 14;
                    break;
                default:
                    throw new PosControlException("Invalide Statistic",
                        ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
            }
            return retValue;
        }

        /// <summary>
        /// This function Clears the Stat
        /// this method is overided from USBDriver Parent class
        /// </summary>
        public override void ResetStat()
        {

            // Only the four counters are reset; the descriptive statistics are left alone.
            ResettingFromSP1200("FailedSignatureReadCount");
            ResettingFromSP1200("GoodSignatureReadCount");
            ResettingFromSP1200("HoursPoweredCount");
            ResettingFromSP1200("CommunicationErrorCount");
        }

        /// <summary>
        /// This function Updates the Stat
        /// Value passed
        /// this method is overided from USBDriver Parent class
        /// </summary>
        /// <param name="val">Value</param>
        public override void UpdateStat(object val)
        {

            // The same val is written to all four counters.
            UpdatingFromSP1200("FailedSignatureReadCount", val);
            UpdatingFromSP1200("HoursPoweredCount", val);
            UpdatingFromSP1200("GoodSignatureReadCount", val);
            UpdatingFromSP1200("CommunicationErrorCount", val);
        }

        /// <summary>
        /// This function Validates the bytes returned from the Device for the statistics 
        /// by removing the ping
        /// Value passed as array of bytes
        /// this method is overided from USBDriver Parent class
        /// </summary>
        /// <param name="info">values</param>
        /// <param name="stat">Statistic</param>
        /// <returns>string</returns>
        public override string ValidateBytes(byte[] info, string stat)
        {
            // For the four counters, bytes 2..5 hold a little-endian 32-bit count. Example: 10 27
            // 00 00 gives 10000.
            string infoText = ExtractString(info);
            if (stat == "InstallationDate" || stat == "ManufactureDate")
            {
                // An 8-character date string YYYYMMDD becomes YYYY/MM/DD. The slash at 6 goes in
                // first so index 4 still points into the original digits. Strings of 6 characters
                // or fewer give an empty result.
                if (infoText.Length > 6)
                {
                    infoText = infoText.Insert(6, "/");
                    infoText = infoText.Insert(4, "/");
                }
                else
                    return "";
            }
            if (stat == "HoursPoweredCount" || stat == "CommunicationErrorCount"
                || stat == "FailedSignatureReadCount" || stat == "GoodSignatureReadCount")
            {
                UInt32 result = (UInt32)(info[2] + (info[3] << 8) + (info[4] << 16) + (info[5] << 24));
                // Counts above Int32.MaxValue are clamped so callers reading the text as an int
                // cannot overflow.
                if (result > Int32.MaxValue)
                    result = (UInt32)Int32.MaxValue;
                return Convert.ToString(result);
            }
            else
                return infoText;
        }

        #endregion

        /// <summary>
        /// This function Resets the signature pad Runs the Sp1200 Imported methods 
        /// No Params and returns boolean
        /// </summary>
        /// <returns>bool</returns>
        public bool ResetTheSigPad() {
            bool returnValue = false;
            // The native pad calls return 1 on success. Every other value, including failure of
            // the handle, maps to false. The five wrappers below follow the same rule.
            int RetValue = ResetDevice(m_HidHandle);
            if (RetValue == 1)
                returnValue = true;
            return returnValue;
        }

        /// <summary>
        /// This function Toggles Backlight of the signature pad 
        /// Runs the Sp1200 Imported methods 
        /// No Params and returns boolean
        /// </summary>
        /// <returns>bool</returns>
        public bool ToggleBackLightSigPad() {
            bool returnValue = false;
            int RetValue = ToggleBackLight(m_HidHandle);
            if (RetValue == 1)
                returnValue = true;
            return returnValue;
        }

        /// <summary>
        /// This function toggles Buzzer if it's on make it off and vice versa
        /// Runs the Sp1200 Imported methods 
        /// No Params and returns boolean
        /// </summary>
        /// <returns>bool</returns>
        public bool ToggleTheDeviceBuzzer() {
            bool returnValue = false;
            int RetValue = ToggleBuzzer(m_HidHandle);
            if (RetValue == 1)
                returnValue = true;
            return returnValue;
        }

        /// <summary>
        /// This function Calibrates the signature pad
        /// Runs the Sp1200 Imported methods 
        /// No Params and returns boolean
        /// </summary>
        /// <returns>bool</returns>
        public bool CalibrateTheSigPad() {
            bool returnValue = false;
            int RetValue = CalibrationMode(m_HidHandle);
            if (RetValue == 1)
                returnValue = true;
            return returnValue;
        }

        /// <summary>
        /// This function Clears the Device Area
        /// Runs the Sp1200 Imported methods 
        /// No Params and returns boolean
        /// </summary>
        /// <returns>bool</returns>
        public bool ClearTheDeviceArea() {
            bool returnValue = false;
            int RetValue = ClearArea(m_HidHandle);
            if (RetValue == 1)
                returnValue = true;
            return returnValue;
        }

        /// <summary>
        /// This function put sthe Device On Sleep Makes it sleep until the device is awakened
        /// Runs the Sp1200 Imported methods 
        /// No Params and returns boolean
        /// </summary>
        /// <returns>bool</returns>
        public bool SleepTheDevice() {
            bool returnValue = false;
            int RetValue = SleepMode(m_HidHandle);
            if (RetValue == 1)
                returnValue = true;
            return returnValue;
        }

        /// <summary>
        /// This function accesses the Reset Stat Method 
        /// Passed Stat to be reset
        /// Mostly Used for Calling from WEPOS
        /// </summary>
        /// <param name="statistic">string: Statistic</param>
        public void ResettingFromSP1200(string statistic)
        {
            ResetStat(statistic);
        }

        /// <summary>
        /// This function accesses the Update Stat Method 
        /// Passed Stat and the variable to be updated (object type)
        /// Mostly Used for Calling from WEPOS
        /// </summary>
        /// <param name="statistic">string: Statistic</param>
        /// <param name="variable">object: updated Value to be Inserted</param>
        public void UpdatingFromSP1200(string statistic, object variable)
        {
            UpdateStat(statistic, variable);
        }


        /// <summary>
        /// This function retrieves the hardware info for the passed Stat Mostly
        /// Used for Calling from WEPOS
        /// </summary>
        /// <param name="statistic">Statistic</param>
        /// <returns>returns string</returns>
        public string RetrievingFromSP1200(string statistic)
        {
            return GetHardwareInfo(statistic);
        }
        /// <summary>
        /// This function sets the Area of the signature pad
        /// Uses FeatureReportByteLenth Returns True is succeed else Returns false
        /// </summary>
        /// <param name="upperX">int: upperX</param>
        /// <param name="upperY">int: upperY</param>
        /// <param name="lowerX">int: lowerX</param>
        /// <param name="lowerY">int: lowerY</param>
        /// <returns>bool</returns>
        public bool PadSetAreaforTheDevice( int upperX, int upperY, int lowerX, int lowerY)
        {
            // Each corner value is sent as 16 bits, low byte first, and bits above 16 are dropped.
            // Example: upperX 319 becomes 3F 01.
            byte[] outData = new byte[m_FeatureReportByteLength];
            outData[0] = 0x00;
            outData[1] = 0xc7;
            outData[2] = (byte)(upperX & 0xFF);
            outData[3] = (byte)((upperX & 0xFF00)>>8);
            outData[4] = (byte)((upperY & 0xFF));
            outData[5] = (byte)((upperY & 0xFF00)>>8);
            outData[6] = (byte)((lowerX & 0xFF));
            outData[7] = (byte)((lowerX & 0xFF00)>>8);
            outData[8] = (byte)((lowerY & 0xFF));
            outData[9] = (byte)((lowerY & 0xFF00)>>8);

            if (!NativeMethods.HidD_SetFeature(m_HidHandle, outData, m_FeatureReportByteLength))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This function Toggles the Touch of the signature pad
        /// Uses FeatureReportByteLenth Returns True is succeed else Returns false
        /// </summary>
        /// <param name="IsEnable">bool:Status</param>
        /// <returns>bool</returns>
        public bool ToggleTouchTheSignaturePadArea(bool IsEnable)
        {
            byte[] outData = new byte[m_FeatureReportByteLength];
            // Byte 2 is 1 to accept touches and 0 to ignore them.
            outData[1] = 0xc6;
            if (IsEnable)
                outData[2] = 0x01;
            else
                outData[2] = 0x00;

            if (!NativeMethods.HidD_SetFeature(m_HidHandle, outData, m_FeatureReportByteLength))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This function Loads the specified bitmap To the device
        /// Uses FeatureReportByteLenth Returns True is succeed else Returns false
        /// </summary>
        /// <param name="bitmapName">string:Bitmap Name</param>
        /// <returns>bool</returns>
        public bool LoadBitmap(string bitmapName)
        {
            // File bytes before offset 62 are skipped as header. Pixel rows are read forward from
            // there.
            int entry = 62;    //for starting the bitmap.
            byte[] outData = new byte[m_FeatureReportByteLength];
            System.IO.FileStream fileLoc = null;
            try
            {
                fileLoc = System.IO.File.Open(bitmapName, FileMode.Open);
                byte[] data = new byte[fileLoc.Length];
                fileLoc.Read(data, 0, (int)fileLoc.Length);
                // for 320*240 bitmap
                for (int i = 239; i >= 0; i--)
                {
                    // Stops once the file runs out, so a short file sends fewer rows. The rows
                    // already sent stay on the pad.
                    if (entry >= data.Length - 1)
                        break;
                    for (int j = 0; j < (m_FeatureReportByteLength - 3); j++)   //63-3=60 data after the header(1,2,3) bytes. 
                    {
                        outData[j+3] = data[entry];
                        // Bits are inverted before sending, so a set bit in the file is sent as
                        // clear.
                        outData[j+3] ^= 0xFF;                                   // invert the data
                        entry++;
                    }
                    outData[0] = 0;
                    outData[1] = 0xc8;
                    outData[2] = (byte)i;

                    if (!NativeMethods.HidD_SetFeature(m_HidHandle, outData, m_FeatureReportByteLength))
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                 // Any exception (a missing file, an I/O error, an index past the file data) is
                 // reported as NoExist. A feature report that the device refuses returns false
                 // instead.
                 throw new PosControlException("The Configuration tool does not setup the given bitmap correctly to load it",
                        ErrorCode.NoExist);
            }
            finally
            {
                if (fileLoc != null)
                    fileLoc.Close();
            }
            return true;
        }

        /// <summary>
        /// This function Sends the Good Signature indicator to the device
        /// Uses FeatureReportByteLenth Returns True is succeed else Returns false
        /// </summary>
        /// <returns>bool</returns>
        public bool GoodSignature()
        {
            byte[] outData = new byte[m_FeatureReportByteLength];
            outData[1] = 0xf1;
            if (m_HidHandle == NativeMethods.INVALID_HANDLE_VALUE)
                return false;

            if (!NativeMethods.HidD_SetFeature(m_HidHandle, outData, m_FeatureReportByteLength))
            {
                return false;
            }
            // Gives the pad IO_DELAY ms to act on the indicator before the next command can be
            // sent.
            Thread.Sleep(IO_DELAY);
            return true;
        }

        /// <summary>
        /// This function Sends the Fail Signature indicator to the device
        /// Uses FeatureReportByteLenth Returns True is succeed else Returns false
        /// </summary>
        /// <returns>bool</returns>
        public bool FailedSignature()
        {
            byte[] outData = new byte[m_FeatureReportByteLength];
            outData[1] = 0xf2;
            if (m_HidHandle == NativeMethods.INVALID_HANDLE_VALUE)
                return false;

            if (!NativeMethods.HidD_SetFeature(m_HidHandle, outData, m_FeatureReportByteLength))
            {
                return false;
            }
            Thread.Sleep(IO_DELAY);
            return true;
        }
        #region threadFunction
        /// <summary>
        /// This function Recieves Data from the device and fires it to the Device Event.
        /// </summary>
        private void ReceiveData()
        {
            IntPtr nonManagedBuffer = IntPtr.Zero;
            m_bIsThreadActive = true;
            int numberOfBytesRead = 0;
            bool success = false;

            NativeMethods.OVERLAPPED hidOverlapped = new NativeMethods.OVERLAPPED();
            // Index 0 of m_IOCompleteEvent stops the thread; index 1 is signaled by the overlapped
            // read.
            hidOverlapped.hEvent = m_IOCompleteEvent[1].Handle;
            hidOverlapped.Offset = 0;
            hidOverlapped.OffsetHigh = 0;

            nonManagedBuffer = Marshal.AllocHGlobal(m_InputReportByteLength);
            byte[] inData = new byte[m_InputReportByteLength];
            
            while (m_bIsThreadActive)
            {

                try
                {
                    // The last error is cleared so ERROR_IO_PENDING below comes from this ReadFile
                    // alone.
                    NativeMethods.SetLastError(0);
                    success = NativeMethods.ReadFile(m_HidHandle, nonManagedBuffer, m_InputReportByteLength, out numberOfBytesRead, ref hidOverlapped);
                    if (!success)
                    {
                        if (Marshal.GetLastWin32Error() == NativeMethods.ERROR_IO_PENDING)
                        {
                            eventIndex = WaitHandle.WaitAny(m_IOCompleteEvent);
                            // Stop is checked before data, so a stop request wins when both events
                            // are set.
                            if (m_IOCompleteEvent[0].WaitOne(1, true))
                            {
                                m_IOCompleteEvent[0].Reset();
                                // The pending read is cancelled, then waited on with bWait true.
                                // This keeps nonManagedBuffer from being freed below while the
                                // driver can still write into it.
                                CancelIo(m_HidHandle);
                                NativeMethods.GetOverlappedResult(m_HidHandle, ref hidOverlapped, out numberOfBytesRead, true);
                                break;
                            }
                            if (m_IOCompleteEvent[1].WaitOne(1, true))
                            {
                                m_IOCompleteEvent[1].Reset();
                                // For a completed read this fills numberOfBytesRead. Only a
                                // full-length report is passed on.
                                NativeMethods.GetOverlappedResult(m_HidHandle, ref hidOverlapped, out numberOfBytesRead, false);
                            }
                           
                        }
                    }
                }
                catch (Exception)
                {
                    Debug.WriteLine("fail to read");
                }

                if (numberOfBytesRead == m_InputReportByteLength)
                {
                    Marshal.Copy(nonManagedBuffer, inData, 0, m_InputReportByteLength);
                    
                    // Bytes 2..5 are X low, X high, Y low, Y high. All four at zero is taken as
                    // pen up.
                    if (inData[3] == 0x00 && inData[2] == 0x00 && inData[5] == 0x00 && inData[4] == 0x00)
                    {
                        m_FireEventSP1200Interface.Invoke(0x03, 0xff, 0xff, 0xff, 0xff);
                        Debug.WriteLine("Pen lifted");
                    }
                    else
                    {
                        m_FireEventSP1200Interface.Invoke(0x02, inData[3], inData[2], inData[5], inData[4]);
                        Debug.WriteLine("Data Event Fired");
                    }
                }

                // Covers reads that complete at once without ERROR_IO_PENDING, where the stop
                // event is not otherwise checked.
                if (m_IOCompleteEvent[0].WaitOne(1, true))
                {
                        break;
                }
            }

            // CloseTheSignaturePad polls this flag, so it is cleared only after the loop has left
            // the read.
            m_bIsThreadActive = false;
            if (nonManagedBuffer != IntPtr.Zero) Marshal.FreeHGlobal(nonManagedBuffer);

            return;
        }
        #endregion

        /// <summary>
        /// This function loads the form settings from the registry, loads its bitmap
        /// and sets the signature area. Returns True is succeed else Returns false
        /// </summary>
        /// <param name="formName">string: form name</param>
        /// <returns>bool</returns>
        public bool FormSetting(string formName) {
            RegistryKey rk = null;
            try
            {
                object lValue;
                RegistryKey registry = Registry.LocalMachine;
                // The form name is appended to the key path as given. A missing key leaves rk
                // null, and the exception that follows is reported as NoExist.
                rk = registry.OpenSubKey("SOFTWARE\\Posiflex Inc.\\Posiflex_OPOS.NET_ServiceObjects\\SignatureCapture\\SignaturePadType\\SP1200\\" + formName + "\\");

                m_FormPath = (string)rk.GetValue("BmpPath");
                // If the bitmap fails, the method returns before any area or touch setting is
                // changed.
                if (!LoadBitmap(m_FormPath))
                    return false;
                // Each registry DWORD packs X in the high 16 bits and Y in the low 16. Example:
                // 0x0014000A gives X 20, Y 10.
                lValue = rk.GetValue("SignUpperLeft");
                m_SignUpperX = (0xFFFF0000 & (int)lValue)>>16;
                m_SignUpperY = 0xFFFF & (int)lValue;
                lValue = rk.GetValue("SignBotomRight");
                m_SignLowerX = (0xFFFF0000 & (int)lValue) >> 16;
                m_SignLowerY = 0xFFFF & (int)lValue;
                lValue = rk.GetValue("AcceptUpperLeft");
                m_AcceptUpperX = (0xFFFF0000 & (int)lValue) >> 16;
                m_AcceptUpperY = 0xFFFF & (int)lValue;
                lValue = rk.GetValue("AcceptBottomRight");
                m_AcceptLowerX = (0xFFFF0000 & (int)lValue) >> 16;
                m_AcceptLowerY = 0xFFFF & (int)lValue;
                lValue = rk.GetValue("ClearUpperLeft");
                m_ClearUpperX = (0xFFFF0000 & (int)lValue) >> 16;
                m_ClearUpperY = 0xFFFF & (int)lValue;
                lValue = rk.GetValue("ClearBottomRight");
                m_ClearLowerX = (0xFFFF0000 & (int)lValue) >> 16;
                m_ClearLowerY = 0xFFFF & (int)lValue;

                // The area is set only after the form bitmap is on screen, and touch is enabled
                // last. Pen events can start only once the signing area is in place.
                if (!PadSetAreaforTheDevice((int)m_SignUpperX,
                        (int)m_SignUpperY, (int)m_SignLowerX,
                        (int)m_SignLowerY))
                    throw new PosControlException("The Device is busy right now",
                        ErrorCode.Busy); 
                if (!ToggleTouchTheSignaturePadArea(true))
                    throw new PosControlException("The Device is busy right now",
                        ErrorCode.Busy);

                return true;
            }
            catch (PosControlException)
            {
                // Rethrown unchanged so that Busy errors are not turned into NoExist below.
                throw;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                throw new PosControlException("Unable to perform the operation Since Installtion hasn't done Properly",
                            ErrorCode.NoExist);
            }
            finally
            {
                if (rk != null)
                    rk.Close();
            }
        }
        
        /// <summary>
        /// This function Releases the Device it's area the one Before acquiring
        /// No Params
        /// Runs the Sp1200 Imported methods 
        /// </summary>
        public void ReleaseTheDevice()
        {
            ToggleTouchTheSignaturePadArea(false);
            // Restores the whole 320x240 screen as the active area.
            PadSetAreaforTheDevice(0,0,319,239);
            ClearTheDeviceArea();
        }

        /// <summary>
        /// This function ends the signature: disables the touch and clears the area
        /// No Params
        /// Runs the Sp1200 Imported methods 
        /// </summary>
        public void EndSignature()
        {
            Thread.Sleep(100);
            ToggleTouchTheSignaturePadArea(false);
            ClearTheDeviceArea();
        }

        /// <summary>
        /// This function Closes the SignaturePad Device
        /// No Params
        /// </summary>
        public void CloseTheSignaturePad()
        {

            SaveRam();
            // The receive thread is stopped and awaited before the handle closes, so no read is
            // pending on a closed handle.
            m_IOCompleteEvent[0].Set();
            while (m_bIsThreadActive) Thread.Sleep(100);
            
            CloseDevice();
        }

        /// <summary>
        /// This function Opens the SignaturePad Device and starts the receive thread
        /// Returns True is succeed else Returns false
        /// </summary>
        /// <param name="path">string: device path</param>
        /// <param name="fn">data event callback</param>
        /// <returns>bool</returns>
        public bool OpenSP1200Device(string path, FireDataEventSP1200Interface fn)
        {
            if (OpenDeviceWithFileAttributes(path))
            {
                m_FireEventSP1200Interface = fn;
                // The flag is set before the thread starts so that a close issued right away still
                // waits for the thread. The events are reset so a stop left over from an earlier
                // close does not end the new thread at once.
                m_bIsThreadActive = true;
                m_IOCompleteEvent[0].Reset();
                m_IOCompleteEvent[1].Reset();
                m_hThread = new Thread(new ThreadStart(this.ReceiveData));
                m_hThread.Priority = System.Threading.ThreadPriority.Normal;
                m_hThread.Start();
                m_hThread.IsBackground = true;
                return true;
                    
            }
            else
                return false;
        }
    }
}
