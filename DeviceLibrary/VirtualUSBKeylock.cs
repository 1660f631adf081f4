/*
 * A keylock reached through the socket server whose position changes come from a native
 * keyboard-hook library rather than the socket. InstallKeyLockHook starts a background thread and
 * passes the hook the handle of an AutoResetEvent. Each time the hook signals, the thread reads
 * the last position, acknowledges it, reports it through the caller's callback and writes a
 * two-byte message carrying the position to the device. Init installs the hook before opening and
 * removes it if the open fails; CloseTheKeylock removes the hook, then saves statistics and
 * closes. The class also maps statistic names to indices and decodes replies.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.PointOfService;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
	public class VirtualUSBKeylock : USBSocketListner
	{
		public delegate void KeyLockRecieved(int KeyValue);
		/// <summary>
		/// Called both from the hook thread and from OnDataReceived with socket data.
		/// </summary>
		KeyLockRecieved m_hFireData;

		const int KEYLOCK_DEVICE_TYPE = 2;

		Thread m_KeyLockEventMonitor;
		AutoResetEvent m_KeyLockPositionChanged = new AutoResetEvent(false);

		/// <summary>
		/// Shared with the monitor thread: UninstallKeyLockHook clears the active flag, then polls
		/// the exited flag every 200 ms until the thread sets it.
		/// </summary>
		bool m_bIsthreadActive = false;
		bool m_bIsthreadExitted = false;

		#region DLL Imports
		[DllImport("KB6600KLHook.dll", SetLastError=true)]
		internal static extern Int32 InstallKB6600KeyLockHook(IntPtr hServiceKeyBoardEvent);
		[DllImport("KB6600KLHook.dll", SetLastError=true)]
		internal static extern Int32 UninstallKB6600KeyLockHook();
		[DllImport("KB6600KLHook.dll", SetLastError=true)]
		internal static extern  void KeyLockEventProcessed();
		[DllImport("KB6600KLHook.dll", SetLastError=true)]
		internal static extern UInt32 GetLastKeyLockPosition();
		#endregion

		public VirtualUSBKeylock(KeyLockRecieved fn)
		{
			m_hFireData = fn; 
		}

		public override void UpdateStat(Object val)
		{
			// The same value is written to both counters.
			this.UpdateStat("LockPositionChangeCount", val);
			this.UpdateStat("HoursPoweredCount", val);
		}
		public override void ResetStat()
		{
			this.ResetStat("LockPositionChangeCount");
			this.ResetStat("HoursPoweredCount");
		}
		public override string ValidateBytes(byte[] info, string stat)
		{
			string returnstring = ExtractString(info);

			// Date strings longer than six characters gain separators. Inserting at 6 first keeps
			// position 4 unchanged, so "12345678" becomes "1234/56/78"; shorter strings return
			// empty.
			if ((stat == "InstallationDate") || (stat == "ManufactureDate"))
			{
				if (returnstring.Length > 6)
				{
					returnstring = returnstring.Insert(6, "/");
					returnstring = returnstring.Insert(4, "/");
				}
				else
					return "";
			}

			//return count
			if((stat == "HoursPoweredCount") || (stat == "CommunicationErrorCount") || (stat == "LockPositionChangeCount"))
			{
				// Counters are read little-endian from bytes 2 to 5, so bytes 0x2C, 0x01, 0x00,
				// 0x00 give 300, and the result is capped at Int32.MaxValue.
				uint count = (uint)((info[2]) + (info[3] << 8) + (info[4] << 16) + (info[5] << 24));
				// Int32 count cannot be more than 2147483647
				if (count > (UInt32.MaxValue >> 1)) count = (UInt32.MaxValue >> 1);
				return Convert.ToString(count); 
			}

			return returnstring;
		}

		public override byte GetStaticticIndex(string stat)
		{
			byte index = 0x00;
			switch (stat)
			{
				case "UnifiedPOSVersion":
					index = (int)StandardStat.UnifiedPOSVersion;
					break;
				case "DeviceCategory": 
					index = (int)StandardStat.DeviceCategory;
					break;
				case "ManufacturerName":
					index = (int)StandardStat.ManufacturerName;
					break;
				case "ModelName":
					index = (int)StandardStat.ModelName;
					break;
				case "SerialNumber":
					index = (int)StandardStat.SerialNumber;
					break;
				case "ManufactureDate":
					index = (int)StandardStat.ManufactureDate;
					break;
				case "MechanicalRevision":
					index = (int)StandardStat.MechanicalRevision;
					break;
				case "FirmwareRevision":
					index = (int)StandardStat.FirmwareRevision;
					break;
				case "Interface":
					index = (int)StandardStat.Interface;
					break;
				case "InstallationDate":
					index = (int)StandardStat.InstallationDate;
					break;
				case "HoursPoweredCount":
					index = (int)StandardStat.PowerOnCounter;
					break;
				case "CommunicationErrorCount":
					index = (int)StandardStat.CommunicationErrorCounter;
					break;
				case "LockPositionChangeCount":
					index = (int)StandardStat.PositionChangesCounter;
					break;
				// Unknown names throw here rather than returning an index.
				default:
					throw new PosControlException("Invalide Statistic", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
			}
			return index;
		}

		public override byte GetCanbeUpdateStaticticIndex(string stat)
		{
			byte index = 0x00;
			// Only these three counters can be updated or reset.
			switch (stat)
			{
				case "HoursPoweredCount":
					index = (int)StandardStat.PowerOnCounter;
					break;
				case "LockPositionChangeCount":
					index = (int)StandardStat.PositionChangesCounter;
					break;
				case "CommunicationErrorCount":
					index = (int)StandardStat.CommunicationErrorCounter;
					break;
				default:
					throw new PosControlException("The given statistic cannot be updated",ErrorCode.Illegal);
			}
			return index;
		}

		public void OnDataReceived(byte[] data, int count, int hedder)
		{
				//pass the information
				m_hFireData(data[0]);
		}


		public bool Init(string devicePath)
		{
			// The hook is installed before the device is opened and removed again if the open
			// fails.
			InstallKeyLockHook();

			if(OpenRequiredDevice(devicePath, new OnDataTransmission(this.OnDataReceived), KEYLOCK_DEVICE_TYPE))
				return true;
			else
			{
				UninstallKeyLockHook();
				return false;
			}
		}
		public void CloseTheKeylock()
		{
			UninstallKeyLockHook();
			CloseTheRequiredDevice();
		}

		/// <summary>
		/// Reads up to bytes[1] characters starting at byte 2, stopping at the first zero byte; any
		/// exception gives an empty string.
		/// </summary>
		private string ExtractString(byte[] bytes)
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
		public bool InstallKeyLockHook()
		{
			// The thread starts before the native hook is installed, so it is already waiting when
			// the hook first signals; it keeps running even if the install does not return 1.
			m_KeyLockEventMonitor = new Thread(new ThreadStart(KeyLockEventHandler));
			m_KeyLockEventMonitor.Priority = ThreadPriority.Normal;
			m_bIsthreadActive = true;
			m_KeyLockEventMonitor.Start();
			m_KeyLockEventMonitor.IsBackground = true;
			if (1 == InstallKB6600KeyLockHook(m_KeyLockPositionChanged.Handle))
				return true;
			else
				return false;
		}
		public bool UninstallKeyLockHook()
		{
			m_bIsthreadActive = false;
			// Can block for up to about two seconds, because the thread checks the active flag
			// only after each two-second wait.
			while (m_bIsthreadExitted == false)
				Thread.Sleep(200);
			if (1 == UninstallKB6600KeyLockHook())
				return true;
			else
				return false;
		}

		/// <summary>
		/// Monitors for key lock event and Fire On DataEvent Callback
		/// </summary>
		private void KeyLockEventHandler()
		{
			m_bIsthreadExitted = false;

			byte[] pucInputPara;
			// Two-byte message whose second byte is overwritten with each new position.
			byte[] buff = new byte[2];
			buff[0] = 0xA0;
			buff[1] = 0x30;
			pucInputPara = buff;
			//write the data to the device
			while (m_bIsthreadActive)
			{
				// The two-second timeout lets the loop check m_bIsthreadActive again when no key
				// event arrives.
				if (m_KeyLockPositionChanged.WaitOne(2000, true))
				{
					// The native UInt32 position keeps only its low eight bits here.
					pucInputPara[1] = (byte)GetLastKeyLockPosition();
					// The hook is acknowledged before the callback runs and before the message is
					// written to the device.
					KeyLockEventProcessed();
					m_hFireData((int)pucInputPara[1]);

					Write(pucInputPara, pucInputPara.Length, (int)DataType.Normal); // usb type // IMP
	 			}
			}
			m_bIsthreadExitted = true;
		}
	}
}
