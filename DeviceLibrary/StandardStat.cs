namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
	/// <summary>
	/// Statistic indexes of the Posiflex USB devices (read 0xD0 index, update 0xE0 index).
	/// </summary>
	public enum StandardStat
	{
		/// <summary>
		/// These numbers address statistics on the device, so existing values must not be
		/// renumbered.
		/// </summary>
		UnifiedPOSVersion = 1,
		DeviceCategory = 2,
		ManufacturerName = 3,
		ModelName = 4,
		SerialNumber = 5,
		ManufactureDate = 6,
		MechanicalRevision = 7,
		FirmwareRevision = 8,
		Interface = 9,
		InstallationDate = 10,
		PowerOnCounter = 11,			// HoursPoweredCount
		CommunicationErrorCounter = 12,	// CommunicationErrorCount
		PositionChangesCounter = 13		// LockPositionChangeCount (keylock)
	}
}
