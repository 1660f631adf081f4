/*
 * Builds ESC/POS command byte sequences for a receipt printer and hands each one to the
 * SendCommandsDelegate given to the constructor, returning whatever that delegate reports. Most
 * methods fill a small byte array, patch parameter bytes into fixed positions and write it in one
 * call; where arguments are checked, bad values either throw PosControlException with
 * ErrorCode.Illegal or make the method return false without writing. Some features need a call
 * order: QR and PDF417 symbols are configured, then their data is stored, then they are printed.
 * Page-mode output starts with SwitchToPageMode and ends with one of the print or exit methods.
 * Bitmaps pass through BitmapToByteArray, which loads, optionally rescales and packs an image to
 * one bit per dot. Between calls the class keeps only the writer delegate and LastBitmapHeight.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    public class PrinterEpsonCommands
    {
        #region "EPSON 2D-Symbol related declarations"

        // QR Code
        public const byte QRCODE_MODE_1 = (byte)'1';
        public const byte QRCODE_MODE_2 = (byte)'2';
        /// <summary>
        /// Limits checked by SetQRCodeSymbolModuleSize before the size byte is sent.
        /// </summary>
        public const byte QRCODE_MODULE_SIZE_MIN = 1;
        public const byte QRCODE_MODULE_SIZE_MAX = 16;
        public const byte QRCODE_MODULE_SIZE_DEFAULT = 3;
        /// <summary>
        /// The error correction levels are the ASCII digits '0' to '3', so
        /// SetQRCodeErrorCorrectionLevel can range-check them with a plain L..H comparison.
        /// </summary>
        public const byte QRCODE_ERROR_CORRECTION_LEVEL_L = (byte)'0';
        public const byte QRCODE_ERROR_CORRECTION_LEVEL_M = (byte)'1';
        public const byte QRCODE_ERROR_CORRECTION_LEVEL_Q = (byte)'2';
        public const byte QRCODE_ERROR_CORRECTION_LEVEL_H = (byte)'3';

        // PDF417
        public const byte PDF417_MODULE_SIZE_MIN = 2;
        /// <summary>
        /// PDF417 module width and module height share this 2..8 range.
        /// </summary>
        public const byte PDF417_MODULE_SIZE_MAX = 8;
        public const byte PDF417_MODULE_SIZE_DEFAULT = 3;
        /// <summary>
        /// Function selectors for SetErrorCorrectionLevel_PDF417 are ASCII '0' and '1'. The MIN/MAX
        /// level bounds apply only to the '0' selector and are ASCII digits as well.
        /// </summary>
        public const byte PDF417_ERROR_CORRECTION_LEVEL_SETTING = (byte)'0';
        public const byte PDF417_ERROR_CORRECTION_LEVEL_INDICATE = (byte)'1';
        public const byte PDF417_ERROR_CORRECTION_LEVEL_MIN = (byte)'0';
        public const byte PDF417_ERROR_CORRECTION_LEVEL_MAX = (byte)'8';
        /// <summary>
        /// Values for SwitchSymbolProcessingMode_PDF417. Unlike the QR and error-level constants,
        /// these are raw 0 and 1, not ASCII digits.
        /// </summary>
        public const byte PDF417_STANDARD_SYMBOL_MODE = 0;
        public const byte PDF417_SIMPLE_SYMBOL_MODE = 1;

        #endregion

        /// <summary>
        /// Receives a finished command and the number of bytes to send from its start. The command
        /// methods pass its bool result straight back, so a transport failure surfaces as false
        /// from the command.
        /// </summary>
        public delegate bool SendCommandsDelegate(byte[] buff, int count);
        public SendCommandsDelegate WriteToPrinter;
        /// <summary>
        /// Set only by Printbmp, to the number of dot rows in the last bitmap it sent, after
        /// padding to a multiple of 8.
        /// </summary>
        public int LastBitmapHeight = 0;

        public PrinterEpsonCommands(SendCommandsDelegate commandwriter)
        {
            WriteToPrinter = commandwriter;
        }

        #region Commands Support

        /// <summary>
        /// GS a n: 0x00 turns automatic status back off and 0xFF enables it.
        /// AutomaticStatusUpdateOn builds the same three bytes.
        /// </summary>
        public bool SetAutomaticStatusBack(bool flag)
        {
            byte[] command = { 0x1d, 0x61, 0x00 };
            if (flag)
            {
                command[2] = 0xff;
            }
            return (WriteToPrinter(command, command.Length));
        }

        /// <summary>
        /// ESC @ resets the printer's settings, so any mode set earlier through this class has to
        /// be sent again afterwards.
        /// </summary>
        public bool InitializePrinter()
        {
            byte[] command = { 0x1b, 0x40 };
            return (WriteToPrinter(command, command.Length));
        }

        /// <summary>
        /// ESC c 5 n inverts the flag: Enable true sends n = 0 and false sends n = 1.
        /// </summary>
        public bool SetPannelButton(bool Enable)
        {            
            byte[] command = {
				0x1b,0x63,0x35,	// ESC c 5 n
				0x00 };
            if (!Enable) command[3] = 1;
            return (WriteToPrinter(command, command.Length));
        }

        /// <summary>
        /// Same GS a bytes as SetAutomaticStatusBack.
        /// </summary>
        public bool AutomaticStatusUpdateOn(bool on)
        {            
            byte[] command = { 0x1D, 0x61, 0x00 }; //  GS a n
            if (on)	command[2] = 0xFF;
            return (WriteToPrinter(command, command.Length));
        }

        /// <summary>
        /// DLE EOT n: only the low byte of n is sent. This method only issues the request; the
        /// status reply has to be read separately.
        /// </summary>
        public bool GetRealTimeStatus(int n)
        {            
            byte[] command = { 0x10, 0x04, 0x00 }; // DLE EOT 
            command[2] = (byte)n;			       //  n
            return (WriteToPrinter(command, command.Length));
        }

        /// <summary>
        /// GS V 0x42 n: units is clamped to 255 so it fits the single n byte. For example, 300
        /// becomes 255.
        /// </summary>
        public bool PaperCut(int perentage, int units)
        {
            if (units > 0xff) units = 0xff;
            byte[] command = { 0x1d, 0x56, 0x42, 0x00 }; 
            command[3] = (byte)units;	// 256-n unit * 0.125mm 
            return (WriteToPrinter(command, command.Length));

        }
        /// <summary>
        /// ESC i, a cut command with no parameter bytes.
        /// </summary>
        public bool PaperCut()
        {
            byte[] command = { 0x1B, 0x69 };
            return (WriteToPrinter(command, command.Length));

        }
        /// <summary>
        /// GS P x y: each unit value is truncated to its low byte.
        /// </summary>
        public bool SetMotionUnits(int hor, int ver)
        {
            byte[] command = {
				0x1D,0x50,0x00,0x00 };
            command[2] = (byte)hor;
            command[3] = (byte)ver;
            return (WriteToPrinter(command, command.Length));
        }
           
        /// <summary>
        /// ESC 3 n, with spacing truncated to a byte.
        /// </summary>
        public bool SetLineSpacing(int spacing)
        {
            byte[] command = {
				0x1B,0x33,0x00 }; //  ESC 3 n
            command[2]=(byte)spacing;
            return (WriteToPrinter(command, command.Length));
        }

        /// <summary>
        /// Translates a code page number into the single byte that ESC t carries. Only the listed
        /// numbers are accepted; any other throws before anything is written.
        /// </summary>
        public bool SetCodepage(int codepage)
        {
            byte cp;
            switch (codepage)
            {
                case 437: cp = 0x00; break;
                case 737: cp = 0x1D; break;
                case 850: cp = 0x02; break;
                case 852: cp = 0x12; break;
                case 855: cp = 0x24; break;
                case 857: cp = 0x25; break;
                case 858: cp = 0x13; break;
                case 860: cp = 0x03; break;
                case 863: cp = 0x04; break;
                case 864: cp = 0x16; break;
                case 865: cp = 0x05; break;
                case 866: cp = 0x11; break;
                case 932: cp = 0x01; break;
                case 949: cp = 0x00; break;
                case 1251: cp = 0x1C; break;
                case 1253: cp = 0x18; break;
                case 1254: cp = 0x19; break;
                case 1257: cp = 0x1A; break;
                default: throw new PosControlException("The specified code page is not supported by the service object", ErrorCode.Illegal);
            }

            byte[] command = { 0x1B, 0x74, cp };
            return (WriteToPrinter(command, command.Length));
        }
        /// <summary>
        /// GS ! n puts width in the high nibble (width * 16) and height in the low nibble by adding
        /// them. For example, width 1 and height 1 give 16 + 1 = 0x11.
        /// </summary>
        public bool SetCharactorSize(int width,int height)
        {
            // heights 2 4 6 8
            // widths  2 3 4 5 6 7
            width *= 16;
            byte[] command = {
				0x1d,0x21,0x00 }; // GS ! n
            command[2] = (byte)(height + width);
            return (WriteToPrinter(command, command.Length));
        }	
        /// <summary>
        /// ESC SP n: right-side character spacing, the same bytes as SetRightSideCharactorSpacing.
        /// </summary>
        public bool SetCharactorSpacing(int sp)
        {
            byte[] command = {
				0x1b,0x20,0x00 }; // ESC 20 n
            command[2] = (byte)sp;
            return (WriteToPrinter(command, command.Length));
        }
        /// <summary>
        /// Accepts numeric 1/2 or ASCII '0'/'1' (48/49) and turns either form into ESC M 0 or 1.
        /// For example, font 2 gives 1 and font 48 gives 0.
        /// </summary>
        public bool SetFont(int font)
        {
            if (font != 1 && font != 2 && font != 48 && font != 49)
                throw new PosControlException("Font is not supported", ErrorCode.Illegal);

            byte[] command = { 0x1b, 0x4d, 0x00 }; // ESC M n

            if (font == 1 || font == 2) 
                command[2] = (byte)(font-1);
            else
                command[2] = (byte)(font - 48);

            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// GS B 1 turns white-on-black printing on; 0 turns it off.
        /// </summary>
        public bool SetReverseVideo(bool on)
        {
            byte[] command = {
				0x1D,0x42,	// GS B n
				0x00 };
            if (on) command[2] = 1; // reverse white-black
            return (WriteToPrinter(command, command.Length));
        }

        /// <summary>
        /// Set numbers 0..10 are accepted; anything outside that range throws before writing.
        /// </summary>
        public bool SelectInternationalCharSet(int setno)
        {
            if (setno < 0 || setno > 10)
                throw new PosControlException("Specifiecharactor set is not supported", ErrorCode.Illegal);
            byte[] command = { 0x1b, 0x52, 0x00 }; // ESC R n
            command[2] = (byte)setno;
            return (WriteToPrinter(command, command.Length));
        }

        /// <summary>
        /// ESC E n, with n = 1 for on and 0 for off.
        /// </summary>
        public bool SetBold(bool on)
        {
            byte[] command = {
				0x1b,0x45,0x00 };
            if (on) command[2] = 1; 
            return (WriteToPrinter(command, command.Length));
        }

        /// <summary>
        /// ESC - n, with n = 1 for on and 0 for off.
        /// </summary>
        public bool SetUnderline(bool on)
        {
            byte[] command = {
				0x1b,0x2d,0x00 };
            if (on) command[2] = 1; 
            return (WriteToPrinter(command, command.Length));
        }
        #region 1D barcode

        /// <summary>
        /// Same ESC SP n bytes as SetCharactorSpacing; DirectData code 8 routes here.
        /// </summary>
        public bool SetRightSideCharactorSpacing(int spacing)
        {
        	byte[] command={ // 22csps12p.pdf
				0x1b,0x20,0x00 };
			command[2]=(byte)spacing;
            return (WriteToPrinter(command, command.Length));
        }
        /// <summary>
        /// Builds GS k m n d1..dn. m is chosen per symbology (0x41 upward), n is the data length
        /// after any Code128 packing, and a trailing 0x00 is also sent. Each symbology has its own
        /// accepted length range; other lengths, and unsupported symbologies, throw.
        /// </summary>
        public bool PrintBarCode(string data,BarCodeSymbology symbology)
        {
            byte sym;//symbology	
            switch (symbology)
            {
                case BarCodeSymbology.Upca: //UPC_A
                    sym = 0x41;
                    if (data.Length > 12 || data.Length < 11)
                        throw new PosControlException("Input string is not in correct format", ErrorCode.Illegal);

                    break;
                case BarCodeSymbology.Upce: //UPC_E
                    sym = 0x42;
                    if (data.Length > 12 || data.Length < 11)
                        throw new PosControlException("Input string is not in correct format", ErrorCode.Illegal);

                    break;
                case BarCodeSymbology.Ean13: //EAN13
                    sym = 0x43;
                    if (data.Length > 13 || data.Length < 12)
                        throw new PosControlException("Input string is not in correct format", ErrorCode.Illegal);
                    break;
                case BarCodeSymbology.Ean8://EAN8
                    sym = 0x44;
                    if (data.Length > 8 || data.Length < 7)
                        throw new PosControlException("Input string is not in correct format", ErrorCode.Illegal);
                    break;
                case BarCodeSymbology.Code39://Code39
                    sym = 0x45;
                    if (data.Length > 255 || data.Length < 1)
                        throw new PosControlException("Input string is not in correct format", ErrorCode.Illegal);

                    break;
                case BarCodeSymbology.Itf://Interleaved 2 of 5
                    sym = 0x46;
                    if (data.Length > 255 || data.Length < 1)
                        throw new PosControlException("Input string is not in correct format", ErrorCode.Illegal);
                    break;
                case BarCodeSymbology.Codabar: //Codabar(NW-7)
                    sym = 0x47;
                    if (data.Length > 255 || data.Length < 1)
                        throw new PosControlException("Input string is not in correct format", ErrorCode.Illegal);
                    break;
                case BarCodeSymbology.Code93://Code93
                    sym = 0x48;
                    if (data.Length > 255 || data.Length < 1)
                        throw new PosControlException("Input string is not in correct format", ErrorCode.Illegal);
                    break;
                case BarCodeSymbology.Code128Parsed://Code128
                    sym = 0x49;

                    // Captures each run of text after a '{C' marker, lazily up to just before the
                    // next '{' followed by A, B, C or a comma (the characters in that class), or
                    // up to the end of the string. The markers themselves are not part of a match.
                    Regex r=new Regex("(?<={[C])(?<Data>.*?)((?={[A,B,C])|\\z)",RegexOptions.Compiled|
                    RegexOptions.IgnorePatternWhitespace);
                    MatchCollection matches=r.Matches(data);
                    // Match indexes refer to the original string, but each replacement shortens
                    // data. shift accumulates those reductions so later indexes map into the
                    // edited string.
                    int shift=0;

                    foreach(Match m in matches)
                    {
                        string matchStr=m.ToString();
                        // A match containing '{' is left as it is. Otherwise its text is read as
                        // decimal digits and packed two digits per character, each character
                        // holding a value from 0 to 99.
                        if(matchStr.IndexOf('{')<0)
                        {
							string replace = matchStr;
                            // An odd digit count gets a leading zero. For example, '12345' becomes
                            // '012345' and then the characters 1, 23, 45.
                            if(matchStr.Length%2==1)
								replace = "0" + replace;
                            char[] result=new char[replace.Length/2];
                            for(int i=0;i<replace.Length/2;i++)
                                result[i]=(char)(((byte)replace[2*i]-0x30)*10+((byte)replace[2*i+1]-0x30));
                            replace=new string(result);
                            // In the example above, the 5-character run becomes 3 characters, so
                            // shift grows by 2 for the next match.
                            data=data.Remove(m.Index-shift,matchStr.Length).Insert(m.Index-shift,replace);
                            shift+=matchStr.Length-replace.Length;
                        }
                    }

                    // The check applies to the packed string, which still contains the '{' marker
                    // characters.
                    if (data.Length > 255 || data.Length < 2)
                        throw new PosControlException("Input string is not in correct format", ErrorCode.Illegal);

                   break;
                default:
                    throw new PosControlException("Specified barcode system is not supported", ErrorCode.Illegal);
            }
            // The buffer holds 4 header bytes, the data, and one terminating zero. Each char is
            // cast to a byte.
            byte[] command = new byte[4 + data.Length + 1];
            command[0] = 0x1d;
            command[1] = 0x6b;
            command[2] = sym;
            command[3] = (byte)data.Length;
            command[4 + data.Length] = 0x00;
            for (int i = 0; i < data.Length; i++)
                command[4 + i] = (byte)data[i];
            return WriteToPrinter(command,command.Length);
        }

        /// <summary>
        /// GS h n, with height truncated to a byte.
        /// </summary>
        public bool SetBarCodeHeight(int height)
        {
            byte[] command = {
				0x1d,0x68,0x00 }; // GS h n
            command[2] = (byte)height;
            return (WriteToPrinter(command, command.Length));
        }

        /// <summary>
        /// GS w n, with width truncated to a byte.
        /// </summary>
        public bool SetBarCodeWidth(int width)
        {
        	byte[] command={ // 2S02130012B/2p
				0x1d,0x77,0x00 }; // GS w n
			command[2] = (byte)width;
            return (WriteToPrinter(command, command.Length));
        }

		/// <summary>
		/// Maps the enum onto ASCII '2', '1' or '0' for GS H; any other value throws.
		/// </summary>
		public bool SelectHriCharPosition(BarCodeTextPosition textPosition)
		{
			byte pos; //HRI==human readable interpretation
            switch (textPosition)
            {
                case (BarCodeTextPosition.Below):
                pos = 0x32;
                break;
                case (BarCodeTextPosition.Above):
                	pos = 0x31;
                	break;
                case (BarCodeTextPosition.None):
                	pos = 0x30;
                	break;
                default:
                	throw new PosControlException("Specified text position is not supported", ErrorCode.Illegal);
            }

			byte [] command= { 
				0x1d, //GS
				0x48, //H
				pos
			};
			return WriteToPrinter(command,command.Length);
		}

		/// <summary>
		/// GS f '0' selects font A for the human-readable barcode text.
		/// </summary>
		public bool SetBarcodeFontA()
		{
            byte[] command = {  
				0x1d,0x66,0x30 }; // GS f n
            return (WriteToPrinter(command, command.Length));
		}

		/// <summary>
		/// GS f '1' selects font B for the same text.
		/// </summary>
		public bool SetBarcodeFontB()
		{
			byte[] command = { 
				0x1d,0x66,0x31 }; // GS f n
            return (WriteToPrinter(command, command.Length));
		}
        #endregion

        /// <summary>
        /// -1, -2 and -3 choose ESC a with '0', '1' or '2' (left, center, right). Any other value
        /// is sent as an ESC $ position, low byte then high byte; for example, 300 gives 44 and 1.
        /// In that case no ESC a is written.
        /// </summary>
        public bool SetJustification(int Alignment)
        {
            byte c = 0x30; // default: Left

            if (Alignment == -1) // left
            {
                c = 0x30; // 30
            }
            else if (Alignment == -2) // center
            {
                c = 0x31;
            }
            else if (Alignment == -3) // right
            {
                c = 0x32;
            }
            else
            {
                byte[] command = new byte[4];
                command[0] = 0x1B;  // ESC
                command[1] = 0x24;  // $
                command[2] = (byte)(Alignment % 256);
                command[3] = (byte)(Alignment / 256);
                return WriteToPrinter(command, command.Length);
            }
            byte[] commandLeft = new byte[3];
            commandLeft[0] = 0x1B;  // ESC
            commandLeft[1] = 0x61;  // a
            commandLeft[2] = c;
            return WriteToPrinter(commandLeft, commandLeft.Length);
        }

        /// <summary>
        /// ESC V '1' turns clockwise rotation on; '0' turns it off.
        /// </summary>
        public bool ClockwiseRotate(bool On)
        {
            byte[] command = {
				0x1b,0x56,0x30 }; //ESC V 0 
            if (On)
                command[2] = 0x31; // 31
            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// ESC { 1 prints upside down; 0 returns to normal.
        /// </summary>
        public bool UpsideDownPrint(bool On)
        {
            byte[] command = {
				0x1b,0x7B,		// ESC { n 
				0x00 };
            if (On) command[2] = 01; // upside down
            return (WriteToPrinter(command, command.Length));
        }

        /// <summary>
        /// A single LF byte.
        /// </summary>
        public bool LineFeed()
        {
            byte[] command = { 0x0A };
            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// ESC d n feeds n lines. n = 0 is sent as 1, and larger values are truncated to a byte.
        /// </summary>
        public bool LineFeed(int n)
        {
            byte[] command = { 0x1B, 0x64, 0x00 }; // ESC d n
            command[2] = (byte)n;
            if (n == 0) command[2] = 1; // line feed mode
            return (WriteToPrinter(command, command.Length));
        }

        /// <summary>
        /// ESC L enters page mode. SwitchToNormalModeAndPrint or PrintPageDataAndRemainPageMode
        /// then prints the page.
        /// </summary>
        public bool SwitchToPageMode()
        {
            byte[] command = { 0x1B, 0x4C };	// ESC L
            return (WriteToPrinter(command, command.Length));
        }

        /// <summary>
        /// ESC W takes four 16-bit little-endian values. The first two stay zero, height fills
        /// bytes 6-7 and length fills bytes 8-9. For example, height 600 gives 88, 2.
        /// </summary>
        public bool SetPrintingArea(int length, int height)
        {
			byte[] command={
				0x1b, // ESC
				0x57, // W
				0x00,0x00,0x00,0x00, 
				0x00,0x00,0x00,0x00
			};
			command[6]=(byte)(height%256);
			command[7]=(byte)(height/256);
			command[8]=(byte)(length%256);
			command[9]=(byte)(length/256);
            return (WriteToPrinter(command, command.Length));
        }

        /// <summary>
        /// GS \ with the move split into a low and a high byte; for example, 300 gives 44, 1.
        /// </summary>
        public bool SetRelativeVerticalPrintPosition( int MoveUnit)
		{
			byte nH=(byte)(MoveUnit/256);
			byte nL=(byte)(MoveUnit%256);
			byte[] command={
				0x1d, //GS
				0x5c, //\
				nL,nH
			};
			return WriteToPrinter(command,command.Length);
		}
        /// <summary>
        /// Same ESC $ bytes as the positional branch of SetJustification: l low byte, then high
        /// byte.
        /// </summary>
        public bool SetAbsoluteVerticalPrintPosition(int l)
        {
            byte[] command = {
				0x1B,   // ESC
				0x24,   // $
						// nL,nH
				0x00,0x00};
            command[2] = (byte)(l % 256);
            command[3] = (byte)(l / 256);
            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// ESC T n, with n = 3 by default and 1 when IsClockwise is set.
        /// </summary>
        public bool SetPrintDirection(bool IsClockwise)
        {
            byte[] command = {
				0x1B,		//  ESC
				0x54,		//  T
				0x03 };		//  n
			if(IsClockwise) command[2] = 0x01;
            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// ESC FF prints the page-mode buffer before ESC S switches to standard mode. Switching
        /// first would discard the buffered page.
        /// </summary>
        public bool SwitchToNormalModeAndPrint()
        {
            byte[] command = { 0x1B, 0x0C, 0x1B, 0x53};
            // 1B 0C: ESC FF
            // 1B 53: ESC S
            return (WriteToPrinter(command, command.Length));
        }
        /// <summary>
        /// FF prints the page, then ESC L re-enters page mode for the next one.
        /// </summary>
        public bool PrintPageDataAndRemainPageMode()
        {
            byte[] command = { 0x0c, 0x1B, 0x4C };
            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// ESC S on its own leaves page mode without printing the buffered page.
        /// </summary>
        public bool SwitchToNormalMode()
        {
            byte[] command = { 0x1b, 0x53 };
            return WriteToPrinter(command, command.Length);
        }
        /// <summary>
        /// ESC J n prints and feeds n motion units; n is truncated to a byte.
        /// </summary>
        public bool PrnitAndFeed(int Units)
        {
            byte[] command = { 0x1B, 0x4A , 0x00 };
            command[2] = (byte)Units;
            return WriteToPrinter(command, command.Length);
        }
        /// <summary>
        /// Scales bmp to the given width and keeps the aspect ratio. For example, 400x300 with
        /// width 200 gives zoom 0.5 and a 200x150 result. The caller owns the returned bitmap.
        /// </summary>
        private Bitmap ZoomBitmap(Bitmap bmp,int width)
        {
            float zoom = (float)width / bmp.Size.Width;
            Bitmap zoomedBitmap
                = new Bitmap((int)Math.Round(bmp.Size.Width * zoom),
                (int)Math.Round(bmp.Size.Height * zoom));
            // Pre-filling with white makes any area the drawn image leaves uncovered or
            // transparent read as white, which BitmapToByteArray treats as an unprinted dot.
            for (int w = 0; w < zoomedBitmap.Size.Width; w++)
			{
				for (int h = 0; h < zoomedBitmap.Size.Height; h++)
				{
                    zoomedBitmap.SetPixel(w, h, Color.White);
				}
			}
            
            Graphics g = Graphics.FromImage(zoomedBitmap);
            Rectangle originalReactangle
                = new Rectangle(0, 0, bmp.Size.Width, bmp.Size.Height);
            Rectangle zoomedReactangle
                = new Rectangle(0, 0, zoomedBitmap.Width, zoomedBitmap.Height);
            g.DrawImage(bmp, zoomedReactangle, originalReactangle, GraphicsUnit.Pixel);
            g.Dispose();
            return zoomedBitmap;
        }
        /// <summary>
        /// Loads the file, rescales it according to zoom, pads both sides to a multiple of 8, and
        /// packs one bit per dot with the first dot in bit 7. Any pixel that is not exactly RGB
        /// 255,255,255 sets its bit. zoom is in/out: -11 keeps the bitmap width, 0 means no
        /// scaling, twice the width is returned as -1, and any other value is the target width.
        /// </summary>
        private Byte[] BitmapToByteArray(string filename,ref int Width,
            ref int Height,bool IsTopToBottom,ref int zoom)
        {
			Bitmap mp=new Bitmap(filename);
        	
			// -11 becomes the bitmap's own width, which the next test then treats as no scaling.
			if(zoom==-11)
        		zoom=mp.Size.Width;
			if(zoom!=mp.Size.Width && zoom!=0 && 2*mp.Size.Width!=zoom)
			{
				Bitmap zoomed=ZoomBitmap(mp,zoom);
				mp.Dispose();
				mp=zoomed;
			}
			// A request for twice the width is not resampled. zoom = -1 tells Printbmp to pick its
			// enlarged mode instead.
			if(2*mp.Size.Width==zoom)
				zoom=-1;
			
        	int Height2=mp.Size.Height;
			int Width2=mp.Size.Width;
			// Padding example: 100x50 becomes 104x56, so the array holds 104 * 56 / 8 = 728 bytes.
			if(mp.Size.Height%8>0)
				Height2=Height2+8-mp.Size.Height%8;
			if(mp.Size.Width%8>0)
				Width2=Width2+8-mp.Size.Width%8;
            
			Byte[] bytebmp=new Byte[Height2*Width2/8];
			// Column layout: for each dot column, one byte per 8 vertical dots. Width and Height
			// come back in 8-dot units; for example, 104x56 gives 13 and 7.
			if(IsTopToBottom)
			{
				for(int i=0;i<Width2;i++)
				{
					for(int j=0;j<Height2/8;j++)
					{
						bytebmp[j+i*Height2/8]=0;
						for(int k=0;k<8;k++)
						{
							Color c;
							// Pixels in the padding lie outside the image and are read as white,
							// so padding never prints.
							if((i<mp.Size.Width)&&j*8+k<mp.Size.Height)
								c=mp.GetPixel(i,j*8+k);
							else c=Color.White;
							// 255,255,255->1,0,0
							if(!(c.R==255&& c.G==255&& c.B==255))
								bytebmp[j+i*Height2/8]=(byte)(bytebmp[j+i*Height2/8]|(0x80>>k));
						}
					}
				}
				Width=Width2/8;
				Height=Height2/8;
			}
			else
			{
				// Row layout: each row is Width2/8 bytes with the leftmost dot in bit 7. Width
				// comes back in bytes and Height in dot rows; for example, 104x56 gives 13 and 56.
				for(int j=0;j<Height2;j++)
				{
					for(int i=0;i<Width2/8;i++)
					{
						bytebmp[j*Width2/8+i]=0;
						for(int k=0;k<8;k++)
						{
							Color c;
							if(i*8+k<mp.Size.Width && j<mp.Size.Height)
								c=mp.GetPixel(i*8+k,j);
							else c=Color.White;
							// 255,255,255->1,0,0
							if(!(c.R==255&& c.G==255&& c.B==255))
								bytebmp[j*Width2/8+i]=(byte)(bytebmp[j*Width2/8+i]|(0x80>>k));					   
						}
					}
				}
				Width=Width2/8;
				Height=Height2;
			}
			mp.Dispose();
			return bytebmp;

        }

        /// <summary>
        /// Sends ESC = 1 and GS * x y, then the column-layout data unscaled (zoom 0). x and y are
        /// in 8-dot units, each truncated to a byte. The data is written only if the header write
        /// succeeds. PrintPrePrintedBitmap prints the image defined here.
        /// </summary>
        public bool DownloadBitImage(string filename)
		{
            int Width=0;
			int Height=0;
			int zoom=0;
			byte[] bytebmp=BitmapToByteArray(filename, ref Width, ref Height, true, ref zoom);
			byte[] command={
				// k: bitmap width
				0x1B,0x3D,0x01,  //ESC = 1
				0x1d,0x2A,0x00,0x00 };  // GS * width height
            command[5] = (byte)Width;
            command[6] = (byte)Height;

            if (WriteToPrinter(command, command.Length))
			    return WriteToPrinter(bytebmp, bytebmp.Length);
            return false;
		}
    	/// <summary>
    	/// Writes FS q with bitmapno in byte 2, then the column-layout image. Width and Height fill
    	/// only bytes 3 and 5, the low halves of the two 16-bit size fields; bytes 4 and 6 stay
    	/// zero. zoom follows the rules of BitmapToByteArray.
    	/// </summary>
    	public bool StoreImageInNVRam(string filename, int zoom, int bitmapno)
    	{
    		int Width=0;
			int Height=0;
			
			byte[] bytebmp=BitmapToByteArray(filename, ref Width, ref Height, true, ref zoom);
			byte[] command={
				0x1C,0x71,
				0x00,0x00,0x00,0x00,0x00 };//FS q n k, k: bitmap width, l: bitmap height
            command[2] = (byte)bitmapno;
            command[3] = (byte)Width;
            command[5] = (byte)Height;

            if (WriteToPrinter(command, command.Length))
                return WriteToPrinter(bytebmp, bytebmp.Length);
            return false;
    	}
        /// <summary>
        /// IsBitmapTooBig
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool IsBitmapTooBig(string filename,int zoom)
        {
			int Width=0;
			int Height=0;
			// Converts the whole image only to learn its size. The limits match Printbmp: more
			// than 64 bytes (512 dots) per row, or more than 65535 rows.
			BitmapToByteArray(filename, ref Width, ref Height, false, ref zoom);
			if(Width>64) 	// k: bitmap width
				return true;
			if(Height>65535) //256*256-1
				return true;
			return false;
        }
        /// <summary>
        /// Printbmp
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool Printbmp(string filename,int zoom) //print the loaded bitmap
		{
			int Width=0;
			int Height=0;
			byte[] bytebmp=BitmapToByteArray(filename, ref Width, ref Height, false, ref zoom);
            // Same limits as IsBitmapTooBig, raised as PosControlException with extended code 206.
            // The check runs after the whole image has been converted.
            if (Width > 64)
            {
                throw new PosControlException(
                "Specified width is not supported ", 
                ErrorCode.Illegal, 206);
            }
            if (Height > 65535)
            {
                throw new PosControlException(
                "Specified width is not supported ",
                ErrorCode.Illegal, 206);
            }
            // zoom is the value BitmapToByteArray passed back. A positive value selects m = 0x30,
            // normal size. Zero, or the -1 set for a doubled width, selects 0x33, which in ESC/POS
            // doubles both width and height.
            byte a;
			if(zoom>0)
				a=0x30;
			else 
				a=0x33;
            LastBitmapHeight = Height;
			// GS v 0 m xL xH yL yH, with Width in bytes per row and Height in dot rows, both
			// little-endian. For example, 13 and 56 give 13, 0, 56, 0.
			byte[] command={
				0x1D,0x76,
                0x30,a, //GS v 0 m x y
				0x00,0x00,0x00,0x00 };
            command[4] = (byte)(Width % 256);
            command[5] = (byte)(Width / 256);
            command[6] = (byte)(Height % 256);
            command[7] = (byte)(Height / 256);
			if(WriteToPrinter(command,command.Length))
				if(WriteToPrinter(bytebmp,bytebmp.Length))
				{
					// After the header and data both succeed, byte 0 of the header buffer is
					// overwritten with LF and only that one byte is sent.
					command[0]=0x0a;
					return WriteToPrinter(command,1);
				}
            return false;
		}

        /// <summary>
        /// ESC U 1, then GS / 0 to print the image defined by DownloadBitImage, then LF.
        /// </summary>
        public bool PrintPrePrintedBitmap()
        {
            byte[] command = { 0x1b, 0x55, 0x01, 0x1d, 0x2f, 0x00, 0x0a };//pp1.pdf
            return (WriteToPrinter(command, command.Length));
        }

        /// <summary>
        /// GS ( k with cn 0x31 (QR) and fn 0x41. pL pH = 4, 0 counts cn, fn, n1 and n2. Modes other
        /// than '1' or '2' return false without writing.
        /// </summary>
        public bool SetQRCodeSymbolMode(byte mode)
        {
            if (mode != QRCODE_MODE_1 && mode != QRCODE_MODE_2)
            {
                return false;
            }
            byte[] command = { 0x1d, 0x28, 0x6b, 0x04, 0x00, 0x31, 0x41, 0x00, 0x00 }; //1D 28 6B pL pH cn fn n1 n2
            command[7] = mode;
            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// fn 0x43 sets the module size; values outside 1..16 return false.
        /// </summary>
        public bool SetQRCodeSymbolModuleSize(byte size)
        {
            if (size < QRCODE_MODULE_SIZE_MIN || size > QRCODE_MODULE_SIZE_MAX)
            {
                return false;
            }
            byte[] command = { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x31, 0x43, 0x00 }; //1D 28 6B 03 00 31 43 n
            command[7] = size;
            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// fn 0x45 sets the error correction level; values outside '0'..'3' return false.
        /// </summary>
        public bool SetQRCodeErrorCorrectionLevel(byte level)
        {
            if (level < QRCODE_ERROR_CORRECTION_LEVEL_L || level > QRCODE_ERROR_CORRECTION_LEVEL_H)
            {
                return false;
            }
            byte[] command = { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x31, 0x45, 0x00 }; //1D 28 6B 03 00 31 45 n
            command[7] = level;
            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// Encodes with Encoding.Default, the system ANSI code page. The array allocated first is
        /// replaced by GetBytes, whose length can differ from Data.Length for multibyte encodings.
        /// </summary>
        public bool SendQRCodeSymbolData(string Data)
        {
            byte[] DataBuf=new byte[Data.Length];
            DataBuf = System.Text.Encoding.Default.GetBytes(Data);
            return SendQRCodeSymbolData(DataBuf, DataBuf.Length);            
        }

        /// <summary>
        /// Stores symbol data with fn 0x50 and m '0'. pL/pH count the data plus the three bytes cn,
        /// fn and m; for example, DataLen 300 gives 303, so pL is 47 and pH is 1. DataLen outside
        /// 1..7089 returns false. Only the first DataLen bytes of DataBuf are copied after the
        /// 8-byte header.
        /// </summary>
        public bool SendQRCodeSymbolData(byte[] DataBuf, int DataLen)
        {
            if (DataLen < 1 || DataLen > 7089)
            {
                return false;
            }

            byte pH = (byte)((DataLen + 3) / 256);
            byte pL = (byte)((DataLen + 3) % 256);

            byte[] Header = { 0x1d, 0x28, 0x6b, 0x00, 0x00, 0x31, 0x50, 0x30 }; // 1D 28 6B pL pH cn fn m d1...dk
            Header[3] = pL;
            Header[4] = pH;

            byte[] command = new byte[Header.Length + DataLen];
            Header.CopyTo(command, 0);
            Array.Copy(DataBuf, 0, command, 8, DataLen);
            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// Prints the data stored by SendQRCodeSymbolData, using the mode, size and level set
        /// before it.
        /// </summary>
        public bool PrintQRCode()
        {
            byte[] command = { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x31, 0x51, 0x30 }; // 1D 28 6B 03 00 31 51 m
            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// Requests size information for the stored symbol; ParseSymbolInformation decodes the
        /// printer's reply.
        /// </summary>
        public bool GetQRCodeInformation()
        {
            byte[] command = { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x31, 0x52, 0x30 }; // 1D 28 6B 03 00 31 52 m
            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// Needs at least 10 bytes, a first byte of 0x37 and a second of 0x2F or 0x37. It then
        /// reads two ASCII decimal fields starting at index 2, each ended by 0x1F: the first into
        /// width, the second into height. For example, 0x37 0x37 '2' '1' 0x1F '2' '1' 0x1F followed
        /// by more bytes gives width 21 and height 21.
        /// </summary>
        public bool ParseSymbolInformation(byte[] ReadBuffer, int BufferLen, ref int height, ref int width)
        {
            if (BufferLen < 10 || ReadBuffer[0] != 0x37)
            {
                return false;
            }
            if (ReadBuffer[1] != 0x2F && ReadBuffer[1] != 0x37)
            {
                return false;
            }
            int i = 1;
            int j = 1;
            bool ret = false;
            try
            {
                // j holds the last separator found, so each pass scans from one byte after it. ret
                // is reset per pass, so the result reports whether the second separator was found.
                for (int n = 0; n < 2; n++)
                {
                    i = j + 1;
                    ret = false;
                    for (int k = i; k < BufferLen; k++)
                    {
                        if (ReadBuffer[k] == 0x1f)
                        {
                            j = k;
                            ret = true;
                            break;
                        }
                    }
                    // An empty field leaves its target unchanged. A non-numeric field throws in
                    // Int32.Parse and ends as false, although width may already have been set by
                    // the first pass.
                    if (ret && j > i)
                    {
                       string buf = System.Text.Encoding.Default.GetString(ReadBuffer, i, j - i);
                        if (n == 0)
                        {
                            width = Int32.Parse(buf);
                        }
                        else
                        {
                            height = Int32.Parse(buf);
                        }
                    }
                }

            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// PDF417 commands reuse GS ( k with cn 0x30. More than 30 columns returns false.
        /// </summary>
        public bool SetColumns_PDF417(byte column)
        {
            if (column > 30)
            {
                return false;
            }
            byte[] command = { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x30, 0x41, 0x00 }; //1D 28 6B pL pH cn fn n
            command[7] = column;
            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// Rows 1 and 2, and anything above 90, return false; 0 and 3..90 are sent.
        /// </summary>
        public bool SetRows_PDF417(byte row)
        {
            if (row == 1 || row == 2 || row > 90)
            {
                return false;
            }
            byte[] command = { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x30, 0x42, 0x00 }; //1D 28 6B pL pH cn fn n
            command[7] = row;
            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// Module width must lie within 2..8.
        /// </summary>
        public bool SetModuleWidth_PDF417(byte width)
        {
            if (width < PDF417_MODULE_SIZE_MIN || width > PDF417_MODULE_SIZE_MAX)
            {
                return false;
            }

            byte[] command = { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x30, 0x43, 0x00 }; //1D 28 6B pL pH cn fn n
            command[7] = width;
            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// Module height must lie within 2..8.
        /// </summary>
        public bool SetModuleHeight_PDF417(byte height)
        {
            if (height < PDF417_MODULE_SIZE_MIN || height > PDF417_MODULE_SIZE_MAX)
            {
                return false;
            }

            byte[] command = { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x30, 0x44, 0x00 }; //1D 28 6B pL pH cn fn n
            command[7] = height;
            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// Function '0' takes a level from ASCII '0' to '8', and function '1' takes a raw count
        /// from 1 to 40; any other function returns false. Both bytes are sent as n1 n2, with pL 4.
        /// </summary>
        public bool SetErrorCorrectionLevel_PDF417(byte function, byte value)
        {
            if (function == PDF417_ERROR_CORRECTION_LEVEL_SETTING)
            {
                if (value < PDF417_ERROR_CORRECTION_LEVEL_MIN || value > PDF417_ERROR_CORRECTION_LEVEL_MAX)
                {
                    return false;
                }
            }
            else if (function == PDF417_ERROR_CORRECTION_LEVEL_INDICATE)
            {
                if (value < 0x1 || value > 0x28) // valid when function = 1: n = 1 to 40: No. of error correction codes in the EC 
                return false;
            }
            else
            {
                return false;
            }
            byte[] command = { 0x1d, 0x28, 0x6b, 0x04, 0x00, 0x30, 0x45, 0x00, 0x00 }; //1D 28 6B pL pH cn fn n1 n2
            command[7] = function;
            command[8] = value;
            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// Only raw 0 or 1 is accepted as n.
        /// </summary>
        public bool SwitchSymbolProcessingMode_PDF417(byte mode)
        {
            if (mode != PDF417_STANDARD_SYMBOL_MODE && mode != PDF417_SIMPLE_SYMBOL_MODE)
            {
                return false;
            }

            byte[] command = { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x30, 0x46, 0x00 }; //1D 28 6B 03 00 30 46 n
            command[7] = mode;
            return WriteToPrinter(command, command.Length);
        }

        public bool SendPDF417SymbolData(string Data)
        {
            byte[] DataBuf = new byte[Data.Length];
            DataBuf = System.Text.Encoding.Default.GetBytes(Data);
            return SendPDF417SymbolData(DataBuf, DataBuf.Length);
        }

        /// <summary>
        /// The 65532 limit keeps DataLen + 3 within the 16-bit pL/pH pair: 65535 gives 255, 255.
        /// The header and copy work as in SendQRCodeSymbolData.
        /// </summary>
        public bool SendPDF417SymbolData(byte[] DataBuf, int DataLen)
        {
            if (DataLen < 1 || DataLen > 65532)
            {
                return false;
            }

            byte pH = (byte)((DataLen + 3) / 256);
            byte pL = (byte)((DataLen + 3) % 256);

            byte[] Header = { 0x1d, 0x28, 0x6b, 0x00, 0x00, 0x30, 0x50, 0x30 }; // 1D 28 6B pL pH cn fn m d1...dk
            Header[3] = pL;
            Header[4] = pH;

            byte[] command = new byte[Header.Length + DataLen];
            Header.CopyTo(command, 0);
            Array.Copy(DataBuf, 0, command, 8, DataLen);
            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// Prints the PDF417 symbol from the data stored by SendPDF417SymbolData.
        /// </summary>
        public bool PrintPDF417()
        {
            byte[] command = { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x30, 0x51, 0x30 }; // 1D 28 6B 03 00 30 51 m
            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// Requests size information for the stored PDF417 symbol.
        /// </summary>
        public bool GetPDF417Information()
        {
            byte[] command = { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x30, 0x52, 0x30 }; // 1D 28 6B 03 00 30 52 m
            return WriteToPrinter(command, command.Length);
        }

        /// <summary>
        /// ESC p m t1 t2: ConnectPin is truncated to a byte, and the pulse times are sent
        /// unchanged.
        /// </summary>
        public bool SetDrawerKickOut(int ConnectPin,byte PulseOnTime,byte PulseOffTime)
        {
            byte[] command = { 0x1b, 0x70, 0x00, 0x00, 0x00 };//CD.pdf
            command[2] =(byte)ConnectPin;
            command[3] =PulseOnTime;
            command[4] = PulseOffTime;
            return (WriteToPrinter(command, command.Length));
        }

		/// <summary>
		/// Maps the DirectIO codes below onto setters. data is the set number for code 3, the
		/// spacing for code 8 and the drawer pin for code 9. Code 9 also needs at least two
		/// AdditionalData bytes for the pulse on and off times. Codes 1-2 and 4-7 ignore data, and
		/// any other code throws.
		/// </summary>
		public bool DirectData(int command, int data, Byte[] AdditionalData)
		{
			switch(command)
			{
				case ReverseVideoOnConst:
					return this.SetReverseVideo(true);
				case ReverseVideoOffConst:
					return this.SetReverseVideo(false);
				case SelectInternationalCharSetConst:
					return this.SelectInternationalCharSet(data);
				case BoldFontsOffConst:
					return this.SetBold(false);
				case BoldFontsOnConst:
					return this.SetBold(true);
				case UnderlineOnConst:
					return this.SetUnderline(true);
				case UnderlineOffConst:
					return this.SetUnderline(false);
				case SetCharSpacingConst:
					return this.SetRightSideCharactorSpacing( data);
				case DrawerKickOutConst:
					return this.SetDrawerKickOut(data, AdditionalData[0], AdditionalData[1]);
				default:
                    throw new PosControlException("Specified directIO command is not supported by this service object",ErrorCode.Illegal);
			}
		}
		/// <summary>
		/// Command codes accepted by DirectData.
		/// </summary>
		private const int ReverseVideoOnConst=1;
		private const int ReverseVideoOffConst=2;
		private const int SelectInternationalCharSetConst=3;
		private const int BoldFontsOnConst=4;
		private const int BoldFontsOffConst=5;
		private const int UnderlineOnConst=6;
		private const int UnderlineOffConst=7;
		private const int SetCharSpacingConst=8;
		private const int DrawerKickOutConst=9;

        #endregion
    }

}
