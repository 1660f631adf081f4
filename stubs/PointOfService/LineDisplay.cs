// Stand-in for Microsoft POS for .NET: the line display as the application sees it (LineDisplay) and the
// base of its service objects (LineDisplayBase), with the UnifiedPOS line display rules: window 0 is the
// whole screen, other windows have a viewport on it; text, scrolling, marquees and glyphs are kept in the
// windows, and every change of the screen reaches the service object as cells in device coordinates.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.PointOfService.BaseServiceObjects;

namespace Microsoft.PointOfService
{
	public abstract class LineDisplay : PosCommon
	{
		public abstract int CharacterSet { get; set; }
		public abstract int[] CharacterSetList { get; }
		public abstract bool MapCharacterSet { get; set; }
		public abstract int CurrentWindow { get; set; }
		public abstract int InterCharacterWait { get; set; }
		public abstract int BlinkRate { get; set; }
		public abstract DisplayCursors CursorType { get; set; }
		public abstract int MarqueeUnitWait { get; set; }
		public abstract int MarqueeRepeatWait { get; set; }
		public abstract DisplayMarqueeType MarqueeType { get; set; }
		public abstract DisplayMarqueeFormat MarqueeFormat { get; set; }
		public abstract int DeviceBrightness { get; set; }
		public abstract RangeOfCharacters[] CustomGlyphList { get; }
		public abstract string[] ScreenModeList { get; }
		public abstract int ScreenMode { get; }
		public abstract int Rows { get; }
		public abstract int Columns { get; }
		public abstract int CursorRow { get; }
		public abstract int CursorColumn { get; }
		public abstract bool CursorUpdate { get; }
		public abstract int DeviceRows { get; }
		public abstract int DeviceColumns { get; }
		public abstract int DeviceWindows { get; }
		public abstract int DeviceDescriptors { get; }
		public abstract int GlyphHeight { get; }
		public abstract int GlyphWidth { get; }
		public abstract int MaximumX { get; }
		public abstract int MaximumY { get; }
		public abstract string Compatibility { get; }

		public abstract bool CapBitmap { get; }
		public abstract DisplayBlink CapBlink { get; }
		public abstract bool CapBlinkRate { get; }
		public abstract bool CapBrightness { get; }
		public abstract CharacterSetCapability CapCharacterSet { get; }
		public abstract DisplayCursors CapCursorType { get; }
		public abstract bool CapCustomGlyph { get; }
		public abstract bool CapDescriptors { get; }
		public abstract bool CapHMarquee { get; }
		public abstract bool CapVMarquee { get; }
		public abstract bool CapICharWait { get; }
		public abstract bool CapMapCharacterSet { get; }
		public abstract bool CapReadBack { get; }
		public abstract bool CapReverse { get; }
		public abstract bool CapScreenMode { get; }

		public abstract void CreateWindow(int viewportRow, int viewportColumn, int viewportHeight, int viewportWidth, int windowHeight, int windowWidth);
		public abstract void DestroyWindow();
		public abstract void RefreshWindow(int window);
		public abstract void DisplayText(string data, DisplayTextMode attribute);
		public abstract void DisplayTextAt(int row, int column, string data, DisplayTextMode attribute);
		public abstract void ClearText();
		public abstract void ScrollText(DisplayScrollText direction, int units);
		public abstract void DefineGlyph(int glyphCode, byte[] glyph);
		public abstract int ReadCharacterAtCursor();
	}
}

namespace Microsoft.PointOfService.BaseServiceObjects
{
	public enum CellType { Normal, Definable }

	// One character place of the screen, in device coordinates; a defined glyph's place carries its pixels.
	public class Cell
	{
		internal Cell(int row, int column, int character, CellType type, byte[] pixelData, DisplayTextMode attribute)
		{
			Row = row;
			Column = column;
			Character = character;
			Type = type;
			PixelData = pixelData;
			Attribute = attribute;
		}

		public int Row { get; private set; }
		public int Column { get; private set; }
		public int Character { get; private set; }
		public CellType Type { get; private set; }
		public byte[] PixelData { get; private set; }
		public DisplayTextMode Attribute { get; private set; }
	}

	public class LineDisplayScreenMode
	{
		public LineDisplayScreenMode(int columns, int rows, int cellWidth, int cellHeight)
		{
			Columns = columns;
			Rows = rows;
			CellWidth = cellWidth;
			CellHeight = cellHeight;
		}

		public int Columns { get; private set; }
		public int Rows { get; private set; }
		public int CellWidth { get; private set; }
		public int CellHeight { get; private set; }
	}

	// What the service object sets: its capabilities and the values it keeps in step with the device.
	public class LineDisplayProperties
	{
		internal LineDisplayProperties()
		{
			CustomGlyphList = new RangeOfCharacters[] { new RangeOfCharacters('\0', '\0') };
		}

		public string DeviceDescription { get; set; }
		public DisplayBlink CapBlink { get; set; }
		public bool CapBlinkRate { get; set; }
		public bool CapBrightness { get; set; }
		public DisplayCursors CapCursorType { get; set; }
		public bool CapCustomGlyph { get; set; }
		public bool CapMapCharacterSet { get; set; }
		public CharacterSetCapability CapCharacterSet { get; set; }
		public int[] CharacterSetList { get; set; }
		public int CharacterSet { get; set; }
		public int BlinkRate { get; set; }
		public DisplayCursors CursorType { get; set; }
		public RangeOfCharacters[] CustomGlyphList { get; set; }
	}

	public abstract class LineDisplayBase : LineDisplay
	{
		public delegate void BlinkRateChangedEventHandler(object sender, EventArgs e);
		public delegate void CurrentWindowChangedEventHandler(object sender, EventArgs e);
		public delegate void CursorTypeChangedEventHandler(object sender, EventArgs e);

		protected event BlinkRateChangedEventHandler BlinkRateChangedEvent;
		protected event CurrentWindowChangedEventHandler CurrentWindowChangedEvent;
		protected event CursorTypeChangedEventHandler CursorTypeChangedEvent;

		const int MaxWindow = 4;

		// A window: its text, its cursor, where its viewport lies on the screen and which part of the
		// window the viewport shows (TopRow/LeftColumn, or the marquee's Offset while one moves).
		class Window
		{
			public int ViewportRow, ViewportColumn, ViewportHeight, ViewportWidth, Height, Width;
			public int[,] Text;
			public DisplayTextMode[,] Attributes;
			public int Row, Column, TopRow, LeftColumn, Offset, MarqueeRun;
			public int InterCharacterWait, MarqueeUnitWait, MarqueeRepeatWait;
			public DisplayMarqueeType MarqueeType;
			public DisplayMarqueeFormat MarqueeFormat;

			public Window(int viewportRow, int viewportColumn, int viewportHeight, int viewportWidth, int height, int width)
			{
				ViewportRow = viewportRow;
				ViewportColumn = viewportColumn;
				ViewportHeight = viewportHeight;
				ViewportWidth = viewportWidth;
				Height = height;
				Width = width;
				Text = new int[height, width];
				Attributes = new DisplayTextMode[height, width];
				Shift(height, 0);
			}

			public bool Moving
			{
				get { return MarqueeType != DisplayMarqueeType.None && MarqueeType != DisplayMarqueeType.Init; }
			}

			public bool Horizontal
			{
				get { return MarqueeType == DisplayMarqueeType.Left || MarqueeType == DisplayMarqueeType.Right; }
			}

			// The text moves by (rows, columns) towards the top left; places moved in from outside are blank.
			public void Shift(int rows, int columns)
			{
				for (int r = rows < 0 ? Height - 1 : 0; r >= 0 && r < Height; r += rows < 0 ? -1 : 1)
					for (int c = columns < 0 ? Width - 1 : 0; c >= 0 && c < Width; c += columns < 0 ? -1 : 1)
					{
						bool inside = r + rows >= 0 && r + rows < Height && c + columns >= 0 && c + columns < Width;
						Text[r, c] = inside ? Text[r + rows, c + columns] : ' ';
						Attributes[r, c] = inside ? Attributes[r + rows, c + columns] : DisplayTextMode.Normal;
					}
			}
		}

		readonly object screen = new object();
		readonly Window[] windows = new Window[MaxWindow + 1];
		readonly Dictionary<int, byte[]> glyphs = new Dictionary<int, byte[]>();
		int currentWindow;
		int brightness = 100;
		bool mapCharacterSet;

		protected LineDisplayBase()
		{
			Properties = new LineDisplayProperties();
		}

		public LineDisplayProperties Properties { get; private set; }

		protected abstract LineDisplayScreenMode[] LineDisplayScreenModes { get; }
		protected abstract void DisplayData(Cell[] cells);

		LineDisplayScreenMode Mode { get { return LineDisplayScreenModes[0]; } }
		Window Current { get { return windows[currentWindow]; } }

		public override void Open()
		{
			base.Open();
			lock (screen)
			{
				Array.Clear(windows, 0, windows.Length);
				windows[0] = new Window(0, 0, Mode.Rows, Mode.Columns, Mode.Rows, Mode.Columns);
				currentWindow = 0;
				glyphs.Clear();
			}
		}

		// A disabled display shows nothing more: its marquees stop.
		public override bool DeviceEnabled
		{
			get { return base.DeviceEnabled; }
			set
			{
				if (!value)
					lock (screen)
						foreach (Window w in windows)
							if (w != null)
								StopMarquee(w);
				base.DeviceEnabled = value;
			}
		}

		public override string DeviceDescription { get { return Properties.DeviceDescription; } }
		public override int[] CharacterSetList { get { return Properties.CharacterSetList; } }
		public override RangeOfCharacters[] CustomGlyphList { get { return Properties.CustomGlyphList; } }
		public override string[] ScreenModeList { get { return Array.ConvertAll(LineDisplayScreenModes, m => m.Rows + "x" + m.Columns); } }
		/// <summary>
		/// ScreenMode is always 0 and has no setter, and CapScreenMode is always false, so only the
		/// first entry of LineDisplayScreenModes ever sizes window 0. In UnifiedPOS, ScreenMode is
		/// read-write and an application may choose another mode while the device is disabled.
		/// </summary>
		public override int ScreenMode { get { return 0; } }
		public override int Rows { get { return Current.Height; } }
		public override int Columns { get { return Current.Width; } }
		public override int CursorRow { get { return Current.Row; } }
		public override int CursorColumn { get { return Current.Column; } }
		/// <summary>
		/// CursorUpdate is always true and has no setter. In UnifiedPOS it is read-write, and
		/// setting it false keeps the cursor from moving when text is displayed. Here, Write always
		/// moves the window's cursor.
		/// </summary>
		public override bool CursorUpdate { get { return true; } }
		public override int DeviceRows { get { return Mode.Rows; } }
		public override int DeviceColumns { get { return Mode.Columns; } }
		public override int DeviceWindows { get { return MaxWindow; } }
		public override int DeviceDescriptors { get { return 0; } }
		public override int GlyphHeight { get { return Mode.CellHeight; } }
		public override int GlyphWidth { get { return Mode.CellWidth; } }
		public override int MaximumX { get { return 0; } }
		public override int MaximumY { get { return 0; } }
		public override string Compatibility { get { return "UnifiedPOS"; } }

		public override bool CapBitmap { get { return false; } }
		public override DisplayBlink CapBlink { get { return Properties.CapBlink; } }
		public override bool CapBlinkRate { get { return Properties.CapBlinkRate; } }
		public override bool CapBrightness { get { return Properties.CapBrightness; } }
		public override CharacterSetCapability CapCharacterSet { get { return Properties.CapCharacterSet; } }
		public override DisplayCursors CapCursorType { get { return Properties.CapCursorType; } }
		public override bool CapCustomGlyph { get { return Properties.CapCustomGlyph; } }
		public override bool CapDescriptors { get { return false; } }
		public override bool CapHMarquee { get { return true; } }
		public override bool CapVMarquee { get { return true; } }
		public override bool CapICharWait { get { return true; } }
		public override bool CapMapCharacterSet { get { return Properties.CapMapCharacterSet; } }
		public override bool CapReadBack { get { return true; } }
		public override bool CapReverse { get { return false; } }
		public override bool CapScreenMode { get { return false; } }

		// The cursor on the screen: shown while it lies in the current window's viewport and no marquee moves.
		public bool CursorVisible
		{
			get
			{
				Window w = Current;
				return !w.Moving && w.Row >= w.TopRow && w.Row < w.TopRow + w.ViewportHeight &&
					w.Column >= w.LeftColumn && w.Column < w.LeftColumn + w.ViewportWidth;
			}
		}

		public int CursorDeviceRow { get { return Current.ViewportRow + Current.Row - Current.TopRow; } }
		public int CursorDeviceColumn { get { return Current.ViewportColumn + Current.Column - Current.LeftColumn; } }

		static void Illegal(bool wrong, string message)
		{
			if (wrong)
				throw new PosControlException(message, ErrorCode.Illegal);
		}

		#region Properties
		// Values that reach the display need the device enabled; the others only kept for later need it open.
		public override int CharacterSet
		{
			get { return Properties.CharacterSet; }
			set
			{
				VerifyState(false, true);
				Illegal(Properties.CharacterSetList != null && Array.IndexOf(Properties.CharacterSetList, value) < 0, "The character set is not in CharacterSetList");
				Properties.CharacterSet = value;
			}
		}

		public override bool MapCharacterSet
		{
			get { return mapCharacterSet; }
			set
			{
				VerifyState(false, false);
				mapCharacterSet = value;
			}
		}

		public override int DeviceBrightness
		{
			get { return brightness; }
			set
			{
				VerifyState(false, true);
				Illegal(value < 0 || value > 100, "The brightness is a percentage");
				brightness = value;
			}
		}

		public override int BlinkRate
		{
			get { return Properties.BlinkRate; }
			set
			{
				VerifyState(false, true);
				Illegal(!CapBlinkRate || value < 0, "The blink rate cannot be set");
				if (value == Properties.BlinkRate)
					return;
				Properties.BlinkRate = value;
				if (BlinkRateChangedEvent != null)
					BlinkRateChangedEvent(this, EventArgs.Empty);
			}
		}

		public override DisplayCursors CursorType
		{
			get { return Properties.CursorType; }
			set
			{
				VerifyState(false, true);
				if (value == Properties.CursorType)
					return;
				Properties.CursorType = value;
				if (CursorTypeChangedEvent != null)
					CursorTypeChangedEvent(this, EventArgs.Empty);
			}
		}

		public override int CurrentWindow
		{
			get { return currentWindow; }
			set
			{
				VerifyState(false, true);
				lock (screen)
				{
					Illegal(value < 0 || value > MaxWindow || windows[value] == null, "Window " + value + " does not exist");
					SelectWindow(value);
				}
			}
		}

		void SelectWindow(int window)
		{
			if (window == currentWindow)
				return;
			currentWindow = window;
			if (CurrentWindowChangedEvent != null)
				CurrentWindowChangedEvent(this, EventArgs.Empty);
		}

		public override int InterCharacterWait
		{
			get { return Current.InterCharacterWait; }
			set { SetWait(ref Current.InterCharacterWait, value); }
		}

		public override int MarqueeUnitWait
		{
			get { return Current.MarqueeUnitWait; }
			set { SetWait(ref Current.MarqueeUnitWait, value); }
		}

		public override int MarqueeRepeatWait
		{
			get { return Current.MarqueeRepeatWait; }
			set { SetWait(ref Current.MarqueeRepeatWait, value); }
		}

		void SetWait(ref int wait, int value)
		{
			VerifyState(false, false);
			Illegal(value < 0, "A wait cannot be negative");
			wait = value;
		}

		public override DisplayMarqueeFormat MarqueeFormat
		{
			get { return Current.MarqueeFormat; }
			set
			{
				VerifyState(false, false);
				Current.MarqueeFormat = value;
			}
		}
		#endregion

		#region Marquee
		// Init: text goes into the window unseen. Up/Down/Left/Right: the window's text moves one row or
		// column every MarqueeUnitWait ms through the viewport, followed by a viewport of blanks, and after
		// each round MarqueeRepeatWait ms more; Walk starts from the blank viewport, Place from the text.
		// None shows the window again.
		public override DisplayMarqueeType MarqueeType
		{
			get { return Current.MarqueeType; }
			set
			{
				VerifyState(false, true);
				lock (screen)
				{
					Window w = Current;
					StopMarquee(w);
					w.MarqueeType = value;
					if (w.Moving)
					{
						w.Offset = w.MarqueeFormat == DisplayMarqueeFormat.Place ? 0 : w.Horizontal ? w.Width : w.Height;
						int run = w.MarqueeRun;
						Paint(w);
						Thread thread = new Thread(() => Marquee(w, run));
						thread.IsBackground = true;
						thread.Start();
					}
					else if (value == DisplayMarqueeType.None)
						Paint(w);
				}
			}
		}

		void StopMarquee(Window w)
		{
			w.MarqueeRun++;
			Monitor.PulseAll(screen);
		}

		void Marquee(Window w, int run)
		{
			lock (screen)
			{
				int start = w.Offset;
				while (true)
				{
					Monitor.Wait(screen, Math.Max(1, w.MarqueeUnitWait));
					if (w.MarqueeRun != run)
						return;
					int length = w.Horizontal ? w.Width + w.ViewportWidth : w.Height + w.ViewportHeight;
					bool forward = w.MarqueeType == DisplayMarqueeType.Left || w.MarqueeType == DisplayMarqueeType.Up;
					w.Offset = (w.Offset + (forward ? 1 : length - 1)) % length;
					try
					{
						Paint(w);
					}
					catch (Exception)
					{
						return;
					}
					if (w.Offset == start)
						Monitor.Wait(screen, w.MarqueeRepeatWait);
				}
			}
		}
		#endregion

		// The window's viewport as cells on the screen.
		void Paint(Window w)
		{
			Cell[] cells = new Cell[w.ViewportHeight * w.ViewportWidth];
			for (int r = 0; r < w.ViewportHeight; r++)
				for (int c = 0; c < w.ViewportWidth; c++)
				{
					int row = w.TopRow + r, column = w.LeftColumn + c;
					if (w.Moving && w.Horizontal)
						column = (w.Offset + c) % (w.Width + w.ViewportWidth);
					else if (w.Moving)
						row = (w.Offset + r) % (w.Height + w.ViewportHeight);
					bool inside = row < w.Height && column < w.Width;
					int character = inside ? w.Text[row, column] : ' ';
					byte[] glyph;
					glyphs.TryGetValue(character, out glyph);
					cells[r * w.ViewportWidth + c] = new Cell(w.ViewportRow + r, w.ViewportColumn + c, character,
						glyph != null ? CellType.Definable : CellType.Normal, glyph, inside ? w.Attributes[row, column] : DisplayTextMode.Normal);
				}
			DisplayData(cells);
		}

		#region Windows
		public override void CreateWindow(int viewportRow, int viewportColumn, int viewportHeight, int viewportWidth, int windowHeight, int windowWidth)
		{
			VerifyState(false, true);
			lock (screen)
			{
				Illegal(viewportRow < 0 || viewportColumn < 0 || viewportHeight < 1 || viewportWidth < 1 ||
					viewportRow + viewportHeight > Mode.Rows || viewportColumn + viewportWidth > Mode.Columns,
					"The viewport does not fit on the screen");
				Illegal(windowHeight < viewportHeight || windowWidth < viewportWidth || (windowHeight > viewportHeight && windowWidth > viewportWidth),
					"A window is as large as its viewport, or larger in one direction only");
				int window = Array.IndexOf(windows, null, 1);
				Illegal(window < 0, "All " + MaxWindow + " windows exist");
				windows[window] = new Window(viewportRow, viewportColumn, viewportHeight, viewportWidth, windowHeight, windowWidth);
				SelectWindow(window);
			}
		}

		// The viewport keeps what it shows; window 0 becomes the current window.
		public override void DestroyWindow()
		{
			VerifyState(false, true);
			lock (screen)
			{
				Illegal(currentWindow == 0, "Window 0 cannot be destroyed");
				StopMarquee(Current);
				windows[currentWindow] = null;
				SelectWindow(0);
			}
		}

		public override void RefreshWindow(int window)
		{
			VerifyState(false, true);
			lock (screen)
			{
				Illegal(window < 0 || window > MaxWindow || windows[window] == null, "Window " + window + " does not exist");
				SelectWindow(window);
				Paint(Current);
			}
		}
		#endregion

		#region Text
		public override void DisplayText(string data, DisplayTextMode attribute)
		{
			VerifyState(false, true);
			lock (screen)
				Write(data, attribute);
		}

		public override void DisplayTextAt(int row, int column, string data, DisplayTextMode attribute)
		{
			VerifyState(false, true);
			lock (screen)
			{
				Illegal(row < 0 || row >= Current.Height || column < 0 || column >= Current.Width, "The position is outside the window");
				Current.Row = row;
				Current.Column = column;
				Write(data, attribute);
			}
		}

		// Characters go in at the cursor; CR returns to the row's start, LF to the next row's. A row
		// full up wraps with the next character, and the window scrolls up when the text passes its
		// bottom. With an InterCharacterWait (and no marquee) each character is shown on its own.
		void Write(string data, DisplayTextMode attribute)
		{
			Window w = Current;
			foreach (char ch in data)
			{
				if (ch == '\r' || ch == '\n')
				{
					w.Column = 0;
					if (ch == '\n')
						NextRow(w);
					continue;
				}
				if (w.Column >= w.Width)
				{
					w.Column = 0;
					NextRow(w);
				}
				w.Text[w.Row, w.Column] = ch;
				w.Attributes[w.Row, w.Column++] = attribute;
				if (w.InterCharacterWait > 0 && w.MarqueeType == DisplayMarqueeType.None)
				{
					Paint(w);
					Monitor.Wait(screen, w.InterCharacterWait);
				}
			}
			if (w.MarqueeType == DisplayMarqueeType.None)
				Paint(w);
		}

		static void NextRow(Window w)
		{
			if (w.Row + 1 < w.Height)
				w.Row++;
			else
				w.Shift(1, 0);
		}

		public override void ClearText()
		{
			VerifyState(false, true);
			lock (screen)
			{
				Window w = Current;
				w.Shift(w.Height, 0);
				w.Row = w.Column = w.TopRow = w.LeftColumn = 0;
				if (!w.Moving)
					Paint(w);
			}
		}

		// A window as large as its viewport moves its text, and blanks come in; a larger one moves the
		// viewport over it, up to the window's edge.
		public override void ScrollText(DisplayScrollText direction, int units)
		{
			VerifyState(false, true);
			Illegal(units < 1, "Scroll by one unit or more");
			lock (screen)
			{
				Window w = Current;
				int rows = direction == DisplayScrollText.Up ? units : direction == DisplayScrollText.Down ? -units : 0;
				int columns = direction == DisplayScrollText.Left ? units : direction == DisplayScrollText.Right ? -units : 0;
				if (rows != 0 && w.Height > w.ViewportHeight)
					w.TopRow = Math.Max(0, Math.Min(w.Height - w.ViewportHeight, w.TopRow + rows));
				else if (columns != 0 && w.Width > w.ViewportWidth)
					w.LeftColumn = Math.Max(0, Math.Min(w.Width - w.ViewportWidth, w.LeftColumn + columns));
				else
					w.Shift(rows, columns);
				if (!w.Moving)
					Paint(w);
			}
		}

		public override int ReadCharacterAtCursor()
		{
			VerifyState(false, true);
			lock (screen)
				return Current.Text[Current.Row, Math.Min(Current.Column, Current.Width - 1)];
		}

		// The glyph is shown wherever its code is displayed from now on.
		public override void DefineGlyph(int glyphCode, byte[] glyph)
		{
			VerifyState(false, true);
			Illegal(!CapCustomGlyph, "The display has no definable glyphs");
			Illegal(!Array.Exists(Properties.CustomGlyphList, r => glyphCode >= r.From && glyphCode <= r.To), "The code is not in CustomGlyphList");
			lock (screen)
				glyphs[glyphCode] = (byte[])glyph.Clone();
		}
		#endregion
	}
}

namespace Microsoft.PointOfService.BasicServiceObjects
{
	// The namespace the service objects name; none of its classes is used.
	static class NamespaceMarker
	{
	}
}
