/*
 * Exercises the device library's classes directly: the USB keylock and its port-server variant,
 * the SP1200 signature pad, the LPT port, the MSR track parser, and SocketServer with
 * ClientSocket. Device behaviour is steered through POSDEVICES_* environment variables and files
 * in the library's folder (lpt1.in, lpt1.out, sp1200.log), which tests write before the calls and
 * read after them. Callbacks hand their data to BlockingCollections, and Take waits up to 5 s for
 * each item, so asynchronous reports become ordered assertions. The socket tests run on a free
 * loopback port and check the framing each side sees.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.PointOfService.POSIFLEX_WEPOS_SO;
using Xunit;

namespace Tests
{
	// The device library's public classes that no service object reaches, run as a library user runs them, on the
	// stand-in devices (libposdevices.so) and the port server stand-in.
	public class DeviceLibraryTests
	{
		/// <summary>
		/// Device paths the keylock and the pad are opened by; the keylock test changes one segment
		/// of this one to get a path with no keylock behind it.
		/// </summary>
		const string KeylockPath = @"\\?\hid#vid_0d3a&pid_0100#6&3c4d5e6f&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}";
		const string PadPath = @"\\?\hid#vid_0d3a&pid_0105#6&4d5e6f70&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}";

		static T Take<T>(BlockingCollection<T> got)
		{
			T item;
			// The message names the 5 s wait when an expected callback never comes.
			Assert.True(got.TryTake(out item, 5000), "nothing arrived in 5 s");
			return item;
		}

		static byte[] Bytes(int count, int first)
		{
			// Counts up from first, wrapping through the byte cast: Bytes(3, 7) is {7, 8, 9}, and
			// Bytes(1500, 0) runs 0 to 255 and starts again.
			return Enumerable.Range(first, count).Select(i => (byte)i).ToArray();
		}

		// A file the stand-in devices write, in their folder (that of libposdevices.so, beside the device library).
		static string DeviceFile(string name)
		{
			// CodeBase is a URI, so it goes through Uri.LocalPath before the folder is taken.
			return Path.Combine(Path.GetDirectoryName(new Uri(typeof(LPT).Assembly.CodeBase).LocalPath), name);
		}

		static int FreePort()
		{
			// Port 0 lets the system choose a free port; the listener is stopped so the test can
			// bind that port itself.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		[Fact]
		public void UsbKeylockGivesItsPositionAndStatistics()
		{
			// Process-wide setting, read by the device layer as the key position, here 3.
			Environment.SetEnvironmentVariable("POSDEVICES_KEYLOCK_POS", "3");
			USBKeylock keylock = new USBKeylock();
			Assert.True(keylock.OpenDevice(KeylockPath));

			Assert.Equal(3, keylock.RetriveKeylockPosition());
			// The buffer goes in holding only the statistic id; RetriveStat fills it with a length
			// byte at index 1 and the value from index 2.
			byte[] stat = { (byte)StandardStat.ManufacturerName };
			Assert.True(keylock.RetriveStat(ref stat));
			Assert.Equal("Posiflex", System.Text.Encoding.ASCII.GetString(stat, 2, stat[1]));
			// The value bytes 7, 1, 0, 0 read back little-endian through BitConverter as 7 + 1 ×
			// 256 = 263.
			Assert.True(keylock.UpdateStatics(new byte[] { (byte)StandardStat.PositionChangesCounter, 4, 7, 1, 0, 0 }));
			stat = new byte[] { (byte)StandardStat.PositionChangesCounter };
			Assert.True(keylock.RetriveStat(ref stat));
			Assert.Equal(263, BitConverter.ToInt32(stat, 2));
			Assert.True(keylock.ResetStat((int)StandardStat.PositionChangesCounter));
			keylock.StoreStat();
			keylock.CloseDevice();
		}

		[Fact]
		public void VirtualUsbKeylockRunsThroughThePortServerAndTheKeylockHook()
		{
			Setup.Install();
			// The position the keylock starts from, before the key is turned below.
			Environment.SetEnvironmentVariable("POSDEVICES_KEYLOCK_POS", "1");
			// A keylock that is not plugged in does not open, and leaves the keylock hook to the next one.
			Assert.False(new VirtualUSBKeylock(position => { }).Init(KeylockPath.Replace("3c4d5e6f", "3c4d5e70")));
			BlockingCollection<int> positions = new BlockingCollection<int>();
			// The keylock's position callback feeds the collection that Take reads.
			VirtualUSBKeylock keylock = new VirtualUSBKeylock(position => positions.Add(position));
			Assert.True(keylock.Init(KeylockPath));
			try
			{
				Environment.SetEnvironmentVariable("POSDEVICES_KEYLOCK_POS", "2");	// the key is turned
				// Changing the variable while the keylock runs is enough for a new position, 2, to
				// be reported.
				Assert.Equal(2, Take(positions));

				Assert.Equal("KB6600", keylock.GetHardwareInfo("ModelName"));
				// Statistics travel through the port server: the update is visible at once, and
				// ResetStat brings it back to 0.
				keylock.UpdateStat("LockPositionChangeCount", 12);
				Assert.Equal("12", keylock.GetHardwareInfo("LockPositionChangeCount"));
				keylock.ResetStat("LockPositionChangeCount");
				Assert.Equal("0", keylock.GetHardwareInfo("LockPositionChangeCount"));
			}
			finally
			{
				keylock.CloseTheKeylock();
			}
		}

		[Fact]
		public void Sp1200PadTakesItsFormAndGivesPenPoints()
		{
			// Writes a 320×240 1-bit BMP by hand: a 14-byte file header, a 40-byte info header and
			// two 4-byte palette entries make the 62-byte pixel offset.
			string form = Path.Combine(Path.GetTempPath(), "sp1200-form.bmp");
			using (BinaryWriter bmp = new BinaryWriter(File.Create(form)))
			{
				// File size 62 + 240 × 40 = 9662, since each 320-pixel row is 40 bytes.
				bmp.Write(new[] { (byte)'B', (byte)'M' }); bmp.Write(62 + 240 * 40); bmp.Write(0); bmp.Write(62);
				foreach (int value in new[] { 40, 320, 240, 0x10001, 0, 240 * 40, 0, 0, 2, 0, 0, 0xFFFFFF })	// 320x240, 1 bit, black/white
					bmp.Write(value);
				// BMP rows run bottom-up, so the first 40 zero bytes (palette entry 0, black) are
				// the bottom row.
				for (int i = 0; i < 240 * 40; i++)
					bmp.Write(i < 40 ? (byte)0 : (byte)0xFF);		// the bottom row black, the rest white
			}
			// Deleted first so the log holds only this run's commands.
			File.Delete(DeviceFile("sp1200.log"));
			// Three entries give three callbacks: the two points arrive as event 2, and the last
			// entry arrives as event 3 at 0xFFFF, 0xFFFF.
			Environment.SetEnvironmentVariable("POSDEVICES_SP1200_PEN", "100,50;260,200;0,0");
			BlockingCollection<int[]> pen = new BlockingCollection<int[]>();
			PosiflexSP1200Interface pad = new PosiflexSP1200Interface();
			// High and low bytes are joined into each coordinate, so 260 arrives as xHi 1, xLo 4.
			Assert.True(pad.OpenSP1200Device(PadPath, (e, xHi, xLo, yHi, yLo) => pen.Add(new[] { e, xHi << 8 | xLo, yHi << 8 | yLo })));

			Assert.True(pad.LoadBitmap(form));
			Assert.True(pad.PadSetAreaforTheDevice(10, 20, 300, 220));
			Assert.True(pad.ToggleTouchTheSignaturePadArea(true));
			Assert.Equal(new[] { 2, 100, 50 }, Take(pen));
			Assert.Equal(new[] { 2, 260, 200 }, Take(pen));
			Assert.Equal(new[] { 3, 0xFFFF, 0xFFFF }, Take(pen));		// pen lifted
			Assert.True(pad.GoodSignature());
			Assert.True(pad.FailedSignature());
			Assert.True(pad.ToggleBackLightSigPad() && pad.ToggleTheDeviceBuzzer() && pad.CalibrateTheSigPad()
				&& pad.ClearTheDeviceArea() && pad.SleepTheDevice() && pad.ResetTheSigPad());
			// One GoodSignature call makes the counter 1.
			Assert.Equal("1", pad.RetrievingFromSP1200("GoodSignatureReadCount"));
			Assert.Equal("SP1200", pad.RetrievingFromSP1200("ModelName"));
			pad.EndSignature();
			pad.CloseTheSignaturePad();

			string[] log = File.ReadAllLines(DeviceFile("sp1200.log"));
			string[] rows = log.Where(l => l.StartsWith("C8")).ToArray();
			// One C8 command per bitmap row, 240 in all.
			Assert.Equal(240, rows.Length);
			// The first row sent is the BMP's black bottom row, with its 00 bytes sent as FF; its
			// second field 0xEF (239) falls to 00 on the last row.
			Assert.StartsWith("C8 EF " + string.Join(" ", Enumerable.Repeat("FF", 40)), rows[0]);	// the bottom row, inverted
			Assert.StartsWith("C8 00 " + string.Join(" ", Enumerable.Repeat("00", 40)), rows[239]);
			// Each coordinate is a little-endian 16-bit value: 0A 00 = 10, 14 00 = 20, 2C 01 =
			// 300, DC 00 = 220.
			Assert.Contains(log, l => l.StartsWith("C7 0A 00 14 00 2C 01 DC 00"));	// sign area (10,20)-(300,220)
			Assert.Equal(new[] { "C6 01", "F1", "F2", "C6 00", "F0" },	// touch on, good, failed, touch off, save
				log.Where(l => l.StartsWith("C6") || l.StartsWith("F")).Select(l => l.Substring(0, l.StartsWith("C6") ? 5 : 2)).ToArray());

			Assert.False(pad.LoadBitmap(form));		// the pad is closed: the form does not load
			Assert.True(pad.OpenSP1200Device(PadPath, (e, xHi, xLo, yHi, yLo) => { }));
			Assert.True(pad.LoadBitmap(form));		// the form file is free again
			pad.CloseTheSignaturePad();
		}

		[Fact]
		public void LptWritesToThePortAndReadsItsStatus()
		{
			string port = DeviceFile("lpt1.out");
			// The output file only grows, so its earlier length marks where this test's bytes
			// begin.
			long before = File.Exists(port) ? new FileInfo(port).Length : 0;
			BlockingCollection<int[]> events = new BlockingCollection<int[]>();
			LPT lpt = new LPT();
			// Written before Init, so the data is waiting when the port starts reading.
			File.WriteAllBytes(DeviceFile("lpt1.in"), Bytes(1500, 0));		// the printer sends 1500 bytes back at once

			Assert.True(lpt.Init("LPT1", 50, (buff, count, kind) => events.Add(new[] { kind, buff[0], count })));
			Assert.Equal(new[] { 2, 0x02, 1 }, Take(events));		// cover closed
			Assert.Equal(new[] { 2, 0x01, 1 }, Take(events));		// port ready
			// The 1500 bytes arrive split as 1024 + 476.
			Assert.Equal(new[] { 1, 0, 1024 }, Take(events));		// a full receive buffer
			Assert.Equal(new[] { 1, 0, 476 }, Take(events));		// the rest
			// Removed so the same bytes are not delivered again.
			File.Delete(DeviceFile("lpt1.in"));
			byte[] data = { 0x1B, 0x40, (byte)'L', (byte)'P', (byte)'T', 0x0A };
			Assert.True(lpt.Write(data, data.Length));
			Assert.Equal(0x18, lpt.status(1));
			Assert.True(lpt.UnInit());

			// Only the bytes appended after the earlier length are compared.
			Assert.Equal(data, File.ReadAllBytes(port).Skip((int)before).ToArray());
		}

		[Fact]
		public void MsrDataParserParsesIsoTracks1And2()
		{
			// Track 1 runs account ^ name ^ YYMM, service code, discretionary: 2512, 101,
			// 000000123; the name splits at '/', ' ' and '.'.
			var card = MsrDataParser.ParseIsoData("B4111111111111111^DOE/JOHN A.MR^2512101000000123", "4111111111111111=2512101000000456");

			Assert.Equal(new[] { "4111111111111111", "2512", "101", "DOE", "JOHN", "A", "MR" },
				new[] { card.AccountNumber, card.ExpirationDate, card.ServiceCode, card.Surname, card.FirstName, card.MiddleInitial, card.Title });
			Assert.Equal("000000123", System.Text.Encoding.ASCII.GetString(card.Track1DiscretionaryData));
			Assert.Equal("000000456", System.Text.Encoding.ASCII.GetString(card.Track2DiscretionaryData));
		}

		[Fact]
		public void MsrDataParserTakesTheFieldsFromTrack2WhenTrack1DoesNotParse()
		{
			// Track 1 has no fields, so the account, expiry and service code come from track 2,
			// and the surname stays empty.
			var card = MsrDataParser.ParseIsoData("%E?", "5500005555555559=2611201999");

			Assert.Equal(new[] { "5500005555555559", "2611", "201", "" }, new[] { card.AccountNumber, card.ExpirationDate, card.ServiceCode, card.Surname });
		}

		[Fact]
		public void SocketServerAndClientSocketCarryMessagesBothWays()
		{
			int port = FreePort();
			BlockingCollection<int[]> atServer = new BlockingCollection<int[]>();	// type, device type, instance, bytes...
			SocketServer server = new SocketServer(port, (data, count, type, device, instance) =>
				atServer.Add(new[] { type, device, instance }.Concat(data == null ? new int[0] : data.Take(count).Select(x => (int)x)).ToArray()));
			Assert.True(server.StartListen());
			BlockingCollection<byte[]> atA = new BlockingCollection<byte[]>(), atB = new BlockingCollection<byte[]>();
			ClientSocket a = new ClientSocket(port, (data, count, type) => atA.Add(new[] { (byte)type }.Concat(data).ToArray()));
			ClientSocket b = new ClientSocket(port, (data, count, type) => atB.Add(new[] { (byte)type }.Concat(data).ToArray()));
			Assert.True(a.Connect());
			// The pause makes a connect first, as instance 0, and b second, as instance 1.
			Thread.Sleep(200);
			Assert.True(b.Connect());

			a.SendData(Bytes(20, 1), 20, (int)DataType.Normal);
			// Type 1 from device type 0, instance 0, then the 20 payload bytes.
			Assert.Equal(new[] { 1, 0, 0 }.Concat(Enumerable.Range(1, 20)), Take(atServer));
			b.SetClientType(2);		// a keylock client announces itself
			// The announcement arrives as type 0 from device type 2, instance 1, carrying 2.
			Assert.Equal(new[] { 0, 2, 1, 2 }, Take(atServer));
			Assert.Equal(new[] { 1 }, server.CheckDeviceAndSendData());	// the instances of the keylock clients
			// Sent to instance 1 only, so b receives it, with type 12 ahead of the 17 bytes.
			Assert.True(server.SendData(Bytes(17, 100), 17, (int)DataType.InputTransmit, 1));
			Assert.Equal(new byte[] { 12 }.Concat(Bytes(17, 100)), Take(atB));
			// SendDataAll reaches both clients with type 7 and the bytes 7, 8 and 9.
			Assert.True(server.SendDataAll(Bytes(3, 7), 3, (int)DataType.StatusInfo));
			Assert.Equal(new byte[] { 7, 7, 8, 9 }, Take(atA));
			Assert.Equal(new byte[] { 7, 7, 8, 9 }, Take(atB));

			a.Disconnect();
			// a leaves as device type 0, instance 0.
			Assert.Equal(new[] { (int)DataType.DeviceDisconnect, 0, 0 }, Take(atServer));
			Thread.Sleep(200);
			b.Disconnect();
			Assert.Equal(new[] { (int)DataType.DeviceDisconnect, 2, 0 }, Take(atServer));	// b is instance 0 now
			Assert.Equal(new[] { 0, 0, -1 }, Take(atServer));		// the last client has gone
		}

		[Fact]
		public void SocketServerStillServesOneClientAfterAnotherDropsWithoutNotice()
		{
			int port = FreePort();
			BlockingCollection<int> atServer = new BlockingCollection<int>();
			SocketServer server = new SocketServer(port, (data, count, type, device, instance) => atServer.Add(count));
			Assert.True(server.StartListen());
			ClientSocket a = new ClientSocket(port, (data, count, type) => { });
			Assert.True(a.Connect());
			Thread.Sleep(200);
			// A raw connection that never uses the message protocol, opened after a is in place.
			TcpClient dropped = new TcpClient("127.0.0.1", port);
			Thread.Sleep(200);
			dropped.Close();		// its process ended: no disconnect message
			Thread.Sleep(200);

			// a's 9 bytes must still reach the callback after the other connection dropped.
			a.SendData(Bytes(9, 0), 9, (int)DataType.Normal);
			Assert.Equal(9, Take(atServer));
			a.Disconnect();
		}

		[Fact]
		public void ClientSocketLosesNothingItSentBeforeItLeaves()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int received = 0;
			Thread server = new Thread(() =>
			{
				using (Socket socket = listener.AcceptSocket())
				{
					// Two 10-byte packets sent at once, so the client's callback receives the
					// first while the second waits unread.
					socket.Send(new byte[] { 0x47, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0x47, 1, 0, 0, 0, 0, 0, 0, 0, 0 });	// two answers
					Thread.Sleep(1000);		// busy: what the client sends meanwhile waits
					byte[] buffer = new byte[65536];
					try
					{
						// Counts until Receive returns 0, the client's close, or a socket error
						// ends the loop.
						for (int n; (n = socket.Receive(buffer)) > 0; )
							received += n;
					}
					catch (SocketException) { }
				}
			});
			server.Start();
			int answers = 0;
			// Answer 0 makes the callback sleep 1.5 s; every later answer returns at once.
			ClientSocket client = new ClientSocket(((IPEndPoint)listener.LocalEndpoint).Port, (data, count, type) => Thread.Sleep(answers++ == 0 ? 1500 : 0));	// slow over the first answer
			Assert.True(client.Connect());
			for (int i = 0; i < 20000; i++)
				client.SendData(Bytes(8, 0), 8, (int)DataType.Normal);
			client.Disconnect();	// the second answer still unread
			// Join waits until the server thread has counted every byte.
			server.Join();
			listener.Stop();
			// 20000 sends, each counted as two 10-byte packets, plus one more packet: 400010
			// bytes.
			Assert.Equal((20000 * 2 + 1) * 10, received);
		}

		[Fact]
		public void SocketServerTakesAPacketThatComesInPiecesAndClosesTheConnectionOfAClientThatLeaves()
		{
			int port = FreePort();
			BlockingCollection<int[]> atServer = new BlockingCollection<int[]>();
			SocketServer server = new SocketServer(port, (data, count, type, device, instance) =>
				atServer.Add(data == null ? new int[0] : data.Take(count).Select(x => (int)x).ToArray()));
			Assert.True(server.StartListen());
			TcpClient client = new TcpClient("127.0.0.1", port);
			// NoDelay lets the two halves leave as separate sends.
			client.NoDelay = true;
			byte[] packet = { 0x41, 3, 7, 8, 9, 0, 0, 0, 0, 0 };		// a whole message of type 1: 7 8 9
			client.Client.Send(packet, 0, 4, SocketFlags.None);
			Thread.Sleep(200);
			client.Client.Send(packet, 4, 6, SocketFlags.None);
			// The server joins the 4 and 6 bytes into one message before its callback runs.
			Assert.Equal(new[] { 7, 8, 9 }, Take(atServer));

			client.Client.Shutdown(SocketShutdown.Send);		// the client is done: the server closes its side too
			client.Client.ReceiveTimeout = 5000;
			// A read of 0 bytes shows the server closed its side; the 5 s timeout makes a hang
			// throw instead.
			Assert.Equal(0, client.Client.Receive(new byte[10]));
			Assert.Empty(Take(atServer));		// the last client has gone
			client.Close();
		}

		// A client in the middle of a message holds the others' messages back, here longer than the server's
		// 10 s wait, until it finishes or drops; then each message that waited arrives whole.
		[Fact]
		public void SocketServerKeepsTheMessagesOfClientsThatSendAtOnceWhole()
		{
			int port = FreePort();
			BlockingCollection<int[]> atServer = new BlockingCollection<int[]>();
			SocketServer server = new SocketServer(port, (data, count, type, device, instance) =>
				atServer.Add(data == null ? new int[0] : data.Take(count).Select(x => (int)x).ToArray()));
			Assert.True(server.StartListen());
			TcpClient a = new TcpClient("127.0.0.1", port);
			a.Client.Send(new byte[] { 1, 8, 1, 2, 3, 4, 5, 6, 7, 8 });		// the first packet of a longer message
			Thread.Sleep(200);
			ClientSocket b = new ClientSocket(port, (data, count, type) => { });
			ClientSocket c = new ClientSocket(port, (data, count, type) => { });
			Assert.True(b.Connect() && c.Connect());
			b.SendData(Bytes(40, 100), 40, (int)DataType.Normal);
			c.SendData(Bytes(40, 200), 40, (int)DataType.Normal);
			// Eleven seconds, longer than the server's 10 s wait, with a still mid-message.
			Thread.Sleep(11000);
			a.Close();		// its process ended in the middle of the message

			int[][] got = { Take(atServer), Take(atServer) };
			// The two messages may come in either order, so they are sorted by their first byte,
			// 100 or 200.
			Assert.Equal(new[] { Enumerable.Range(100, 40), Enumerable.Range(200, 40) }, got.OrderBy(m => m[0]));
			b.Disconnect();
			c.Disconnect();
		}
	}
}
