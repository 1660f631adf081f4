namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
	using System;
	using System.Diagnostics;
    using System.Threading;

	/// <summary>
	/// ParallelPortSocketListner is the base class for all Parallel communication devices
	/// </summary>
    public abstract class ParallelPortSocketListner
        : SocketListner
	{

        public delegate void OnDataTransmission(byte[] RxBuff, int count, int Events);
        public int m_dataLength;

        /// <summary>
        /// WriteEnable flag specifies whether Write is enabled after last write operation succeeded.
        /// This flag to ensures that no more data is written after an error has occurred
        /// </summary>
        private bool _WriteEnable = true;

        /// <summary>
        /// flag set when USB hotplug Disconnected Message is received
        /// </summary>
        private bool _ServerDisconnected = false;

        /// <summary>
        /// Buffer holding the last statistics response received from the device
        /// </summary>
        private byte[] m_LastStatBuff = null;
        
        /// <summary>
        /// Event used by the receive thread for updating the last read Statistics
        /// </summary>
        private ManualResetEvent m_StatRequestEvent = new ManualResetEvent(true);

        /// <summary>
        /// DataEvent delegate
        /// </summary>
        private OnDataTransmission m_pfFireDataEvent;

        /// <summary>
        /// Mutex for blocking the posted write functions ...
        /// if the write functins posted by other parallel-port devices .. while
        /// statistics request is in progress
        /// </summary>
        private Mutex _StatusRequestBlockedbyParrallelDevices = new Mutex(false);

        /// <summary>
        /// buffer instance for sending the statics read command
        /// </summary>
        private Byte[] readStaticsbuffer = new Byte[4];

        /// <summary>
        /// Reads the statistic information for a device
        /// </summary>
        /// <param name="stat">The name of the statistic to retrieve.
        /// <returns>A string containing the retrieved statistic.
        /// The following statistics are defined on the POS printer device.
        /// UnifiedPOSVersion, DeviceCategory, ManufacturerName, ModelName, SerialNumber, 
        /// ManufacturerDate, MechanicalRevision, FirmwareRevision, Interface, InstallationDate
        /// </returns>
        public override string GetHardwareInfo(String stat)
        {
            Byte[] buff = { (byte)0x1d, (byte)0x67, (byte)0x34, (byte)0x00 };
            Byte _Index = 0;
            int retryCount = 2; // holds the value for number of retries if first attempt fails

            _Index = GetStaticticIndex(ref buff, stat);

            while (retryCount > 0)
            {
                // call the function to send the command to device for read statistics
                m_StatRequestEvent.Reset();
                if (_StatusRequestBlockedbyParrallelDevices.WaitOne(2000, true) == false)
                {
                    Debug.WriteLine("Mutex cannot be obtained for write functions");
                    return "";
                }
                try
                {
                    WriteCommEx(buff, _Index, (int)PortDataType.TYPE_PARALLEL);
                }
                finally
                {
                    _StatusRequestBlockedbyParrallelDevices.ReleaseMutex();
                }

                if (m_StatRequestEvent.WaitOne(1000, true))
                {
                    string ret = ValidateBytes(m_LastStatBuff, stat);

                    Debug.WriteLine(stat + " - " + ret + "\n");
                    if (ret != "")			// statistic was read successfully
                        return ret;
                }
                else
                    Debug.WriteLine("Earlier request not completed");

                // sleeping for hundred milli seconds before again trying to read a statistics
                System.Threading.Thread.Sleep(100);
                retryCount--;
            }
            return "";
        }

        public abstract byte GetStaticticIndex(ref Byte[] buff,string stat);

        /// <summary>
        /// Writes the updatable statistic information to the non-volatile memory of device, if the device
        /// has implemented non-volatile memory write statistic
        /// </summary>
        public override void StoreStat()
        {
            Byte[] buff = { (byte)0x1d, (byte)0x67, (byte)0x38, 0x01 };

            WriteComm(buff, buff.Length, (int)PortDataType.CUSTOM_COMMAND);
        }


        /// <summary>
        /// Updates the value of the updatable statistic information specified by name
        /// The value of the statistic is written to the device immediately.
        /// </summary>
        /// <param name="stat">
        /// A string containing the name of the statistic to update. Possible values can be ... 
        /// DeviceStatistics.HOURS_POWERED
        /// DeviceStatistics.COMMUNICATION_ERRORS
        /// Value of stat can be one of the following ...
        /// BARCODE_PRINTED, MAXIMUM_TEMPERATURE_REACHED, NVRAM_WRITE, PAPER_CUT, FAILED_PAPER_CUT, PRINTER_FAULT,
        /// RECEIPT_CHARACTERES_PRINTED, RECEIPT_COVER_OPENED, RECEIPT_LINE_FEED, RECEIPT_LINE_PRINTED
        /// paper (cut) and barcode.
        /// </param>
        /// <param name="value">Value to update to
        /// </param>
        public override void UpdateStat(String stat,Object value)
        {
            String val = "";
            Type valType = value.GetType();

            if ( valType == Type.GetType("System.String")  )
                val=(String)value;
            else if ( valType  ==  Type.GetType("System.Int32") )
                val = System.Convert.ToString((Int32)value);
           
            if ( val.Length > 10 )
                throw new PosControlException("Value is too large", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);

            try
            {
                Int32 num = Int32.Parse(val);
                if ( num < 0 )
                    throw new PosControlException("Invalid value ", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
            }
            catch(Exception)
            {
                throw new PosControlException("Negative or invalid value specified ", ErrorCode.Illegal, ErrorCodeExtended.WEPOS_E_FAILURE);
            }

            String pad = new String('0', 10 - val.Length);
            pad = pad + val;


            Byte[] buff =  {  (byte)0x1d, (byte)0x67, (byte)0x38, 0x00,
						(byte)pad[0],(byte)pad[1],(byte)pad[2],(byte)pad[3],(byte)pad[4],
						(byte)pad[5],(byte)pad[6],(byte)pad[7],(byte)pad[8],(byte)pad[9], 0x00
            };

            buff[3] = GetCanbeUpdateStaticticIndex(stat);

            UnLockTheDevice();

            WriteComm(buff, buff.Length, (int)PortDataType.CUSTOM_COMMAND);
            LockTheDevice();
            System.Threading.Thread.Sleep(100);
        }

        /// <summary>
        /// Resets the value of the statistic specified by name back to zero.
        /// The value of the statistic is written to the device immediately.
        /// </summary>
        /// <param name="stat">
        /// A string containing the name of the statistic to update. Possible values can be ... 
        /// DeviceStatistics.HOURS_POWERED
        /// DeviceStatistics.COMMUNICATION_ERRORS
        /// Value of ref can be one of the following ...
        /// BARCODE_PRINTED, MAXIMUM_TEMPERATURE_REACHED, NVRAM_WRITE, PAPER_CUT, FAILED_PAPER_CUT, PRINTER_FAULT,
        /// RECEIPT_CHARACTERES_PRINTED, RECEIPT_COVER_OPENED, RECEIPT_LINE_FEED, RECEIPT_LINE_PRINTED
        /// paper (cut) and barcode.
        /// </param>
        public override void ResetStat(string stat)
        {
            UpdateStat(stat, "0");
        }

        /// <summary>
        /// OpenRequiredDevice command opens the specified device for communication.
        /// </summary>
        /// <param name="devicePath">Full name of the device to be opened
        /// </param>
        /// <param name="fn">EventHandler to be invoked when Data is received
        /// </param>
        /// <param name="DeviceType">Type of the Device Parallel/Serial/Usb
        /// </param>
        /// <returns>Whether the command was successful or not.
        /// This command is done when the device is to be connected using Open statement.
        /// this also starts a Data receive thread for the Application and deviceController 
        /// </returns>
        protected bool OpenRequiredDevice(string devicePath, OnDataTransmission fn, int DeviceType)
        {
            m_pfFireDataEvent = fn;
            byte[] buff = { 0x01 };
            if (OpenDevice(devicePath, new OnDataEvent(OnDataReceivedParallelPort), DeviceType, buff) == true)
            {
                _ServerDisconnected = false;
                Debug.WriteLine("The lock is been initialized");
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// LockTheDevice 
        /// </summary>
        /// <returns>if the command writing is success or not</returns>
        public bool LockTheDevice()
        {
            Byte[] buff = { 0x1d, 0x67, 0x6c, 0x63, 0x6b, 0x00 };
            return WriteComm(buff, buff.Length, (int)PortDataType.CUSTOM_COMMAND);
        }

        /// <summary>
        /// UnLockTheDevice 
        /// </summary>
        /// <returns>if the command writing is success or not</returns>
        public bool UnLockTheDevice()
        {
            Byte[] buff = { 0x1d, 0x67, 0x75, 0x6e, 0x6c, 0x00 };
            return WriteComm(buff, buff.Length, (int)PortDataType.CUSTOM_COMMAND);
        }

        /// <summary>
        /// WriteComm method preserve the thread-safety of the functionality
        /// it calls the WriteCommEx .. which writes the data for the
        /// posted write functions
        /// </summary>
        /// <param name="buff">Byte-Array to be Written to the device</param>
        /// <param name="count">Number of Byres to be written</param>
        /// <param name="dataType">Data Type for the Byte Array to be written</param>
        /// <returns>returns errorcode from the driver .. which will be 
        /// true on success or false on error.</returns>
        public bool WriteComm(byte[] buff, int count, int dataType)
        {
            if (_StatusRequestBlockedbyParrallelDevices.WaitOne(2000, true) == false)
            {
                Debug.WriteLine("Mutex cannot be obtained for write functions");
                return false;
            }
            else
            {
                try
                {
                    return WriteCommEx(buff, count, dataType);
                }
                finally
                {
                    _StatusRequestBlockedbyParrallelDevices.ReleaseMutex();
                }
            }
        }


        /// <summary>
        /// Writes the data specified, if the data-size is less than 1024 bytes .. it writes that to
        /// the device as a whole, else it writes chunks of 1024 bytes until it write the complete data
        /// </summary>
        /// <param name="buff">Byte-Array to be Written to the device</param>
        /// <param name="count">Number of Byres to be written</param>
        /// <param name="dataType">Data Type for the Byte Array to be written</param>
        /// <returns>returns errorcode from the driver .. which will be 
        /// true on success or false on error.</returns>

        public bool WriteCommEx(byte[] buff, int count, int dataType)
        {
            if ( _ServerDisconnected )
                throw new PosControlException("The Device is not ready and cannot write to the device", ErrorCode.Failure);


            bool ret = true;

            _WriteEnable = true;

            int i = 0;

            int writeCount = 1024;

            do
            {
                if (!_WriteEnable)
                    return true;

                if (count <= 1024)
                {
                    return (ret & Write(buff, count, dataType));
                }
                else
                {
                    ret &= Write(buff, writeCount, dataType);
                    i++;
                    count = count - 1024;

                    if (count > 1024)
                        writeCount = 1024;
                    else
                        writeCount = count;

                    for (int j = 0; j < writeCount; j++)
                        buff[j] = buff[i*1024 + j];
                }
            } while (count > 0);

            return ret;
        }

        /// <summary>
        /// All the Incoming header packets are handled here ... this methods is the delegate passed to the base
        /// class
        /// </summary>
        /// <param name="data"></param>
        /// <param name="count"></param>
        /// <param name="hedder"></param>
        private void OnDataReceivedParallelPort(byte[] data, int count, int hedder)
        {
            if (hedder == (int)PortHedder.CUSTOM_COMMAND)
            {
                m_LastStatBuff = data;
                m_dataLength = count;
                m_StatRequestEvent.Set();
            }
            else if (hedder == (int)PortHedder.STATE_CHANGE)
            {
                _ServerDisconnected = true;
                Debug.WriteLine("The device is been disconnected");
            }
            else
            {
                m_pfFireDataEvent(data, count, hedder);
            }
            return;
        }
    }
}
