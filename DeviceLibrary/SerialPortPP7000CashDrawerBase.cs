using System;
using System.Diagnostics;
using System.Threading;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    /// <summary>
    /// Functions for drawer
    /// </summary>
    public class SerialPortPP7000CashDrawerBase:SerialPortPP7000SocketListner
    {

        #region Public Delegate Methods, Events
        public delegate void DrawerStatusChanged(bool Opened);

        DrawerStatusChanged m_fpDrawerStatusChanged;
        #endregion

        #region Constructor
        /// <summary>
        /// Stores the callback that is notified when the drawer status changes
        /// </summary>
        /// <param name="fn"></param>
        public SerialPortPP7000CashDrawerBase(DrawerStatusChanged fn)
        {
            m_fpDrawerStatusChanged = fn;
        }
        #endregion

        #region Cash Drawer Specific Commands
        /// <summary>
        /// Status records are handled only for event code 2 and are four bytes each. A count that
        /// is not a multiple of four drops the whole packet. Each record fires one callback,
        /// passing true when bit 0x04 of its first byte is clear, so 8 bytes give two calls in
        /// order. A null callback from the constructor makes this throw NullReferenceException.
        /// </summary>
        private void OnDataReceivedCashDrawer(byte[] data, int count, int hedder)
        {
            if (hedder == 2)
                if ((count % 4) == 0)
                    for (int i = 0; i < (count / 4); i++)
                        m_fpDrawerStatusChanged(!((data[4 * i] & 0x04) == 0x04));
        }

        /// <summary>
        /// Sends the command for openning drawer
        /// </summary>
        public void OpenDrawer()
        {
            byte[] data = {0x1B,0x70,0x00,0x80,0x80 };
            // WriteComm returns false without sending if the write mutex is not obtained within 2
            // seconds. That result is ignored here.
            WriteComm(data, data.Length, (int)DataType.Normal);

        }
        #endregion

        #region CashDrawer General Commands
        public bool InitCashDrawer(string path, int baud, string parity)
        {
            
            // The baud rate is passed to OpenRequiredDevice as its last argument and reaches the
            // device as ASCII digits.
            if (OpenRequiredDevice(path, OnDataReceivedCashDrawer, 4, baud))
            {
                Debug.WriteLine("The initialize work");
                return true;
            }
            else
            {
                Debug.WriteLine("The initialize not work");
                return false;
            }
        }

        public void UnInitCashDrawer()
        {
            // CloseDevice runs in finally so the port is released even when StoreStat throws, as
            // WriteCommEx does after a disconnect.
            try
            {
                StoreStat();
            }
            finally
            {
                CloseDevice();
            }
        }
        
        #endregion

        #region SerialPortPP7000CashDrawer Implementation Specific to PosiflexWEPOS_CashDrawer

        /// <summary>
        /// This function returns Indexvalue for the stat(Statistics) Passed 
        /// this method is overided from the Parent class
        /// </summary>
        /// <param name="stat">string: stat</param>
        /// <returns>byte</returns>
        public override byte GetStaticticIndex(string stat)
        {
            return (byte)0;
        }

        /// <summary>
        /// This function Clears the Stat
        /// this method is overided from the Parent class
        /// </summary>
        public override void ResetStat()
        {
            ResetStat("CommunicationErrorCount");
            ResetStat("HoursPoweredCount");
        }

        /// <summary>
        /// This function Updates the Stat
        /// Value passed
        /// this method is overided from the Parent class
        /// </summary>
        /// <param name="val">Value</param>
        public override void UpdateStat(object val)
        {
            // Both counters receive the same value. Each base UpdateStat sleeps 300 ms, so
            // together with these pauses one call takes at least 800 ms.
            UpdateStat("CommunicationErrorCount", val);
            Thread.Sleep(100);
            UpdateStat("HoursPoweredCount", val);
            Thread.Sleep(100);
        }

        /// <summary>
        /// This function Validates the bytes returned from the Device for the statistics 
        /// by removing the ping
        /// Value passed as array of bytes
        /// this method is overided from the Parent class
        /// </summary>
        /// <param name="info">values</param>
        /// <param name="stat">Statistic</param>
        /// <returns>string</returns>
        public override string ValidateBytes(byte[] info, string stat)
        {
            string infoText = ExtractString(info);
            if (stat == "DeviceCategory")
            {
                infoText = infoText.ToUpper();
                if (infoText == "POS PRINTER")
                    infoText = "CashDrawer";
            }
            if (stat == "ManufactureDate" || stat == "InstallationDate")
            {
                // Needs at least seven characters. Inserting at 6 before 4 keeps index 4 on the
                // original text, so "abcdefgh" becomes "abcd/ef/gh".
                if (infoText.Length > 6)
                {
                    infoText = infoText.Insert(6, "/");
                    infoText = infoText.Insert(4, "/");
                }
                else
                    return "";
            }
            if (stat == "Interface")
            {
                infoText = infoText.ToUpper();
                // The checks run in this order, and each replacement text matches no later check.
                // So USB wins over RS232, and RS232 wins over PARALLEL. Text containing none of
                // them stays upper-cased.
                if (infoText.IndexOf("USB") >= 0)
                    infoText = "USB";
                if (infoText.IndexOf("RS232") >= 0)
                    infoText = "RS232";
                if (infoText.IndexOf("PARALLEL") >= 0)
                    infoText = "PARALLEL";
            }
            if (stat == "HoursPoweredCount" || stat == "CommunicationErrorCount")
            {
                try
                {
                    // Values are clamped to the Int32 range, so "3000000000" returns "2147483647".
                    // Empty or non-numeric text, or a number beyond Int64, returns "".
                    Int64 result = Int64.Parse(infoText);
                    if (result > int.MaxValue) result = int.MaxValue;
                    if (result < int.MinValue) result = int.MinValue;
                    return Convert.ToString(result, 10);
                }
                catch (Exception)
                {
                    return "";
                }
            }
            else
                return infoText;
        }

        /// <summary>
        /// This function fills the command bytes for the stat(Statistics) and returns their length
        /// this method is overided from the Parent class
        /// </summary>
        /// <param name="buff">command buffer</param>
        /// <param name="stat">string: stat</param>
        /// <returns>byte</returns>
        public override byte GetStaticticIndex(ref byte[] buff, string stat)
        {
            // Fills the 4-byte request built by GetHardwareInfo and returns how many bytes to
            // send. Most statistics set byte 3 and send all four bytes. ManufacturerName,
            // ModelName and FirmwareRevision overwrite bytes 1 and 2 and send only three, so byte
            // 3 is not sent. buff must hold at least four bytes.
            byte retValue = 0;
            switch (stat)
            {
                case "UnifiedPOSVersion":
                    buff[3] = 0x01;
                    retValue = 4;
                    break;
                case "DeviceCategory":
                    buff[3] = 0x02;
                    retValue = 4;
                    break;
                case "ManufacturerName":
                    buff[1] = 0x49;//I
                    buff[2] = (byte)0x42; //B
                    retValue = 3;
                    break;
                case "ModelName":
                    buff[1] = 0x49;
                    buff[2] = 0x43;
                    retValue = 3;
                    break;
                case "SerialNumber":
                    buff[3] = 0x05;
                    retValue = 4;
                    break;
                case "ManufactureDate":
                    buff[3] = 0x06;
                    retValue = 4;
                    break;
                case "MechanicalRevision":
                    buff[3] = 0x07;
                    retValue = 4;
                    break;
                case "FirmwareRevision":
                    buff[1] = 0x49;//I
                    buff[2] = (byte)0x41; //A
                    retValue = 3;
                    break;
                case "Interface":
                    buff[3] = 0x08;
                    retValue = 4;
                    break;
                case "InstallationDate":
                    buff[3] = 0x09;
                    retValue = 4;
                    break;
                case "HoursPoweredCount":
                    buff[3] = 0x10;
                    retValue = 4;
                    break;
                case "CommunicationErrorCount":
                    buff[3] = 0x11;
                    retValue = 4;
                    break;
                default:
                    throw new PosControlException("Invalid statistic ",
                        ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
            }
            return retValue;
        }

        /// <summary>
        /// This function returns Indexvalue for the stat(Statistics) Can Be Updated
        /// this method is overided from the Parent class
        /// </summary>
        /// <param name="stat">string: stat</param>
        /// <returns>byte</returns>
        public override byte GetCanbeUpdateStaticticIndex(string stat)
        {
            // Only these two counters are writable. The codes must equal the read codes used for
            // the same names in GetStaticticIndex.
            byte retValue = 0;
            switch (stat)
            {
                case "HoursPoweredCount":
                    retValue = 0x10;
                    break;
                case "CommunicationErrorCount":
                    retValue = 0x11;
                    break;
                default:
                    throw new PosControlException("Invalid statistic ",
                        ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
            }
            return retValue;
        }

        /// <summary>
        /// Converts bytes to String
        /// </summary>
        /// <param name="bytes">byte Array</param>
        /// <returns>string</returns>
        private string ExtractString(byte[] bytes)
        {
            /* PP7000 response area
             * pig-tail | Result Code | Result |
             * 1 byte   | 1 byte      | rest of the array
             */
            try
            {
                // Copies bytes 1 through m_dataLength - 2, dropping the first and last byte, so a
                // 10-byte reply yields 8 characters. m_dataLength comes from the most recent
                // status reply, not from bytes.Length. A short array, or a length below 2, ends in
                // the catch and returns "".
                char[] c = new char[m_dataLength - 2];
                for (int i = 0; i < m_dataLength - 2; i++)
                    c[i] = (char)bytes[i + 1];

                return new string(c);
            }
            catch (Exception)
            {
                return "";
            }
        }

        #endregion
        public void Dispose()
        {
        }
    }
}
