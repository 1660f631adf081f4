/*
 * A direct-HID keylock with no statistics: index lookup returns InvalidIndex in every case, so the
 * inherited string-keyed statistics methods throw, and the position is read with a feature-report
 * exchange.
 */
using System;
using Microsoft.PointOfService;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
	public class USBKeylock:USBDriver
	{
		public USBKeylock()
			:base()
		{
		}

		public override byte GetStaticticIndex(string stat)
		{
			return (int)DataBytes.InvalidIndex;
		}

		public override void ResetStat()
		{
		}

		public override void UpdateStat(Object val)
		{
			//do not do anything
		}

		public override string ValidateBytes(byte[] info, string stat)
		{
			return null;
		}

		public int RetriveKeylockPosition()
		{
			// Returns -1 when the handle is invalid or either feature call fails; otherwise it
			// returns byte 2 of the reply.
			if (m_HidHandle == NativeMethods.INVALID_HANDLE_VALUE)
				return -1;
			byte[] myBuff = new byte[m_FeatureReportByteLength];
			myBuff[1] = 0xB2;
			if (!NativeMethods.HidD_SetFeature(m_HidHandle, myBuff, m_FeatureReportByteLength))
				return -1;
			if (!NativeMethods.HidD_GetFeature(m_HidHandle, myBuff, m_FeatureReportByteLength))
				return -1;
			return myBuff[2];

		}

	}
}
