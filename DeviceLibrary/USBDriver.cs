/*
 * Drives a HID device directly through a Win32 file handle. OpenPort opens the handle and reads
 * the input, feature and output report lengths from the HID capabilities, and every later buffer
 * is sized from them, so one of the Open methods must succeed first. Statistics are read, updated,
 * reset and saved by sending feature reports whose byte 1 holds a command byte, each followed by a
 * 25 ms pause. WriteDataToDevice splits any amount of data into output reports. Derived classes
 * supply the statistic index lookup and the decoding of replies.
 */
using System;
using System.Threading;
using Microsoft.PointOfService;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
	public abstract class USBDriver
	{

		#region Declarations

		/// <summary>
		/// IntPtr.Zero until opened, and INVALID_HANDLE_VALUE after a failed open.
		/// </summary>
		protected IntPtr m_HidHandle = IntPtr.Zero;
		/// <summary>
		/// Pause in milliseconds after each feature-report write.
		/// </summary>
		const int IO_DELAY = 25;

		/// <summary>
		/// These three lengths are filled in by OpenPort from the HID capabilities and stay zero
		/// until then; every report buffer in this class is allocated at these sizes.
		/// </summary>
		protected int m_InputReportByteLength;
		protected int m_FeatureReportByteLength;
		protected int m_OutputReportByteLength;
		#endregion

		#region Functions

		public USBDriver()
		{}

		public abstract byte GetStaticticIndex(string stat);
		public abstract string ValidateBytes(byte[] info, string stat);
		public abstract void UpdateStat(Object val);
		public abstract void ResetStat();

		/// <summary>
		/// Opens an existing device only. On each failure it frees whatever it has acquired so far
		/// (the preparsed data, the handle) and leaves the handle as INVALID_HANDLE_VALUE.
		/// </summary>
		private bool OpenPort(string DevicePath, uint Access, uint Sharing, uint fileAttributes)
		{
			//1)Create or Open File
			m_HidHandle = NativeMethods.CreateFile(DevicePath, Access, Sharing, IntPtr.Zero, NativeMethods.OPEN_EXISTING, fileAttributes, IntPtr.Zero);
			if (m_HidHandle == NativeMethods.INVALID_HANDLE_VALUE)
				return false;

			//2)Get the hidCaps structure
			IntPtr lpData = new IntPtr();
			if(!NativeMethods.HidD_GetPreparsedData(m_HidHandle, ref lpData))
			{
				NativeMethods.CloseHandle(m_HidHandle);
				m_HidHandle = NativeMethods.INVALID_HANDLE_VALUE;
				return false;
			}

			NativeMethods.HIDP_CAPS hidCaps = new NativeMethods.HIDP_CAPS();

			Int32 result = NativeMethods.HidP_GetCaps(lpData, ref hidCaps);
			// HidP_GetCaps returns an NTSTATUS code, and error codes are negative.
			if (result < 0)
			{
				NativeMethods.HidD_FreePreparsedData(lpData);
				NativeMethods.CloseHandle(m_HidHandle);
				m_HidHandle = NativeMethods.INVALID_HANDLE_VALUE;
				return false;
			}

			m_InputReportByteLength = hidCaps.InputReportByteLength;
			m_FeatureReportByteLength = hidCaps.FeatureReportByteLength;
			m_OutputReportByteLength = hidCaps.OutputReportByteLength;
			// Freed only after the report lengths have been copied out.
			NativeMethods.HidD_FreePreparsedData(lpData);

			return true;
		}

		public bool OpenDevice(string DevicePath)
		{
			// Read/write access with a share mode of zero, so no other open of the device can
			// share it.
			return OpenPort(DevicePath, NativeMethods.GENERIC_READ | NativeMethods.GENERIC_WRITE, 0, 0);
		}

		public virtual bool OpenDeviceForQurrey(string DevicePath)
		{
			// Zero access with read sharing opens the device only for querying, without read or
			// write rights.
			return OpenPort(DevicePath, 0, NativeMethods.FILE_SHARE_READ, 0);
		}

		public virtual bool OpenDeviceWithFileAttributes(string DevicePath)
		{
			return OpenPort(DevicePath, NativeMethods.GENERIC_READ | NativeMethods.GENERIC_WRITE, 0, NativeMethods.FILE_FLAG_OVERLAPPED);
		}

		public virtual void CloseDevice()
		{
			NativeMethods.CloseHandle(m_HidHandle);
		}

		/// <summary>
		/// Sends a feature report with report ID 0 in byte 0, command 0xD0 in byte 1 and the index
		/// from buff[0] in byte 2. It then reads the reply into the same buffer. On success the
		/// caller's buff is replaced by the full feature-length reply; on failure it is left
		/// unchanged.
		/// </summary>
		public bool RetriveStat(ref byte[] buff)
		{
			byte[] myBuff = new byte[m_FeatureReportByteLength];
			myBuff[1] = 0xD0;
			myBuff[2] = buff[0];
			if (!NativeMethods.HidD_SetFeature(m_HidHandle, myBuff, m_FeatureReportByteLength)) 
				return false;
			Thread.Sleep(IO_DELAY);
			if (!NativeMethods.HidD_GetFeature(m_HidHandle, myBuff, m_FeatureReportByteLength))
				return false;
			buff = myBuff;
			return true;
		}

		/// <summary>
		/// Expects buff laid out as [index, length, data...] and copies buff[1] + 2 bytes into the
		/// report from offset 2. For example, a length of 4 copies six bytes into positions 2 to 7.
		/// </summary>
		public bool UpdateStatics(byte[] buff)
		{
			byte[] myBuff = new byte[m_FeatureReportByteLength];
			myBuff[1] = (int)DataBytes.WriteStat;
			myBuff[0] = 0;
			for (int i = 0; i < buff[1]+2; i++)
			{
				myBuff[i + 2] = buff[i];
			}

			if (!NativeMethods.HidD_SetFeature(m_HidHandle, myBuff, m_FeatureReportByteLength))
				return false;
			Thread.Sleep(IO_DELAY);
			return true;
		}


		public virtual bool SaveRam()
		{
			byte[] myBuff = new byte[m_FeatureReportByteLength];
			// Sets the command byte before checking the handle; with an invalid handle nothing is
			// sent.
			myBuff[1] = 0xF0;
			if (m_HidHandle == NativeMethods.INVALID_HANDLE_VALUE)
				return false;
			if (!NativeMethods.HidD_SetFeature(m_HidHandle, myBuff, m_FeatureReportByteLength))
				return false;
			Thread.Sleep(IO_DELAY);

			return true;
		}

		/// <summary>
		/// Splits the value into little-endian bytes, e.g. 300 becomes 0x2C, 0x01, 0x00, 0x00. A
		/// negative value returns null, and text that is not a number becomes a
		/// PosControlException.
		/// </summary>
		private byte[] PrepareMirroredBytes(string data)
		{
			try
			{
				int bytevalue = Int32.Parse(data);
				if (bytevalue < 0)
					return null;
				byte lessSign, mostSign, doublemostSign, quadmostSign;
				byte[] inputData = new byte[(int)DataBytes.DataLength];

				lessSign = (byte)(bytevalue & 0x000000FF);
				mostSign = (byte)((bytevalue & 0x0000FF00) >> 8);
				doublemostSign = (byte)((bytevalue & 0x00FF0000) >> 16);
				quadmostSign = (byte)((bytevalue & 0xFF000000) >> 24);

 
				inputData[0] = lessSign;
				inputData[1] = mostSign;
				inputData[2] = doublemostSign;
				inputData[3] = quadmostSign;

				return inputData;
			}
			catch (PosControlException ex)
			{
				throw ex;
			}
			catch (Exception)
			{
				throw new PosControlException("Specified Statistic value cannot be Updated to the device as it is negative or not a valid number. ", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
			}
		}

		/// <summary>
		/// Sends command 0xC0 with the statistic index in byte 2.
		/// </summary>
		public bool ResetStat(int index)
		{
			byte[] myBuff = new byte[m_FeatureReportByteLength];
			myBuff[1] = 0xC0;
			myBuff[2] = (byte)index;
			if (!NativeMethods.HidD_SetFeature(m_HidHandle, myBuff, m_FeatureReportByteLength))
			{
				return false;
			}
			else
			{
				Thread.Sleep(IO_DELAY);
				return true;
			}
		}

		public void ResetStat(string stat)
		{
			int index = GetStaticticIndex(stat);

			// An unknown statistic and a failed device write both give the same exception message.
			if (index != (int)DataBytes.InvalidIndex)
			{
				if (!ResetStat(index))
				{
					throw new PosControlException("Unable to Reset the specified Statistic value", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
				}
			}
			else
			{
				throw new PosControlException("Unable to Reset the specified Statistic value", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
			}
		}

		public void UpdateStat(string stat, Object value)
		{
			string data = "";
			// Values that are neither string nor Int32 leave data empty, and the parse in
			// PrepareMirroredBytes then rejects them.
			System.Type type = value.GetType();
			if (type == System.Type.GetType("System.String"))
				data = (string)value;
			else if (type == System.Type.GetType("System.Int32"))
				data = (Convert.ToString((int)value));

			// Only the first DataLength + 2 bytes of this buffer are used, laid out as [index,
			// DataLength, value bytes low to high].
			byte[] pucInputPara = new byte[27];
			// The value is checked before the statistic index, so a bad value is reported even
			// when the statistic name is also invalid.
			byte[] mirror = PrepareMirroredBytes(data);
			if (mirror == null)
			{
				throw new PosControlException("Specified Statistic value cannot be Updated to the device as it is negative. ", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
			}
			else
			{
				pucInputPara[5] = mirror[3];
				pucInputPara[4] = mirror[2];
				pucInputPara[3] = mirror[1];
				pucInputPara[2] = mirror[0];
				pucInputPara[1] = (int)DataBytes.DataLength;
				pucInputPara[0] = GetStaticticIndex(stat);
				if (pucInputPara[0] == (int)DataBytes.InvalidIndex)
					throw new PosControlException("Unable to Update the specified Statistic value", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
				if (!UpdateStatics(pucInputPara))
					throw new PosControlException("Unable to Update the specified Statistic value to the device", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
			}

		}

		/// <summary>
		/// Reads a reply laid out as [?, length, characters...], stopping at the length or at the
		/// first zero byte. For example, {x, 5, 'A', 'B', 0} gives "AB". Any exception, such as
		/// reading past the array, returns an empty string.
		/// </summary>
		protected string ExtractString(byte[] bytes)
		{
			try
			{
				char[] filter = new char[bytes[1]];
				int i = 0;
				for (i = 0; i < bytes[1]; i++)
				{
					if (bytes[(2 + i)] != 0)
					{
						filter[i] = Convert.ToChar(bytes[(2 + i)]);
					}
					else
						break;

				}
				return new string(filter, 0, i);
			}
			catch (Exception)
			{
				return "";
			}
		}

		/// <summary>
		/// Runs up to three cycles, each with up to three RetriveStat attempts, and returns the
		/// first non-empty ValidateBytes result or an empty string.
		/// </summary>
		public virtual string GetHardwareInfo(string stat)
		{
			byte[] buff = new byte[32];
			string result = "";
			int ctr = 0;
			int CycCtr = 0;

			buff[0] = GetStaticticIndex(stat);

			if (buff[0] == (int)DataBytes.InvalidIndex)
				throw new PosControlException("Unable to Retrieve the specified Statictic value from the device", ErrorCode.Illegal);

			ctr = 3;
			CycCtr = 3;
			while (CycCtr > 0)
			{
				// Written again at the start of every cycle because a successful RetriveStat
				// replaces buff with the reply, which no longer holds the index.
				buff[0] = GetStaticticIndex(stat);
				ctr = 3;
				while (ctr > 0)
				{
					if (RetriveStat(ref buff))
					{
						break;
					}
					ctr--;
				}
				// Called even when all three reads failed; buff then still holds the request
				// rather than a reply.
				result = ValidateBytes(buff, stat);
				if (result != "")
				{
					break;
				}
				CycCtr--;
				result = "";
			}
			return result;
		}

		public void StoreStat()
		{
			if (!this.SaveRam())
				throw new PosControlException("Unable to Store the Statistic values to the device", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
		}

		/// <summary>
		/// Each output report holds report ID 0 in byte 0, the payload length in byte 1 and the
		/// payload from byte 2, so the payload is the report length minus 2. For example, with a
		/// report length of 9 and a count of 16: two reports of 7 bytes, then one report of 2.
		/// </summary>
		public bool WriteDataToDevice(byte[] buff, int count)
		{
			int packetsize;
			if (m_OutputReportByteLength > 2)
				packetsize = m_OutputReportByteLength-2;
			else
				return false;

			if (m_HidHandle == NativeMethods.INVALID_HANDLE_VALUE)
				return false;


			int ncyc = count/packetsize;
			int rem = count%packetsize;
		
			uint dummy;
			
			/* in cyc transfers*/
			byte[] buffhid = new byte[m_OutputReportByteLength];
			for (int j = 0; j < ncyc; j++)
			{
				buffhid[1] = (byte)packetsize;
				for (int k = 0 ; k < packetsize; k++)
					buffhid[k+2] = buff[j*packetsize+k];

				if (!NativeMethods.WriteFile(m_HidHandle, buffhid, (uint)m_OutputReportByteLength, out dummy, IntPtr.Zero))
				{
					return false;
				}
			}

			/* remainder transfers */
			if (rem != 0)
			{
				// A fresh buffer for the remainder, so no bytes are left over from the previous
				// full report.
				buffhid = new byte[m_OutputReportByteLength];
				buffhid[1] = (byte)rem;
				for (int k = 0 ; k < rem; k++)
					buffhid[k+2] = buff[ncyc * packetsize  + k];

				if (!NativeMethods.WriteFile(m_HidHandle, buffhid, (uint)m_OutputReportByteLength, out dummy, IntPtr.Zero))
				{
					// Returns false at the first failed WriteFile; reports already sent stay sent.
					return false;
				}
			}
			return true;
		}
		#endregion
	}
}
