using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
	/// <summary>
	/// Client side of the port server protocol that SocketServer serves on 127.0.0.1.
	/// Every packet is 10 bytes: [0] header, [1] payload length 0..8, [2..9] payload.
	/// Header: low nibble = message type, 0x40 = last packet of a message, 0x80 (with 0x40) = client type
	/// announcement (payload[0] = device type), 0x20 = the client leaves.
	/// </summary>
	public class ClientSocket : IDisposable
	{
		/// <summary>
		/// This is called on the receive thread with a fresh array and a count equal to its length.
		/// hedder holds only the message type (the low nibble), or DeviceDisconnect when the
		/// connection is lost.
		/// </summary>
		public delegate void FireDataEvent(byte[] data, int count, int hedder);

		private const int PacketSize = 10;
		private int m_Port;
		private FireDataEvent m_pfFireDataEvent;
		private Socket m_Socket;
		private Thread m_ReceiveThread;
		private object m_SendLock = new object();
		private bool m_Disconnecting = false;

		public ClientSocket(int port, FireDataEvent FireData)
		{
			m_Port = port;
			m_pfFireDataEvent = FireData;
		}

		/// <summary>
		/// Connects to the server, waiting up to 5 seconds for a server that is just starting.
		/// </summary>
		public bool Connect()
		{
			// 50 attempts with a 100 ms pause after each failure give the 5 seconds. Every attempt
			// uses a new socket and closes the failed one.
			for (int i = 0; i < 50; i++)
			{
				Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				try
				{
					socket.Connect(new IPEndPoint(IPAddress.Parse("127.0.0.1"), m_Port));
					socket.NoDelay = true;	// small packets, each answered
					m_Socket = socket;
					// The receive thread starts only after m_Socket is set, since it reads from
					// it. As a background thread it does not keep the process alive.
					m_ReceiveThread = new Thread(new ThreadStart(ReceiveData));
					m_ReceiveThread.IsBackground = true;
					m_ReceiveThread.Start();
					return true;
				}
				catch (SocketException)
				{
					socket.Close();
					Thread.Sleep(100);
				}
			}
			return false;
		}

		/// <summary>
		/// Sends a message: count / 8 full packets and a last packet with the rest.
		/// </summary>
		public void SendData(byte[] data, int count, int type)
		{
			// For count 20: two packets of 8 with header type, then one of 4 with type | 0x40. A
			// count of 16 ends with an empty last packet, and a count of 0 sends only that empty
			// packet.
			int packs = count / 8;
			for (int i = 0; i < packs; i++)
				SendPacket((byte)type, data, i * 8, 8);
			SendPacket((byte)(type | 0x40), data, packs * 8, count % 8);
		}

		public void SetClientType(int DeviceType)
		{
			// 0xC0 is 0x80 | 0x40, a one-packet announcement; only the low byte of DeviceType is
			// sent.
			SendPacket(0xC0, new byte[] { (byte)DeviceType }, 0, 1);
		}

		/// <summary>
		/// Tells the server that this client leaves (an empty last DeviceDisconnect packet) and closes once the
		/// server has closed its end: closing with the server's answers still unread resets the connection, and
		/// what the server has not read yet is lost.
		/// </summary>
		public void Disconnect()
		{
			// This is set first, so the receive thread, which ends when the server closes, does
			// not report a DeviceDisconnect for a leave this client started.
			m_Disconnecting = true;
			// 0x60 is 0x40 (last packet) | 0x20 (client leaves), sent here with type 8.
			SendPacket((byte)(0x60 | (int)DataType.DeviceDisconnect), null, 0, 0);
			try
			{
				// Shutting down only the send side lets the receive thread keep reading the
				// server's answers until the server closes. The join waits up to 5 seconds for
				// that.
				m_Socket.Shutdown(SocketShutdown.Send);
				// Disconnect can run inside a data event on the receive thread, and that thread
				// cannot join itself.
				if (m_ReceiveThread != Thread.CurrentThread)
					m_ReceiveThread.Join(5000);
			}
			catch (Exception e)
			{
				Debug.WriteLine("ClientSocket: " + e.Message);
			}
			Dispose();
		}

		public void Dispose()
		{
			m_Disconnecting = true;
			if (m_Socket != null)
				m_Socket.Close();
		}

		private void SendPacket(byte hedder, byte[] data, int offset, int length)
		{
			byte[] packet = new byte[PacketSize];
			packet[0] = hedder;
			packet[1] = (byte)length;
			if (length > 0)
				Array.Copy(data, offset, packet, 2, length);
			// A failed send is only logged; the caller is not told.
			try
			{
				// The lock keeps packets sent from different threads from interleaving their
				// bytes.
				lock (m_SendLock)
					m_Socket.Send(packet);
			}
			catch (Exception e)
			{
				Debug.WriteLine("ClientSocket: " + e.Message);
			}
		}

		/// <summary>
		/// Reassembles the server's messages (up to 1024 bytes, as SocketServer does) and hands each on.
		/// When the server goes away, a DeviceDisconnect message tells the device.
		/// </summary>
		private void ReceiveData()
		{
			byte[] packet = new byte[PacketSize];
			byte[] message = new byte[1024];
			int copied = 0;
			try
			{
				while (true)
				{
					// TCP may deliver a packet in pieces, so reading goes on until all 10 bytes
					// are in. A Receive that returns 0 means the server closed; it is turned into
					// an exception to leave the loop.
					for (int got = 0; got < PacketSize; )
					{
						int n = m_Socket.Receive(packet, got, PacketSize - got, SocketFlags.None);
						if (n <= 0)
							throw new SocketException((int)SocketError.ConnectionReset);
						got += n;
					}
					int length = packet[1];
					// A length over 8, or a message that would pass 1024 bytes, drops what was
					// gathered so far and starts a new message.
					if (length > PacketSize - 2 || copied + length > message.Length)
					{
						copied = 0;
						continue;
					}
					Array.Copy(packet, 2, message, copied, length);
					copied += length;
					if ((packet[0] & 0x40) == 0x40)
					{
						// The message is copied out so the handler can keep it while the buffer
						// fills with the next one.
						byte[] data = new byte[copied];
						Array.Copy(message, data, copied);
						copied = 0;
						Fire(data, data.Length, packet[0] & 0x0F);
					}
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine("ClientSocket: " + e.Message);
			}
			// Only a loss this client did not start is reported to the device.
			if (!m_Disconnecting)
				Fire(new byte[0], 0, (int)DataType.DeviceDisconnect);
		}

		private void Fire(byte[] data, int count, int hedder)
		{
			// A handler exception is logged and swallowed so it cannot end the receive loop.
			try
			{
				m_pfFireDataEvent(data, count, hedder);
			}
			catch (Exception e)
			{
				Debug.WriteLine("ClientSocket: data event failed: " + e.Message);
			}
		}
	}
}
