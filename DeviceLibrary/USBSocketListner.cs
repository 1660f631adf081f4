/*
 * Carries statistics for a USB device over the socket server, sending each operation as a small
 * command buffer through the base Write. Status requests use the Factory type and all other writes
 * use Normal. OpenRequiredDevice opens with a one-byte environment value of 1 and registers
 * OnDataReceivedUSBSocket. That handler stores StatusInfo replies and signals an AutoResetEvent
 * that GetHardwareInfo waits on, forwards InputTransmit data to the caller's callback, and ignores
 * other headers. CloseTheRequiredDevice saves the statistics before closing.
 */
using System;
using System.Diagnostics;
using Microsoft.PointOfService;
using System.Threading;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
	public abstract class USBSocketListner : SocketListner
	{
		public delegate void OnDataTransmission(byte[] RxBuff, int count, int Events);
		/// <summary>
		/// Assigned only after OpenDevice succeeds.
		/// </summary>
		OnDataTransmission m_pfFireDataEvent;

		byte[] m_LastStatBuff;
		/// <summary>
		/// Auto-reset, so each signal releases one wait; a reply that arrives after a wait has
		/// timed out stays signalled until the next wait takes it.
		/// </summary>
		AutoResetEvent m_LastStatReceived = new AutoResetEvent(false);


		public USBSocketListner()
		{
		}

		protected bool OpenRequiredDevice(string devicePath, OnDataTransmission fn, int DeviceType)
		{
			byte[] EnvironmentVariables;
			byte[] buff = new byte [1];
			// Sent as the raw byte 1, not as ASCII text.
			buff[0] = 1; //usb
			EnvironmentVariables = buff;

			if (OpenDevice(devicePath, new OnDataEvent(OnDataReceivedUSBSocket), DeviceType, EnvironmentVariables))
			{
				m_pfFireDataEvent = fn;
				Debug.WriteLine("The lock is been initialized");
				return true;
			}
			else
				return false;
		}

		protected void CloseTheRequiredDevice()
		{
			// Statistics are saved while the connection is still open.
			StoreStat();
			CloseDevice();
		}

		public override void ResetStat(string stat)
		{
			// Uses the updatable-index lookup, so only statistics that can be updated can be
			// reset.
			byte index = GetCanbeUpdateStaticticIndex(stat);
			if (index == (int)DataBytes.InvalidIndex)
				throw new PosControlException("Unable to Reset the specified Statistic value", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);

			byte[] buff = new byte[2];
			buff[0] = 0xC0;//reset statistic
			buff[1] = index;
			Write(buff, 2, (int)DataType.Normal); // for USB devices data Type is Normal (no arguments)
		}

		/// <summary>
		/// Same little-endian split as in USBDriver (300 becomes 0x2C, 0x01, 0x00, 0x00), but a
		/// negative value throws here instead of returning null.
		/// </summary>
		private byte[] PrepareMirroredBytes(string data)
		{
			try
			{
				int value = Int32.Parse(data);
				if (value < 0)
					throw new PosControlException("Specified Statistic value cannot be Updated to the device as it is negative. ", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
				byte lessSign, mostSign, doublemostSign, quadmostSign;
				byte[] inputData = new byte[4] { 0, 0, 0, 0 };

				lessSign = (byte)(value & 0x000000FF);
				mostSign = (byte)((value & 0x0000FF00) >> 8);
				doublemostSign = (byte)((value & 0x00FF0000) >> 16);
				quadmostSign = (byte)((value & 0xFF000000) >> 24);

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

		public override void UpdateStat(string stat, Object value)
		{
			string data = "";
			System.Type type = value.GetType();
			if (type == System.Type.GetType("System.String"))
				data = (string)value;
			else if (type == System.Type.GetType("System.Int32"))
				data = (Convert.ToString((int)value));


			// Laid out as [WriteStat, index, DataLength, value bytes low to high]; the value is
			// converted before the index is checked.
			byte[] pucInputPara = new byte[7] { 0, 0, 0, 0, 0, 0, 0 };
			byte[] mirror = PrepareMirroredBytes(data);
			pucInputPara[6] = mirror[3];	//this value gets sent to the KL.
			pucInputPara[5] = mirror[2];
			pucInputPara[4] = mirror[1];
			pucInputPara[3] = mirror[0];
			pucInputPara[2] = (int)DataBytes.DataLength;
			pucInputPara[1] = GetCanbeUpdateStaticticIndex(stat);
			pucInputPara[0] = (int)DataBytes.WriteStat;
			if (pucInputPara[1] == (int)DataBytes.InvalidIndex)
				throw new PosControlException("Unable to Update the specified Statistic value", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
			Write(pucInputPara, 7, (int)DataType.Normal); // for USB devices data Type is Normal (no arguments)
			Thread.Sleep(100);
		}

		public override void StoreStat()
		{
			byte[] buff = new byte[1];
			buff[0] = 0xF0;//save statistic
			Write(buff, 1, (int)DataType.Normal); // for USB devices data Type is Normal (no arguments)
			Thread.Sleep(100);
		}

		/// <summary>
		/// Only sends the request and returns at once; the reply arrives later on
		/// OnDataReceivedUSBSocket.
		/// </summary>
		private int RetriveStat(byte index)
		{
			byte[] input = new byte[2];
			input[0] = (byte)0xd0;
			input[1] = index;
			Write(input, 2, (int)DataType.Factory);// for USB devices this is send with data type status request.
			return 1;
		}

		private void OnDataReceivedUSBSocket(byte[] data, int count, int hedder)
		{

			if (hedder == (int)DataType.StatusInfo)
			{
				m_LastStatBuff = data;
				m_LastStatReceived.Set();
			}
			else if (hedder == (int)DataType.InputTransmit)
			{
				m_pfFireDataEvent(data, count, hedder);
			}
		}

		public override string GetHardwareInfo(string stat)
		{
			string val;
			int ctr = 1;

			val = "";
			byte index = GetStaticticIndex(stat);

			if (index == (int)DataBytes.InvalidIndex)
				throw new PosControlException("Unable to Retrieve the specified Statictic value from the device", ErrorCode.Illegal);

			// Up to three attempts, each waiting 2.5 s for a reply. Failed attempts back off by
			// 300, 600 and then 900 ms.
			while (ctr < 4)
			{
				RetriveStat(index);
				if (m_LastStatReceived.WaitOne(2500,true))
				{
					val = ValidateBytes(m_LastStatBuff, stat);
					Debug.WriteLine(val);
					if (val != "")
					{
						return val;
					}
				}
				Debug.WriteLine("*************************fail*******************");
				Thread.Sleep(300*ctr);
				ctr++;
			}
			return "";
		}

	}
}
