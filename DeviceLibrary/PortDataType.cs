namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    /// <summary>
    /// Message types the parallel port devices send to the port server; they mirror DataType.
    /// </summary>
    public enum PortDataType
    {
        /// <summary>
        /// DATA_PRINTER_STATUS is 4 in both enums, so only the direction tells a status request
        /// from a busy/ack reply.
        /// </summary>
        DATA_PRINTER_COMMAND = 1,   // print data and printer commands (DataType.Normal)
        DATA_PRINTER_STATUS = 4,    // printer status request
        TYPE_PARALLEL = 6,          // statistics request (DataType.Factory); also the parallel printer's client type
        CUSTOM_COMMAND = 7          // statistic update, lock and store commands
    }
}
