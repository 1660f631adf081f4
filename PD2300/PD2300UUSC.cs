/*
 * Implements a UnifiedPOS line display service object for a USB pole display with a 2-row,
 * 20-column screen of 5x7 cells, driving the hardware through a USBLineDisplay helper and its
 * Epson command set, the only emulation mode Claim accepts. Claim opens the USB device, checks the
 * emulation mode, initialises the display and loads statistics and the default code page, while
 * Release and Close write the online-transition statistic back and close the device. Text passes
 * through DisplayTextAt, which strips the two recognised escape sequences and applies blinking
 * afterwards, into DisplayData, which batches cell bytes into runs and loads custom glyphs on
 * demand into two device slots. Statistic updates are applied to the base store first and rolled
 * back there if the device update throws.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.PointOfService;
using Microsoft.PointOfService.BaseServiceObjects;
using Microsoft.PointOfService.BasicServiceObjects;
using System.Xml;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
       [ServiceObject(DeviceType.LineDisplay, "Posiflex USB Pole Display Series", "Service object for PosiFlex Posiflex USB Pole Display Series", 1, 12)]
       [HardwareId("HID\\Vid_0d3a&Pid_0200")]
       public class PD2300UUSC : LineDisplayBase
       {
              /// <summary>
              /// Cell size in pixels given to the screen mode; it matches DefineGlyph, which packs
              /// seven rows of five pixels.
              /// </summary>
              private const int PosCellHeightConstant = 7;
              private const int PosCellWidthConstant = 5;

              private LineDisplayScreenMode[] _ScreenModes = null;

              /// <summary>
              /// Heights and widths are paired by index in LineDisplayScreenModes, so both arrays
              /// must have the same length; here they describe one 20x2 mode.
              /// </summary>
              private int[] _DisplayHeights = new int[] { 2 };
              private int[] _DisplayWidths = new int[] { 20 };

              /// <summary>
              /// True while the device is blinking, so DisplayData and BlinkRateChangedHandler only
              /// send blink commands when the wanted state differs or a blink is running.
              /// </summary>
              private bool _BlinkOn = false;
              /// <summary>
              /// The glyph codes currently loaded in device slots 0 and 1; DisplayData skips
              /// DefineGlyph for a code found in either.
              /// </summary>
              private int _GlyphCode1 = 0;
              private int _GlyphCode2 = 0;
              /// <summary>
              /// Slot (0 or 1) that the next new glyph takes; DefineGlyph alternates it.
              /// </summary>
              private byte _GlyphPointer = 0;
              /// <summary>
              /// Last cursor type sent to the device, so UpdataCurser resends a cursor mode only
              /// when Properties.CursorType differs from it.
              /// </summary>
              private DisplayCursors _LastCurser;
              /// <summary>
              /// Used by DisplayData to turn characters into bytes when MapCharacterSet is on;
              /// Claim and the CharacterSet setter replace it.
              /// </summary>
              private Encoding _encoding = Encoding.GetEncoding(437); // The default Epson code page is 437

              /// <summary>
              /// Divisor that turns BlinkRate into the device's blink step; set in the constructor.
              /// </summary>
              private int _BlinkResolution;

              private USBLineDisplay _USB;

              /// <summary>
              /// Snapshot of OnlineTransitionCount taken in Claim and when the device is disabled;
              /// Release writes it back to the device.
              /// </summary>
              private string _TempStatisticOnlineTransitionCount;

              /// <summary>
              /// The two escape sequences RemoveEscapeSequence recognises; DoEscapeSeq treats index
              /// 0 as start blinking and index 1 as stop blinking.
              /// </summary>
              private string[] _ESC = { ((char)0x1b).ToString() + "|kC", ((char)0x1b).ToString() + "|N" };

              /// <summary>
              /// Result of the last successful CheckHealth, returned by CheckHealthText while
              /// enabled.
              /// </summary>
              private string checkhealthtext = "";

              // Constructor
              public PD2300UUSC()
              {
                     // Initialize whatever we can before Open() ex) Capabilities for __all__ devices

                     //Capabilities
                     Properties.CapBlink = DisplayBlink.All;
                     Properties.CapBlinkRate = true;
                     Properties.CapBrightness = true;
                     Properties.CapCursorType = DisplayCursors.None;
                     Properties.CapCustomGlyph = true;
                     int[] SupportedCodePages = { 437, 737, 850, 852, 857, 858, 860, 863, 864, 865, 866, 932, 1253, 1254, 1257, 252 };
                     Properties.CharacterSetList = SupportedCodePages;
                     Properties.CapMapCharacterSet = true;

                     Properties.DeviceDescription = "Posiflex USB Pole Display Series";
                     // With 37, a BlinkRate of 100 gives device step 100 / 37 = 2, and the rate is
                     // then rounded to 2 * 37 = 74; any rate below 37 gives step 0, which turns
                     // blinking off.
                     _BlinkResolution = 37;

                     // These handlers push blink and cursor changes made through the base
                     // properties to the device while it is enabled.
                     BlinkRateChangedEvent += new LineDisplayBase.BlinkRateChangedEventHandler(BlinkRateChangedHandler);
                     CurrentWindowChangedEvent += new LineDisplayBase.CurrentWindowChangedEventHandler(CurrentWindowChangedHandler);
                     CursorTypeChangedEvent += new LineDisplayBase.CursorTypeChangedEventHandler(CurrentCurserTypeChanged);

                     // Only the helper object is created here; the device itself is opened in
                     // Claim.
                     _USB = new USBLineDisplay();
              }

              public override void Open()
              {
                     base.Open();

                     Properties.BlinkRate = 0;
                     // Custom glyph codes 32 to 255 are advertised, the range that fits the byte
                     // DefineGlyph casts glyphCode into.
                     Properties.CustomGlyphList[0].From = Convert.ToChar(32);
                     Properties.CustomGlyphList[0].To = Convert.ToChar(255);
                     // Clearing both codes means no glyph is considered loaded.
                     _GlyphCode2 = _GlyphCode1 = 0;
                     Properties.CapCharacterSet = CharacterSetCapability.Ascii;
              }



              // Private methods
              private string RetrieveXMLNodeVal(string stat)
              {
                     // Parses the XML that RetrieveStatistic returns and gives back the text of
                     // its first Value element; the update methods use it to capture a value
                     // before changing it so they can restore it. It relies on at least one Value
                     // element being present.
                     XmlDocument doc = new XmlDocument();
                     doc.LoadXml(RetrieveStatistic(stat));
                     XmlNodeList nodeList = doc.GetElementsByTagName("Value");
                     return nodeList[0].InnerText;
              }

              private void UpdataCurser()
              {
                     // Cursor commands are sent only while enabled; the handlers and DisplayData
                     // call this after changes.
                     if (DeviceEnabled)
                     {
                            if (CursorVisible)
                            {
                                   // The position is resent on every call because text output
                                   // moves the device cursor.
                                   _USB.Epson.MoveCurserAt((byte)CursorDeviceColumn, (byte)CursorDeviceRow);

                                   // The cursor mode is resent only when it changed, so repeated
                                   // calls cost one move command.
                                   if (_LastCurser != Properties.CursorType)
                                   {
                                          if (Properties.CursorType == DisplayCursors.Underline)
                                                 _USB.Epson.CursorUnderLineMode();
                                          else
                                                 if (Properties.CursorType == DisplayCursors.Block)
                                                        _USB.Epson.CursorBlockMode();
                                                 else
                                                        if (Properties.CursorType == DisplayCursors.None)
                                                               _USB.Epson.CurserOff();
                                          _LastCurser = Properties.CursorType;
                                   }
                            }
                            else
                            {
                                   // When the cursor is hidden, the device cursor is switched off
                                   // and _LastCurser set to None, so showing it again with a
                                   // visible type resends that type.
                                   if (Properties.CursorType != DisplayCursors.None)
                                   {
                                          _USB.Epson.CurserOff();
                                          _LastCurser = DisplayCursors.None;
                                   }
                            }
                     }
              }

              private void SetUPOSStatValues()
              {
                     // The online-transition count is also kept in
                     // _TempStatisticOnlineTransitionCount so Release can write it back later.
                     _TempStatisticOnlineTransitionCount = _USB.GetHardwareInfo("OnlineTransitionCount");
                     SetStatisticValue("OnlineTransitionCount", _TempStatisticOnlineTransitionCount);
                     SetStatisticValue("HoursPoweredCount", _USB.GetHardwareInfo("HoursPoweredCount"));
                     SetStatisticValue("UnifiedPOSVersion", _USB.GetHardwareInfo("UnifiedPOSVersion"));
                     SetStatisticValue("DeviceCategory", _USB.GetHardwareInfo("DeviceCategory"));
                     SetStatisticValue("ManufacturerName", _USB.GetHardwareInfo("ManufacturerName"));
                     SetStatisticValue("ModelName", _USB.GetHardwareInfo("ModelName"));
                     SetStatisticValue("SerialNumber", _USB.GetHardwareInfo("SerialNumber"));
                     SetStatisticValue("MechanicalRevision", _USB.GetHardwareInfo("MechanicalRevision"));
                     SetStatisticValue("FirmwareRevision", _USB.GetHardwareInfo("FirmwareRevision"));
                     SetStatisticValue("Interface", _USB.GetHardwareInfo("Interface"));
                     SetStatisticValue("InstallationDate", _USB.GetHardwareInfo("InstallationDate"));
              }

              private void SetStatCategories(StatisticCategories cat)
              {
                     // All and Upos both load the same hardware values; Manufacturer loads
                     // nothing.
                     if (cat == StatisticCategories.All)
                     {
                            SetUPOSStatValues();
                     }
                     else if (cat == StatisticCategories.Upos)
                     {
                            SetUPOSStatValues();
                     }
                     else if (cat == StatisticCategories.Manufacturer)
                     {

                     }
              }

              private void UpdateUPOSStat(object val)
              {
                     // The one-argument UpdateStat passes a value without a statistic name; it is
                     // used when the caller named no statistic.
                     _USB.UpdateStat(val);
              }



              // Public methods

              // UPOSDeviceControlBase : IUPOSDeviceControlBase, IUPOSDeviceCommon, IUPOSOPOSCommon
              // Methods and Properties from IUPOSDeviceControlBase
              public override void UpdateStatistic(string name, object value)
              {
                     // DefaultCodePage is saved as a configuration property, which Claim reads,
                     // not as a statistic; the value must be a string or the cast throws.
                     if (name == "DefaultCodePage")
                     {
                            base.SetConfigurationProperty(name, (string)value);
                            return;
                     }
                     // The old value is read before the base store changes so it can be restored
                     // if the device update fails.
                     string oldVal = RetrieveXMLNodeVal(name);

                     base.UpdateStatistic(name, value);
                     try
                     {
                            _USB.UpdateStat(name, value);
                     }
                     catch (Exception e)
                     {
                            // Restores the base store to match the device before rethrowing.
                            base.UpdateStatistic(name, oldVal);
                            throw e;
                     }
              }

              public override void UpdateStatistics(Statistic[] statistics)
              {
                     // an empty name stands for the statistics the device updates: each keeps its own old value
                     Statistic[] saved = statistics;
                     // A single entry with an empty name stands for the three device-updated
                     // statistics, so their old values are saved instead; an empty array fails
                     // here on statistics[0].
                     if (statistics[0].Name == "" && statistics.Length == 1)
                            saved = new Statistic[] { new Statistic("CommunicationErrorCount", null), new Statistic("HoursPoweredCount", null), new Statistic("OnlineTransitionCount", null) };
                     // One saved value per entry of saved, in the same order.
                     object[] oldVal = new object[saved.Length];

                     // saves old values
                     for (int i = 0; i < saved.Length; i++)
                            oldVal[i] = RetrieveXMLNodeVal(saved[i].Name);

                     // set new values
                     base.UpdateStatistics(statistics);

                     // Update OPOS
                     try
                     {
                            for (int i = 0; i < statistics.Length; i++)
                            {
                                   // In the empty-name case the loop runs once and passes the
                                   // value to the device without a name.
                                   if (statistics[0].Name == "" && statistics.Length == 1)
                                   {
                                          UpdateUPOSStat(statistics[i].Value);
                                          continue;
                                   }
                                   _USB.UpdateStat(statistics[i].Name, statistics[i].Value);
                            }
                     }
                     catch (Exception e)
                     {
                            // On failure every saved entry gets its old value and the base store
                            // is reset from them; outside the empty-name case saved is the
                            // caller's array, so the old values are written into the caller's
                            // Statistic objects.
                            for (int i = 0; i < saved.Length; i++)
                                   saved[i].Value = oldVal[i];
                            base.UpdateStatistics(saved);
                            throw e;
                     }
              }

              public override void UpdateStatistics(StatisticCategories statistics, object value)
              {
                     // Only the three statistics the device updates are saved and restored,
                     // whatever category is passed.
                     string[] oldVal = new string[3];

                     // saves old values
                     oldVal[0] = RetrieveXMLNodeVal("CommunicationErrorCount");
                     oldVal[1] = RetrieveXMLNodeVal("HoursPoweredCount");
                     oldVal[2] = RetrieveXMLNodeVal("OnlineTransitionCount");

                     // set new values
                     base.UpdateStatistics(statistics, value);

                     // Update OPOS
                     try
                     {
                            // All and Upos both send the value to the device; Manufacturer sends
                            // nothing, so it cannot fail.
                            if (statistics == StatisticCategories.All || statistics == StatisticCategories.Upos)
                            {
                                   UpdateUPOSStat(value);
                            }
                            else if (statistics == StatisticCategories.Manufacturer)
                            {

                            }
                     }
                     catch (Exception e)
                     {
                            base.UpdateStatistic("CommunicationErrorCount", oldVal[0]);
                            base.UpdateStatistic("HoursPoweredCount", oldVal[1]);
                            base.UpdateStatistic("OnlineTransitionCount", oldVal[2]);
                            throw e;
                     }
              }

              public override void ResetStatistics()
              {
                     // The base store is reset first, then the device counters.
                     base.ResetStatistics();
                     _USB.ResetStat();
              }

              public override void ResetStatistic(string statistic)
              {
                     base.ResetStatistic(statistic);
                     _USB.ResetStat(statistic);
              }

              public override void ResetStatistics(string[] statistics)
              {
                     base.ResetStatistics(statistics);
                     // A single empty name resets all device statistics; otherwise each named
                     // statistic is reset one by one.
                     if (statistics.Length == 1)
                     {
                            if (statistics[0] == "") _USB.ResetStat();
                            else _USB.ResetStat(statistics[0]);
                     }
                     else
                     {
                            for (int i = 0; i < statistics.Length; i++)
                                   _USB.ResetStat(statistics[i]);
                     }
              }

              public override void ResetStatistics(StatisticCategories statistics)
              {
                     base.ResetStatistics(statistics);

                     // All and Upos reset every device statistic; Manufacturer resets nothing on
                     // the device.
                     if (statistics == StatisticCategories.All || statistics == StatisticCategories.Upos)
                            _USB.ResetStat();
                     else if (statistics == StatisticCategories.Manufacturer)
                     {

                     }
              }

              // IUPOSDeviceCommon //////////
              public override void Claim(int timeout)
              {
                     // A second Claim returns without reopening the device.
                     if (Claimed)
                            return;

                     // Opening fails with ErrorCode.Illegal; a device that opens is closed again
                     // before any later check in this method throws.
                     if (_USB.OpenDevice(DevicePath))
                     {
                            string mode = _USB.GetCommandEmulationMode();
                            // Only Epson emulation is driven here; any other mode closes the
                            // device and throws with the reported mode in the message.
                            if (mode == "Unknown PD Emulation Mode")
                            {
                                   _USB.CloseDevice();
                                   throw new PosControlException("Unknown PD Emulation Mode", ErrorCode.Illegal);
                            }
                            else if (mode != "Epson")
                            {
                                   _USB.CloseDevice();
                                   throw new PosControlException(mode + " PD Emulation Mode is not supported by this SO. Switch it to Epson mode", ErrorCode.Illegal);

                            }

                            try
                            {
                                   // The base claim happens only after the device is known to be
                                   // usable; if it fails, the device is closed so the handle is
                                   // not left open.
                                   base.Claim(timeout);
                            }
                            catch
                            {
                                   _USB.CloseDevice();
                                   throw;
                            }

                            // InitDisplay is sent twice with a 20 ms pause between.
                            _USB.Epson.InitDisplay();
                            System.Threading.Thread.Sleep(20);
                            _USB.Epson.InitDisplay();
                            // Both the advertised cursor capability and the last sent cursor
                            // become None, so UpdataCurser starts from a known state.
                            _LastCurser = Properties.CapCursorType = DisplayCursors.None;

                            _USB.Epson.MoveCurserHome();
                            // Level 4 is the level GetByteBrightNess gives for 76 to 100.
                            _USB.Epson.Brightness(4);
                            _USB.Epson.BlinkDisplay(0);
                            _USB.Epson.EnableUserDefinedChar();
                            // Clearing the glyph codes makes the first Definable cell after Claim
                            // load its glyph again.
                            _GlyphCode2 = _GlyphCode1 = 0;

                            // Loads hardware statistics and takes the OnlineTransitionCount
                            // snapshot used by Release.
                            SetStatCategories(StatisticCategories.All);

                            int CodePage;
                            try
                            {
                                   // A missing or non-numeric DefaultCodePage, or one .NET cannot
                                   // encode, falls back to 437; if parsing succeeds but
                                   // GetEncoding throws, _encoding keeps its earlier value.
                                   CodePage = int.Parse(base.GetConfigurationProperty("DefaultCodePage"));
                                   _encoding = Encoding.GetEncoding(CodePage); // Throws exception if encoding is not supported
                                   Properties.CharacterSet = CodePage;
                            }
                            catch
                            {
                                   Properties.CharacterSet = 437;
                            }

                            // The chosen code page is sent to the device and mapping switched on,
                            // so DisplayData encodes characters through _encoding.
                            _USB.Epson.SetCodePage(Properties.CharacterSet);
                            MapCharacterSet = true;
                     }
                     else
                            throw new PosControlException(DevicePath + " cannot open", ErrorCode.Illegal);
              }

              public override void Release()
              {
                     // When not claimed, only the base release runs and the device is not touched.
                     if (!Claimed)
                     {
                            base.Release();
                            return;
                     }

                     try
                     {
                            // The snapshot is written back before StoreStat; if either throws, the
                            // device is still closed and the base released before rethrowing.
                            _USB.UpdateStat("OnlineTransitionCount", _TempStatisticOnlineTransitionCount);
                            _USB.StoreStat();
                     }
                     catch (Exception e)
                     {
                            _USB.CloseDevice();
                            base.Release();
                            throw e;
                     }
                     _USB.CloseDevice();
                     base.Release();
              }

              public override bool DeviceEnabled
              {
                     get
                     {
                            return base.DeviceEnabled;
                     }
                     set
                     {
                            // The snapshot is taken before the base disables the device, while the
                            // statistic can still be read.
                            if (!value)
                                   _TempStatisticOnlineTransitionCount = RetrieveXMLNodeVal("OnlineTransitionCount");
                            base.DeviceEnabled = value;
                     }
              }

              public override void Close()
              {
                     try
                     {
                            // Release is called first; base.Close runs even when Release throws.
                            if (Claimed)
                            {
                                   Release();
                            }
                     }
                     catch (Exception e)
                     {
                            base.Close();
                            throw e;
                     }
                     base.Close();
              }

              // LineDisplayBase methods

              protected override LineDisplayScreenMode[] LineDisplayScreenModes
              {
                     get
                     {
                            // Built once on first use and reused; here this gives one 20x2 mode
                            // with 5x7 cells.
                            if (_ScreenModes == null)
                            {
                                   _ScreenModes = new LineDisplayScreenMode[_DisplayWidths.Length];

                                   for (int i = 0; i < _DisplayWidths.Length; i++)
                                   {
                                          _ScreenModes[i] = new LineDisplayScreenMode(_DisplayWidths[i], _DisplayHeights[i], PosCellWidthConstant, PosCellHeightConstant);
                                   }
                            }

                            return _ScreenModes;
                     }
              }

              /// <summary>
              /// Maps 0 to 100 into device levels 1 to 4 in quarter steps: 60 gives 3, 26 gives 2,
              /// 25 or less gives 1.
              /// </summary>
              private byte GetByteBrightNess(int Brightness)
              {
                     if (75 < Brightness && Brightness <= 100)
                     {
                            return 4;
                     }
                     else if (50 < Brightness && Brightness <= 75)
                     {
                            return 3;
                     }
                     else if (25 < Brightness && Brightness <= 50)
                     {
                            return 2;
                     }
                     else
                     {
                            return 1;
                     }
              }

              public override int DeviceBrightness
              {
                     get
                     {
                            return base.DeviceBrightness;
                     }
                     set
                     {
                            // Values outside 0 to 100 throw; valid ones go to the base property
                            // first and then, mapped by GetByteBrightNess, to the device.
                            if (value > 100 || value < 0)
                            {
                                   throw new PosControlException("The specified value is not supported by the service object",
                                          ErrorCode.Illegal);
                            }
                            else
                            {
                                   base.DeviceBrightness = value;
                                   _USB.Epson.Brightness(GetByteBrightNess(DeviceBrightness));
                            }
                     }
              }

              private string RemoveEscapeSequence(string input, ref int SeqNo)
              {
                     // x holds the index of the last recognised sequence; -1 means none was found.
                     int x = -1;
                     int i;
                     bool found = false;
                     int start = 0;

                     do
                     {
                            // After a removal start is unchanged, so the text shifted into
                            // position i is checked again; an input with ESC "|kC" then "SALE"
                            // becomes "SALE" with SeqNo 0.
                            i = input.IndexOf(((char)0x1b).ToString(), start);
                            if (i < 0)
                                   found = false;
                            else
                            {
                                   for (int n = 0; n < _ESC.Length; n++)
                                   {
                                          found = false;
                                          if (string.Compare(input, i, _ESC[n], 0, _ESC[n].Length) == 0)
                                          {
                                                 x = n;
                                                 input = input.Remove(i, _ESC[n].Length);
                                                 found = true;
                                                 break;
                                          }
                                   }
                                   if (!found)
                                          start = i + 1; // an escape sequence this display does not know stays in the text
                            }
                     } while (i >= 0);

                     // If both sequences appear, SeqNo reports only the last one matched.
                     SeqNo = x;

                     return input;
              }

              private void DoEscapeSeq(int SeqNo)
              {
                     // Sequence 0 starts blinking at BlinkRate / 37; a rate below 37 gives step 0,
                     // which is treated as off and restores the cursor. Sequence 1 stops blinking;
                     // -1 does nothing.
                     if (SeqNo == 0)
                     {
                            _USB.Epson.BlinkDisplay(BlinkRate / _BlinkResolution);
                            if (BlinkRate / _BlinkResolution == 0)
                            {
                                   _BlinkOn = false;
                                   UpdataCurser();
                            }
                            else
                                   _BlinkOn = true;
                     }
                     else
                            if (SeqNo == 1)
                            {
                                   _USB.Epson.BlinkDisplay(0);
                                   _BlinkOn = false;
                                   UpdataCurser();
                            }
              }

              public override void DisplayTextAt(int row, int column, string data, DisplayTextMode attribute)
              {
                     int SeqNo = -1;

                     // Sequences are removed before the base lays out the text, so they take no
                     // cells; the blink change is applied only after the text is sent.
                     base.DisplayTextAt(row, column, RemoveEscapeSequence(data, ref SeqNo), attribute);

                     DoEscapeSeq(SeqNo);
              }

              protected override void DisplayData(Cell[] cells)
              {
                     // Lock and Busy state cover the whole write so cursor moves and data bytes
                     // from two calls do not interleave.
                     lock (this)
                     {
                            State = ControlState.Busy;

                            bool isBlink = false;

                            // 5 * 8 = 40 bytes holds the whole 2x20 screen, the longest possible
                            // run, because wrapping at column 20 continues a run on the next row.
                            byte[] data = new byte[5 * 8];
                            char[] chars = new char[1];
                            byte bytesToGo = 0;

                            // Output starts at the first cell's position, so cells must not be
                            // empty.
                            byte outputX = (byte)cells[0].Column;
                            byte outputY = (byte)cells[0].Row;

                            _USB.Epson.MoveCurserAt(outputX, outputY);

                            foreach (Cell cell in cells)
                            {
                                   if (cell.Type == CellType.Definable)
                                   {
                                          // The pending run is flushed first so text before the
                                          // glyph appears before it.
                                          _USB.WriteDataToDevice(data, bytesToGo);
                                          bytesToGo = 0;

                                          // A glyph is loaded only when its code is in neither
                                          // device slot.
                                          if (cell.Character != _GlyphCode1 && cell.Character != _GlyphCode2)
                                                 DefineGlyph(cell.Character, cell.PixelData);

                                          if (outputX != (byte)cell.Column || outputY != (byte)cell.Row)
                                          {
                                                 outputX = (byte)cell.Column;
                                                 outputY = (byte)cell.Row;

                                                 _USB.Epson.MoveCurserAt(outputX, outputY);
                                          }

                                          // Without mapping the character code is sent as one
                                          // byte, and codes above 255 become 63 ('?').
                                          if (!MapCharacterSet)
                                          {
                                                 if (cell.Character > 255)
                                                        data[bytesToGo] = 63;
                                                 else
                                                        data[bytesToGo] = Convert.ToByte(cell.Character);
                                          }
                                          else
                                          {
                                                 chars[0] = (char)cell.Character;
                                                 // With mapping the character is encoded into
                                                 // data[0]; bytesToGo is 0 after the flush, so this
                                                 // is the same slot.
                                                 _encoding.GetEncoder().GetBytes(chars, 0, 1, data, 0, true);
                                                 // With code page 858 the euro sign (U+20AC) is sent
                                                 // as byte 213.
                                                 if (Properties.CharacterSet == 858 && cell.Character == 8364)
                                                        data[0] = 213;
                                          }

                                          // The glyph's byte is written alone, and bytesToGo stays
                                          // 0 for the next run.
                                          _USB.WriteDataToDevice(data, 1);
                                   }
                                   else
                                          while (true)
                                          {
                                                 // A cell at the tracked position extends the current
                                                 // run; otherwise the run is flushed, the cursor
                                                 // moved, and the loop tries again at the new
                                                 // position.
                                                 if (outputX == (byte)cell.Column && outputY == (byte)cell.Row) // Data will be displayed in same line
                                                 {
                                                        if (!MapCharacterSet)
                                                        {
                                                               if (cell.Character > 255)
                                                                      data[bytesToGo] = 63;
                                                               else
                                                                      data[bytesToGo] = Convert.ToByte(cell.Character);
                                                        }
                                                        else
                                                        {
                                                               chars[0] = (char)cell.Character;
                                                               // The encoder writes at offset bytesToGo, so the
                                                               // encoded byte lands at the end of the run.
                                                               _encoding.GetEncoder().GetBytes(chars, 0, 1, data, bytesToGo, true);
                                                               if (Properties.CharacterSet == 858 && cell.Character == 8364)
                                                                      data[bytesToGo] = 213;
                                                        }

                                                        if (data[bytesToGo] == 0)
                                                               data[bytesToGo] = 32; // Change NULL character to SPACE, because NULL will make truncation in the middle of line

                                                        bytesToGo++;
                                                        break;
                                                 }
                                                 else // We shift to next line
                                                 {
                                                        _USB.WriteDataToDevice(data, bytesToGo);
                                                        bytesToGo = 0;
                                                        outputX = (byte)cell.Column;
                                                        outputY = (byte)cell.Row;

                                                        _USB.Epson.MoveCurserAt(outputX, outputY);
                                                 }
                                          }

                                   // Tracks where the device cursor will be after this cell:
                                   // column 19 of row 0 moves to column 0 of row 1, so a full
                                   // first row runs on into the second without a cursor move.
                                   outputX++;
                                   if (outputX == 20)
                                   {
                                          outputX = 0;
                                          outputY++;
                                   }

                                   // One blinking cell makes the whole update blink.
                                   if (cell.Attribute == DisplayTextMode.Blink)
                                          isBlink = true;
                            }

                            // Sends whatever remains of the last run.
                            _USB.WriteDataToDevice(data, bytesToGo);

                            // Sets blink mode
                            if (isBlink ^ _BlinkOn)
                            {
                                   if (isBlink)
                                   {
                                          _USB.Epson.BlinkDisplay(BlinkRate / _BlinkResolution);
                                          BlinkRate = (BlinkRate / _BlinkResolution) * _BlinkResolution;
                                   }
                                   else
                                   {
                                          _USB.Epson.BlinkDisplay(0);
                                          UpdataCurser();
                                   }

                                   _BlinkOn = isBlink;
                            }

                            // The cursor is put back after all writes, since output moved it.
                            UpdataCurser();
                            State = ControlState.Idle;
                     }
              }

              public override int CharacterSet
              {
                     get
                     {
                            return base.CharacterSet;
                     }
                     set
                     {
                            // Setting the same code page again sends nothing.
                            if (CharacterSet != value)
                            {
                                   if (value >= 437) // We need _encoding only when an actual ANSI or OEM code page is set. For MAZOWIA or CODE MJK there are no .NET encodings.
                                   {
                                          _encoding = Encoding.GetEncoding(value);
                                   }

                                   // If GetEncoding throws above, neither the property nor the
                                   // device changes.
                                   base.CharacterSet = value;
                                   _USB.Epson.SetCodePage(value);
                            }
                     }
              }

              public override bool MapCharacterSet
              {
                     get
                     {
                            return base.MapCharacterSet;
                     }
                     set
                     {
                            base.MapCharacterSet = value;
                     }
              }

              public override bool CapStatisticsReporting
              {
                     // Statistics reporting is always advertised.
                     get { return true; }
              }
              public override string CheckHealthText
              {
                     get
                     {
                            // VerifyState runs only while enabled; a disabled device returns
                            // "Disabled" without a check.
                            if (DeviceEnabled)
                            {
                                   VerifyState(false, false);
                                   return checkhealthtext;
                            }
                            else
                            {
                                   return "Disabled";
                            }
                     }
              }

              public override string CheckHealth(HealthCheckLevel level)
              {
                     // State is checked before any device command is sent.
                     VerifyState(true, true);

                     // Only the External level is handled; every other level throws
                     // ErrorCode.Illegal and leaves checkhealthtext unchanged.
                     if (level == HealthCheckLevel.External)
                     {
                            _USB.Epson.InitDisplay();
                            _USB.Epson.BlinkDisplay(0);
                            _USB.Epson.ClearDisplay();
                            _USB.Epson.MoveCurserAt(0, 0);

                            byte[] data = new byte[1];

                            State = ControlState.Busy;

                            // Sends bytes 32 to 254 one at a time with 25 ms pauses, about 223 *
                            // 25 ms = 5.6 s; bytes are skipped if the device is disabled during
                            // the loop.
                            for (int i = 32; i < 255; i++)
                            {
                                   if (DeviceEnabled)
                                   {
                                          data[0] = (byte)i;
                                          _USB.WriteDataToDevice(data, 1);
                                          System.Threading.Thread.Sleep(25);
                                   }
                            }

                            State = ControlState.Idle;

                            _USB.Epson.MoveCurserAt(0, 0);
                            _USB.Epson.ClearDisplay();
                            _USB.Epson.ShowText("     This is a          test string    ");

                            // This text is what CheckHealthText returns afterwards.
                            checkhealthtext = "Test message is sent to display";
                     }
                     else
                            throw new PosControlException("The specified health check level is not supported by the service object", ErrorCode.Illegal);

                     return checkhealthtext;
              }

              public override DirectIOData DirectIO(int command, int data, object obj)
              {
                     VerifyState(false, false);

                     // obj must be a byte array or the cast throws; data and obj are returned
                     // unchanged.
                     _USB.Epson.UserCommand(command, data, (byte[])obj);
                     return new DirectIOData(data, obj);
              }

              private void BlinkRateChangedHandler(object sender, EventArgs e)
              {
                     // Runs only while enabled and blinking, resending the step and rounding
                     // BlinkRate to a multiple of 37 as DisplayData does.
                     if (DeviceEnabled && _BlinkOn)
                     {
                            _USB.Epson.BlinkDisplay(BlinkRate / _BlinkResolution);
                            BlinkRate = (BlinkRate / _BlinkResolution) * _BlinkResolution;
                     }
              }


              /// <summary>
              /// For a value with bits above bit 4 clear, reverses the order of its five low bits:
              /// 3 (00011) gives 24 (11000); higher bits are not part of this mapping.
              /// </summary>
              private byte MirrorByte(byte data)
              {
                     byte Mirrored;
                     byte bits;

                     Mirrored = (byte)(data >> 4);
                     bits = (byte)(data & 8);
                     bits >>= 2;
                     Mirrored += bits;
                     Mirrored += (byte)(data & 4);
                     bits = (byte)(data & 2);
                     bits <<= 2;
                     Mirrored += bits;
                     bits = (byte)(data << 4);
                     Mirrored += bits;
                     Mirrored &= 31;

                     return Mirrored;
              }

              public override void DefineGlyph(int glyphCode, byte[] glyph)
              {
                     byte[] data = new byte[5];

                     // Row r of the glyph, mirrored, takes bits 5r to 5r+4, giving 35 bits for
                     // rows 0 to 6; glyph must hold at least seven bytes.
                     long dataArranged = (long)MirrorByte(glyph[0]) +
                            ((long)MirrorByte(glyph[1]) << 5) +
                            ((long)MirrorByte(glyph[2]) << 10) +
                            ((long)MirrorByte(glyph[3]) << 15) +
                            ((long)MirrorByte(glyph[4]) << 20) +
                            ((long)MirrorByte(glyph[5]) << 25) +
                            ((long)MirrorByte(glyph[6]) << 30);

                     // The 35 bits are split into five bytes, least significant first; each mask
                     // selects one byte before the shift.
                     data[0] = (byte)(dataArranged & 255);
                     data[1] = (byte)((dataArranged & 65280) >> 8);
                     data[2] = (byte)((dataArranged & 16711680) >> 16);
                     data[3] = (byte)((dataArranged & 4278190080) >> 24);
                     data[4] = (byte)((dataArranged & 1095216660480) >> 32);

                     // Redefining a code already in a slot deletes that slot and reuses it instead
                     // of taking the other slot.
                     if (glyphCode == _GlyphCode1)
                     {
                            _USB.Epson.DeleteUserdefinedChar(0);
                            _GlyphPointer = 0;
                     }
                     else
                            if (glyphCode == _GlyphCode2)
                            {
                                   _USB.Epson.DeleteUserdefinedChar(1);
                                   _GlyphPointer = 1;
                            }

                     // glyphCode is cast to a byte, matching the 32 to 255 range set in Open.
                     _USB.Epson.DefineChar((byte)glyphCode, data);

                     // The pointer alternates, so a third new code replaces the one defined
                     // longest ago: A goes to slot 0, B to slot 1, then C to slot 0.
                     if (_GlyphPointer == 0)
                     {
                            _GlyphCode1 = glyphCode;
                            _GlyphPointer = 1;
                     }
                     else
                     {
                            _GlyphCode2 = glyphCode;
                            _GlyphPointer = 0;
                     }

                     // The base keeps its own record of the glyph after the device has it.
                     base.DefineGlyph(glyphCode, glyph);
              }

              private void CurrentWindowChangedHandler(object sender, EventArgs e)
              {
                     // Cursor position and type are resent when the window changes, only while
                     // enabled.
                     if (DeviceEnabled)
                            UpdataCurser();
              }

              private void CurrentCurserTypeChanged(object sender, EventArgs e)
              {
                     // A new cursor type reaches the device only while enabled; otherwise it is
                     // sent on a later UpdataCurser call.
                     if (DeviceEnabled)
                            UpdataCurser();
              }
       }
}
