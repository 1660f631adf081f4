/*
 * Converts Unicode Arabic text into single-byte shape codes for a printer. Encoding.encode
 * rewrites the string in a fixed sequence of passes, then hands it to UnicodeTable.convertTo864.
 * UnicodeTable maps each supported code point to a UnicodeShape, which holds four byte codes (one
 * per joining position) and two joining flags. convertTo864 wraps each recognised character in an
 * ArabicShape and works out from its neighbours whether it joins the previous and next character.
 * getShapeCode then picks the matching byte, while characters missing from the table pass through
 * as their low byte. The bytes come back as a string decoded with code page 1256.
 */
using System;
using System.Text;
using System.Collections;

namespace ArabicPrint
{
	#region UnicodeShape
	class UnicodeShape
	{
		public byte shape;          //What code should match if alone 
		public byte _shape;	        //what if glued to previous char
		public byte shape_;	        //what if glued to next char
		public byte _shape_;	    //what if glued to both previous end next char.
		public int unicode;        //what is the unicode of the character from which we generated those shapes
		/// <summary>
		/// convertTo864 reads this flag on the preceding character: when that character has it set,
		/// the current character takes a form joined to it.
		/// </summary>
		public bool post;          //can be connected to the previous character
		/// <summary>
		/// convertTo864 reads this flag on the following character: when set there, the current
		/// character takes a form joined to that next one. It is true for objects made with the
		/// parameterless constructor.
		/// </summary>
		public bool pre = true;    //can be connected to the next character

		public UnicodeShape()
		{

		}

		/// <summary>
		/// The parameters take pre before post, so a table row ending in true, false (as every Alef
		/// row does) means pre true and post false.
		/// </summary>
		public UnicodeShape(byte shape, byte _shape, byte shape_, byte _shape_, int unicode, bool pre, bool post)
		{
			this.shape = shape;
			this._shape = _shape;
			this.shape_ = shape_;
			this._shape_ = _shape_;
			this.unicode = unicode;
			this.post = post;
			this.pre = pre;
		}
	}
	#endregion UnicodeShape

    #region ArabicShape
    /// <summary>
    /// Pairs a table entry with the joining state worked out for one position of the input. Here
    /// pre and post record whether this occurrence actually joins the previous and the next
    /// character, not whether it may.
    /// </summary>
    class ArabicShape
    {
        public UnicodeShape uShape;
        public bool pre;
        public bool post;

        public ArabicShape(UnicodeShape uShape,bool pre,bool post)
        {
            this.uShape = uShape;
            this.pre = pre;
            this.post = post;
        }

        /// <summary>
        /// Chooses one of four codes from the two joins: both gives _shape_, only next gives
        /// shape_, only previous gives _shape, neither gives shape. For Ba, between two joining
        /// letters it returns 0xC8, and with nothing joinable on either side it returns 0xA9.
        /// </summary>
        public byte getShapeCode()
        {
            if(post && pre)
                return this.uShape._shape_;
           
            if(post && !pre)
                return this.uShape.shape_;
            
            if(!post && pre)
                return this.uShape._shape;
            
            return this.uShape.shape;
        }

    }
    #endregion ArabicShape

	#region UnicodeTable
	class UnicodeTable
	{
		/// <summary>
		/// Keys are boxed int code points, so a lookup matches only when the char is widened to int
		/// before boxing, as getShapeByCode does through its int parameter.
		/// </summary>
		System.Collections.Hashtable chars = new Hashtable();

		/// <summary>
		/// Each row is keyed by the code point parsed from its hex string. Hashtable.Add throws if
		/// a key is repeated, so each code point may appear in only one row.
		/// </summary>
		public UnicodeTable()
		{
            // Holds the marker that handleWordEndTails inserts. With pre false, the letter before
            // it is shaped as not joined forward, and the marker prints as its own byte after that
            // letter.
            chars.Add(Int32.Parse("2026", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0x9f, 0x9f, 0x9f,  0x9f, 0x2026, false, false)); //..
			chars.Add(Int32.Parse("0627", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xC7, 0xA8, 0xC7,  0xA8, 1575, true, false)); // Alef alone
			chars.Add(Int32.Parse("0623", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xC3, 0xA5, 0xC3,  0xA5, 1571, true, false)); // Alef with Hamza from up
			chars.Add(Int32.Parse("0625", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xC7, 0xA8, 0xC7,  0xA8, 1573, true, false)); // Alef with Hamza from below
			chars.Add(Int32.Parse("0622", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xC2, 0xA2, 0xC2,  0xA2, 1570, true, false)); // Alef with ALMad
            chars.Add(Int32.Parse("0628", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xA9, 0xA9, 0xC8, 0xC8, 1576, true, true)); // Ba
			chars.Add(Int32.Parse("062A", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xAA, 0xAA, 0xCA, 0xCA, 1578, true, true)); // Ta
			chars.Add(Int32.Parse("062B", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xAB, 0xAB, 0xCB, 0xCB, 1579, true, true)); // Tsa
			chars.Add(Int32.Parse("062C", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xAD, 0xAD, 0xCC, 0xCC, 1580, true, true)); // Gim
			chars.Add(Int32.Parse("062D", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xAE, 0xAE, 0xCD, 0xCD, 1581, true, true)); // H
			chars.Add(Int32.Parse("062E", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xAF, 0xAF, 0xCE, 0xCE, 1582, true, true)); // x
			chars.Add(Int32.Parse("062F", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xCF, 0xCF, 0xCF,  0xCF, 1583, true, false)); // Dal
			chars.Add(Int32.Parse("0630", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xD0, 0xD0, 0xD0,  0xD0, 1584, true, false)); // Zal
			chars.Add(Int32.Parse("0631", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xD1, 0xD1, 0xD1,  0xD1, 1585, true, false)); // Ra
			chars.Add(Int32.Parse("0632", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xD2, 0xD2, 0xD2,  0xD2, 1586, true, false)); // Zay
			chars.Add(Int32.Parse("0633", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xBC, 0xBC, 0xD3, 0xD3, 1587, true, true)); // Sin
			chars.Add(Int32.Parse("0634", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xBD, 0xBD, 0xD4, 0xD4, 1588, true, true)); // Shin
			chars.Add(Int32.Parse("0635", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xBE, 0xBE, 0xD5, 0xD5, 1589, true, true)); // Sud
			chars.Add(Int32.Parse("0636", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xEB, 0xEB, 0xD6, 0xD6, 1590, true, true)); // Dud
			chars.Add(Int32.Parse("0637", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xD7, 0xD7, 0xD7, 0xD7, 1591, true, true)); // Tu
			chars.Add(Int32.Parse("0638", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xD8, 0xD8, 0xD8, 0xD8, 1592, true, true)); // Tsu
			chars.Add(Int32.Parse("0639", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xDF, 0xC5, 0xD9, 0xEC, 1593, true, true)); // ‘Ain
			chars.Add(Int32.Parse("063A", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xEE, 0xED, 0xDA, 0xF7, 1594, true, true)); // Gain
			chars.Add(Int32.Parse("0641", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xBA, 0xBA, 0xE1, 0xE1, 1601, true, true)); // Fa
			chars.Add(Int32.Parse("0642", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xF8, 0xF8, 0xE2, 0xE2, 1602, true, true)); // Qa			                    	
			chars.Add(Int32.Parse("0644", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xFB, 0xFB, 0xE4, 0xE4, 1604, true, true)); // La
			chars.Add(Int32.Parse("0645", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xEF, 0xEF, 0xE5, 0xE5, 1605, true, true)); // Ma
			chars.Add(Int32.Parse("0646", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xF2, 0xF2, 0xE6, 0xE6, 1606, true, true)); // Na
			chars.Add(Int32.Parse("0647", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xF3, 0xF3, 0xE7, 0xF4, 1607, true, true)); // Ha
			chars.Add(Int32.Parse("0648", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xE8, 0xE8, 0xE8, 0xE8, 1608, true, false)); // Waw
			chars.Add(Int32.Parse("064A", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xFD, 0xF6, 0xEA, 0xEA, 1610, true, true)); // Ya
			chars.Add(Int32.Parse("0649", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xE9, 0xF5, 0xE9, 0xF5, 1609, true, false)); //الف ممدودة
			chars.Add(Int32.Parse("0629", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xC9, 0xC9, 0xC9,  0xC9, 1577, true, false)); //ه  مدورة
            // Keys 0x600 to 0x602 are what handleLamAlef writes for Lam followed by an Alef form.
            // With pre true and post false, the ligature can join a preceding letter but never
            // joins the next one.
            chars.Add(Int32.Parse("0600", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0x9d, 0x9e, 0x9d, 0x9e, 1536, true, false)); // Lam Alef
            chars.Add(Int32.Parse("0601", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0x99, 0x9a, 0x99, 0x9a, 1537, true, false)); // Lam Alef with Hamza from up
            chars.Add(Int32.Parse("0602", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0x9d, 0x9e, 0x9d, 0x9e, 1538, true, false)); // Lam Alef with Hamza from below
			chars.Add(Int32.Parse("0643", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xFC, 0xFC, 0xE3, 0xE3, 1603, true, true)); // Ka
			chars.Add(Int32.Parse("0624", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xC4, 0xC4, 0xC4,  0xC4, 1572, true, false)); //و واو الهمزة
			chars.Add(Int32.Parse("0626", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xC6, 0xF5, 0xC6,  0xC6, 1574, true, false)); //ء أو همزة


			chars.Add(Int32.Parse("0621", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xC1, 0xC1, 0xC1,  0xC1, 0x6001, false, false)); // Hamza
			chars.Add(Int32.Parse("060c", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xAC, 0xAC, 0xAC,  0xAC, 1548, false, false));
			// These punctuation rows have both flags false, so a letter beside one is shaped as
			// unjoined on that side.
			chars.Add(Int32.Parse("0028", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0x28, 0x28, 0x28,  0x28, 0x0028, false, false)); // (
			chars.Add(Int32.Parse("0029", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0x29, 0x29, 0x29,  0x29, 0x0029, false, false)); // )
			chars.Add(Int32.Parse("003A", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0x3A, 0x3A, 0x3A,  0x3A, 0x003A, false, false)); // :			
			chars.Add(Int32.Parse("061F", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xBF, 0xBF, 0xBF,  0xBF, 1567, false, false)); // ?
			// Digit rows keep pre true, so a letter directly before a digit gets its
			// joined-to-next form. With post false, the digit never makes the character after it
			// join it.
			chars.Add(Int32.Parse("0660", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xB0, 0xB0, 0xB0,  0xB0, 1632, true, false)); // ٠
			chars.Add(Int32.Parse("0661", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xB1, 0xB1, 0xB1,  0xB1, 1633, true, false)); // ١
			chars.Add(Int32.Parse("0662", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xB2, 0xB2, 0xB2,  0xB2, 1634, true, false)); // ٢
			chars.Add(Int32.Parse("0663", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xB3, 0xB3, 0xB3,  0xB3, 1635, true, false)); // ٣
			chars.Add(Int32.Parse("0664", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xB4, 0xB4, 0xB4,  0xB4, 1636, true, false)); // ٤
			chars.Add(Int32.Parse("0665", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xB5, 0xB5, 0xB5,  0xB5, 1637, true, false)); // ٥
			chars.Add(Int32.Parse("0666", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xB6, 0xB6, 0xB6,  0xB6, 1638, true, false)); // ٦
			chars.Add(Int32.Parse("0667", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xB7, 0xB7, 0xB7,  0xB7, 1639, true, false)); // ٧
			chars.Add(Int32.Parse("0668", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xB8, 0xB8, 0xB8,  0xB8, 1640, true, false)); // ٨
			chars.Add(Int32.Parse("0669", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xB9, 0xB9, 0xB9,  0xB9, 1641, true, false)); // ٩
			chars.Add(Int32.Parse("003D", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0x3D, 0x3D, 0x3D,  0x3D, 61  , false, false)); //=
			chars.Add(Int32.Parse("061B", System.Globalization.NumberStyles.HexNumber), new UnicodeShape(0xBB, 0xBB, 0xBB,  0xBB, 1563, true, false)); // ؛
		}
		
		/// <summary>
		/// Returns null for a code point not in the table; convertTo864 then copies that character
		/// through unshaped.
		/// </summary>
		private UnicodeShape getShapeByCode(int code)
		{
            return (UnicodeShape)chars[code];
		}

        //Change the inout unicode to Arabic
        public String convertTo864(String str)
        {
            // One byte per input char, so the output has exactly as many characters as the string
            // reaching this pass.
            byte[] data = new byte[str.Length];

            // Holds an ArabicShape or null for each input index, in the same order; the null
            // placeholders keep indices aligned with str.
            ArrayList arrArabicShape = new ArrayList();

            for (int i = 0; i < str.Length; i++)
            {
                //has no post and no pre yet.
                UnicodeShape us = getShapeByCode(str[i]);

                if(us == null)
                {
                    arrArabicShape.Add(null);
                }
                else
                {
                    ArabicShape arabicShape = new ArabicShape(us, false, false);

                    arrArabicShape.Add(arabicShape);   
                }
            }

            // The trailing null sentinel lets the next loop read i+1 for the last character
            // without a bounds check. The last character therefore never counts as joined forward.
            arrArabicShape.Add(null);
            //frame the post and pre shapes.
            for(int i = 0; i < str.Length; i++)
            {
                // A null neighbour (unknown character, string start or the sentinel) means no join
                // on that side.
                ArabicShape postShape = (ArabicShape)arrArabicShape[i+1];
                ArabicShape preShape = null;
                if(i > 0)
                    preShape = (ArabicShape)arrArabicShape[i-1];
                ArabicShape currShape = (ArabicShape)arrArabicShape[i];

                if(currShape == null)
                {
                    // The (byte) cast keeps only the low 8 bits of the char, so ASCII such as a
                    // space (0x20) or '\n' (0x0A) passes unchanged.
                    data[i] = (byte)str[i];
                }
                else
                {
                    // For Ba followed by Alef, Alef's pre is true, so Ba gets post true and prints
                    // as 0xC8 (or as 0xC8 too if also joined before).
                    if(postShape == null || postShape.uShape.pre == false)
                        currShape.post = false;
                    else
                        currShape.post = true;

                    // For Alef after Ba, Ba's post is true, so Alef gets pre true and prints 0xA8.
                    // After Dal, whose post is false, Alef stays at shape 0xC7.
                    if(preShape == null || preShape.uShape.post == false)
                        currShape.pre = false;
                    else
                        currShape.pre = true;

                    data[i] = currShape.getShapeCode();
                }
            }

            // Code page 1256 maps each byte to a character, so the returned string carries the
            // printer codes as characters of that code page.
            return System.Text.Encoding.GetEncoding(1256).GetString(data);
        }
        
	}
	#endregion

    /// <summary>
	/// Converts an arabic string to a list of codes used by 864 printers, that
	/// allows mapping of arabic to printer codes.
	/// </summary>
	public class Encoding
	{
		/// <summary>
		/// Each call builds a new UnicodeTable, and the pass order matters. Diacritics go first so
		/// that Lam, Alef and word-end letters become adjacent for the later pattern checks. Tails
		/// and Lam-Alef substitution run before wrapping, so the wrap counts the characters
		/// convertTo864 will turn into bytes. convertTo864 runs last because it needs the
		/// substituted code points.
		/// </summary>
		public static String encode(String str)
		{
            UnicodeTable ut = new UnicodeTable();
            str = removeTashkeel(str);
            str = handleTwoSubsequentNewLines(str);
            str = handleWordEndTails(str);
            str = handleLamAlef(str);
            str = handleWrap(str);
            return ut.convertTo864(str);
		}

        /// <summary>
        /// Each "\n\n" pair becomes one '\n', and the index skips the second one, so three newlines
        /// become two and four become two. A "\r\n\r\n" sequence does not match because '\r'
        /// separates the newlines.
        /// </summary>
        private static String handleTwoSubsequentNewLines(String str)
        {
            StringBuilder sb = new StringBuilder();
            for(int i = 0; i < str.Length; i++)
            {
                if(str.Length-i>1 && str[i] == '\n' && str[i + 1] == '\n')
                {
                    sb.Append("\n");                    
                    i++;
                }
                else
                    sb.Append(str[i]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Replaces Lam followed directly by Alef, Alef with Hamza above or Alef with Hamza below
        /// with 0x600, 0x601 or 0x602, consuming both chars. The length check makes sure i+1
        /// exists; Lam followed by anything else, including 0x622, is copied as is.
        /// </summary>
        private static String handleLamAlef(String str)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                if (str.Length - i>1 && str[i] == 0x0644 && str[i+1] == 0x0627)
                {
                    sb.Append((char)0x600);                    
                    i++;
                }
                else if (str.Length - i > 1 && str[i] == 0x0644 && str[i + 1] == 0x0623)
                {
                    sb.Append((char)0x601);
                    i++;
                }
                else if (str.Length - i > 1 && str[i] == 0x0644 && str[i + 1] == 0x0625)
                {
                    sb.Append((char)0x602);
                    i++;
                }
                else
                    sb.Append(str[i]);
            }

            return sb.ToString();
        }

        private static String handleWordEndTails(String str)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < str.Length; )
            {
                if (str[i] == 0x633 || str[i] == 0x634 ||
                     str[i] == 0x635|| str[i] == 0x636)                    
                {
                    char ch = str[i];
                    if (i < str.Length - 1)
                    {
                        if (char.IsLetter(str[i + 1]) == false)
                        {
                            sb.Append(ch);
                            sb.Append((char)0x2026);
                        }
                        else
                            sb.Append(ch);
                    }
                    else
                    {
                        sb.Append(ch);
                        sb.Append((char)0x2026);
                    }
                }
                else
                    sb.Append(str[i]);
                i++;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Breaks rows at 40 characters, preferring to break before the latest space, comma or
        /// period. last_bound indexes str, and wrap_cnt counts newlines already inserted, so
        /// last_bound + wrap_cnt is where that boundary sits in sb.
        /// </summary>
        private static String handleWrap(String str)
        {
            int ROW_MAX = 40;
            int row_cnt = 0;
            int wrap_cnt = 0;

            char[] bounder = { (char)0x20, (char)0x2C, (char)0x2E };
            int last_bound = 0;

            StringBuilder sb = new StringBuilder();
            // Only a string of exactly 40 chars skips the loop; every other length, shorter or
            // longer, goes through it.
            if (str.Length == ROW_MAX)
                return str;

            for(int i = 0; i < str.Length; i++)
            {
                row_cnt++;

                // A line break starts a new row, so row_cnt returns to 0 and the break itself is
                // not counted.
                if(str[i] == '\n' || str[i] == '\r')
                {
                    row_cnt = 0;
                    last_bound = i;
                }

                for(int j = 0; j < bounder.Length; j++)
                {
                    if(str[i] == bounder[j])
                    {
                        last_bound = i;
                        break;
                    }
                }

                if(row_cnt >= ROW_MAX)
                {
                    // No boundary within the last 40 chars, so it breaks right before the current
                    // char instead.
                    if((i-last_bound) >= ROW_MAX)
                    {
                        sb.Append('\n');
                        wrap_cnt++;
                        row_cnt = 0;
                    }
                    else
                    {
                        // With a space at str index 30 and no earlier wraps, at i=39 row_cnt is 40
                        // and i-last_bound is 9. The newline goes into sb at 30, before the space,
                        // and row_cnt becomes 9. If the boundary is the current char, sb.Length
                        // equals last_bound + wrap_cnt, so the newline is appended instead.
                        if(last_bound + wrap_cnt < sb.Length)
                        {
                            sb.Insert(last_bound + wrap_cnt, '\n');
                        }
                        else
                            sb.Append('\n');

                        wrap_cnt++;
                        row_cnt = (i - last_bound);
                    }
                }

                sb.Append(str[i]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Drops chars from 0x64B through 0x65E, the Arabic combining marks, and keeps everything
        /// else, including the digits from 0x660. For example, U+0628 U+064E becomes U+0628.
        /// </summary>
        private static String removeTashkeel(String str)
        {
            StringBuilder sb = new StringBuilder();

            for(int i=0; i<str.Length; i++)
            {
                if (str[i] <= 0x64a || str[i] >= 0x065f)
                {
                    sb.Append(str[i]);
                }
            }

            return sb.ToString();
        }
	}
}
