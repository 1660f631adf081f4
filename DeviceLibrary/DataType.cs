namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
	/// <summary>
	/// Message types of the port server protocol (the low nibble of a packet header, see ClientSocket).
	/// 2, 3 and 4 are taken by the server's printer messages (automatic status, initial status, busy/ack),
	/// which the drivers read as literals (PortHedder names them).
	/// </summary>
	public enum DataType
	{
		/// <summary>
		/// Values are the low nibble of a header, so they must stay within 0 to 15.
		/// </summary>
		OpenConnection = 0,		// client: device path; server: the device is open
		Normal = 1,				// data for the device (print data, drawer kick, statistic updates)
		env_variables = 5,		// client: environment of the device (baud rate, port kind)
		Factory = 6,			// client: statistics request
		StatusInfo = 7,			// server: statistics reply
		/// <summary>
		/// The same value serves both directions; a client's leave also carries 0x20 in its header.
		/// </summary>
		DeviceDisconnect = 8,	// server: the device is gone; client: this client leaves
		KL_LED_Control = 9,
		ServerConfig = 10,
		C2CRingCheck = 11,
		InputTransmit = 12
	}
}
