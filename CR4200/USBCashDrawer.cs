/*
 * Drives a USB cash drawer through the CashDrawerDriver base class by building raw byte commands
 * that open a drawer, query its status, and read or write its statistics. Each public device
 * method returns early unless the device is open. It then raises the shared CashDrawerInUse flag
 * and sends the command while locked on the instance, so commands from different threads never
 * interleave. The finalizer waits on that same flag before closing the USB device. Statistic names
 * are turned into one-byte indexes, and the indexes into field lengths, before they go into the
 * command header.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Microsoft.PointOfService;
using System.Collections.Generic;
namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    /// <summary>
    /// A cash drawer driver that speaks the byte protocol below and relies on the base class for
    /// the transport, the report sizes and parsing replies.
    /// </summary>
    [System.CLSCompliant(false)]
    public class USBCashDrawer : CashDrawerDriver
    {
        public USBCashDrawer()
        {
            Debug.WriteLine("***************************************************************************************************");
        }

        /// <summary>
        /// Polls CashDrawerInUse every 100 ms and closes the USB device only once it is false, so
        /// an in-flight command is not cut off by the close; if the flag never clears, finalization
        /// does not finish.
        /// </summary>
        ~USBCashDrawer()
        {
            Debug.WriteLine("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
            while (CashDrawerInUse)
            {
                Thread.Sleep(100);
                Debug.WriteLine("CashDrawerInUse");
            }
            Debug.WriteLine("CashDrawer not InUse");
            CloseUSBDevice();
        }

        /// <summary>
        /// Parses a decimal string and returns it as four bytes, least significant first. For
        /// example, "258" is 0x00000102 and becomes {0x02, 0x01, 0x00, 0x00}. Negative values,
        /// non-numbers and values outside the Int32 range all end in a PosControlException with
        /// ErrorCode.Illegal.
        /// </summary>
        private byte[] PrepareMirroredBytes(string data)
        {
            try
            {
                int val = Int32.Parse(data);
                if (val < 0)
                    throw new PosControlException("Specified statistic value cannot be written to the device as it is negative. ",
                                                     ErrorCode.Illegal);

                return new byte[4] { (byte)((val & 0x000000ff)),
                                         (byte)((val & 0x0000ff00) >> 8),
                                         (byte)((val & 0x00ff0000) >> 16),
                                         (byte)((val & 0xff000000) >> 24) };
            }
            catch (PosControlException ex)
            {
                // This catch keeps the negative-value message, which the general catch below would
                // otherwise replace with its broader message.
                throw ex;
            }
            catch (Exception)
            {
                throw new PosControlException("Specified statistic value cannot be written to the device as it is negative or not a valid number. ",
                                                 ErrorCode.Illegal);
            }
        }

        /// <summary>
        /// Resets three statistics by name through the base overload.
        /// </summary>
        public override void ResetStat()
        {
            ResetStat("HoursPoweredCount");
            ResetStat("CommunicationErrorCount");
            ResetStat("OnlineTransitionCount");
        }

        public void USBDrawerOpen(byte DrawerId)
        {
            if (!this.IsOpened)
                return;
            CashDrawerInUse = true;

            // The command is a full output report with zero padding; only the first two bytes
            // carry the drawer id.
            var buff = new Byte[m_OutputReportByteLength];
            buff[0] = buff[1] = DrawerId;
            // The same lock is used by every method here that talks to the device, which keeps
            // request/response pairs together.
            lock (this)
            {
                var result = WriteDataToCashDrawer(buff, buff.Length);
                Debug.WriteLine("Open Drawer Result is " + result + System.DateTime.Now);
            }
            CashDrawerInUse = false;
        }

        public string DrawerRetrieveStatistic(byte DrawerId, string statistic)
        {
            if (!this.IsOpened)
                return "";
            CashDrawerInUse = true;
            string result;
            int counter = 0;
            // An unrecognised statistic name maps to index 0 and is still sent.
            var index = GetStaticticIndex(statistic);
            var buff = new Byte[120];
            // Read command layout: drawer id, opcode 0xD0, statistic index, then zeros.
            Byte[] cmd = new Byte[m_OutputReportByteLength];
            cmd[0] = DrawerId;
            cmd[1] = 0xD0;
            cmd[2] = index;

            do
            {

                bool success = false;
                lock (this)
                {
                    SendCommandToCashDrawer(cmd, cmd.Length, ref buff);
                    // The 100 ms pause is taken while still holding the lock, so no other command
                    // reaches the device before the next attempt.
                    Thread.Sleep(100);
                }

                result = this.ValidateBytes(buff, statistic);
                counter++;

            } while (result == "" && counter < 3); // Just in case we got wrong response, we send the command 3 times before returning empty
            CashDrawerInUse = false;

            return result;
        }

        public bool UpdateDrawerStat(string name, string val, byte DrawerId)
        {
            if (!this.IsOpened)
                return false;
            // The value is converted before the in-use flag is raised, so an invalid value throws
            // without the flag ever being set.
            var data = PrepareMirroredBytes(val);
            CashDrawerInUse = true;
            var index = GetStaticticIndex(name);
            var len = GetStatisticLength(index);


            // Write command layout: drawer id, opcode 0xE0, index, field length, then the data
            // from offset 4. For "HoursPoweredCount" the header is {id, 0x0B, 0x04} after the
            // opcode. The data is always four bytes, whatever the length byte says, and the rest
            // of the 120 bytes stay zero.
            var header = new Byte[4] { DrawerId, 0xE0, index, len };
            var cmd = new Byte[120];
            header.CopyTo(cmd, 0);
            data.CopyTo(cmd, 4);
            bool success = false;

            lock (this)
            {
                success = WriteDataToCashDrawer(cmd, cmd.Length);
            }
            CashDrawerInUse = false;
            return success;
        }

        public bool DrawerStatus(byte DrawerId, ref byte[] DrawerStatus)
        {
            if (!this.IsOpened)
                return false;

            CashDrawerInUse = true;
            var response = new Byte[m_InputReportByteLength];
            Byte[] cmd = new Byte[m_OutputReportByteLength];
            cmd[0] = DrawerId;
            // The second command byte is the drawer id plus one, which wraps to 0 for id 255.
            cmd[1] = (Byte)(DrawerId + 1);
            bool success = false;
            lock (this)
            {
                // The length passed is a fixed 119 rather than cmd.Length.
                success = SendCommandToCashDrawer(cmd, 119, ref response);

            }
            // The response buffer is handed back to the caller even when the send reports failure.
            DrawerStatus = response;
            CashDrawerInUse = false;
            return success;
        }

        /// <summary>
        /// Maps statistic names to the one-byte indexes 0x01 to 0x0E used in the command headers.
        /// Matching is exact and case-sensitive, and any other name yields 0x00.
        /// </summary>
        public override byte GetStaticticIndex(string stat)
        {
            switch (stat)
            {
                case "UnifiedPOSVersion":
                    {
                        return 0x01;
                    }
                case "DeviceCategory":
                    {
                        return 0x02;
                    }
                case "ManufacturerName":
                    {
                        return 0x03;
                    }
                case "ModelName":
                    {
                        return 0x04;
                    }
                case "SerialNumber":
                    {
                        return 0x05;
                    }
                case "ManufactureDate":
                    {
                        return 0x06;
                    }
                case "MechanicalRevision":
                    {
                        return 0x07;
                    }
                case "FirmwareRevision":
                    {
                        return 0x08;
                    }
                case "Interface":
                    {
                        return 0x09;
                    }
                case "InstallationDate":
                    {
                        return 0x0A;
                    }
                case "HoursPoweredCount":
                    {
                        return 0x0B;
                    }
                case "CommunicationErrorCount":
                    {
                        return 0x0C;
                    }
                case "DrawerGoodOpenCount":
                    {
                        return 0x0D;
                    }
                case "DrawerFailedOpenCount":
                    {
                        return 0x0E;
                    }
                default:
                    {
                        return 0x00;
                    }
            }
        }

        /// <summary>
        /// Resets the four per-drawer counters through the base helper, one statistic at a time.
        /// </summary>
        public void ResetDrawerStat(byte DrawerID)
        {
            base.ResetDrawerStat_("HoursPoweredCount", DrawerID);
            base.ResetDrawerStat_("CommunicationErrorCount", DrawerID);
            base.ResetDrawerStat_("DrawerGoodOpenCount", DrawerID);
            base.ResetDrawerStat_("DrawerFailedOpenCount", DrawerID);
        }
        /// <summary>
        /// Intentionally does nothing for this device.
        /// </summary>
        public override void UpdateStat(object val)
        {
        }

        /// <summary>
        /// Gives the field length in bytes for a statistic index. For example, 0x03
        /// (ManufacturerName) is 0x10, or 16 bytes, and 0x0B (HoursPoweredCount) is 4. Index 0 or
        /// any unknown index yields 0.
        /// </summary>
        private byte GetStatisticLength(byte idx)
        {
            switch (idx)
            {
                case 0x01:
                    {
                        return 0x04;
                    }
                case 0x02:
                    {
                        return 0x0A;
                    }
                case 0x03:
                    {
                        return 0x10;
                    }
                case 0x04:
                    {
                        return 0x10;
                    }
                case 0x05:
                    {
                        return 0x10;
                    }
                case 0x06:
                    {
                        return 0x08;
                    }
                case 0x07:
                    {
                        return 0x04;
                    }
                case 0x08:
                    {
                        return 0x04;
                    }
                case 0x09:
                    {
                        return 0x04;
                    }
                case 0x0A:
                    {
                        return 0x08;
                    }
                case 0x0B:
                    {
                        return 0x04;
                    }
                case 0x0C:
                    {
                        return 0x04;
                    }
                case 0x0D:
                    {
                        return 0x04;
                    }
                case 0x0E:
                    {
                        return 0x04;
                    }
            }
            return 0x00;
        }
    }
}
