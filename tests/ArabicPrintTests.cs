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
            Assert.Equal(new byte[] { 0xC8, 0xBC, 0x9F, 0x20 }, Codes("\u0628\u0633 "));
            // ba alef ba: the first ba joins forward, the alef joins back, the last ba stands alone.
            Assert.Equal(new byte[] { 0xC8, 0xA8, 0xA9 }, Codes("\u0628\u0627\u0628"));
        }

        [Fact]
        public void ReverseKeepsDigitsInOrderAndReversesArabic()
        {
            Assert.Equal("12 \u0628\u0627\n", ArabicPrint.ReverseString.reverseStringLeftToRight("\u0627\u0628 12"));
        }
    }
}
