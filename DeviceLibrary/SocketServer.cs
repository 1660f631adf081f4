using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Diagnostics;
using System.Threading;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    /// <summary>
    /// Localhost TCP server. Every packet is 10 bytes: byte 0 is the header, byte 1 is the payload
    /// length (0..8) and bytes 2..9 are the payload. Header bits: the low 4 bits give the packet
    /// type, 0x40 ends a message, 0x80 announces the device type in the first payload byte, and
    /// 0x20 asks to close.
    /// </summary>
    public class SocketServer
    {
        #region Applicaion Data
        //This structure will hold the information about the socket
        class SocketPacket
        {
            public System.Net.Sockets.Socket m_currentSocket;
            public int Instance;
            public int DeviceType;
            /// <summary>
            /// Holds exactly one packet. Received counts how much of it has arrived, so a packet
            /// split across reads can be completed.
            /// </summary>
            public byte[] dataBuffer = new byte[10];
            public int Received;//bytes of the packet in dataBuffer so far
        }

        //private member variables
        private Socket m_mainSocket;
        private int m_Port;
        public delegate void FireData(byte[] data, int count, int PacketType, int DeviceType, int ClientInstant);
        private int m_clientCount;
        private int m_TotalClientCount;
        /// <summary>
        /// One assembly buffer shared by all clients. Only the client in m_CurrentClient may add to
        /// it, and the event below serialises ownership.
        /// </summary>
        private byte[] m_ReceivedData = new byte[1024];
        private AsyncCallback pfnWorkerCallBack;
        //Data used for sending PosKeyboard Data
        private ArrayList m_workerSockets;
        private FireData pfnFireDataEvent;
        //Data used for receiving PosKeyboard Data
        private AutoResetEvent m_WaitForOtherWriteOperations = new AutoResetEvent(true);
        private SocketPacket m_CurrentClient;
        private int m_BytesCopyied = 0;
        #endregion

        #region Constructor
        /// <summary>
        /// this class serves as a storage container for maintaining a server that can be used for sending data
        /// note a client is consider as a device like SerialPortPP7000 and SparrowII
        /// to receive the data from WEPOS Apps
        /// </summary>
        /// <param name="port">the port number to particular device this server serves</param>
        public SocketServer(int port, FireData FireDataEvent)
        {
            m_Port = port;
            m_clientCount = 0;
            m_TotalClientCount = 0;
            pfnWorkerCallBack = null;
            m_workerSockets = new ArrayList();
            pfnFireDataEvent = FireDataEvent;
        }
        #endregion

        #region Listen Method
        /// <summary>
        /// The socket server is ready to  listen for connection from the device its serves
        /// </summary>
        /// <returns></returns>
        public bool StartListen()
        {
            try
            {

                m_mainSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IPEndPoint ep = new IPEndPoint(System.Net.IPAddress.Parse("127.0.0.1"), m_Port);

                m_mainSocket.Bind(ep);
                // Backlog of pending, not yet accepted connections. Accepted clients are not
                // capped here.
                m_mainSocket.Listen(4);//maximum four clients connection at a time

                m_mainSocket.BeginAccept(new AsyncCallback(OnClientConnect), null);

                return true;

            }
            catch (SocketException)
            {
                m_mainSocket.Close();
                return false;
            }
        }

        /// <summary>
        /// gets called when a client device requests to connect to a server device
        /// serves the client request by sending a request to  the client
        /// </summary>
        /// <param name="asyn"></param>
        private void OnClientConnect(IAsyncResult asyn)
        {
            try
            {
                // Re-arms the accept after each client. ObjectDisposedException means the
                // listening socket was closed, so accepting stops. Other errors re-arm.
                Socket currentSocket = m_mainSocket.EndAccept(asyn);

                SocketPacket socketPacket = new SocketPacket();
                socketPacket.m_currentSocket = currentSocket;
                lock (m_workerSockets)
                {
                    // Instance equals the packet's index in m_workerSockets. RemoveSocket keeps
                    // that true, and SendData's client argument relies on it.
                    socketPacket.Instance = m_clientCount;
                    // Stays 0 until the client sends a 0x80 packet.
                    socketPacket.DeviceType = 0;//Undefined at first
                    m_workerSockets.Add(socketPacket);
                    m_clientCount++;
                    m_TotalClientCount++;
                }

                WaitForData(socketPacket);
                m_mainSocket.BeginAccept(new AsyncCallback(OnClientConnect), null);
            }
            catch (Exception se)
            {
                Debug.WriteLine(se.Message);
                if (!(se is ObjectDisposedException))
                    m_mainSocket.BeginAccept(new AsyncCallback(OnClientConnect), null);
            }
        }
        #endregion

        #region Receive data
        /// <summary>
        /// start listen from a client device as well as setup for callback functions
        /// </summary>
        /// <param name="theSocPkt"></param>
        private void WaitForData(SocketPacket theSocPkt)
        {
            try
            {
                if (pfnWorkerCallBack == null)
                {
                    pfnWorkerCallBack = new AsyncCallback(OnDataReceived);
                }
                // Reads only into the unfilled tail of the packet buffer.
                theSocPkt.m_currentSocket.BeginReceive(theSocPkt.dataBuffer, theSocPkt.Received, theSocPkt.dataBuffer.Length - theSocPkt.Received, SocketFlags.None, pfnWorkerCallBack, theSocPkt);
            }
            catch (Exception se)
            {
                Debug.WriteLine(se.Message);
            }
        }

        /// <summary>
        ///  request to the  client has been served and data has been read use this function to 
        /// finally read the data from the client and fire appropriate events
        /// </summary>
        /// <param name="asyn"></param>
        public void OnDataReceived(IAsyncResult asyn)
        {
            SocketPacket theSockId = (SocketPacket)asyn.AsyncState;
            try
            {
                bool lResult;
                // The current owner continues without waiting. Any other client blocks until
                // ownership is released, retrying every 10 seconds with no limit.
                if (m_CurrentClient == theSockId) lResult = true; 
                else while (!(lResult = m_WaitForOtherWriteOperations.WaitOne(10000, true)))
                    Debug.WriteLine("Busy");//another client is in the middle of a message: this packet waits on
                if (lResult)
                {
                    m_CurrentClient = theSockId;
                    // Ownership is taken before the packet is known to be complete, and it stays
                    // with this client across partial reads and non-final packets until a 0x40
                    // packet, a disconnect or an error releases it.
                    m_WaitForOtherWriteOperations.Reset();
                    int iRx = 0;
                    iRx = theSockId.m_currentSocket.EndReceive(asyn);
                    // Zero bytes means the peer closed: drop the partial message, release
                    // ownership and forget the client.
                    if (iRx <= 0)
                    {
                        m_BytesCopyied = 0;
                        m_CurrentClient = null;
                        m_WaitForOtherWriteOperations.Set();
                        RemoveSocket(theSockId);
                        theSockId.m_currentSocket.Close();
                        return;
                    }
                    theSockId.Received += iRx;
                    if (theSockId.Received < theSockId.dataBuffer.Length)
                    {//the rest of the packet is still to come
                        WaitForData(theSockId);
                        return;
                    }
                    theSockId.Received = 0;
                    //Get the data in a temporary buffer first, until EOF of data is received 
                    int dataLength = theSockId.dataBuffer[1];
                    if (dataLength > theSockId.dataBuffer.Length - 2 || m_BytesCopyied + dataLength > m_ReceivedData.Length)
                    {
                        m_BytesCopyied = 0;
                        m_CurrentClient = null;
                        m_WaitForOtherWriteOperations.Set();
                        WaitForData(theSockId);
                        return;
                    }
                    // Example: a 20-byte message arrives as payloads of 8, 8 and 4, the last one
                    // flagged 0x40, and m_BytesCopyied ends at 20.
                    Array.Copy(theSockId.dataBuffer, 2, m_ReceivedData, m_BytesCopyied, dataLength);
                    m_BytesCopyied += dataLength;
                    if ((theSockId.dataBuffer[0] & 0x40) == 0x40)
                    {
                        if ((theSockId.dataBuffer[0] & 0x80) == 0x80)
                        {
                            // Only announcements of device type 2 are forwarded. Other types are
                            // recorded silently.
                            theSockId.DeviceType = (int)theSockId.dataBuffer[2];
                            //this is very important as any error in this area will cause WEPOS Operations to mess up
                            if (theSockId.DeviceType == 2)//PosKeyboardJpos.DEVICE_ID
                                pfnFireDataEvent(m_ReceivedData, m_BytesCopyied, (theSockId.dataBuffer[0] & 15), theSockId.DeviceType, theSockId.Instance);
                        }
                        else
                        {
                            Debug.WriteLine("OnDataReceived:pfnFireDataEvent");
                            pfnFireDataEvent(m_ReceivedData, m_BytesCopyied, (theSockId.dataBuffer[0] & 15), theSockId.DeviceType, theSockId.Instance);
                        }

                        m_BytesCopyied = 0;
                        m_CurrentClient = null;
                        m_WaitForOtherWriteOperations.Set();
                    }

                    // A close request may share a packet with 0x40, in which case ownership was
                    // already released above.
                    if ((theSockId.dataBuffer[0] & 0x20) == 0x20)
                    {
                        if (m_CurrentClient == theSockId)
                        {//left in the middle of a message
                            m_BytesCopyied = 0;
                            m_CurrentClient = null;
                            m_WaitForOtherWriteOperations.Set();
                        }
                        RemoveSocket(theSockId);
                        theSockId.m_currentSocket.Shutdown(SocketShutdown.Both);
                        theSockId.m_currentSocket.Close();
                    }
                    else WaitForData(theSockId);
                }
            }
            catch (SocketException)
            {
                if (m_CurrentClient == theSockId)
                {
                    m_BytesCopyied = 0;
                    m_CurrentClient = null;
                    m_WaitForOtherWriteOperations.Set();
                }
                RemoveSocket(theSockId);
                theSockId.m_currentSocket.Close();
            }
            catch (Exception se)
            {
                // Releases ownership so other clients are not blocked forever.
                if (m_CurrentClient == theSockId)
                {
                    m_CurrentClient = null;
                    m_WaitForOtherWriteOperations.Set();
                }
                Debug.WriteLine(se.Message);
            }

        }

        /// <summary>
        /// handles the clients that are disconnected on in OnDataReceived event
        /// </summary>
        /// <param name="theSocPkt"></param>
        private void RemoveSocket(SocketPacket theSocPkt)
        {
            lock (m_workerSockets)
            {
                int index = m_workerSockets.IndexOf(theSocPkt);
                if (index < 0)
                    return;//already removed
                //Adjust the instance on next sockets
                for (int i = index + 1; i < m_workerSockets.Count; i++)
                    ((SocketPacket)m_workerSockets[i]).Instance--;
                m_workerSockets.RemoveAt(index);
                m_clientCount--;
            }

            if (m_clientCount == 0)
                pfnFireDataEvent(null, 0, 0, 0, -1);

        }
        #endregion

        #region Send data
        /// <summary>
        /// Sends data using "SendData" function for each of the clients 
        /// in that devices '
        /// </summary>
        /// <param name="data"></param>
        /// <param name="count"></param>
        /// <param name="hedder"></param>
        /// <returns></returns>
        public bool SendDataAll(byte[] data, int count, int hedder)
        {//send the Device( POSPrinter/Cashdrawer ) data to all jpos clients - two threads to avoid data overwritten
            bool sent;
            SocketPacket theSocPkt;
            try
            {
                sent = false;
                lock (m_workerSockets)
                {
                    for (int i = 0; i < m_clientCount; i++)
                    {
                        theSocPkt = ((SocketPacket)m_workerSockets[i]);
                        if (theSocPkt.DeviceType == 4)//posdevice.DEVICE_JPOS_DEVICE_TYPE Constant from OPOS library
                        {
                            if (!sent)
                            {
                                SendData(data, count, hedder, i);
                                sent = true;
                            }
                        }
                        else
                        {
                            SendData(data, count, hedder, i);
                        }
                    }
                }
                return true;
            }
            catch (Exception se)
            {
                Debug.WriteLine(se.Message);
                return false;
            }
        }

       /// <summary>
      /// searches for PosKeyboard with instances and return the integer array of device PosKeyBoard Instances
      /// </summary>
      /// <returns> Integer Array of PosKeyBoard Device Instances </returns>
        public int[] CheckDeviceAndSendData()
        {
            int[] ids;
            int found = 0;
            lock (m_workerSockets)
            {
                if (m_workerSockets.Count < 1)
                {//PosKeyboard has not yet connected to SocketServer
                    ids = new int[1];
                    ids[0] = -1;
                    return ids;
                }else{
                    ids = new int[m_workerSockets.Count];
                    foreach (SocketPacket theSocPkt in m_workerSockets)
                    {
                        if(theSocPkt.DeviceType == 2)
                        {//PosKeyboard device has been idenfied
                            ids[found] = theSocPkt.Instance;
                            found++;
                        }
                    }
                    // At least one slot is kept so -1 can be stored.
                    Array.Resize(ref ids, Math.Max(found, 1));
                    if (found == 0)
                        ids[0] = -1;
                    return ids;
                }
            }
        }

        /// <summary>
        /// Finally sends the server's socket the data for sending to its clients
        /// </summary>
        /// <param name="data"></param>
        /// <param name="count"></param>
        /// <param name="hedder"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public bool SendData(byte[] data, int count, int hedder, int client)
        {
            try
            {
                Socket socket;
                lock (m_workerSockets)
                    socket = ((SocketPacket)m_workerSockets[client]).m_currentSocket;
                // Send in packets of 8 bytes
                int packs = count / 8;
                int l = count % 8;
                byte[] PacketBytes = new byte[10];

                for (int i = 0; i < packs; i++)
                {
                    PacketBytes[0] = (byte)(hedder);
                    PacketBytes[1] = (byte)8;

                    for (int j = 0; j < 8; j++)
                        PacketBytes[j + 2] = data[(i * 8) + j];

                    socket.Send(PacketBytes);
                }

                PacketBytes[0] = (byte)(hedder | 0x40);
                PacketBytes[1] = (byte)(l);

                for (int j = 0; j < l; j++)
                    PacketBytes[j + 2] = data[(packs * 8) + j];

                // Bytes past l in this reused buffer are left over from the previous packet. The
                // receiver reads only byte 1's length.
                socket.Send(PacketBytes);

                return true;
            }
            catch (Exception se)
            {
                Debug.WriteLine(se.Message);
                return false;
            }
        }
        #endregion
    }
}
