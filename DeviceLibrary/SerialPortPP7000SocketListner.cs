/*
 * Implements statistics and hardware-info requests for a device reached through the socket server,
 * by sending command byte sequences through the base Write and sorting the replies.
 * OpenRequiredDevice registers OnDataReceivedPP7000SerialPort with the base OpenDevice. That
 * handler stores status replies in m_LastStatBuff and signals _StatusRequestEvent, which
 * GetHardwareInfo waits on. Disconnect notices set a flag that makes later writes throw, and all
 * other replies go to the caller's callback. WriteComm serialises writes through a named mutex,
 * WriteCommEx splits long buffers into 1024-byte pieces, and UpdateStat brackets its write with
 * unlock and lock commands.
 */
using System;
using System.Text;
using System.Threading;
using System.Diagnostics;
using Microsoft.PointOfService;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
	public abstract class SerialPortPP7000SocketListner : SocketListner
	{
		public delegate void OnDataTransmission(byte[] RxBuff, int count, int Events);
		/// <summary>
		/// Set by OpenRequiredDevice before the device is opened; receives every reply that is
		/// neither status info nor a disconnect notice.
		/// </summary>
		OnDataTransmission m_pfFirePP7000SocketDataEvent;

		/// <summary>
		/// Length of the reply held in m_LastStatBuff; the receive handler writes both together.
		/// </summary>
		protected int m_dataLength;

		/// <summary>
		/// Written on the socket receive path and read by GetHardwareInfo only after
		/// _StatusRequestEvent has been signalled.
		/// </summary>
		byte[] m_LastStatBuff;
		
		/// <summary>
		/// Manual reset, so GetHardwareInfo resets it before each request; otherwise a reply left
		/// over from an earlier request would satisfy the next wait at once.
		/// </summary>
		ManualResetEvent _StatusRequestEvent = new ManualResetEvent(false);
		bool _WriteEnable = true;
		/// <summary>
		/// Set when a disconnect notice arrives and cleared by a successful OpenRequiredDevice;
		/// while it is set, WriteCommEx throws instead of sending.
		/// </summary>
		bool _ServerDisconnected = false;
		/// <summary>
		/// A named system mutex, so every process that opens the same name shares this lock, not
		/// just this instance.
		/// </summary>
		Mutex _StatusRequestBlocked = new Mutex(false, "0C7009A5-9DFB-48d2-88FE-EAF641B1BBD9");

		
		public SerialPortPP7000SocketListner(): base()
		{
		}

		/// <summary>
		/// The buffer is passed by ref so the override can rewrite the request, and the returned
		/// value is what GetHardwareInfo passes to WriteCommEx as the byte count.
		/// </summary>
		public abstract byte GetStaticticIndex(ref byte[] buff, string stat);

		public override string GetHardwareInfo(string stat)
		{
			// Four-byte request template that the derived GetStaticticIndex may alter.
			byte[] input = new byte[] { 0x1d, (byte)'g', 0x34, 0x00 };
			byte index = 0;
			int Retrycnt = 2;

			index = GetStaticticIndex(ref input, stat);
			while (Retrycnt > 0)
			{
				_StatusRequestEvent.Reset();
				// Calls WriteCommEx directly, so this request does not take the mutex that
				// WriteComm holds around other writes.
				WriteCommEx(input, index, (int)DataType.Factory);		
				// Waits up to one second for the status reply. An empty result from ValidateBytes
				// counts as a failed attempt, and the loop retries after 200 ms.
				if (_StatusRequestEvent.WaitOne(1000, true))
				{
					string returnResult = ValidateBytes(m_LastStatBuff, stat);
					Debug.WriteLine(stat + " - " + returnResult + "\n");
					if (returnResult != "")
						return returnResult;
				}
				else
				{
					Debug.WriteLine("Earlier request not completed");
				}
				Thread.Sleep(200);
				Retrycnt--;
			}
			// After two failed attempts the caller gets an empty string, not an exception.
			return "";
		}

		public override void UpdateStat(string stat, Object value)
		{
			string data = "";
			// Only string and Int32 values are converted; any other type leaves data empty, which
			// Int32.Parse then rejects.
			System.Type type = value.GetType();
			if (type == System.Type.GetType("System.String"))
				data = (string)value;
			else if (type == System.Type.GetType("System.Int32"))
				data = (Convert.ToString((int)value));
			if (data.Length > 10)
				throw new PosControlException("Value is too large", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);

			int integerData;
			try
			{
				integerData = Int32.Parse(data);
				if (integerData < 0)
					throw new PosControlException("Invalid value ", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
			}
			catch (Exception)
			{
				// Also replaces the negative-value exception thrown inside the try, so both cases
				// reach the caller with this message.
				throw new PosControlException("Negative or invalid value specified ", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
			}

			// Left-pads the text to ten digits, e.g. "42" becomes "0000000042".
			string number = new string('0',10-data.Length);
			number = number + data;

			byte[] input;
			// Bytes 4 to 13 carry the ten ASCII digits and the last byte is zero; byte 3 is
			// overwritten with the statistic index on the next lines.
			byte[] buff = new byte[] { 0x1d, (byte)'g', 0x38, 0x00, (byte)(number[0]), (byte)(number[1]), (byte)(number[2]), (byte)(number[3]), (byte)(number[4]), (byte)(number[5]), (byte)(number[6]), (byte)(number[7]), (byte)(number[8]), (byte)(number[9]), 0x00 };

			input = buff;
			input[3] = GetCanbeUpdateStaticticIndex(stat);
			// Unlock, write and lock each go through WriteComm separately, so each one takes and
			// releases the named mutex on its own.
			UnLockTheDevice();
			WriteComm(input, input.Length, (int)DataType.Normal);//suppose to be 7 for PP7000, but by writing how many ever here firmware shall ensure it writes properly.
			LockTheDevice();
			Thread.Sleep(300);
		}

		public override void ResetStat(string stat)
		{
			// Resetting is the same as updating the statistic to "0", including the unlock and
			// lock commands.
			UpdateStat(stat, "0");//just to prepare the input buffer
			return;
		}

		public bool LockTheDevice()
		{
			byte[] input = new byte[] { 0x1d, (byte)'g', (byte)'l', (byte)'c', (byte)'k', 0x00 };
			// Returns false when WriteComm cannot get the mutex within two seconds.
			return WriteComm(input, input.Length, (int)DataType.Normal);
		}

		public bool UnLockTheDevice()
		{
			byte[] input = new byte[] { 0x1d, (byte)'g', (byte)'u', (byte)'n', (byte)'l', 0x00 };
			return WriteComm(input, input.Length, (int)DataType.Normal);
		}

		public override void StoreStat()
		{
			// Uses the same prefix as UpdateStat, with 1 in byte 3 in place of a statistic index.
			byte[] input = new byte[] { 0x1d, (byte)'g', 0x38, 0x01 };
			WriteComm(input, input.Length, (int)DataType.Normal);
		}

		protected bool OpenRequiredDevice(string devicePath, OnDataTransmission fn, int DeviceType, int EnvironmentVariables)
		{
			// Stored before opening, so the callback is in place when replies arrive.
			this.m_pfFirePP7000SocketDataEvent = fn;
			// The value goes out as its decimal ASCII text, e.g. 12 becomes the two bytes '1' and
			// '2'.
			byte[] buff= System.Text.Encoding.ASCII.GetBytes(EnvironmentVariables.ToString());

			if (OpenDevice(devicePath, new OnDataEvent(OnDataReceivedPP7000SerialPort), DeviceType, buff))
			{
				_ServerDisconnected = false;
				Debug.WriteLine("The required device is been opened");
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Waits up to two seconds for the mutex and returns false without writing if it is not
		/// obtained. The finally block releases it only on the path where it was acquired.
		/// </summary>
		public bool WriteComm(byte[] buff, int count, int dataType) //by default POS_TYPE = 0 
		{
			//obtain mutex. Need to block all write with respect to status request write
			if (!_StatusRequestBlocked.WaitOne(2000, true))
			{
				Debug.WriteLine("Mutex cannot be obtained for write functions");
				return false;
			}
			
			try
			{
				return WriteCommEx(buff, count, dataType);
			}
			finally
			{
				_StatusRequestBlocked.ReleaseMutex();
			}
		}

		/// <summary>
		/// Sends the buffer in pieces of at most 1024 bytes, copying each following piece to the
		/// front of the caller's array. The array is changed in place. Example with count 2500: the
		/// first 1024 bytes are written and bytes 1024 to 2047 move to the front; then 1024 more
		/// are written and bytes 2048 to 2499 move up; the last 452 bytes are written and the
		/// method returns.
		/// </summary>
		public bool WriteCommEx(byte[] buff, int count, int dataType) //by default POS_TYPE = 0 
		{
			if (_ServerDisconnected)
				throw new PosControlException("The Device is not ready and cannot write to the device", ErrorCode.Failure);

			bool result = true;
			int ctr = 0;
			_WriteEnable = true;
			do
			{
				if (!_WriteEnable)
				{
					return true;
				}
				if (count <= 1024)
				{
					// The result is the AND of every Write call, and the base Write returns true
					// in all cases.
					return result & Write(buff, count, dataType);//POS_TYPE = 0 default
				}
				result &= Write(buff, 1024, dataType);
				ctr++;
				count -= 1024;
				if (count > 1024)
				{
					for (int i = 0; i < 1024; i++)
						buff[i] = buff[ctr*1024 + i];
				}
				else
				{
					for (int i = 0; i < count; i++)
						buff[i] = buff[ctr*1024 + i];
				}
			} while (count > 0);
			return result;
		}

		private void OnDataReceivedPP7000SerialPort(byte[] data, int count, int hedder)
		{
			// Status replies are kept for GetHardwareInfo rather than passed to the caller.
			if (hedder == (int)DataType.StatusInfo)
			{
				m_LastStatBuff = data;
				m_dataLength = count;
				_StatusRequestEvent.Set();
			}
			else if (hedder == (int)DataType.DeviceDisconnect)
			{
				_ServerDisconnected = true;
				Debug.WriteLine("The device is been disconnected");
			}
			else
			{
				// pass it to the right port window because its a response rather than an event
				m_pfFirePP7000SocketDataEvent(data, count, hedder);
			}

		}

	}
}
