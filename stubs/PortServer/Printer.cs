// Stand-in for a Posiflex receipt printer (PP7000, PP5200) with the cash drawer on its kick-out connector, as the
// port server plays it. It takes the ESC/POS bytes the drivers send (PrinterEpsonCommands, drawer kick, statistic
// commands) and records what it prints in <PORTSERVER_DIR>/<name>.txt (default: the server's folder): printable
// text as lines, a note in brackets per command ([cut], [feed n], [barcode ...], [bitmap WxH], [drawer kick pin n],
// [codepage n], ...). Formatting notes stay in the line they belong to; paper moves end the line.
// The drawer opens on ESC p and closes by itself after PORTSERVER_DRAWER_CLOSE_MS ms (default 3000).
// Printer status for tests: the words cover-open, paper-empty, near-end in <PORTSERVER_DIR>/<name>.status
// (no file = all well); the server reads the file every 100 ms and tells the clients of a change. The word
// unplugged: the server tells the printer's clients that the device is gone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PortServer
{
	class Printer
	{
		// ESC t n -> Windows code page, the reverse of PrinterEpsonCommands.SetCodepage.
		static readonly int[] CodePages = { 0, 437, 1, 932, 2, 850, 3, 860, 4, 863, 5, 865, 0x11, 866, 0x12, 852, 0x13, 858,
			0x16, 864, 0x18, 1253, 0x19, 1254, 0x1A, 1257, 0x1C, 1251, 0x1D, 737, 0x24, 855, 0x25, 857 };
		static readonly string[] Symbologies = { "UPC-A", "UPC-E", "EAN13", "EAN8", "CODE39", "ITF", "CODABAR", "CODE93", "CODE128" };
		// ESC/POS commands of fixed length: command bytes -> length, note, whether it moves the paper.
		static readonly Dictionary<string, Tuple<int, string, bool>> Commands = new Dictionary<string, Tuple<int, string, bool>>();

		static Printer()
		{
			string[] table = {
				"\u001B@ 2 init", "\u001B! 3 print mode", "\u001B  3 char spacing", "\u001B- 3 underline", "\u001B2 2 line spacing default",
				"\u001B3 3 line spacing", "\u001B= 3 peripheral", "\u001BE 3 bold", "\u001BG 3 double strike", "\u001BL 2 page mode",
				"\u001BM 3 font", "\u001BR 3 charset", "\u001BS 2 standard mode", "\u001BT 3 direction", "\u001BU 3 unidirectional",
				"\u001BV 3 rotate", "\u001BW 10 print area", "\u001Ba 3 align", "\u001Bc 4 panel buttons", "\u001Bt 3 codepage",
				"\u001B{ 3 upside down", "\u001B$ 4 position", "\u001D! 3 char size", "\u001DB 3 reverse", "\u001DH 3 hri position",
				"\u001DL 4 left margin", "\u001DP 4 motion units", "\u001DW 4 print width", "\u001D\\ 4 vertical position",
				"\u001Da 3 status back", "\u001Df 3 hri font", "\u001Dh 3 barcode height", "\u001Dw 3 barcode width",
				"\u001Bd 3 +feed", "\u001BJ 3 +feed dots", "\u001Bi 2 +cut", "\u001Bm 2 +cut", "\u001B\u000C 2 +print page",
				"\u001D/ 3 +bitmap downloaded", "\u001Cp 4 +logo", "\u0010\u0004 3 ", "\u001DI 3 " };
			foreach (string entry in table)
			{
				string[] parts = entry.Substring(3).Split(new[] { ' ' }, 2);
				bool moves = parts[1].StartsWith("+");
				Commands[entry.Substring(0, 2)] = Tuple.Create(int.Parse(parts[0]), parts[1].TrimStart('+'), moves);
			}
		}

		readonly string name, record, statusFile;
		readonly int drawerCloseMs;
		readonly Dictionary<string, string> information = new Dictionary<string, string>();
		readonly Dictionary<int, long> counters = new Dictionary<int, long>();
		readonly List<byte> pending = new List<byte>();		// an unfinished command
		readonly StringBuilder line = new StringBuilder();
		readonly Dictionary<byte, string> symbolData = new Dictionary<byte, string>();
		Encoding encoding = Encoding.GetEncoding(28591);
		int skip;											// bitmap bytes still to come
		int lineChars;										// characters in the line
		bool unlocked, changed, drawerOpen, coverOpen, paperEmpty, nearEnd, unplugged;
		DateTime drawerCloses;
		string statusText = "";

		public Printer(string name, string model, string interfaceName)
		{
			this.name = name;
			string folder = Environment.GetEnvironmentVariable("PORTSERVER_DIR");
			if (string.IsNullOrEmpty(folder))
				folder = AppDomain.CurrentDomain.BaseDirectory;
			Directory.CreateDirectory(folder);
			record = Path.Combine(folder, name + ".txt");
			statusFile = Path.Combine(folder, name + ".status");
			string closeMs = Environment.GetEnvironmentVariable("PORTSERVER_DRAWER_CLOSE_MS");
			drawerCloseMs = string.IsNullOrEmpty(closeMs) ? 3000 : int.Parse(closeMs);
			// GS g 4 n and GS I n statistics; counters 16..27 as in the drivers' GetStaticticIndex.
			string[] info = { "g4\u0001", "1.8", "g4\u0002", "POS PRINTER", "IB", "POSIFLEX", "IC", model, "IA", "1.03",
				"g4\u0005", model + "-000123", "g4\u0006", "20050524", "g4\u0007", "1.0", "g4\u0008", interfaceName, "g4\u0009", "20060301" };
			for (int i = 0; i < info.Length; i += 2)
				information[info[i]] = info[i + 1];
			for (int i = 16; i <= 27; i++)
				counters[i] = 0;
		}

		public bool Busy { get { return coverOpen || paperEmpty; } }

		public bool Unplugged { get { return unplugged; } }

		// Automatic status back: [0] 0x04 drawer closed, 0x08 offline, 0x20 cover open; [2] 0x03 paper near end, 0x0C paper end.
		public byte[] AutomaticStatus()
		{
			return new byte[] { (byte)(0x10 | (drawerOpen ? 0 : 0x04) | (Busy ? 0x08 : 0) | (coverOpen ? 0x20 : 0)), 0,
				(byte)((nearEnd ? 0x03 : 0) | (paperEmpty ? 0x0C : 0)), 0 };
		}

		// DLE EOT 1..4: printer (0x04 drawer closed, 0x08 offline), offline cause (0x04 cover open, 0x20 paper end),
		// errors (none), paper sensors (0x0C near end, 0x60 paper end).
		public byte[] InitialStatus()
		{
			return new byte[] { (byte)(0x12 | (drawerOpen ? 0 : 0x04) | (Busy ? 0x08 : 0)),
				(byte)(0x12 | (coverOpen ? 0x04 : 0) | (paperEmpty ? 0x20 : 0)), 0x12,
				(byte)(0x12 | (nearEnd ? 0x0C : 0) | (paperEmpty ? 0x60 : 0)) };
		}

		// Reply to GS g 4 n / GS I n: 0x5F, the value in ASCII, 0x00; null for a statistic the printer lacks.
		public byte[] Statistic(byte[] request)
		{
			string value = null;
			if (request.Length >= 4 && request[0] == 0x1D && request[1] == 'g' && request[2] == '4' && counters.ContainsKey(request[3]))
				value = counters[request[3]].ToString();
			else if (request.Length >= 3 && request[0] == 0x1D)
				information.TryGetValue(Encoding.ASCII.GetString(request, 1, request.Length >= 4 ? 3 : 2), out value);
			if (value == null)
				return null;
			byte[] reply = new byte[value.Length + 2];
			reply[0] = 0x5F;
			Encoding.ASCII.GetBytes(value, 0, value.Length, reply, 1);
			return reply;
		}

		// Takes data for the printer; true when its status changed.
		public bool Receive(byte[] data)
		{
			int i = 0;
			if (skip > 0)
			{
				i = Math.Min(skip, data.Length);
				skip -= i;
			}
			pending.AddRange(new ArraySegment<byte>(data, i, data.Length - i));
			byte[] b = pending.ToArray();
			for (i = 0; i < b.Length; )
			{
				int n = Command(b, i);
				if (n == 0)
					break;	// the rest of the command comes with the next data
				i += n;
				if (skip > 0)
				{
					n = Math.Min(skip, b.Length - i);
					skip -= n;
					i += n;
				}
			}
			pending.RemoveRange(0, i);
			bool was = changed;
			changed = false;
			return was;
		}

		// Closes the drawer when its time is up and reads the status file; true when the status changed.
		public bool Tick()
		{
			if (drawerOpen && DateTime.Now >= drawerCloses)
			{
				drawerOpen = false;
				changed = true;
			}
			string text = File.Exists(statusFile) ? File.ReadAllText(statusFile) : "";
			if (text != statusText)
			{
				statusText = text;
				if (!coverOpen && text.Contains("cover-open"))
					counters[25]++;
				coverOpen = text.Contains("cover-open");
				paperEmpty = text.Contains("paper-empty");
				nearEnd = text.Contains("near-end");
				unplugged = text.Contains("unplugged");
				changed = true;
			}
			bool was = changed;
			changed = false;
			return was;
		}

		// One command or text run at b[i]: the bytes it takes, 0 when it is not complete yet.
		int Command(byte[] b, int i)
		{
			int left = b.Length - i;
			if (b[i] == 0x0A)
			{
				counters[26]++;
				EndLine(null);
				return 1;
			}
			if (b[i] >= 0x20)
			{
				int n = 1;
				while (n < left && b[i + n] >= 0x20)
					n++;
				line.Append(encoding.GetString(b, i, n));
				counters[24] += n;
				lineChars += n;
				return n;
			}
			if (b[i] != 0x1B && b[i] != 0x1D && b[i] != 0x1C && b[i] != 0x10)
				return 1;	// CR, NUL and the like move nothing here
			if (left < 2)
				return 0;
			string key = Encoding.GetEncoding(28591).GetString(b, i, 2);
			Tuple<int, string, bool> command;
			if (Commands.TryGetValue(key, out command))
			{
				if (left < command.Item1)
					return 0;
				string note = command.Item2;
				for (int j = 2; j < command.Item1 && note != ""; j++)
					note += " " + b[i + j];
				if (key == "\u001Bt")
					encoding = CodePage(b[i + 2]);
				if (key == "\u001Bd")
					counters[26] += b[i + 2];
				if (key == "\u001Da" && b[i + 2] != 0)
					changed = true;	// automatic status back on: the printer sends its status at once
				if (command.Item2 == "cut")
					counters[21]++;
				Note(note, command.Item3);
				return command.Item1;
			}
			switch (key)
			{
				case "\u001Bp":	// ESC p m t1 t2: drawer kick
					if (left < 5)
						return 0;
					Note("drawer kick pin " + ((b[i + 2] & 1) == 0 ? 2 : 5), true);
					if (!drawerOpen)
						drawerCloses = DateTime.Now.AddMilliseconds(drawerCloseMs);
					drawerOpen = changed = true;	// a kick is answered with the status, also on an open drawer
					return 5;
				case "\u001DV":	// GS V m [n]: cut
					if (left < 3)
						return 0;
					int cut = b[i + 2] == 0 || b[i + 2] == 1 || b[i + 2] == '0' || b[i + 2] == '1' ? 3 : 4;
					if (left < cut)
						return 0;
					counters[21]++;
					Note("cut", true);
					return cut;
				case "\u001Dk":	// GS k m n d1..dn (m >= 65), GS k m d1..dk NUL (m <= 6): bar code
					if (left < 4)
						return 0;
					int m = b[i + 2], start = m >= 65 ? i + 4 : i + 3;
					int end = m >= 65 ? start + b[i + 3] : Array.IndexOf(b, (byte)0, start);
					if (end < 0 || end > b.Length)
						return 0;
					int s = m >= 65 ? m - 65 : m;
					counters[18]++;
					Note("barcode " + (s < Symbologies.Length ? Symbologies[s] : m.ToString()) + " " + Encoding.ASCII.GetString(b, start, end - start), true);
					return end - i + (m >= 65 ? 0 : 1);
				case "\u001Dv":	// GS v 0 m xL xH yL yH d1..dk: raster bit image
					if (left < 8)
						return 0;
					int x = b[i + 4] + 256 * b[i + 5], y = b[i + 6] + 256 * b[i + 7];
					Note("bitmap " + x * 8 + "x" + y, true);
					skip = x * y;
					return 8;
				case "\u001D*":	// GS * x y d1..dk: define downloaded bit image
					if (left < 4)
						return 0;
					Note("bitmap define " + b[i + 2] * 8 + "x" + b[i + 3] * 8, false);
					skip = b[i + 2] * b[i + 3] * 8;
					return 4;
				// In ESC/POS, FS q n defines n images, each with its own xL xH yL yH header and
				// data. This stub reads only the first header and skips only that image's data, so
				// with n above 1 the later headers and data are read as commands.
				case "\u001Cq":	// FS q n xL xH yL yH d1..dk: define NV bit image (logo)
					if (left < 7)
						return 0;
					x = b[i + 3] + 256 * b[i + 4];
					y = b[i + 5] + 256 * b[i + 6];
					Note("logo store " + b[i + 2] + " " + x * 8 + "x" + y * 8, false);
					skip = x * y * 8;
					return 7;
				case "\u001D(":	// GS ( k pL pH cn fn ...: QR code, PDF417
					if (left < 5)
						return 0;
					int length = 5 + b[i + 3] + 256 * b[i + 4];
					if (left < length)
						return 0;
					if (length >= 7 && b[i + 6] == 0x50)
						symbolData[b[i + 5]] = encoding.GetString(b, i + 8, length - 8);
					if (length >= 7 && b[i + 6] == 0x51)
						Note((b[i + 5] == 0x31 ? "qrcode " : "pdf417 ") + (symbolData.ContainsKey(b[i + 5]) ? symbolData[b[i + 5]] : ""), true);
					return length;
				case "\u001Dg":	// GS g: statistics (Posiflex)
					return CounterCommand(b, i, left);
			}
			Note(b[i].ToString("X2") + " " + b[i + 1].ToString("X2"), false);
			return 2;
		}

		// GS g u n l NUL unlock, GS g l c k NUL lock, GS g 8 01 store, GS g 8 n d1..d10 NUL update counter n.
		int CounterCommand(byte[] b, int i, int left)
		{
			if (left < 4)
				return 0;
			if (b[i + 2] == 'u' || b[i + 2] == 'l')
			{
				if (left < 6)
					return 0;
				unlocked = b[i + 2] == 'u';
				return 6;
			}
			if (b[i + 2] != '8' || b[i + 3] == 1)
				return 4;	// store (values are kept while the server runs), GS g 4 n (asked as a statistics request)
			if (left < 15)
				return 0;
			if (unlocked && counters.ContainsKey(b[i + 3]))
				counters[b[i + 3]] = long.Parse(Encoding.ASCII.GetString(b, i + 4, 10));
			return 15;
		}

		void Note(string note, bool movesPaper)
		{
			if (note == "")
				return;
			if (!movesPaper)
				line.Append("[" + note + "]");
			else
			{
				if (line.Length > 0)
					EndLine(null);
				EndLine("[" + note + "]");
			}
		}

		void EndLine(string text)
		{
			if (text == null)
			{
				text = line.ToString();
				line.Length = 0;
				if (lineChars > 0)
					counters[27]++;
				lineChars = 0;
			}
			File.AppendAllText(record, text + "\n", new UTF8Encoding(false));
		}

		static Encoding CodePage(int n)
		{
			for (int i = 0; i < CodePages.Length; i += 2)
				if (CodePages[i] == n)
				{
					try { return Encoding.GetEncoding(CodePages[i + 1]); }
					catch (Exception) { break; }
				}
			return Encoding.GetEncoding(28591);
		}
	}
}
