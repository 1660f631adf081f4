using System;
using System.Runtime.InteropServices;
using Microsoft.PointOfService;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    /// <summary>
    /// HID driver of the USB cash drawers: every command is one output report [drawer id, command, ...],
    /// a command that asks something is answered by one input report.
    /// </summary>
    public abstract class CashDrawerDriver : USBDriver
    {
        public byte DrawerId;
        public bool IsOpened;
        public bool CashDrawerInUse;
        public bool DrawerClaimed;

        public bool OpenUSBDevice(string DevicePath)
        {
            IsOpened = OpenDevice(DevicePath);
            return IsOpened;
        }

        public void CloseUSBDevice()
        {
            if (IsOpened)
                CloseDevice();
            // Cleared even when nothing was open, so calling this twice closes the device only
            // once.
            IsOpened = false;
        }

        /// <summary>
        /// Sends the first count bytes of buff (at most one output report) to the drawer.
        /// </summary>
        public bool WriteDataToCashDrawer(byte[] buff, int count)
        {
            if (!IsOpened || m_OutputReportByteLength <= 0)
                return false;
            var report = new byte[m_OutputReportByteLength];
            // Copies at most count bytes, and never more than buff or one report holds. The rest
            // of the report stays zero, so short commands go out zero-padded.
            Array.Copy(buff, report, Math.Min(Math.Min(count, buff.Length), report.Length));
            uint written;
            // The full report length is always written, whatever count was, because every HID
            // output report has the same fixed size.
            return NativeMethods.WriteFile(m_HidHandle, report, (uint)report.Length, out written, IntPtr.Zero);
        }

        /// <summary>
        /// Sends a command and reads the input report that answers it into response.
        /// </summary>
        public bool SendCommandToCashDrawer(byte[] cmd, int count, ref byte[] response)
        {
            if (!WriteDataToCashDrawer(cmd, count))
                return false;
            // Sized to one input report and freed in finally on every path, including a failed
            // read.
            IntPtr buffer = Marshal.AllocHGlobal(m_InputReportByteLength);
            try
            {
                var overlapped = new NativeMethods.OVERLAPPED();
                int read;
                if (!NativeMethods.ReadFile(m_HidHandle, buffer, m_InputReportByteLength, out read, ref overlapped) || read <= 0)
                    return false;
                // Copies no more than response can hold. A shorter answer leaves the tail of
                // response as it was.
                Marshal.Copy(buffer, response, 0, Math.Min(read, response.Length));
                return true;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// The answer to a statistic read is [drawer id, length, data]: counters are 4 bytes, least
        /// significant first, the others ASCII text. An empty answer gives "".
        /// </summary>
        public override string ValidateBytes(byte[] info, string stat)
        {
            if (stat.EndsWith("Count"))
            {
                // A counter whose length byte is not 4 gives "", the same as no answer.
                if (info[1] != 4)
                    return "";
                // For example, bytes 2..5 = 0x10 0x27 0x00 0x00 give 10000.
                UInt32 result = (UInt32)(info[2] + (info[3] << 8) + (info[4] << 16) + (info[5] << 24));
                // Clamped to Int32.MaxValue, so 0xFFFFFFFF is returned as "2147483647".
                return Convert.ToString(Math.Min(result, (UInt32)Int32.MaxValue));
            }
            return ExtractString(info);
        }

        public void ResetDrawerStat(string stat, byte DrawerId)
        {
            ResetDrawerStat_(stat, DrawerId);
        }

        /// <summary>
        /// Resets a statistic of the drawer: [drawer id, 0xC0, index].
        /// </summary>
        protected void ResetDrawerStat_(string stat, byte DrawerId)
        {
            var index = GetStaticticIndex(stat);
            // Index 0 means an unknown statistic name. It throws Illegal, just as a failed write
            // does.
            if (index == 0 || !WriteDataToCashDrawer(new byte[] { DrawerId, 0xC0, index }, 3))
                throw new PosControlException("Unable to Reset the specified Statistic value", ErrorCode.Illegal);
        }
    }
}
