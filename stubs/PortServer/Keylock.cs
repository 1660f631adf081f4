// Stand-in for the port server's USB keylock service, which VirtualUSBKeylock (device type 2) opens on the keylock's HID
// path. The server opens that path with the device library's USBKeylock (HID calls -> the stand-in devices) and passes
// the client's statistic commands on to the keylock as feature reports:
//   client 6 D0 idx           -> reply 7: the keylock's feature reply [0, L, payload]
//   client 1 C0 idx           -> reset the statistic;  client 1 E0 idx 04 LE32 -> update it;  client 1 F0 -> store
//   client 1 A0 position      -> the position the client's keyboard hook saw (nothing for the keylock)
using System;
using Microsoft.PointOfService.POSIFLEX_WEPOS_SO;

namespace PortServer
{
	class Keylock
	{
		public const int DeviceType = 2;
		public const string PathPrefix = @"\\?\hid#vid_0d3a&pid_0100#";
		readonly USBKeylock device = new USBKeylock();

		public bool Open(string path)
		{
			return device.OpenDevice(path);
		}

		public void Close()
		{
			device.CloseDevice();
		}

		// A message from the client; the reply to send back, or null.
		public byte[] Receive(int type, byte[] data)
		{
			if (type == (int)DataType.Factory && data.Length == 2 && data[0] == 0xD0)
			{
				byte[] buff = { data[1] };
				return device.RetriveStat(ref buff) ? buff : null;
			}
			if (type != (int)DataType.Normal || data.Length < 1)
				return null;
			if (data[0] == 0xC0 && data.Length == 2)
				device.ResetStat((int)data[1]);
			else if (data[0] == 0xE0 && data.Length == 7)
			{
				byte[] stat = new byte[6];		// idx, 4, LE32
				Array.Copy(data, 1, stat, 0, 6);
				device.UpdateStatics(stat);
			}
			else if (data[0] == 0xF0)
				device.StoreStat();
			return null;
		}
	}
}
