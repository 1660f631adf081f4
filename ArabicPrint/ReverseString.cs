/*
 * Reorders text line by line into left-to-right visual order. Within each line, runs counted as
 * right-to-left are reversed character by character, other runs keep their order, and the runs are
 * emitted last to first. reverseStringLeftToRight does the scanning and uses
 * reverseSubStringLeftToRight to flip each right-to-left run.
 */
using System;
using System.Text;

namespace ArabicPrint
{
    public class ReverseString
    {
        /// <summary>
        /// Reverses UTF-16 code units one at a time; an empty string gives an empty string, and a
        /// null argument throws when Length is read.
        /// </summary>
        public static String reverseSubStringLeftToRight(String originalString)
        {
            StringBuilder temp = new StringBuilder(originalString.Length);
            for (int i = originalString.Length - 1; i >= 0; i--)
                temp.Append(originalString[i]);
            return temp.ToString();
        }

        /// <summary>
        /// Drops one leading '\n', '\r' or "\r\n" and splits only on '\n', so an inner '\r' stays
        /// in its line. Every line gets a '\n' appended, so even an empty input returns "\n".
        /// </summary>
        public static String reverseStringLeftToRight(String str)
        {
            
            StringBuilder returnString = new StringBuilder();
            char[] newLine = { '\n' };
            char tmpCh = str.Length > 0 ? str[0] : '\0';
            if (tmpCh == '\n')
            {
                str = str.Substring(1);
            }
            else if (tmpCh == '\r')
            {
                str = str.Substring(str.Length > 1 && str[1] == '\n' ? 2 : 1);
            }
            String[] strs = str.Split(newLine);

            foreach( String myString in strs) {

                StringBuilder reverseSubString = new StringBuilder();
                bool reverse=true;
                StringBuilder tmpString = new StringBuilder();
                bool numberDir = false;
                // A line starting with a space, '!' or ':' through '>' sets numberDir. When
                // numberDir is false, the first char is outside those ranges, so the myString[i -
                // 1] reads below never run at i = 0.
                if( myString.Length > 0 && ((myString[0]>=0x20 && myString[0]<0x22)||(myString[0]>=0x3a && myString[0]<0x3f)))
                {
                    numberDir=true;
                }
                else
                    numberDir=false;
                for (int i = 0; i < myString.Length; i++)
                {
                    // Codes 0x80–0xAF and 0xBA upward count as right-to-left. Codes 0xB0–0xB9,
                    // which UnicodeTable gives the Arabic-Indic digits, fall into the
                    // left-to-right branch along with ASCII. Meeting a right-to-left char after a
                    // left-to-right run flushes that run to the front unreversed.
                    if ((myString[i] >= 0x80 && myString[i] < 0xB0) ||
                        (myString[i] >= 0xba ))
                    {
                        if(!reverse)
                        {
                            reverseSubString.Insert(0, tmpString.ToString());
                            tmpString.Length = 0;
                            reverse=true;
                        }
                    }
                    else
                    {
                        bool punctuation = false;
                        if (!numberDir)
                        {
                            if ((myString[i] >= 0x20 && myString[i] < 0x22) ||
                            (myString[i] >= 0x3a && myString[i] < 0x3f))
                            {
                                // Punctuation stays inside a right-to-left run. After a
                                // left-to-right run, it closes that run and opens a reversed one,
                                // so "12 A" with A right-to-left becomes "A 12".
                                punctuation = true;
                                if ((myString[i - 1] >= 0x80 && myString[i - 1] < 0xB0) ||
                                (myString[i - 1] >= 0xba) ||
                                (myString[i - 1] >= 0x20 && myString[i - 1] < 0x22) ||
                                (myString[i - 1] >= 0x3a && myString[i - 1] < 0x3f) ||
                                reverse)
                                {
                                }
                                else
                                {
                                    reverseSubString.Insert(0, tmpString.ToString());
                                    tmpString.Length = 0;
                                    reverse = true;
                                }
                            }
                        }
                        if( numberDir && i!=0)
                        {
                            if ((myString[i] >= 0x20 && myString[i] < 0x22) ||
                            (myString[i] >= 0x3a && myString[i] < 0x3f))
                            {
                                punctuation = true;
                                if ((myString[i - 1] >= 0x80 && myString[i - 1] < 0xB0) ||
                                (myString[i - 1] >= 0xba) ||
                                (myString[i - 1] >= 0x20 && myString[i - 1] < 0x22) ||
                                (myString[i - 1] >= 0x3a && myString[i - 1] < 0x3f) ||
                                numberDir ||
                                reverse)
                                {
                                }
                                else
                                {
                                    reverseSubString.Insert(0, tmpString.ToString());
                                    tmpString.Length = 0;
                                    reverse = true;
                                }
                            }
                        }
                        // A left-to-right, non-punctuation char met while reversing closes the
                        // reversed run. With A and B right-to-left, "AB12" gives "12BA".
                        if(reverse && !punctuation)
                        {
                            reverseSubString.Insert(0, ReverseString.reverseSubStringLeftToRight(tmpString.ToString()));
                            tmpString.Length = 0;
                            reverse=false;
                        }
                    }
                    tmpString.Append(myString[i]);
                }

                // Flushes the final run, reversed or not according to the mode it ended in, to the
                // front of the line.
                if (reverse == true)
                {
                    reverseSubString.Insert(0, ReverseString.reverseSubStringLeftToRight(tmpString.ToString()));
                }
                else
                {
                    reverseSubString.Insert(0, tmpString.ToString());
                }

                returnString.Append(reverseSubString);
                returnString.Append("\n");

                
            }
            
            return returnString.ToString();
        }
    }
}
