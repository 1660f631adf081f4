// Stand-in for the installers of POS for .NET and of the Posiflex/Caldanex service objects, and for
// Windows' device map: writes into Mono's file-backed registry what they would write in Windows, and the
// plug-and-play hardware that the stand-in devices play. Run once before the programs: mono out/PosInstall.exe
using System;
using System.IO;
using Microsoft.Win32;

namespace Installer
{
	public static class Program
	{
		public const int ServerPort = 6101;

		// Device path -> hardware id of the attached stand-in hardware.
		public static readonly string[,] Hardware = {
			{ @"\\?\hid#vid_0d3a&pid_0201#6&1a2b3c4d&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", @"HID\VID_0D3A&PID_0201" },
			{ @"\\?\hid#vid_0d3a&pid_0200#6&2b3c4d5e&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", @"HID\Vid_0d3a&Pid_0200" },
			{ "COM3", @"FTDIBUS\COMPORT&VID_0D3A&PID_0300" },
			{ "LPT1", @"LPTENUM\PosiflexPP5200E106" },
		};

		public static void Main()
		{
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			RegistryKey hklm = Registry.LocalMachine;

			using (RegistryKey pos = hklm.CreateSubKey(@"SOFTWARE\POSfor.NET"))
				pos.SetValue("Configuration", Path.Combine(folder, "PosConfiguration.xml"));
			using (RegistryKey hardware = hklm.CreateSubKey(@"SOFTWARE\POSfor.NET\Hardware"))
				for (int i = 0; i < Hardware.GetLength(0); i++)
					hardware.SetValue(Hardware[i, 0], Hardware[i, 1]);

			using (RegistryKey serial = hklm.CreateSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM"))
			{
				serial.SetValue(@"\Device\Serial0", "COM1");
				serial.SetValue(@"\Device\Serial1", "COM2");
				serial.SetValue(@"\Device\VCP0", "COM3");
			}
			using (RegistryKey parallel = hklm.CreateSubKey(@"HARDWARE\DEVICEMAP\PARALLEL PORTS"))
				parallel.SetValue(@"\Device\Parallel0", @"\DosDevices\LPT1");

			// The port server that serves the printers (and their drawers) on COM and LPT paths, and the USB
			// keylock (VirtualUSBKeylock) on its HID path.
			using (RegistryKey servers = hklm.CreateSubKey(@"SOFTWARE\Posiflex Inc.\Posiflex_OPOS.NET_ServiceObjects\Common\Servers"))
			{
				foreach (string[] server in new[] { new[] { "PP7000", "com" }, new[] { "PP5200", "lpt" }, new[] { "KL", @"\\?\hid#vid_0d3a&pid_0100" } })
				{
					servers.SetValue(server[0], server[1]);
					using (RegistryKey key = servers.CreateSubKey(server[0]))
					{
						key.SetValue("ServerPort", ServerPort.ToString());
						key.SetValue("ServerName", "PortServer");
						key.SetValue("ServerPath", Path.Combine(folder, "PortServer.exe"));
					}
				}
			}

			using (RegistryKey caldanex = hklm.CreateSubKey(@"SOFTWARE\Caldanex Inc.\Caldanex_OPOS.NET_ServiceObjects"))
				caldanex.SetValue("InstallerLocation", Path.Combine(folder, "Caldanex") + Path.DirectorySeparatorChar);
		}
	}
}
