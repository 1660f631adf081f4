// Stand-in for the Posiflex port server: the process that HKLM SOFTWARE\Posiflex Inc.\Posiflex_OPOS.NET_ServiceObjects\
// Common\Servers names for "com" and "lpt" device paths, started by SocketListner.StartServer as
// "PortServer.exe <port>". It serves the service objects over the project's own SocketServer and plays the printers
// behind the paths, each with its cash drawer: the PP7000 on COM paths, the PP5200 on LPT paths (see Printer.cs).
// It also serves the USB keylock on its HID path (see Keylock.cs).
// A client is a printer or drawer driver; all clients opened on one printer share that printer.
//
// Messages (type = DataType / PortDataType / PortHedder):
//   client 0 device path     -> reply 0 (the device is open)
//   client 6 GS g 4 n, GS I n -> reply 7: 0x5F, ASCII text, 0x00 (statistics)
//   client 4 status request  -> reply 3: initial status, 4 bytes (DLE EOT 1..4)
//   client 1 or 7 data       -> the printer takes it; a printer client gets reply 4: 1 byte, 0 = done, 1 = busy
//   client 8 (with 0x20)     -> the client leaves
//   server 2                 -> automatic status, 4 bytes (ASB), to every client of the printer on each change
//   server 8                 -> instead of the status while the printer is unplugged: the device is gone
// A second server on a taken port exits at once; a server exits 10 s after its last client left.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.PointOfService.POSIFLEX_WEPOS_SO;

namespace PortServer
{
	public static class Program
	{
		static readonly TimeSpan IdleExit = TimeSpan.FromSeconds(10);
		static readonly object Lock = new object();
		static readonly Printer[] Printers = { new Printer("pp7000", "PP7000", "RS232"), new Printer("pp5200", "PP5200", "PARALLEL") };
		// The printer (or keylock) of each client, indexed like SocketServer's client instances.
		static readonly List<object> Clients = new List<object>();
		static SocketServer server;
		static DateTime idleSince = DateTime.Now;

		public static int Main(string[] args)
		{
			server = new SocketServer(args.Length > 0 ? int.Parse(args[0]) : 6101, OnData);
			if (!server.StartListen())
				return 0;	// another port server has the port
			while (true)
			{
				Thread.Sleep(100);
				lock (Lock)
				{
					if (Clients.Count == 0 && DateTime.Now - idleSince > IdleExit)
						return 0;
					foreach (Printer printer in Printers)
						if (printer.Tick())
							SendStatus(printer);
				}
			}
		}

		static void OnData(byte[] data, int count, int type, int deviceType, int instance)
		{
			lock (Lock)
			{
				if (instance < 0)	// the last client has gone
				{
					foreach (Keylock gone in Clients.OfType<Keylock>())
						gone.Close();
					Clients.Clear();
					idleSince = DateTime.Now;
					return;
				}
				while (Clients.Count <= instance)
					Clients.Add(null);
				byte[] bytes = new byte[count];
				Array.Copy(data, bytes, count);
				Printer printer = Clients[instance] as Printer;
				Keylock keylock = Clients[instance] as Keylock;

				if (type == (int)DataType.OpenConnection && deviceType == Keylock.DeviceType)
					return;	// a keylock client's type announcement
				if (type == (int)DataType.OpenConnection)
				{
					string path = Encoding.ASCII.GetString(bytes).ToLower();
					keylock = path.StartsWith(Keylock.PathPrefix) ? new Keylock() : null;
					if (keylock != null && !keylock.Open(path))
						return;
					Clients[instance] = keylock ?? (object)(path.StartsWith("lpt") ? Printers[1] : Printers[0]);
					server.SendData(bytes, 0, (int)DataType.OpenConnection, instance);
				}
				else if (type == (int)DataType.DeviceDisconnect)
				{
					if (keylock != null)
						keylock.Close();
					Clients.RemoveAt(instance);
					if (Clients.Count == 0)
						idleSince = DateTime.Now;
				}
				else if (keylock != null)
				{
					byte[] reply = keylock.Receive(type, bytes);
					if (reply != null)
						server.SendData(reply, reply.Length, (int)DataType.StatusInfo, instance);
				}
				else if (printer == null)
					return;
				else if (type == (int)DataType.Factory)
				{
					byte[] reply = printer.Statistic(bytes);
					if (reply != null)
						server.SendData(reply, reply.Length, (int)DataType.StatusInfo, instance);
				}
				else if (type == (int)PortDataType.DATA_PRINTER_STATUS)
					server.SendData(printer.InitialStatus(), 4, (int)PortHedder.EVENT_PRINTER_STATUS_INIT, instance);
				else if (type == (int)DataType.Normal || type == (int)PortDataType.CUSTOM_COMMAND)
				{
					if (printer.Receive(bytes))
						SendStatus(printer);
					if (type == (int)DataType.Normal && deviceType != 4)	// 4: a drawer
						server.SendData(new byte[] { printer.Busy ? (byte)1 : (byte)0 }, 1, (int)PortHedder.DATA_PRINTER_STATUS, instance);
				}
			}
		}

		static void SendStatus(Printer printer)
		{
			byte[] status = printer.AutomaticStatus();
			for (int i = 0; i < Clients.Count; i++)
				if (Clients[i] == printer)
					server.SendData(status, status.Length, printer.Unplugged ? (int)DataType.DeviceDisconnect : (int)PortHedder.EVENT_PRINTER_STATUS_CHANGE, i);
		}
	}
}
