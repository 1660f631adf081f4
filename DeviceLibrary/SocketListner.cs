/*
 * Connects derived device classes to a local helper server process through a ClientSocket.
 * StartServer finds the registered server whose device-path prefix matches the requested port,
 * reads its port number and process name, creates the ClientSocket, and launches the server
 * executable if no process of that name is running. OpenDevice repeats StartServer and a connect
 * handshake up to three times: it sends the environment bytes, then the device path, then waits
 * for an OpenConnection reply. OnDataReceivedSocketListner signals that wait, stores C2CRingCheck
 * data, and passes everything else to the callback given to OpenDevice. Derived classes supply the
 * statistics members declared abstract here.
 */
using System;
using System.Threading;
using System.Diagnostics;
using Microsoft.Win32;
using Microsoft.PointOfService;


namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
	public abstract class SocketListner
	{
		/// <summary>
		/// Replaced by a new ClientSocket on each StartServer call, so every OpenDevice attempt
		/// uses a fresh one.
		/// </summary>
		private ClientSocket m_Cient;
		/// <summary>
		/// A new event is created for each connect attempt in OpenDevice and is set when the
		/// OpenConnection reply arrives.
		/// </summary>
		private ManualResetEvent m_hInitialized;
		/// <summary>
		/// Set together with portDevicePathArray and portDevicePathArrayLength when C2CRingCheck
		/// data arrives.
		/// </summary>
		private ManualResetEvent m_waitforDevicePathPP7000 = new ManualResetEvent(false);
		const string m_PP7000RegistryName = "PP7000";
		const string m_PP7000serverResponseWait = "wait";
		private bool validate = false;
		/// <summary>
		/// Name of the matching registry value; used to build the subkey path that holds that
		/// server's settings.
		/// </summary>
		private string m_keyName = null;
		private bool m_rightServerISConnected = false;
		private int m_largestSocketValue = 0;

		public delegate void OnDataEvent(byte[] RxBuff, int count, int Events);
		/// <summary>
		/// Assigned in OpenDevice and used for every reply that is neither OpenConnection nor
		/// C2CRingCheck.
		/// </summary>
		private OnDataEvent m_pfFireDataEvent;
		private string m_setProcessName;
		private string m_getPortValueString;
		private int m_getPortValueInteger;
		private string m_processNamePath;
		private byte[] portDevicePathArray;
		private int portDevicePathArrayLength;


		public abstract byte GetStaticticIndex(string stat);
		public abstract byte GetCanbeUpdateStaticticIndex(string stat);
		public abstract string ValidateBytes(byte[] info, string stat);
		public abstract void UpdateStat(Object val);
		public abstract void ResetStat();
		public abstract void ResetStat(string stat);
		public abstract void UpdateStat(string stat, Object value);
		public abstract void StoreStat();
		public abstract string GetHardwareInfo(string stat);

		
		public SocketListner()
		{
		}
		public bool StartServer(string port)
		{
			// Matching ignores case because both the path and the registry values are lowercased.
			string devicePath = port.ToLower();

			validate = false;

			try
			{
				RegistryKey localMachineKey = Registry.LocalMachine;
				RegistryKey software = localMachineKey.OpenSubKey("SOFTWARE\\Posiflex Inc.\\Posiflex_OPOS.NET_ServiceObjects\\Common\\Servers\\");
				// Each value under this key holds a device-path prefix. The first value that
				// prefixes the requested path wins, e.g. the path "com3" matches a value of "COM".
				string[] subkeys = software.GetValueNames();

				for (int x = 0; x < subkeys.Length; x++)
				{
					string myString = (string)software.GetValue(subkeys[x]);

					validate = devicePath.StartsWith(myString.ToLower());
					if (validate)
					{
						m_keyName = subkeys[x];
						break;
					}
				}
				software.Close();
			}
			catch
			{
				// registry read error.
				// POSIFLEX WEPOS SC is not properly installed.
				throw new PosControlException("WEPOS Service object is not properly installed", ErrorCode.Failure);
			}
			
			if (validate)
			{
				// read server registry path.
				try
				{
					// Open the registry entries
					RegistryKey registry = Registry.LocalMachine;
					RegistryKey regKey = registry.OpenSubKey("SOFTWARE\\Posiflex Inc.\\Posiflex_OPOS.NET_ServiceObjects\\Common\\Servers\\" + m_keyName + "\\");

					RegistryKey localMachineKey = Registry.LocalMachine;
					RegistryKey software = localMachineKey.OpenSubKey("SOFTWARE\\Posiflex Inc.\\Posiflex_OPOS.NET_ServiceObjects\\Common\\Servers\\" + m_keyName + "\\");
					// The port number is stored as a string; it is parsed for the socket and is
					// also passed to the server as its command-line argument.
					m_getPortValueString = (string)software.GetValue("ServerPort");
					m_getPortValueInteger = Int32.Parse(m_getPortValueString);
					m_largestSocketValue = m_getPortValueInteger;
					m_Cient = new ClientSocket(m_getPortValueInteger, new ClientSocket.FireDataEvent(this.OnDataReceivedSocketListner));
					m_setProcessName = (string)software.GetValue("ServerName");
					software.Close();
					regKey.Close();
				}
				catch
				{
					// registry read error.
					throw new PosControlException("Unable to Communicate with the Device", ErrorCode.Failure);
				}




				// An already running process with the registered name is reused; the executable is
				// started only when none exists.
				Process[] myProcess = Process.GetProcessesByName(m_setProcessName);
				// check if the right version of server is running
				if (myProcess.Length == 0)
				{
					try
					{
						Process process = new Process();
						RegistryKey registry = Registry.LocalMachine;
						RegistryKey regKey = registry.OpenSubKey("SOFTWARE\\Posiflex Inc.\\Posiflex_OPOS.NET_ServiceObjects\\Common\\Servers\\" + m_keyName + "\\");
						
						m_processNamePath = (string)regKey.GetValue("ServerPath");
						regKey.Close();

						process.StartInfo.FileName = m_processNamePath;
						process.StartInfo.Arguments = m_getPortValueString;

						//we know that the latest version is been connected --- backward compatibility
						m_rightServerISConnected = true;
						// When Start reports that no new process was started, StartServer returns
						// false, and OpenDevice then fails without retrying.
						if (!process.Start())
							return false;
						// Disposes only the Process object; the started server keeps running.
						process.Dispose();
					}
					catch
					{
						// Right Version of server has to be installed
						throw new PosControlException("WEPOS Service objects have to be properly installed", ErrorCode.Failure);
					}
				}
				
				return true;
			}
			else
			{
				// no appropriate device is identified.
				throw new PosControlException("The Given Device could not be opened", ErrorCode.Failure);
			}
		}

		public bool OpenDevice(string port, OnDataEvent dataeve, int DeviceType, byte[] EnvironmentVariables)
		{
			
			// Each of the three attempts runs StartServer again before trying to connect.
			int ctr = 3;

			while (ctr >0 )
			{
				if (!StartServer(port))
					return false;

				if (m_Cient.Connect() == true)
				{
					Debug.WriteLine("Connected");
					m_hInitialized = new ManualResetEvent(false);

					byte [] buff = System.Text.Encoding.ASCII.GetBytes(port);
					
					//write environment variables to the server
					m_Cient.SendData(EnvironmentVariables, EnvironmentVariables.Length,(int)DataType.env_variables);//5
					
					//write the device path also
					m_Cient.SendData(buff, buff.Length,(int)DataType.OpenConnection);//0

					// Notify the type of device
					m_Cient.SetClientType(DeviceType);
					m_pfFireDataEvent = dataeve;
					// Waits five seconds for the OpenConnection reply; on timeout it disconnects
					// and tries again.
					if (m_hInitialized.WaitOne(5000, true))
						return true;
					m_Cient.Disconnect();

				}
				
				ctr--;

			}
			
			return false;

		}

		public void CloseDevice()
		{
			m_Cient.Disconnect();
			m_Cient.Dispose();
			// Pauses 300 ms after disposing the socket before returning.
			Thread.Sleep(300);
		}

		public bool Write(byte[] data, int count, int dataType)
		{
			// Every branch passes the same dataType value on to SendData, and the method returns
			// true whatever the send does.
			switch(dataType)
			{
				case (int)DataType.Normal:
					m_Cient.SendData(data, count, (int)DataType.Normal);
					break;
				case (int)DataType.KL_LED_Control:
					m_Cient.SendData(data, count, (int)DataType.KL_LED_Control);
					break;
				case (int)DataType.ServerConfig:
					m_Cient.SendData(data, count, (int)DataType.ServerConfig);//function in ClientSocket setting server configuration
					break;
				default:
					m_Cient.SendData(data, count, dataType);
					break;
			}
			return true;
		}

		private void OnDataReceivedSocketListner(byte[] data, int count, int hedder)
		{
			char[] mych = new char[count];

			//just got the command lets send it to the data event

			if (hedder == (int)DataType.OpenConnection)
				m_hInitialized.Set();

			else if (hedder == (int)DataType.C2CRingCheck)
			{
				portDevicePathArray = data;
				portDevicePathArrayLength = count;
				m_waitforDevicePathPP7000.Set();
			}
			else
			{
				//pass it to the right port window because its a response rather than an event
				m_pfFireDataEvent(data, count, hedder);
			}

		}
	}
}
