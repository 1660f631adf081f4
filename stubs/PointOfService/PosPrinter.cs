// Stand-in for Microsoft POS for .NET: the POS printer as the application sees it (PosPrinter) and the
// base of its service objects (PosPrinterBase), with the UnifiedPOS printer rules: a print call needs the
// printer claimed and enabled and a station it has; the service object turns each call into printer
// commands in its ...Impl method. Status changes that the service object records in Properties reach the
// application as StatusUpdateEvent.
using System;
using Microsoft.PointOfService.BaseServiceObjects;

namespace Microsoft.PointOfService
{
	public enum MapMode { Dots = 1, Twips = 2, English = 3, Metric = 4 }

	public abstract class PosPrinter : PosCommon
	{
		// StatusUpdateEvent values of UnifiedPOS (PTR_SUE_...; the power ones are PosCommon's SUE_POWER_...).
		public const int StatusCoverOpen = 11;
		public const int StatusCoverOK = 12;
		public const int StatusRecEmpty = 24;
		public const int StatusRecNearEmpty = 25;
		public const int StatusRecPaperOK = 26;
		public const int StatusIdle = 1001;
		public const int StatusPowerOnline = 2001;
		public const int StatusPowerOffOffline = 2004;

		public event StatusUpdateEventHandler StatusUpdateEvent;

		internal void OnStatusUpdate(int status)
		{
			StatusUpdateEventHandler handler = StatusUpdateEvent;
			if (handler != null)
				QueueEvent(() => handler(this, new StatusUpdateEventArgs(status)));
		}

		/// <summary>
		/// AsyncMode is read-only and always false here (see PosPrinterBase), so every print call
		/// runs synchronously. In POS for .NET, the application can set AsyncMode; output is then
		/// queued and its completion reported by OutputCompleteEvent.
		/// </summary>
		public abstract bool AsyncMode { get; }
		public abstract CharacterSetCapability CapCharacterSet { get; }
		public abstract bool CapConcurrentJrnRec { get; }
		public abstract bool CapConcurrentJrnSlp { get; }
		public abstract bool CapConcurrentRecSlp { get; }
		public abstract bool CapCoverSensor { get; }
		public abstract bool CapMapCharacterSet { get; }
		public abstract bool CapTransaction { get; }
		public abstract bool CapRecPresent { get; }
		public abstract bool CapRec2Color { get; }
		public abstract bool CapRecBarCode { get; }
		public abstract bool CapRecBitmap { get; }
		public abstract bool CapRecBold { get; }
		public abstract bool CapRecEmptySensor { get; }
		public abstract bool CapRecItalic { get; }
		public abstract bool CapRecLeft90 { get; }
		public abstract bool CapRecNearEndSensor { get; }
		public abstract bool CapRecRight90 { get; }
		public abstract bool CapRecRotate180 { get; }
		public abstract bool CapRecStamp { get; }
		public abstract bool CapRecUnderline { get; }
		public abstract int CapRecCartridgeSensor { get; }
		public abstract int CapRecColor { get; }
		public abstract int CapRecMarkFeed { get; }

		public abstract int CharacterSet { get; set; }
		public abstract bool MapCharacterSet { get; set; }
		public abstract bool FlagWhenIdle { get; set; }
		/// <summary>
		/// MapMode can only be read here; in UnifiedPOS and POS for .NET the application may also
		/// set it.
		/// </summary>
		public abstract MapMode MapMode { get; }
		public abstract int OutputId { get; }
		public abstract Rotation RotateSpecial { get; set; }
		public abstract bool CoverOpen { get; }
		public abstract string ErrorString { get; }
		public abstract int RecLineChars { get; set; }
		public abstract string RecLineCharsList { get; }
		public abstract int RecLineHeight { get; set; }
		public abstract int RecLineSpacing { get; set; }
		public abstract int RecLineWidth { get; }
		public abstract bool RecLetterQuality { get; set; }
		public abstract bool RecEmpty { get; }
		public abstract bool RecNearEnd { get; }
		public abstract int RecSidewaysMaxLines { get; }
		public abstract int RecSidewaysMaxChars { get; }
		public abstract int RecLinesToPaperCut { get; }
		public abstract string RecBarCodeRotationList { get; }
		public abstract string RecBitmapRotationList { get; }
		public abstract int RecCartridgeState { get; }

		public abstract void PrintNormal(PrinterStation station, string data);
		public abstract void PrintImmediate(PrinterStation station, string data);
		public abstract void PrintBarCode(PrinterStation station, string data, BarCodeSymbology symbology, int height, int width, int alignment, BarCodeTextPosition textPosition);
		public abstract void PrintBitmap(PrinterStation station, string fileName, int width, int alignment);
		public abstract void SetBitmap(int bitmapNumber, PrinterStation station, string fileName, int width, int alignment);
		public abstract void SetLogo(PrinterLogoLocation location, string data);
		public abstract void TransactionPrint(PrinterStation station, PrinterTransactionControl control);
		public abstract void RotatePrint(PrinterStation station, PrintRotation rotation);
		public abstract void ValidateData(PrinterStation station, string data);
		public abstract void CutPaper(int percentage);
		public abstract void ClearOutput();
	}
}

namespace Microsoft.PointOfService.BaseServiceObjects
{
	// What the service object sets: capabilities, its settings, and the printer's status. A change of the
	// cover, paper or power status is reported to the application.
	public class PosPrinterProperties
	{
		readonly PosPrinter owner;
		bool coverOpen, recEmpty, recNearEnd;
		PosControlPowerState powerState = PosControlPowerState.Online;

		internal PosPrinterProperties(PosPrinter owner)
		{
			this.owner = owner;
			CapCharacterSet = CharacterSetCapability.Ascii;
			MapMode = MapMode.Dots;
			RotateSpecial = Rotation.Normal;
			ErrorString = "";
			RecLineCharsList = RecBarCodeRotationList = RecBitmapRotationList = "";
		}

		public string DeviceDescription { get; set; }
		public bool CapPowerReporting { get; set; }
		public CharacterSetCapability CapCharacterSet { get; set; }
		public bool CapConcurrentJrnRec { get; set; }
		public bool CapConcurrentJrnSlp { get; set; }
		public bool CapConcurrentRecSlp { get; set; }
		public bool CapCoverSensor { get; set; }
		public bool CapMapCharacterSet { get; set; }
		public bool CapTransaction { get; set; }
		public bool CapRecPresent { get; set; }
		public bool CapRec2Color { get; set; }
		public bool CapRecBarCode { get; set; }
		public bool CapRecBitmap { get; set; }
		public bool CapRecBold { get; set; }
		public bool CapRecEmptySensor { get; set; }
		public bool CapRecItalic { get; set; }
		public bool CapRecLeft90 { get; set; }
		public bool CapRecNearEndSensor { get; set; }
		public bool CapRecRight90 { get; set; }
		public bool CapRecRotate180 { get; set; }
		public bool CapRecStamp { get; set; }
		public bool CapRecUnderline { get; set; }
		public int CapRecCartridgeSensor { get; set; }
		public int CapRecColor { get; set; }
		public int CapRecMarkFeed { get; set; }

		public int CharacterSet { get; set; }
		public bool MapCharacterSet { get; set; }
		public bool FlagWhenIdle { get; set; }
		public MapMode MapMode { get; set; }
		public int OutputId { get; set; }
		public Rotation RotateSpecial { get; set; }
		public string ErrorString { get; set; }
		public int RecLineChars { get; set; }
		public string RecLineCharsList { get; set; }
		public int RecLineHeight { get; set; }
		public int RecLineSpacing { get; set; }
		public int RecLineWidth { get; set; }
		public bool RecLetterQuality { get; set; }
		public int RecSidewaysMaxLines { get; set; }
		public int RecSidewaysMaxChars { get; set; }
		public int RecLinesToPaperCut { get; set; }
		public string RecBarCodeRotationList { get; set; }
		public string RecBitmapRotationList { get; set; }
		public int RecCartridgeState { get; set; }

		public bool CoverOpen
		{
			get { return coverOpen; }
			set
			{
				if (value != coverOpen)
					owner.OnStatusUpdate(value ? PosPrinter.StatusCoverOpen : PosPrinter.StatusCoverOK);
				coverOpen = value;
			}
		}

		public bool RecEmpty
		{
			get { return recEmpty; }
			set { SetPaper(value, recNearEnd); }
		}

		public bool RecNearEnd
		{
			get { return recNearEnd; }
			set { SetPaper(recEmpty, value); }
		}

		void SetPaper(bool empty, bool nearEnd)
		{
			int before = PaperStatus(recEmpty, recNearEnd), after = PaperStatus(empty, nearEnd);
			recEmpty = empty;
			recNearEnd = nearEnd;
			if (after != before)
				owner.OnStatusUpdate(after);
		}

		static int PaperStatus(bool empty, bool nearEnd)
		{
			return empty ? PosPrinter.StatusRecEmpty : nearEnd ? PosPrinter.StatusRecNearEmpty : PosPrinter.StatusRecPaperOK;
		}

		public PosControlPowerState PowerState
		{
			get { return powerState; }
			set
			{
				if (value != powerState)
					owner.OnStatusUpdate(value == PosControlPowerState.Online ? PosPrinter.StatusPowerOnline : PosPrinter.StatusPowerOffOffline);
				powerState = value;
			}
		}
	}

	public abstract class PosPrinterBase : PosPrinter
	{
		protected PosPrinterBase()
		{
			Properties = new PosPrinterProperties(this);
		}

		public PosPrinterProperties Properties { get; private set; }

		public override string DeviceDescription { get { return Properties.DeviceDescription; } }
		public override bool CapPowerReporting { get { return Properties.CapPowerReporting; } }

		public override PosControlPowerState PowerState
		{
			get { return DeviceEnabled && CapPowerReporting ? Properties.PowerState : PosControlPowerState.Unknown; }
		}

		public override bool AsyncMode { get { return false; } }
		public override CharacterSetCapability CapCharacterSet { get { return Properties.CapCharacterSet; } }
		public override bool CapConcurrentJrnRec { get { return Properties.CapConcurrentJrnRec; } }
		public override bool CapConcurrentJrnSlp { get { return Properties.CapConcurrentJrnSlp; } }
		public override bool CapConcurrentRecSlp { get { return Properties.CapConcurrentRecSlp; } }
		public override bool CapCoverSensor { get { return Properties.CapCoverSensor; } }
		public override bool CapMapCharacterSet { get { return Properties.CapMapCharacterSet; } }
		public override bool CapTransaction { get { return Properties.CapTransaction; } }
		public override bool CapRecPresent { get { return Properties.CapRecPresent; } }
		public override bool CapRec2Color { get { return Properties.CapRec2Color; } }
		public override bool CapRecBarCode { get { return Properties.CapRecBarCode; } }
		public override bool CapRecBitmap { get { return Properties.CapRecBitmap; } }
		public override bool CapRecBold { get { return Properties.CapRecBold; } }
		public override bool CapRecEmptySensor { get { return Properties.CapRecEmptySensor; } }
		public override bool CapRecItalic { get { return Properties.CapRecItalic; } }
		public override bool CapRecLeft90 { get { return Properties.CapRecLeft90; } }
		public override bool CapRecNearEndSensor { get { return Properties.CapRecNearEndSensor; } }
		public override bool CapRecRight90 { get { return Properties.CapRecRight90; } }
		public override bool CapRecRotate180 { get { return Properties.CapRecRotate180; } }
		public override bool CapRecStamp { get { return Properties.CapRecStamp; } }
		public override bool CapRecUnderline { get { return Properties.CapRecUnderline; } }
		public override int CapRecCartridgeSensor { get { return Properties.CapRecCartridgeSensor; } }
		public override int CapRecColor { get { return Properties.CapRecColor; } }
		public override int CapRecMarkFeed { get { return Properties.CapRecMarkFeed; } }

		public override MapMode MapMode { get { return Properties.MapMode; } }
		public override int OutputId { get { return Properties.OutputId; } }
		public override bool CoverOpen { get { return Properties.CoverOpen; } }
		public override string ErrorString { get { return Properties.ErrorString; } }
		public override string RecLineCharsList { get { return Properties.RecLineCharsList; } }
		public override int RecLineWidth { get { return Properties.RecLineWidth; } }
		public override bool RecEmpty { get { return Properties.RecEmpty; } }
		public override bool RecNearEnd { get { return Properties.RecNearEnd; } }
		public override int RecSidewaysMaxLines { get { return Properties.RecSidewaysMaxLines; } }
		public override int RecSidewaysMaxChars { get { return Properties.RecSidewaysMaxChars; } }
		public override int RecLinesToPaperCut { get { return Properties.RecLinesToPaperCut; } }
		public override string RecBarCodeRotationList { get { return Properties.RecBarCodeRotationList; } }
		public override string RecBitmapRotationList { get { return Properties.RecBitmapRotationList; } }
		public override int RecCartridgeState { get { return Properties.RecCartridgeState; } }

		// Settings that reach the printer need it enabled; the others only an open device. A service
		// object that sends a setting to the printer overrides the setter and calls the base.
		public override int CharacterSet
		{
			get { return Properties.CharacterSet; }
			set { VerifyState(true, true); Properties.CharacterSet = value; }
		}

		public override int RecLineChars
		{
			get { return Properties.RecLineChars; }
			set { VerifyState(true, true); Properties.RecLineChars = value; }
		}

		public override int RecLineHeight
		{
			get { return Properties.RecLineHeight; }
			set { VerifyState(true, true); Properties.RecLineHeight = value; }
		}

		public override int RecLineSpacing
		{
			get { return Properties.RecLineSpacing; }
			set { VerifyState(true, true); Properties.RecLineSpacing = value; }
		}

		public override bool MapCharacterSet
		{
			get { return Properties.MapCharacterSet; }
			set { VerifyState(false, false); Properties.MapCharacterSet = value && CapMapCharacterSet; }
		}

		public override bool RecLetterQuality
		{
			get { return Properties.RecLetterQuality; }
			set { VerifyState(false, false); Properties.RecLetterQuality = value; }
		}

		public override Rotation RotateSpecial
		{
			get { return Properties.RotateSpecial; }
			set { VerifyState(false, false); Properties.RotateSpecial = value; }
		}

		// Output here is printed when the call returns, so the printer is idle whenever the application
		// asks to be told: the event comes at once and the flag goes back to false.
		public override bool FlagWhenIdle
		{
			get { return Properties.FlagWhenIdle; }
			set
			{
				VerifyState(false, false);
				Properties.FlagWhenIdle = value && State != ControlState.Idle;
				if (value && State == ControlState.Idle)
					OnStatusUpdate(StatusIdle);
			}
		}

		void VerifyStation(PrinterStation station)
		{
			VerifyState(true, true);
			// Only the receipt station is accepted here; journal and slip always throw. The
			// library's printer serves those stations when CapJrnPresent or CapSlpPresent is true.
			if (station != PrinterStation.Receipt || !CapRecPresent)
				throw new PosControlException("The printer has no station " + station, ErrorCode.Illegal);
		}

		public override void PrintNormal(PrinterStation station, string data)
		{
			VerifyStation(station);
			PrintNormalImpl(station, data);
		}

		public override void PrintImmediate(PrinterStation station, string data)
		{
			VerifyStation(station);
			PrintImmediateImpl(station, data);
		}

		public override void PrintBarCode(PrinterStation station, string data, BarCodeSymbology symbology, int height, int width, int alignment, BarCodeTextPosition textPosition)
		{
			VerifyStation(station);
			if (!CapRecBarCode)
				throw new PosControlException("The printer cannot print bar codes", ErrorCode.Illegal);
			PrintBarCodeImpl(station, data, symbology, height, width, alignment, textPosition);
		}

		public override void PrintBitmap(PrinterStation station, string fileName, int width, int alignment)
		{
			VerifyStation(station);
			if (!CapRecBitmap)
				throw new PosControlException("The printer cannot print bitmaps", ErrorCode.Illegal);
			PrintBitmapImpl(station, fileName, width, alignment);
		}

		public override void SetBitmap(int bitmapNumber, PrinterStation station, string fileName, int width, int alignment)
		{
			VerifyStation(station);
			if (bitmapNumber < 1 || bitmapNumber > 20)
				throw new PosControlException("The bitmap number must be 1 to 20", ErrorCode.Illegal);
			SetBitmapImpl(bitmapNumber, station, fileName, width, alignment);
		}

		public override void SetLogo(PrinterLogoLocation location, string data)
		{
			VerifyState(true, true);
			SetLogoImpl(location, data);
		}

		public override void TransactionPrint(PrinterStation station, PrinterTransactionControl control)
		{
			VerifyStation(station);
			if (!CapTransaction)
				throw new PosControlException("The printer has no transaction mode", ErrorCode.Illegal);
			TransactionPrintImpl(station, control);
		}

		public override void RotatePrint(PrinterStation station, PrintRotation rotation)
		{
			VerifyStation(station);
			RotatePrintImpl(station, rotation);
		}

		public override void ValidateData(PrinterStation station, string data)
		{
			VerifyStation(station);
			ValidateDataImpl(station, data);
		}

		public override void CutPaper(int percentage)
		{
			VerifyState(true, true);
			if (percentage < 0 || percentage > 100)
				throw new PosControlException("The percentage must be 0 to 100", ErrorCode.Illegal);
			CutPaperImpl(percentage);
		}

		public override void ClearOutput()
		{
			VerifyState(true, false);
			ClearOutputImpl();
		}

		protected abstract void PrintNormalImpl(PrinterStation station, string data);
		protected abstract void PrintImmediateImpl(PrinterStation station, string data);
		protected abstract void PrintBarCodeImpl(PrinterStation station, string data, BarCodeSymbology symbology, int height, int width, int alignment, BarCodeTextPosition textPosition);
		protected abstract void PrintBitmapImpl(PrinterStation station, string fileName, int width, int alignment);
		protected abstract void SetBitmapImpl(int bitmapNumber, PrinterStation station, string fileName, int width, int alignment);
		protected abstract void SetLogoImpl(PrinterLogoLocation location, string data);
		protected abstract void TransactionPrintImpl(PrinterStation station, PrinterTransactionControl control);
		protected abstract void RotatePrintImpl(PrinterStation station, PrintRotation rotation);
		protected abstract void ValidateDataImpl(PrinterStation station, string data);
		protected abstract void CutPaperImpl(int percentage);
		protected abstract void ClearOutputImpl();
	}
}
