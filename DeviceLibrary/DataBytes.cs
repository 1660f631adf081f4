namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
	/// <summary>
	/// Bytes of the USB statistics commands: 0xE0 index length value (little-endian int32).
	/// </summary>
	public enum DataBytes
	{
		InvalidIndex = 0,	// no statistic of that name on the device
		/// <summary>
		/// With this length a full command is 1 + 1 + 1 + 4 = 7 bytes.
		/// </summary>
		DataLength = 4,		// bytes of a counter value
		WriteStat = 0xE0	// update statistic
	}
}
