/*
 * Declares static lookup tables that map string keys to integers, one per named group of entries,
 * and a struct laid out like the Win32 OVERLAPPED record used for asynchronous device I/O. None of
 * the tables has an initializer, so each stays null until something assigns it.
 */
using System;
using System.Collections.Generic;

internal class EntryType
{
    /// <summary>
    /// Each table is a static field, so every caller in the process shares the same dictionary
    /// object.
    /// </summary>
    internal static Dictionary<string, int> GeneralStatistics;
    internal static Dictionary<string, int> PosModePrinter;
    internal static Dictionary<string, int> PosModePrinterStatus;
    internal static Dictionary<string, int> PosModePrinterCapabilities;
    internal static Dictionary<string, int> PosModeElectronicJournal;
    internal static Dictionary<string, int> PosModeCashDrawerOne;
    internal static Dictionary<string, int> PosModeCashDrawerTwo;
    internal static Dictionary<string, int> PosModeCashDrawerHardware;
    internal static Dictionary<string, int> PosModeCashDrawerHardwareOne;
    internal static Dictionary<string, int> PosModeCashDrawerHardwareTwo;
    internal static Dictionary<string, int> PosModeCashDrawerStatus;
    internal static Dictionary<string, int> PosModeCashDrawerCapabilities;
    internal static Dictionary<string, int> PosModeCoinDISP;
    internal static Dictionary<string, int> PosModeCoinDISPStatus;
    internal static Dictionary<string, int> PosModeCoinDISPCapabilities;
    internal static Dictionary<string, int> PosModeBillDISP;
    internal static Dictionary<string, int> PosModeBillDISPStatus;
    internal static Dictionary<string, int> PosModeBillDISPCapabilities;
    internal static Dictionary<string, int> PosModeCoinACCEPTOR;
}
namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    /// <summary>
    /// Field order and types follow the Win32 OVERLAPPED layout: two pointer-sized status words, a
    /// 64-bit offset split into low and high halves, and an event handle. Reordering or retyping
    /// the fields would no longer match that layout.
    /// </summary>
    internal struct OVERLAPPED
    {
        internal System.UIntPtr Internal;
        internal System.UIntPtr InternalHigh;
        internal uint Offset;
        internal uint OffsetHigh;
        internal System.IntPtr hEvent;
    }
}
