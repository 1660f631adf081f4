/*
 * Opens a port by path, exchanges raw bytes with it and reports incoming data and port state
 * through the static OnComm callback. Init opens the handle, sets read and write timeouts and
 * reads a status byte through DeviceIoControl. It then raises two status events with code 2 and
 * starts a receiver thread and a counter thread. The receiver collects single bytes in
 * m_lpReadBuffer and delivers them in batches with code 1. UnInit stops both threads through their
 * volatile flags, waits for them to report exit, refreshes the status and closes the handle.
 */
#region namespace declarations

using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using System.Diagnostics;

#endregion

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    public class LPT
	{
		#region constants 

		internal const uint ERROR_IO_PENDING = 997;
		internal const int INVALID_HANDLE_VALUE = -1;
		internal const uint FILE_FLAG_OVERLAPPED = 0x40000000;
		internal const uint OPEN_EXISTING = 3;
		internal const uint GENERIC_READ = 0x80000000;
		internal const uint GENERIC_WRITE = 0x40000000;
		internal const byte COVER_CLOSED = 0x08;
		internal const byte PORT_BUSY = 0x80;
		/// <summary>
		/// Both bits set (0x88). Until the device answers, the port counts as cover closed and
		/// busy.
		/// </summary>
		internal const byte INIT_STATUS = (COVER_CLOSED + PORT_BUSY);
		internal const UInt32 FILE_SHARE_READ = 0x00000001;
		internal const UInt32 FILE_SHARE_WRITE = 0x00000002;
		private const int TxBufferSizeConstant = 1024;
		private const int RxBufferSizeConstant = 1024;
		#endregion

		#region delegates

		/// <summary>
		/// Events is 1 for a batch of received bytes and 2 for a one-byte status code from Init.
		/// </summary>
		public delegate void OnCommEvent(byte[] RxBuff, int count, int Events);
		/// <summary>
		/// Static, so every instance shares one callback and the latest Init call replaces it.
		/// </summary>
		public static OnCommEvent OnComm;

		#endregion

		#region Structures

		internal struct OVERLAPPED
		{
			internal UIntPtr Internal;
			internal UIntPtr InternalHigh;
			internal uint Offset;
			internal uint OffsetHigh;
			internal IntPtr hEvent;
		}

		internal struct COMMTIMEOUTS
		{
			internal uint ReadIntervalTimeout;
			internal uint ReadTotalTimeoutMultiplier;
			internal uint ReadTotalTimeoutConstant;
			internal uint WriteTotalTimeoutMultiplier;
			internal uint WriteTotalTimeoutConstant;
		}
		#endregion

		#region DLL Api references

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern uint GetLastError();

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern IntPtr CreateFile(String lpFileName, UInt32 dwDesiredAccess, UInt32 dwShareMode, IntPtr lpSecurityAttributes, UInt32 dwCreationDisposition, UInt32 dwFlagsAndAttributes, IntPtr hTemplateFile);

		[DllImport("kernel32.dll")]
		internal static extern bool CloseHandle(IntPtr hObject);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool WriteFile(IntPtr fFile, byte[] lpBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten, IntPtr lpOverlapped);

		[DllImport("kernel32.dll")]
		internal static extern bool CancelIo(IntPtr hFile);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool ReadFile(IntPtr hFile, [Out] byte[] lpBuffer, uint nNumberOfBytesToRead, out uint nNumberOfBytesRead, IntPtr lpOverlapped);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool GetOverlappedResult(IntPtr hFile, IntPtr lpOverlapped, out uint nNumberOfBytesTransferred, bool bWait);

		[DllImport("kernel32.dll")]
		internal static extern bool GetCommTimeouts(IntPtr hFile, out COMMTIMEOUTS lpCommTimeouts);

		[DllImport("kernel32.dll")]
		internal static extern bool SetCommTimeouts(IntPtr hFile, [In] ref COMMTIMEOUTS lpCommTimeouts);

		[DllImport("kernel32.dll", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern bool DeviceIoControl(IntPtr hDevice, int dwIoControlCode, IntPtr lpInBuffer, int nInBufferSize, IntPtr lpOutBuffer, int nOutBufferSize, out int lpBytesReturned, IntPtr lpOverlapped);

		#endregion
		private IntPtr m_hPort;
		private byte[] m_lpWriteBuffer = new byte[1024];
		private byte[] m_lpReadBuffer = new byte[1024];
		/// <summary>
		/// Milliseconds the receiver sleeps after each read that returns no byte.
		/// </summary>
		private uint m_TimeGapBetweenPackets;
		private Thread m_hThread;
		private Thread m_hTimer;
		private volatile bool m_bIsthreadActive;
		private volatile bool m_bIsTimerActive;
		private uint m_dwBytesWritten;
		/// <summary>
		/// Last byte from setStatus. It is tested against COVER_CLOSED and PORT_BUSY.
		/// </summary>
		private byte m_ucPortStatus;
		private ManualResetEvent m_hTxEmpty = new ManualResetEvent(true);
		/// <summary>
		/// Starts true so UnInit does not wait when Init never started the threads.
		/// </summary>
		private volatile Boolean m_bIsthreadExitted = true;
		private volatile Boolean m_bIsTimerExitted = true;
		/// <summary>
		/// TimerFun cycles it through 0..10 about every 100 ms. Only debug output reads it.
		/// </summary>
		private int m_TimerCounter = 0;

		#region Constructor and destructor

		public LPT()
		{
		}
		~LPT()
		{
		}
		#endregion

		#region private methods

		/// <summary>
		/// Batches end on silence. After data, the first empty read sleeps and sets tmrCounter to
		/// 1, and the next empty read delivers count bytes. A full 1024-byte buffer is delivered at
		/// once.
		/// </summary>
		private void Receiver()
		{
			m_bIsTimerActive = true;
			byte[] readbuff = new byte[1];
			uint count = 0;
			uint NumberOfBytesRead = 0;
			int tmrCounter = 0;
			m_ucPortStatus = INIT_STATUS;
			byte[] b = new byte[1];
			System.Diagnostics.Debug.WriteLine("LPT : Receiver started !");
			while (m_bIsthreadActive)
			{
				NumberOfBytesRead = 0;

				// Reads one byte synchronously. Init's timeouts bound the wait at 100 × 1 + 100 =
				// 200 ms, so the loop sees m_bIsthreadActive go false within about that time plus
				// the sleep.
				if ((!ReadFile(m_hPort, readbuff, 1, out NumberOfBytesRead, IntPtr.Zero)) || NumberOfBytesRead != 1)
				{
					if (tmrCounter >= 1)
					{
						tmrCounter = 0;
						OnComm(m_lpReadBuffer, (int)count, 1);
						System.Diagnostics.Debug.WriteLine(" count = " + count + "m_lpReadBuffer=" + m_lpReadBuffer[0] + "," + m_lpReadBuffer[1] + "," + m_lpReadBuffer[2] + "," + m_lpReadBuffer[3]);
						System.Diagnostics.Debug.WriteLine(" m_TimerCounter=" + m_TimerCounter);

						count = 0;
					}
					Thread.Sleep((int)m_TimeGapBetweenPackets);
					// Counts idle passes only while bytes are pending, so silence with an empty
					// buffer never raises an event.
					if (count != 0) tmrCounter++;
				}
				else if (NumberOfBytesRead == 1)
				{
					m_lpReadBuffer[count] = readbuff[0];
					count++;
					// Any new byte restarts the silence count, so a steady stream stays in one
					// batch.
					tmrCounter = 0;
					if (count == m_lpReadBuffer.Length)
					{
						OnComm(m_lpReadBuffer, (int)count, 1);
						count = 0;
					}
				}

			}
			// UnInit polls this flag. It must be the last statement so UnInit only closes the
			// handle after reads have stopped.
			m_bIsthreadExitted = true;
		}

		private void TimerFun()
		{
			m_TimerCounter = 0;
			System.Diagnostics.Debug.WriteLine("LPT : Timer started !");
			while (m_bIsTimerActive)
			{
				Thread.Sleep(100);
				m_TimerCounter++;
				// Wraps after 10, so values stay between 0 and 10.
				if (m_TimerCounter > 10)
				{
					m_TimerCounter = 0;
				}
			}
			// UnInit waits on this flag after stopping the timer.
			m_bIsTimerExitted = true;
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Returns false and leaves m_hPort invalid when the open or either timeout call fails. On
		/// success callback has already run twice before the method returns.
		/// </summary>
		public bool Init(string port, uint delay, OnCommEvent callback)
		{
			System.Diagnostics.Debug.WriteLine("LPT: Init called.");

			COMMTIMEOUTS lpCommTimeouts = new COMMTIMEOUTS();
			m_TimeGapBetweenPackets = delay;
			// No sharing flags and no overlapped flag, so the handle is exclusive and ReadFile and
			// WriteFile block.
			m_hPort = CreateFile(port, GENERIC_READ + GENERIC_WRITE, 0, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
            
			if (m_hPort == (IntPtr)INVALID_HANDLE_VALUE) return false;
			if (!GetCommTimeouts(m_hPort, out lpCommTimeouts))
			{
				CloseHandle(m_hPort);
				m_hPort = (IntPtr)INVALID_HANDLE_VALUE;
				return false;
			}
			lpCommTimeouts.ReadIntervalTimeout = 1000;
			lpCommTimeouts.ReadTotalTimeoutConstant = 100;
			lpCommTimeouts.ReadTotalTimeoutMultiplier = 100;
			lpCommTimeouts.WriteTotalTimeoutConstant = 3000;
			lpCommTimeouts.WriteTotalTimeoutMultiplier = 100;
			// Assigned before the status events below, which call it.
			OnComm = callback;
			if (!SetCommTimeouts(m_hPort, ref lpCommTimeouts))
			{
				CloseHandle(m_hPort);
				m_hPort = (IntPtr)INVALID_HANDLE_VALUE;
				return false;
			}

			m_ucPortStatus = INIT_STATUS;
			System.Diagnostics.Debug.WriteLine(" Sending initial status! ");

            // If the IOCTL fails, the status becomes 255, which reports cover closed and busy.
            setStatus();
            
			// Cover state is reported first, as 3 for open or 2 for closed.
			if ((m_ucPortStatus & COVER_CLOSED) != COVER_CLOSED)
			{
				// Reuses the receive buffer for the one-byte status code.
				m_lpReadBuffer[0] = 0x03;
				System.Diagnostics.Debug.WriteLine("  ??? Cover open ");
				OnComm(m_lpReadBuffer, 1, 2);
			}
			else
			{
				m_lpReadBuffer[0] = 0x02;
				System.Diagnostics.Debug.WriteLine(" ??? Cover closed");
				OnComm(m_lpReadBuffer, 1, 2);
			}
			// Busy state is reported second, as 1 for not busy or 0 for busy.
			if ((m_ucPortStatus & PORT_BUSY) != PORT_BUSY)
			{
				m_lpReadBuffer[0] = 0x01;
				System.Diagnostics.Debug.WriteLine(" ??? ??? Port OK m_ucPortStatus = " + m_ucPortStatus);
				OnComm(m_lpReadBuffer, 1, 2);
			}
			else
			{
				m_lpReadBuffer[0] = 0x00;
				System.Diagnostics.Debug.WriteLine(" ??? Port Busy m_ucPortStatus = " + m_ucPortStatus);
				OnComm(m_lpReadBuffer, 1, 2);
			}

			//start Receiver Thread
			m_bIsthreadExitted = false;
			m_bIsTimerExitted = false;
			// Flags are set before Start so the thread loop does not end at once.
			m_bIsthreadActive = true;
			m_hThread = new Thread(Receiver);
			m_hThread.Priority = ThreadPriority.Normal;
			m_hThread.Start();
			m_hThread.IsBackground = true;
            
            //Start Timer function
            m_bIsTimerActive = true;
            m_hTimer = new Thread(TimerFun);
            m_hTimer.Priority = ThreadPriority.Normal;
            m_hTimer.Start();
            m_hTimer.IsBackground = true;

			return true;
		}

		/// <summary>
		/// Stops the receiver before the counter. Each wait polls every 100 ms until the thread
		/// body sets its exited flag.
		/// </summary>
		public bool UnInit()
		{
			m_bIsthreadActive = false;
			while (m_bIsthreadExitted == false) Thread.Sleep(100);
			m_bIsTimerActive = false;
			while (m_bIsTimerExitted == false) Thread.Sleep(100);
			System.Diagnostics.Debug.WriteLine("LPT:Status @ CloseHandle ....");
			setStatus();
			// IntPtr.Zero covers a handle that Init never assigned.
			if (m_hPort != (IntPtr)INVALID_HANDLE_VALUE && m_hPort != IntPtr.Zero)
			{
				CloseHandle(m_hPort);
				System.Diagnostics.Debug.WriteLine("LPT:CloseHandle done.");
			}

			return true;
		}

		/// <summary>
		/// The result depends only on whether the reported byte count equals count. WriteFile's own
		/// return value is replaced.
		/// </summary>
		public bool Write(byte[] buffer, int count)
		{
			bool status;
			System.Diagnostics.Debug.WriteLine("LPT:Write buffer=" + buffer[0] + "count" + count);
			status = WriteFile(m_hPort, buffer, (uint)count, out m_dwBytesWritten, IntPtr.Zero);
			status = (m_dwBytesWritten == count);
			return status;
		}

		/// <summary>
		/// Runs the IOCTL and discards its output byte.
		/// </summary>
		public void SendIoControl(uint IoctlCode, byte[] InputData)
		{
			byte OutputData;
			SendIoControl(IoctlCode, InputData, out OutputData);
		}

		/// <summary>
		/// Copies InputData into unmanaged memory and asks for a one-byte reply. OutputData is 255
		/// when the call fails or returns no bytes. Otherwise it is the first reply byte. Both
		/// blocks are freed on every path that returns normally.
		/// </summary>
		public void SendIoControl(uint IoctlCode, byte[] InputData, out byte OutputData)
		{
            bool status;
            int OutputDataSiz = 1;
            // A byte is one unmanaged byte, so this equals InputData.Length.
            int InputDataSiz = Marshal.SizeOf(typeof(byte)) * InputData.Length;
            IntPtr pInputData = Marshal.AllocHGlobal(InputDataSiz);
            Marshal.Copy(InputData, 0, pInputData, InputDataSiz);
            IntPtr pOutputData = Marshal.AllocHGlobal(OutputDataSiz);
            // invoke the real method
            int bytesReturned;
            status = DeviceIoControl(m_hPort, (int)IoctlCode, pInputData, InputDataSiz, pOutputData, OutputDataSiz, out bytesReturned, IntPtr.Zero);
            if (status)
            {
                // are there any bytes returned?
                if (bytesReturned > 0)
                {
                    // this is not normal, we expected only one byte
                    if (bytesReturned != OutputDataSiz)
                    {
                        System.Diagnostics.Debug.WriteLine("Ioctl transfered " + bytesReturned + " byte/s, expected " + OutputDataSiz + "  byte/s");
                    }

                    // copy the bytes back
                    byte[] Buffer = new byte[OutputDataSiz];
                    Marshal.Copy(pOutputData, Buffer, 0, OutputDataSiz);
                    OutputData = Buffer[0];
                }
                else
                {
                    OutputData = 255;
                }

            }
            else
            {
                System.Diagnostics.Debug.WriteLine("Send IOCTL failled !");
                OutputData = 255;
            }
            Marshal.FreeHGlobal(pInputData);
            Marshal.FreeHGlobal(pOutputData);
		}

		public byte status()
		{
			return m_ucPortStatus;
		}

		/// <summary>
		/// Mode 1 queries the device first. Any other mode returns the cached byte.
		/// </summary>
		public byte status(int mode)
		{
			if (mode == 1)
			{
				setStatus();
			}
			return m_ucPortStatus;
		}

		/// <summary>
		/// Sends a 4-byte request whose first byte is 2 and writes the one-byte reply into
		/// m_ucPortStatus, or 255 on failure.
		/// </summary>
		public void setStatus()
		{
			System.Diagnostics.Debug.WriteLine("setStatus");
			byte[] enable_commands = new byte[4] { 0x01, 0x00, 0x00, 0x00};
			byte[] enable_commands_response = new byte[4];
			byte[] port_status = new byte[4] { 0x02, 0x00, 0x00, 0x00};
            SendIoControl(Pp52kIOCTLConst.IOCTL_GPD_PORT_STATUS_UCHAR, port_status, out m_ucPortStatus);
		}
		#endregion

	}
}
