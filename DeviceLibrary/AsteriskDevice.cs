namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    /// <summary>
    /// Status codes ParrallelPortPrinter hands to its PrinterStatusReceived delegate. For each status bit it
    /// reports the code SerialPortPP7000PosPrinterBase reports for the same bit: UnifiedPOS StatusUpdateEvent
    /// and power state values, and negative error codes.
    /// </summary>
    public class AsteriskDevice
    {
        /// <summary>
        /// BASE_ERROR and ERROR_FATAL are both -1. They differ only in use: one is the offset and
        /// the other is the code it is added to.
        /// </summary>
        public const int BASE_ERROR = -1;                           // added to a code: its error form
        public const int PTR_SUE_COVER_OK = 12;                     // + BASE_ERROR = PTR_SUE_COVER_OPEN (11)
        public const int ERROR_BUSY = -6;                           // busy flag report
        /// <summary>
        /// PS_ONLINE and PS_OFF_OFFLINE are power state values, not StatusUpdateEvent codes.
        /// </summary>
        public const int PS_ONLINE = 2001;
        public const int PS_OFF_OFFLINE = 2004;                     // the printer stopped (paper out)
        public const int ERROR_FATAL = -1;                          // + BASE_ERROR: fatal error (-2)
        public const int ERROR_NON_FATAL = -2;                      // + BASE_ERROR: non-fatal error (-3)
        public const int ERROR_RECOVERABLE = -3;                    // + BASE_ERROR: recoverable error (-4)
        public const int ERROR_COMMUNICATION = -4;                  // + BASE_ERROR: communication error (-5)
        /// <summary>
        /// The paper codes run 24 empty, 25 near empty, 26 ok.
        /// </summary>
        public const int PTR_SUE_REC_NEAREMPTY = 25;                // paper near end bits
        public const int PTR_SUE_REC_PAPEROK = 26;                  // paper bits clear
        public const int PTR_SUE_REC_EMPTY = 24;                    // paper end bits
    }
}
