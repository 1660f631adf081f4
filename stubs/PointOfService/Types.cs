// Stand-in for Microsoft POS for .NET: the enumerations, attributes, exception and small data types
// that the project's programs and service objects use. Error codes are those of UnifiedPOS.
using System;

namespace Microsoft.PointOfService
{
	/// <summary>
	/// This stub has only three device types, while the real POS for .NET enumeration also has
	/// others, such as Msr, Scanner and Scale.
	/// </summary>
	public enum DeviceType { CashDrawer, LineDisplay, PosPrinter }

	public enum ErrorCode
	{
		Success = 0, Closed = 101, Claimed = 102, NotClaimed = 103, NoService = 104, Disabled = 105,
		Illegal = 106, NoHardware = 107, Offline = 108, NoExist = 109, Exists = 110, Failure = 111,
		Timeout = 112, Busy = 113, Extended = 114
	}

	public enum HealthCheckLevel { Internal = 1, External = 2, Interactive = 3 }

	public enum StatisticCategories { All, Upos, Manufacturer }

	public enum ControlState { Closed = 1, Idle = 2, Busy = 3, Error = 4 }

	public enum PosControlPowerState { Unknown = 2000, Online = 2001, Off = 2002, Offline = 2003, OffOffline = 2004 }

	public enum DisplayTextMode { Normal, Blink, Reverse, BlinkReverse }

	public enum DisplayCursors { None = 0, Fixed = 1, Block = 2, HalfBlock = 4, Underline = 8, Reverse = 16, Other = 32, Blink = 64 }

	public enum DisplayBlink { None, All, Each }

	public enum DisplayMarqueeType { None, Up, Down, Left, Right, Init }

	public enum DisplayMarqueeFormat { Walk, Place }

	public enum DisplayScrollText { Up = 1, Down = 2, Left = 3, Right = 4 }

	public enum CharacterSetCapability { Numeric, Alpha, Ascii, Kana, Kanji, Unicode }

	public enum PrinterStation { None = 0, Journal = 1, Receipt = 2, Slip = 4 }

	public enum PrinterTransactionControl { Transaction = 11, Normal = 12 }

	public enum PrinterLogoLocation { Top = 1, Bottom = 2 }

	[Flags]
	public enum Rotation { Normal = 0x0001, Right90 = 0x0101, Left90 = 0x0102, Rotate180 = 0x0103 }

	[Flags]
	public enum PrintRotation
	{
		Normal = 0x0001, Right90 = 0x0101, Left90 = 0x0102, Rotate180 = 0x0103,
		Barcode = 0x1000, Bitmap = 0x2000,
		BarcodeRight90 = Barcode | Right90, BarcodeLeft90 = Barcode | Left90, BarcodeRotate180 = Barcode | Rotate180,
		BitmapRight90 = Bitmap | Right90, BitmapLeft90 = Bitmap | Left90, BitmapRotate180 = Bitmap | Rotate180,
		BitmapBarcodeRight90 = Bitmap | Barcode | Right90, BitmapBarcodeLeft90 = Bitmap | Barcode | Left90,
		BitmapBarcodeRotate180 = Bitmap | Barcode | Rotate180
	}

	public enum BarCodeSymbology
	{
		/// <summary>
		/// This stub has a few symbologies, while the real enumeration has many more, such as
		/// Ean128 and Maxicode.
		/// </summary>
		Unknown = 0, Upca = 101, Upce = 102, EanJan8 = 103, Ean8 = 103, EanJan13 = 104, Ean13 = 104, Itf = 106, Codabar = 107,
		Code39 = 108, Code93 = 109, Code128 = 110, Code128Parsed = 123, Pdf417 = 201, Other = 501
	}

	public enum BarCodeTextPosition { None = -11, Above = -12, Below = -13 }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ServiceObjectAttribute : Attribute
	{
		public ServiceObjectAttribute(DeviceType deviceType, string name, string description, int versionMajor, int versionMinor)
		{
			DeviceType = deviceType;
			Name = name;
			Description = description;
			Version = new Version(versionMajor, versionMinor);
		}

		public DeviceType DeviceType { get; private set; }
		public string Name { get; private set; }
		public string Description { get; private set; }
		public Version Version { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class HardwareIdAttribute : Attribute
	{
		public HardwareIdAttribute(string hardwareId)
		{
			HardwareId = hardwareId;
		}

		public string HardwareId { get; private set; }
	}

	/// <summary>
	/// This stub derives from Exception directly, while the real class derives from PosException,
	/// so a handler written for PosException does not catch it here.
	/// </summary>
	public class PosControlException : Exception
	{
		public PosControlException(string message, ErrorCode errorCode)
			: this(message, errorCode, 0)
		{
		}

		public PosControlException(string message, ErrorCode errorCode, int errorCodeExtended)
			: base(message)
		{
			ErrorCode = errorCode;
			ErrorCodeExtended = errorCodeExtended;
		}

		public ErrorCode ErrorCode { get; private set; }
		public int ErrorCodeExtended { get; private set; }
	}

	public class DirectIOData
	{
		public DirectIOData()
		{
		}

		public DirectIOData(int data, object obj)
		{
			Data = data;
			Object = obj;
		}

		public int Data { get; private set; }
		public object Object { get; private set; }
	}

	public class Statistic
	{
		public Statistic(string name, object value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; private set; }
		public object Value { get; set; }
	}

	public class RangeOfCharacters
	{
		public RangeOfCharacters(char from, char to)
		{
			From = from;
			To = to;
		}

		public char From { get; set; }
		public char To { get; set; }
	}

	public class DeviceChangedEventArgs : EventArgs
	{
		public DeviceChangedEventArgs(DeviceInfo device)
		{
			Device = device;
		}

		public DeviceInfo Device { get; private set; }
	}

	public delegate void DeviceChangedEventHandler(object sender, DeviceChangedEventArgs e);

	public class StatusUpdateEventArgs : EventArgs
	{
		public StatusUpdateEventArgs(int status)
		{
			Status = status;
		}

		public int Status { get; private set; }
	}

	public delegate void StatusUpdateEventHandler(object sender, StatusUpdateEventArgs e);
}

namespace Microsoft.PointOfService.BaseServiceObjects
{
	// The fields of a magnetic stripe card, as MsrDataParser fills them; a field not on the card is empty
	// (the parser reads AccountNumber, ExpirationDate and ServiceCode before it sets them).
	public class MsrFieldData
	{
		public string AccountNumber { get; set; } = "";
		public string ExpirationDate { get; set; } = "";
		public string ServiceCode { get; set; } = "";
		public string Surname { get; set; } = "";
		public string FirstName { get; set; } = "";
		public string MiddleInitial { get; set; } = "";
		public string Title { get; set; } = "";
		public string Suffix { get; set; } = "";
		public byte[] Track1DiscretionaryData { get; set; }
		public byte[] Track2DiscretionaryData { get; set; }
	}
}
