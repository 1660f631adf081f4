namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    /// <summary>
    /// Message types the port server sends to the parallel port devices; they mirror DataType.
    /// </summary>
    public enum PortHedder
    {
        /// <summary>
        /// One change message may carry several statuses, so its length is a multiple of 4.
        /// </summary>
        EVENT_PRINTER_STATUS_CHANGE = 2,    // automatic status, 4 bytes per status
        EVENT_PRINTER_STATUS_INIT = 3,      // initial status, 4 bytes
        DATA_PRINTER_STATUS = 4,            // busy/ack, 1 byte
        CUSTOM_COMMAND = 7,                 // statistics reply (DataType.StatusInfo)
        STATE_CHANGE = 8                    // the device is gone (DataType.DeviceDisconnect)
    }
}
