using Xunit;

namespace Tests
{
    public class ArabicPrintTests
    {
        // Encoding.encode hands the printer codes back as code page 1256 text: one code per character.
        static byte[] Codes(string s)
        {
            return System.Text.Encoding.GetEncoding(1256).GetBytes(ArabicPrint.Encoding.encode(s));
        }

        [Fact]
        public void EncodeGivesCodePage864Shapes()
        {
            // seen, lam-alef ligature, meem: the seen joins forward to the ligature, which ends its part of
            // the word; a seen at a word's end keeps its tail (0x9F).
            Assert.Equal(new byte[] { 0xD3, 0x9E, 0xEF }, Codes("\u0633\u0644\u0627\u0645"));
            // ba, seen, space: the seen is the last letter of the word before the space.
            Assert.Equal(new byte[] { 0xC8, 0xBC, 0x9F, 0x20 }, Codes("\u0628\u0633 "));
            // ba alef ba: the first ba joins forward, the alef joins back, the last ba stands alone.
            Assert.Equal(new byte[] { 0xC8, 0xA8, 0xA9 }, Codes("\u0628\u0627\u0628"));
            // alef madda between two letters takes its final form; '=' keeps its code between letters.
            Assert.Equal(new byte[] { 0xC8, 0xA2, 0xA9 }, Codes("\u0628\u0622\u0628"));
            Assert.Equal(new byte[] { 0xA9, 0x3D, 0xA9 }, Codes("\u0628=\u0628"));
            // vowel marks are dropped before the letters are joined: vocalized salaam prints as salaam.
            Assert.Equal(new byte[] { 0xD3, 0x9E, 0xEF }, Codes("\u0633\u064E\u0644\u064E\u0627\u0645"));
            // two newlines in a row become one.
            Assert.Equal(new byte[] { 0xA9, 0x0A, 0xA9 }, Codes("\u0628\n\n\u0628"));
        }

        [Fact]
        public void ReverseKeepsDigitsInOrderAndReversesArabic()
        {
            // The letters alef and ba swap places while the digit run 12 keeps its order. The
            // result always ends in a newline.
            Assert.Equal("12 \u0628\u0627\n", ArabicPrint.ReverseString.reverseStringLeftToRight("\u0627\u0628 12"));
            // a leading line break is dropped: CR LF or a lone CR; empty text is one empty line.
            Assert.Equal("\u0628\u0627\n", ArabicPrint.ReverseString.reverseStringLeftToRight("\r\n\u0627\u0628"));
            Assert.Equal("\u0628\u0627\n", ArabicPrint.ReverseString.reverseStringLeftToRight("\r\u0627\u0628"));
            // A lone CR counts only as the leading line break, so only the added newline is left.
            Assert.Equal("\n", ArabicPrint.ReverseString.reverseStringLeftToRight("\r"));
            Assert.Equal("\n", ArabicPrint.ReverseString.reverseStringLeftToRight(""));
        }
    }
}
