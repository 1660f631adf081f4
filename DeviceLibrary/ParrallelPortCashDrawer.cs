/*
 * Drives a cash drawer reached through the parallel-port listener base class. Init opens the
 * device and registers OnDataReceivedCashDrawer, which turns each 4-byte printer-status record
 * into a call of the delegate given to the constructor. OpenDrawer sends a drawer-kick command
 * through the base's Write. The statistics overrides build the request bytes for a named statistic
 * and turn the reply into display text, and only two counters have update ids. UnInitCashDrawer
 * stores the statistics and then closes the device.
 */
using System;
using System.Diagnostics;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    public class ParrallelPortCashDrawer : ParallelPortSocketListner, IDisposable 
    {
        public delegate void DrawerStatusChanged(bool Opened);
        /// <summary>
        /// Called once per status record without a null check, so the constructor's argument must
        /// not be null.
        /// </summary>
        private DrawerStatusChanged m_fpDrawerStatusChanged;

        public ParrallelPortCashDrawer(DrawerStatusChanged fn)
        {
            this.m_fpDrawerStatusChanged = fn;
        }  
#region Cash drawer specific routines

        private void OnDataReceivedCashDrawer(byte[] data, int count, int hedder)
        {
            // Only printer-status-change events concern the drawer, and every other header is
            // dropped here.
            if (hedder != (int)PortHedder.EVENT_PRINTER_STATUS_CHANGE)
                return;

            // Each status record is 4 bytes, and a partial record drops the whole batch: count 6
            // gives no callback, while count 8 gives two.
            if (count % 4 != 0)  // Ignoring the Wrong response size
                return;

            // Only the first byte of each record is read. With bit value 4 set the callback gets
            // false, and with it clear it gets true: 0x04 gives false, while 0x00 or 0x02 gives
            // true.
            for (int num = 0; num < count / 4; num++)
                m_fpDrawerStatusChanged(!((data[num * 4] & 4) == 4));
        }
        public void OpenDrawer()
        {
            // ESC p 0 0x80 0x80
            byte[] buff = new byte[] { 0x1b, 0x70, 0x00, 0x80, 0x80 };
            // The kick sequence is tagged as printer command data and nothing is returned, so any
            // change of drawer state is learnt only through OnDataReceivedCashDrawer.
            Write(buff,buff.Length ,(int)PortDataType.DATA_PRINTER_COMMAND );
        }

        public bool Init(string path)
        {
            bool ret = false;
            // The receive handler is registered at open, so status events can arrive from here on;
            // the result is just whether OpenRequiredDevice succeeded.
            if (OpenRequiredDevice(path, new OnDataTransmission(OnDataReceivedCashDrawer), 4))
            {
                ret = true;
                // Debug traces are compiled only into debug builds and do not affect the result.
                Debug.WriteLine("The initialize work");
            }
            else
            {
                ret = false;
                Debug.WriteLine("The initialize not work");
            }
            return ret;
        }

        public void UnInitCashDrawer()
        {
            try
            {
                // StoreStat runs while the device is still open. The finally makes CloseDevice run
                // even when StoreStat throws, and the exception still propagates.
                StoreStat();
            }
            finally
            {
                CloseDevice();
            }
        }

        #region Staticitcs

        /// <summary>
        /// Gives 0 for every name; the request that is actually sent is built by the ref overload
        /// below.
        /// </summary>
        public override byte GetStaticticIndex(string stat)
        {           
            return 0;
        }

        /// <summary>
        /// Resets exactly the two counters that GetCanbeUpdateStaticticIndex gives ids for.
        /// </summary>
        public override void ResetStat()
        {
            ResetStat("CommunicationErrorCount");
            ResetStat("HoursPoweredCount");
        }

        /// <summary>
        /// Writes the same value to both counters and waits 100 ms after each write, so one call
        /// blocks the calling thread for at least 200 ms.
        /// </summary>
        public override void UpdateStat(object val)
        {
            UpdateStat("CommunicationErrorCount", val);
            System.Threading.Thread .Sleep(100);
            UpdateStat("HoursPoweredCount", val);
            System.Threading.Thread.Sleep(100);

        }

        public override string ValidateBytes(byte[] info, string stat)
        {
            // Every statistic starts as the text ExtractString takes from the reply, and the
            // branches below reshape it by name.
            string staticitcsRet = ExtractString(info);
            if (stat == "DeviceCategory")
            {
                // The comparison is on the upper-cased text, so POS PRINTER in any case becomes
                // CashDrawer. Other categories come back upper-cased.
                staticitcsRet = staticitcsRet.ToUpper();
                if (staticitcsRet == "POS PRINTER")
                    staticitcsRet = "CashDrawer";
            }
            if (stat == "ManufactureDate" || stat == "InstallationDate")
            {
                // Inserting at 6 before 4 keeps the second index valid: 12345678 becomes 123456/78
                // and then 1234/56/78. Six characters or fewer give an empty string.
                if (staticitcsRet.Length > 6)
                {
                    staticitcsRet = staticitcsRet.Insert(6, "/");
                    staticitcsRet = staticitcsRet.Insert(4, "/");
                }
                else
                    return "";
            }
            if (stat == "Interface")
            {
                // Checks run in the order USB, RS232, PARALLEL. Once a match replaces the text,
                // the later searches fail, so the first match wins: text holding both USB and
                // RS232 gives USB. Without a match the upper-cased text is kept.
                staticitcsRet = staticitcsRet.ToUpper();
                if (staticitcsRet.IndexOf("USB") >= 0)
                    staticitcsRet = "USB";
                if (staticitcsRet.IndexOf("RS232") >= 0)
                    staticitcsRet = "RS232";
                if (staticitcsRet.IndexOf("PARALLEL") >= 0)
                    staticitcsRet = "PARALLEL";
            }
            if (stat == "HoursPoweredCount" || stat == "CommunicationErrorCount")
            {
                try
                {
                    // The text is parsed as long and clamped to int range, so 3000000000 gives
                    // 2147483647. Empty, non-numeric or beyond-long text throws and yields an
                    // empty string.
                    long staticitcsVal = long.Parse(staticitcsRet);

                    if (staticitcsVal > int.MaxValue)
                        staticitcsVal = int.MaxValue;
                    if (staticitcsVal < int.MinValue)
                        staticitcsVal = int.MinValue;
                    return Convert.ToString((int)staticitcsVal, 10);
                }
                catch (Exception)
                {
                    return "";
                }
            }
            else return staticitcsRet;
        }

        /// <summary>
        /// Writes the request for a statistic into the caller's buffer and returns its length. Most
        /// names put an id at index 3 and give 4, while ManufacturerName, ModelName and
        /// FirmwareRevision set indexes 1 and 2 and give 3. The buffer needs at least 4 bytes. An
        /// unknown name throws PosControlException with ErrorCode.Illegal.
        /// </summary>
        public override byte GetStaticticIndex(ref byte[] buff, string stat)
        {
            byte staticitcsLength = 0;
            switch (stat)
            {
                case "UnifiedPOSVersion":
                    buff[3] = 0x01;
                    staticitcsLength = 4;
                    break;
                case "DeviceCategory":
                    buff[3] = 0x02;
                    staticitcsLength = 4;
                    break;
                case "ManufacturerName":
                    buff[1] = 73;
                    buff[2] = 66;
                    staticitcsLength = 3;
                    break;
                case "ModelName":
                    buff[1] = 73;
                    buff[2] = 67;
                    staticitcsLength = 3;
                    break;
                case "SerialNumber":
                    buff[3] = 0x05;
                    staticitcsLength = 4;
                    break;
                case "ManufactureDate":
                    buff[3] = 0x06;
                    staticitcsLength = 4;
                    break;
                case "MechanicalRevision":
                    buff[3] = 0x07;
                    staticitcsLength = 4;
                    break;
                case "FirmwareRevision":
                    buff[1] = 73;
                    buff[2] = 65;
                    staticitcsLength = 3;
                    break;
                case "Interface":
                    buff[3] = 0x08;
                    staticitcsLength = 4;
                    break;
                case "InstallationDate":
                    buff[3] = 0x09;
                    staticitcsLength = 4;
                    break;
                case "HoursPoweredCount":
                    buff[3] = 0x10;
                    staticitcsLength = 4;
                    break;
                case "CommunicationErrorCount":
                    buff[3] = 0x11;
                    staticitcsLength = 4;
                    break;
                default:
                    {
                        throw new PosControlException("Invalide Statistic", ErrorCode.Illegal , ErrorCodeExtended.WEPOS_E_FAILURE);
                    }
            }
            return staticitcsLength;
        }
        /// <summary>
        /// Only the two counters have update ids. 0x10 and 0x11 match what the ref overload of
        /// GetStaticticIndex puts at index 3, and any other name throws.
        /// </summary>
        public  override byte GetCanbeUpdateStaticticIndex(string stat)
        {
            byte index = 0; ;
            switch (stat)
            {              
                case "HoursPoweredCount":
                    index = 0x10;
                    break;
                case "CommunicationErrorCount":
                    index = 0x11;
                    break;
                default:
                    {
                        throw new PosControlException("Invalid statistic " , ErrorCode.Illegal  , ErrorCodeExtended.WEPOS_E_FAILURE);
                    }
            }
            return index;
        }
        /// <summary>
        /// Skips the first byte and widens the next m_dataLength - 2 bytes one by one to chars, so
        /// m_dataLength 10 reads bytes 1 to 8 into 8 chars. A length below zero or a short array
        /// throws, and any exception gives an empty string.
        /// </summary>
        private  string ExtractString(byte[] bytes)
        {
            try
            {
                char[] data = new char[m_dataLength - 2];
                for (int i = 0; i < m_dataLength - 2; i++)
                    data[i] = (char)bytes[i + 1];
                return new string(data,0,data.Length);
            }
            catch (Exception)
            {
                return "";
            }

        }
        #endregion
#endregion
        #region IDisposable Members

        /// <summary>
        /// Closing the device is done by UnInitCashDrawer, not here.
        /// </summary>
        public void Dispose()
        {
           
        }

        #endregion

        
    }
}
