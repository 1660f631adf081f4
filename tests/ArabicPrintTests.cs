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
            // seen, lam-alef ligature, meem: the seen before a non-letter takes its word-end mark (0x9F),
            // the ligature joins to the meem after it.
            Assert.Equal(new byte[] { 0xBC, 0x9F, 0x9D, 0xEF }, Codes("\u0633\u0644\u0627\u0645"));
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
