namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
	using System;
	using System.Text;
	
    //class LineDisplayEpsonCommands
    //=======================
    public class LineDisplayEpsonCommands
    {
        /// <summary>
        /// Every command here ignores the returned bool, so a failed write is neither retried nor
        /// reported.
        /// </summary>
        public delegate bool SendCommandsDelegate(byte[] buff, int count);
        public SendCommandsDelegate WriteDataToDisplay;

        /// <summary>
        /// All output goes through seDel; the class keeps no display state of its own.
        /// </summary>
        public LineDisplayEpsonCommands(SendCommandsDelegate seDel)
		{
            WriteDataToDisplay = seDel;
		}

		/// <summary>
		/// Copies up to count bytes and stops at the first zero: {0x41, 0x42, 0, 0x43} with count 4
		/// gives "AB". Each byte becomes the char of the same code. count must not exceed
		/// buff.Length unless a zero comes first.
		/// </summary>
		public string ByteToString(byte[] buff, UInt32 count)
		{
			char[] X = new char[count];
			int i;

			for(i = 0; i< count; i++)
			{
				if (buff[i] == 0) 
				{
					break;
				}
				X[i] = Convert.ToChar(buff[i]);
			}
			if (i == 0) return "";

			return new string(X, 0, i);
		}

		/// <summary>
		/// ASCIIEncoding turns every character above 127 into '?', so bytes for other code page
		/// positions have to go through BYTE_ARRAY.
		/// </summary>
		public byte[] StringToByte(string str)
		{
            ASCIIEncoding ascii = new ASCIIEncoding();
            return ascii.GetBytes(str);
		}

        /// <summary>
        /// command is one of the constants at the end of this class. data is the count for
        /// BYTE_ARRAY and the code page number for SET_CODE_PAGE. Otherwise it is a one-byte
        /// argument cut to its low 8 bits, e.g. 300 becomes 44.
        /// </summary>
        public void UserCommand(int command, int data, byte[] databuff)
        {
			switch (command)
			{
				case BYTE_ARRAY:
                    // A null buffer sends nothing and raises no error, here and for
                    // DEFINE_USRDEF_CHAR.
                    if (databuff == null)
                        return;
                    // Only the first data bytes of databuff are sent; data may be smaller than the
                    // buffer but not larger.
                    if (data > databuff.Length)
                        throw new PosControlException("Invalid parameter", ErrorCode.Illegal);
                    WriteDataToDisplay(databuff, data);
					break;
				case MOVE_CURSER_LEFT:
					MoveCurserLeft();
					break;
				case MOVE_CURSER_RIGHT:
					MoveCurserRight();
					break;
				case MOVE_CURSER_DOWN:
					MoveCurserDown();
					break;
				case MOVE_CURSER_HOME:
					MoveCurserHome();
					break;
				case CLEAR_SCRENE:
					ClearDisplay();
					break;
				case MOVE_CURSER_LEFT_MOST:
					MoveCurserLeftMost();
					break;
				case CLR_CURSER_LINE:
					ClearCurserLine();
					break;
				case PHP_OR_COMMAND_MODE:
					PhpOrCommandMode((byte)data);
					break;
				case INIT_DISPLAY:
					InitDisplay();
					break;
				case EURO_DOLLER_ENABLE:
					EuroDollerEnable();
					break;
				case EURO_DOLLER_DISABLE:
					EuroDollerDisable();
					break;
				case OVERWRITE_MODE:
					OverWriteMode();
					break;
				case V_SCROLL_MODE:
					VerticleScrollMode();	
					break;
				case H_SCROLL_MODE:
					HorizontalScrollMode();
					break;
				case MOVE_CURSER_UP:
					MoveCurserUp();
					break;
				case MOVE_CURSER_RIGHT_MOST:
					MoveCurserRightMost();
					break;
				case MOVE_CURSER_SPECIFIED:
					// databuff[0] is the column 0..19 and databuff[1] the row 0..1; any bytes
					// after the second are ignored.
					if (databuff == null || databuff.Length < 2)
					{
						throw new PosControlException("Invalid parameter", ErrorCode.Illegal);
					}
					MoveCurserAt(databuff[0], databuff[1]);
					break;
				case SHOW_VERSION:
					ShowVersion();
					break;
				case MOVE_CURSER_BOTTOM:
					MoveCurserBottom();
					break;
				case CURSER_ON:
					CurserOn();
					break;
				case CURSER_OFF:
					CurserOff();
					break;
				case BLINK_DISPLAY:
					// data is cut to its low byte before BlinkDisplay sees it, so 256 arrives as
					// 0.
					BlinkDisplay((byte)data);
					break;
				
				case MARK_COMMA:
					MarkComma();
					break;
				case MARK_PERIOD:
					MarkPeriod();
					break;
				case MARK_SEMICOLON:
					MarkSemicolon();
					break;
				case CLEAR_MARK:
					ClearMark();
					break;
				case SET_DISPLAY_COUNTER:
					if (databuff == null || databuff.Length < 2)
					{
						throw new PosControlException("Invalid parameter", ErrorCode.Illegal);
					}
					// databuff[0] is hours 0..23 and databuff[1] minutes 0..59; SetDisplayCounter
					// throws for anything else.
					SetDisplayCounter(databuff[0],databuff[1]);
					break;
				case DISPLAY_COUNTER:
					DisplayCounter();
					break;

				case INTERNATIONAL_CHAR_SET:
					InternationalChar((byte)data);
					break;
				case BRIGHTNESS_ADJ:
					Brightness((byte)data);
					break;
				case SET_USRDEF_CHAR:
					EnableUserDefinedChar();
					break;
				case CANCEL_USRDEF_CHAR:
					DisableUserDefinedChar();
					break;
                case DEFINE_USRDEF_CHAR:
                    if (databuff == null)
                        return;
                    DefineChar((byte)data, databuff);
					break;

                case DELETE_USRDEF_CHAR:
					DeleteUserdefinedChar((byte)data);
					break;
				
                case SET_CODE_PAGE:
					// Unlike the other arguments, data is passed whole here: 437, 850 and so on.
					SetCodePage(data);
					break;
                
				// Any other number, 0 included, is refused. ChangeCharSet, ShowText and
				// DisplayCharAt have no command code.
				default : 
					throw new PosControlException("Command not supported", ErrorCode.Illegal);
			}
		}
		
		// Description : Display Initialize, Equal ESC '@'	
		//----------------------------------------
        public void InitDisplay()
		{
			byte[] buff = new byte[2];

			// 0x1B is ESC and 0x1F is US, the two prefix bytes these commands start with.
			buff[0] = 0x1B;
			buff[1] = (byte)'@';
            WriteDataToDisplay(buff, 2);
		}

		// Description : Show Version of Display, Equal US '@'	
		//----------------------------------------
        public void ShowVersion()
		{
			byte[] buff = new byte[2];

			buff[0] = 0x1F;
			buff[1] = (byte)'@';
            WriteDataToDisplay(buff, 2);
		}

		// Description : Change Character Set, Equal  ESC 't'	
		//----------------------------------------
        public void ChangeCharSet(byte page)
		{
			// Sends page as the raw ESC 't' table value with no check; SetCodePage takes a code
			// page number instead.
			byte[] buff = new byte[3];

			buff[0] = 0x1B;
			buff[1] = (byte)'t';
			buff[2] = page;

            WriteDataToDisplay(buff, 3);
		}
		
		// Description : Show Text, Equal  No1>  ShowText<No1	
		//----------------------------------------
        public void ShowText(string str)
        {
            // The count is the encoded byte length, which for ASCII equals the string length.
            WriteDataToDisplay(StringToByte(str), StringToByte(str).Length);
		}

		// Description : Blink Display, Equal  US 'E', arg2	
		// arg2: bit0~3, Blink period 0~15, bit4: if set to 1, blink forever	
		//----------------------------------------
		public void BlinkDisplay(int n)
		{
			byte[] buff = new byte[4];

			buff[0] =0x1F;
			buff[1] = (byte)'E';
			// Values above 0xFF are capped at 255, and a negative n wraps in the cast: -1 becomes
			// 255.
			if(n > 0xFF) n = 0xFF;
			buff[2] = (byte)n;
            WriteDataToDisplay(buff, 3);
		}
		
		// Description : Clear Display, Equal  FF	
		//----------------------------------------
		public void ClearDisplay()
		{
			byte[] buff = new byte[1];

			buff[0] = 0x0C;
			
            WriteDataToDisplay(buff, 1);
		}

		// Description : Display a character to LCD, Equal  US '$', x+1, y+1, ch	
		//----------------------------------------
        public void DisplayCharAt(byte x, byte y, byte ch)
		{
			byte[] buff = new byte[6];

			buff[0] = 0x1F;
			buff[1] = (byte)'$';
			// The display is addressed as 20 columns by 2 rows, zero-based here.
			if(x < 0 || x > 19 || y < 0 || y>1 )
			{
				throw new PosControlException("Invalid parameter", ErrorCode.Illegal);
			}
			// The command takes one-based positions: column 19, row 1 goes out as 20, 2.
			buff[2] = (byte)(x+1);
			buff[3] = (byte)(y+1);
			// A zero character goes out as a space.
			if (ch == 0) ch = (byte)' ';
			buff[4] = ch;

            WriteDataToDisplay(buff, 5);
		}
		
		// Description : PutCursor at (x,y), Equal  US '$', x+1, y+1	
		//----------------------------------------
        public void MoveCurserAt(byte x, byte y)
		{
			// The check runs before the buffer is built, so a bad position sends nothing.
			if(x < 0 || x > 19 || y < 0 || y>1 )
			{
				throw new PosControlException("Invalid parameter", ErrorCode.Illegal);
			}
			byte[] buff = new byte[5];

			buff[0] = 0x1F;
			buff[1] = (byte)'$';
			buff[2] = (byte)(x+1);
			buff[3] = (byte)(y+1);

            WriteDataToDisplay(buff, 4);
		}
		
		// Description : open cursor, Equal  US 'C', arg2	
		// arg2: 1 for open, 0 for close
		//----------------------------------------
		public void CurserOn()
		{
			byte[] buff = new byte[3];

			buff[0] = 0x1F;
			buff[1] = (byte)'C';
			buff[2] = 1;

            WriteDataToDisplay(buff, 3);
		}
		
		// Description : Close cursor, Equal  US 'C', 0	
		//----------------------------------------
		public void CurserOff()
		{
			byte[] buff = new byte[3];

			buff[0] = 0x1F;
			buff[1] = (byte)'C';
			buff[2] = 0;

            WriteDataToDisplay(buff, 3);
		}
		
		// Description : move Curser to home position, equal Cursor at (0, 0)	
		//----------------------------------------
		public void MoveCurserHome()
		{
			byte[] buff = new byte[1];

			buff[0] = 0x0B;
			
            WriteDataToDisplay(buff, 1);
		}
		
		// Description : move Curser to left  , Equal  BS	
		//----------------------------------------
		public void MoveCurserLeft()
		{
			byte[] buff = new byte[1];

			buff[0] = 8;
			
            WriteDataToDisplay(buff, 1);
		}
		
		// Description : move Curser to Right , Equal  TAB	
		//----------------------------------------
		public void MoveCurserRight()
		{
			byte[] buff = new byte[1];

			buff[0] = 9;
			
            WriteDataToDisplay(buff, 1);
		}
		
		// Description : move Curser to Down , Equal  LF	
		//----------------------------------------
		public void MoveCurserDown()
		{
			byte[] buff = new byte[1];

			buff[0] = 0x0A;
			
            WriteDataToDisplay(buff, 1);
		}
		
		// Description : move Curser to Up , Equal  US LF	
		//----------------------------------------
		public void MoveCurserUp()
		{
			byte[] buff = new byte[2];

			buff[0] =  0x1F;
			buff[1] = 0x0A;
			
            WriteDataToDisplay(buff, 2);
		}
		
		// Description : move Curser to left most position , Equal  CR	
		//----------------------------------------
		public void MoveCurserLeftMost()
		{
			byte[] buff = new byte[1];

			buff[0] = 0x0D;
			
            WriteDataToDisplay(buff, 1);
		}
		
		// Description : Move curser to right most position , Equal  US CR	
		//----------------------------------------
		public void MoveCurserRightMost()
		{
			byte[] buff = new byte[2];

			buff[0] = 0x1F;
			buff[1] = 0x0D;
			
            WriteDataToDisplay(buff, 2);
		}
		
		// Description : Move curser to bottom , Equal  US 'B'	
		//----------------------------------------
		public void MoveCurserBottom()
		{
			byte[] buff = new byte[2];

			buff[0] = 0x1F;
			buff[1] = (byte)'B';
			
            WriteDataToDisplay(buff, 2);
		}
		
		// Description : Horizontal scroll , Equal  US 0x03	
		//----------------------------------------
		public void HorizontalScrollMode()
		{
			byte[] buff = new byte[2];

			buff[0] = 0x1F;
			buff[1] = 0x03;
			
            WriteDataToDisplay(buff, 2);
		}
		
		// Description : Vertical scroll , Equal  US 0x02	
		//----------------------------------------
		public void VerticleScrollMode()
		{
			byte[] buff = new byte[2];

			buff[0] = 0x1F;
			buff[1] = 0x02;
			
            WriteDataToDisplay(buff, 2);
		}
		
		// Description : Overwrite mode , Equal  US 0x01	
		//----------------------------------------
		public void OverWriteMode()
		{
			byte[] buff = new byte[2];

			buff[0] = 0x1F;
			buff[1] = 0x01;
			
            WriteDataToDisplay(buff, 2);
		}
		
		// Description : Clear Line , Equal  CAN	
		//----------------------------------------
		public void ClearCurserLine()
		{
			byte[] buff = new byte[1];

			buff[0] = 0x18;
			
            WriteDataToDisplay(buff, 1);
		}
		
		// Description : Define user defined character , Equal  ESC '&', arg2 (location), arg 3...
		// location: 20~21
		// data : 5 byte
		// vertical bits = 5
		//----------------------------------------
        public void DefineChar(byte location, byte[] data)
		{
			byte[] buff = new byte[8];

			// Locations below 0x20 are refused. Only the first five data bytes are sent, and any
			// further bytes are ignored.
			if(location < 0x20) throw new PosControlException("Invalid character location", ErrorCode.Illegal);
			if(data.Length < 5) throw new PosControlException("Invalid parameter", ErrorCode.Illegal);

			buff[0] = 0x1B;
			buff[1] = (byte)'&';
			buff[2] = location;
			for(byte i =0; i < 5; i++)
				buff[i+3] = data[i];
			
            WriteDataToDisplay(buff, 8);
		}
		
		// Description : Delete user defined character , Equal  ESC '?', arg2	
		// location: 0~1
		//----------------------------------------
        public void DeleteUserdefinedChar(byte location)
		{
			byte[] buff = new byte[3];

			// Only locations 0 and 1 are accepted here, a different range from the one DefineChar
			// checks.
			if(location != 0x00  && location != 0x01) throw new  PosControlException("Invalid character location", ErrorCode.Illegal);

			buff[0] = 0x1B;
			buff[1] = (byte)'?';
			buff[2] = location;
			
            WriteDataToDisplay(buff, 3);
		}

		// Description : Enable user defined character , Equal  ESC '%', 0x01
		//----------------------------------------
		public void EnableUserDefinedChar()
		{
			byte[] buff = new byte[3];

			buff[0] = 0x1B;
			buff[1] = (byte)'%';
			buff[2] = 0x01;
			
            WriteDataToDisplay(buff, 3);
		}
		
		// Description : Disable user defined character , Equal  ESC '%', 0x00
		//----------------------------------------
		public void DisableUserDefinedChar()
		{
			byte[] buff = new byte[3];

			buff[0] = 0x1B;
			buff[1] = (byte)'%';
			buff[2] = 0x00;
			
            WriteDataToDisplay(buff, 3);
		}
		
		// Description : Enable €,$ Equal  ESC 't', 0x13
		//----------------------------------------
		public void EuroDollerEnable()
		{
			byte[] buff = new byte[3];

			buff[0] = 0x1B;
			buff[1] = (byte)'t';
			// 0x13 is the table value SetCodePage sends for code page 858, and the 0 in
			// EuroDollerDisable is the one it sends for 437.
			buff[2] = 0x13;
			
            WriteDataToDisplay(buff, 3);
		}
		
		// Description : Disable €,$ Equal  ESC 't', 0x0
		//----------------------------------------
		public void EuroDollerDisable()
		{
			byte[] buff = new byte[3];

			buff[0] = 0x1B;
			buff[1] = (byte)'t';
			buff[2] = 0;
			
            WriteDataToDisplay(buff, 3);
		}
		
		// Description : Set to PHP or Command mode Equal  ESC '=', arg2	
		// arg2:	0	005 command mode
		//			1	006 command mode
		//			2	009 command mode
		//			3	005 PHP mode
		//			4	006 PHP mode
		//			5	009 PHP mode
		//----------------------------------------
		public void PhpOrCommandMode(byte n)
		{
			byte[] buff = new byte[3];

			buff[0] = 0x1B;
			buff[1] = (byte)'=';
			buff[2] = n;			
            WriteDataToDisplay(buff, 3);
		}
		
		// Description : Set to Epson mode 
		//				 Equal  0x14, 0x16
		//----------------------------------------
		public void SwitchToEpsonMode()
		{
			byte[] buff = new byte[2];

			buff[0] = 0x14;
			buff[1] = 0x16;
			
            WriteDataToDisplay(buff, 2);
		}
		
		// Description : Change to Block cursor mode
		// Equal:	ESC '=', 4
		//			0x14, 0x12
		//			0x14, 0x16
		//----------------------------------------
		public void CursorBlockMode()
		{
			// Three separate writes in a fixed order: mode 4, the block cursor bytes, then
			// SwitchToEpsonMode. Each goes out even if an earlier one fails, since results are
			// ignored.
			PhpOrCommandMode(0x04);
			byte[] buff = new byte[2];

			buff[0] = 0x14;
			buff[1] = 0x12;
			
            WriteDataToDisplay(buff, 2);
            SwitchToEpsonMode();
		}

		// Description : Change to underline cursor mode 
		// Equal:	ESC '=', 4
		//			0x14, 0x13
		//			0x14, 0x16
		//----------------------------------------
		public void CursorUnderLineMode()
		{
			// Same sequence as CursorBlockMode, with 0x13 in place of 0x12.
			PhpOrCommandMode(0x04);
			byte[] buff = new byte[2];

			buff[0] = 0x14;
			buff[1] = 0x13;
			
            WriteDataToDisplay(buff, 2);
            SwitchToEpsonMode();
		}
		
		// Description : Mark comma indicator	
		// Equal  US ',' 	
		//----------------------------------------
		public void MarkComma()
		{
			byte[] buff = new byte[2];

			buff[0] = 0x1F;
			buff[1] = (byte)',';
			
            WriteDataToDisplay(buff, 2);
		}
		
		// Description : Mark period indicator	
		// Equal  US '.' 	
		//----------------------------------------
		public void MarkPeriod()
		{
			byte[] buff = new byte[2];

			buff[0] = 0x1F;
			buff[1] = (byte)'.';
			
            WriteDataToDisplay(buff, 2);
		}
		
		// Description : Mark semicolon indicator	
		// Equal  US ';' 	
		//----------------------------------------
		public void MarkSemicolon()
		{
			byte[] buff = new byte[2];

			buff[0] = 0x1F;
			buff[1] = (byte)';';
			
            WriteDataToDisplay(buff, 2);
		}
		
		// Description : Clear mark	
		// Equal  US '<' 	
		//----------------------------------------
		public void ClearMark()
		{
			byte[] buff = new byte[2];

			buff[0] = 0x1F;
			buff[1] = (byte)'<';
			
            WriteDataToDisplay(buff, 2);
		}

		// Description : Set display counter to 0:00	
		// Equal  US 'U' 	
		//----------------------------------------
		public void DisplayCounter()
		{
			byte[] buff = new byte[2];

			buff[0] = 0x1F;
			buff[1] = (byte)'U';
			
            WriteDataToDisplay(buff, 2);
		}
		
		// Description : Set display counter to specified value	
		// Equal  US 'T', arg2, arg3 
		// arg2 = hour	
		// arg3 = minutes
		//----------------------------------------
		public void SetDisplayCounter(byte hour, byte minutes)
		{
			// Hours must be 0..23 and minutes 0..59; anything else throws Illegal and nothing is
			// sent.
			if(hour < 24 && minutes < 60)
			{
				byte[] buff = new byte[4];
				buff[0] = 0x1F;
				buff[1] = (byte)'T';
				buff[2] = hour;
				buff[3] = minutes;
				
				WriteDataToDisplay(buff, 4);
			}
			else throw new PosControlException("Invalid parameter(s)", ErrorCode.Illegal);
		}

		// Description :  Set international char set	
		// Equal  ESC 'R',0x00 ~0x0D
		// Char set: 0x00 ~ 0x0D
		//			USA		CANADIAN-FR PORTUGAL  GERMANY   NEITHER
		//			FRANCE	DANISH-II   SPAIN-II  DANEMARK
		//			GREAT_B	SWEDEN	    LATIN_AM  ITALY
		//			SPAIN-I	JAPAN		NORWAY	
		//----------------------------------------
		public void InternationalChar(byte data)
		{
			byte[] buff = new byte[3];

			buff[0] = 0x1B;
			buff[1] = (byte)'R';
			// data goes out as given; no range is checked here.
			buff[2] = data;

			WriteDataToDisplay(buff, 3);
		}

		// Description : Brightness adjuction	
		// Equal  US 'X', arg2
		// arg2: 0 (bright) to 8(dimmer)
		//----------------------------------------
		public void Brightness(byte data)
		{
			byte[] buff = new byte[3];

			buff[0] = 0x1F;
			buff[1] = (byte)'X';
			// data goes out as given, with no range check.
			buff[2] = data;

			WriteDataToDisplay(buff, 3);
		}

        // Description : Select a code page
        // Input :  page Code page to select
        // Equal  ESC 't', arg2
        //----------------------------------------
        public void SetCodePage(int page)
        {
            byte[] buff = new byte[3];

            // Maps a code page number to the display's ESC 't' table value, e.g. 850 → 2 and 1253
            // → 255. An unlisted page throws before anything is sent.
            switch (page)
            {
                case 437:
                    buff[2] = 0;
                    break;
                case 737:
                    buff[2] = 253;
                    break;
                case 850:
                    buff[2] = 2;
                    break;
                case 852:
                    buff[2] = 251;
                    break;
                case 857:
                    buff[2] = 249;
                    break;

                case 858:
                    buff[2] = 19;
                    break;

                case 860:
                    buff[2] = 3;
                    break;

                case 863:
                    buff[2] = 4;
                    break;

                case 865:
                    buff[2] = 5;
                    break;

                case 866:
                    buff[2] = 6;
                    break;

                case 932:
                    buff[2] = 1;
                    break;

                case 1257:
                    buff[2] = 254;
                    break;

                case 1254:
                    buff[2] = 250;
                    break;

                case 1253:
                    buff[2] = 255;
                    break;

                default:
                    throw new Microsoft.PointOfService.PosControlException("The specified code page is not supported by the service object", ErrorCode.Illegal);
            }

            // The header bytes are filled only after the switch has chosen the table value.
            buff[0] = 0x1B;
            buff[1] = (byte)'t';

            WriteDataToDisplay(buff, 3);
        }		
		#region Constant Definition

		/// <summary>
		/// Callers pass these numbers to UserCommand, so a value must not change once in use. They
		/// run 1 to 36 with no gaps and no 0; 36 is listed beside its enable pair.
		/// </summary>
		internal const int	MOVE_CURSER_LEFT			= 1;	// shift Curser (towards left end letter by 1)
        internal const int MOVE_CURSER_RIGHT = 2;   // shift Curser (towards right end letter by 1)
		internal const int	MOVE_CURSER_DOWN			= 3;	// shift Curser one row down
		internal const int	MOVE_CURSER_HOME			= 4;	// shift the Curser to the home position
		internal const int	CLEAR_SCRENE				= 5;	// clear Display (do not move Curser)
		internal const int	MOVE_CURSER_LEFT_MOST		= 6;	// Curser to left end
		internal const int	CLR_CURSER_LINE				= 7;	// clear Curser position line (do not move Curser)
		internal const int	PHP_OR_COMMAND_MODE			= 8;	// Set to PHP or Command mode
		internal const int	INIT_DISPLAY				= 9;	// initialize VFD
		internal const int	EURO_DOLLER_ENABLE			= 10;	// Enable “€” and “$”character
		internal const int	EURO_DOLLER_DISABLE			= 36;	// Disable “€” and “$”character
        internal const int OVERWRITE_MODE = 11; // set display mode to overwrite
        internal const int V_SCROLL_MODE = 12;    // set display mode to vertical scroll
		internal const int	H_SCROLL_MODE				= 13;	// set display mode to Horizontal scroll
		internal const int	MOVE_CURSER_UP				= 14;	// shift Curser one row up
		internal const int	MOVE_CURSER_RIGHT_MOST		= 15;	// Curser to right end
		internal const int	MOVE_CURSER_SPECIFIED		= 16;	// shift to specified Curser position
		internal const int	SHOW_VERSION				= 17;	// display VFD version #
		internal const int	MOVE_CURSER_BOTTOM			= 18;	// shift Curser to Bottom line
		internal const int	CURSER_ON					= 19;	// turn Curser display on (default)
		internal const int	CURSER_OFF					= 20;	// turn Curser display off
		internal const int	BLINK_DISPLAY				= 21;	// blink Display for number of 220mS (255 is forever)
		internal const int	BYTE_ARRAY					= 22;	// send byte array to display
		internal const int	MARK_COMMA					= 23;	// Mark comma indicator
		internal const int	MARK_PERIOD					= 24;	// Mark period indicator
		internal const int	MARK_SEMICOLON				= 25;	// Mark semicolon indicator
		internal const int	CLEAR_MARK					= 26;	// Clear indicator
		internal const int	SET_DISPLAY_COUNTER			= 27;	// Set display counter to certain level
		internal const int	DISPLAY_COUNTER				= 28;	// Display counter
		internal const int	INTERNATIONAL_CHAR_SET		= 29;	// Display international character
		internal const int	BRIGHTNESS_ADJ				= 30;	// Display brightness adjust
		internal const int	SET_USRDEF_CHAR				= 31;	// Enable user defined chraters
		internal const int	CANCEL_USRDEF_CHAR			= 32;	// Cancel user defined chraters
		internal const int	DEFINE_USRDEF_CHAR			= 33;	// Define user defined chraters
		internal const int	DELETE_USRDEF_CHAR			= 34;	// Delete user-defined char	
		internal const int	SET_CODE_PAGE				= 35;	// Set code page

		#endregion
    }
}
