/*
 * Drives the display's service object directly through the POS for .NET LineDisplay API, with no
 * form involved. Open finds the display by hardware id and opens, claims and enables it. Each test
 * then checks what reached the device in pd2300.txt, which holds the two screen lines, a rule and
 * name: value settings, and in pd2300.log. Line, Setting and WaitFor are internal, so
 * LineDisplayAppTests reads the same files the same way. Each test closes the display before it
 * ends, most in finally, so the next Open can claim it.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.PointOfService;
using Xunit;

namespace Tests
{
    // The PD2300 pole display as LineDisplayApp runs it: PosExplorer -> PD2300UUSC (on LineDisplayBase) ->
    // USBLineDisplay -> NativeMethods -> the display stand-in, which keeps its screen in pd2300.txt.
    public class LineDisplayTests
    {
        // The device stand-in keeps its files beside itself, in out/.
        internal static readonly string Dir = Path.GetDirectoryName(typeof(LineDisplayTests).Assembly.Location);

        /// <summary>
        /// Returns a display that is open, claimed and enabled, ready for output.
        /// </summary>
        static LineDisplay Open()
        {
            // The filter keeps the device whose hardware id contains that text. IndexOf against -1
            // is a plain, case-sensitive substring test.
            var display = (LineDisplay)Setup.Create(DeviceType.LineDisplay, d => d.HardwareId.IndexOf("Vid_0d3a") != -1);
            display.Open();
            // Claim waits up to 1000 ms. Enabling is only allowed once the claim is held, so the
            // order of these three lines matters.
            display.Claim(1000);
            display.DeviceEnabled = true;
            return display;
        }

        // pd2300.txt: the two lines of the screen, a rule, then "name: value" settings.
        internal static string Line(int row)
        {
            // The file is read afresh on each call, so Line sees whatever the device wrote since
            // the last call. Rows 0 and 1 are the screen lines, each padded with spaces to 20
            // characters.
            return File.ReadAllLines(Path.Combine(Dir, "pd2300.txt"))[row];
        }

        internal static string Setting(string name)
        {
            // Returns the rest of the first line that starts with the name, a colon and a space;
            // for a line "brightness: 2" it returns 2. A name not in the file leaves Array.Find
            // with null, and Substring then throws, failing the test.
            return Array.Find(File.ReadAllLines(Path.Combine(Dir, "pd2300.txt")), l => l.StartsWith(name + ": ")).Substring(name.Length + 2);
        }

        internal static void WaitFor(Func<bool> condition)
        {
            // Up to 100 checks 20 ms apart, about two seconds in all, stopping as soon as the
            // condition holds.
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(20);
            // The condition is checked once more, so a wait that runs out fails with an assertion
            // instead of returning quietly.
            Assert.True(condition());
        }

        static void Illegal(Action action)
        {
            // Fails unless the action throws PosControlException with ErrorCode.Illegal. Any other
            // error code, or no exception at all, also fails.
            Assert.Equal(ErrorCode.Illegal, Assert.Throws<PosControlException>(action).ErrorCode);
        }

        [Fact]
        public void TextIsDisplayedClearedAndScrolled()
        {
            LineDisplay display = Open();
            try
            {
                display.ClearText();
                display.DisplayText("Hello", DisplayTextMode.Normal);
                display.DisplayTextAt(1, 5, "World", DisplayTextMode.Normal);
                Assert.Equal("Hello               ", Line(0));
                Assert.Equal("     World          ", Line(1));
                // Scrolling up one line moves row 1 to row 0 and leaves row 1 blank.
                display.ScrollText(DisplayScrollText.Up, 1);
                Assert.Equal("     World          ", Line(0));
                Assert.Equal("                    ", Line(1));
                display.ClearText();
                Assert.Equal("                    ", Line(0));
            }
            finally
            {
                display.Close();
            }
        }

        [Fact]
        public void CreatedWindowShowsInItsViewport()
        {
            LineDisplay display = Open();
            try
            {
                display.ClearText();
                // The viewport sits at row 1, column 10 and is one row by ten columns, over a
                // window of the same size. The new window becomes current window 1.
                display.CreateWindow(1, 10, 1, 10, 1, 10);
                Assert.Equal(1, display.CurrentWindow);
                display.DisplayText("window", DisplayTextMode.Normal);
                // Window text starts at the viewport's column 10 on row 1.
                Assert.Equal("          window    ", Line(1));
                display.DestroyWindow();
                // Destroying the current window makes window 0 current again.
                Assert.Equal(0, display.CurrentWindow);
            }
            finally
            {
                display.Close();
            }
        }

        [Fact]
        public void WindowsStayInsideTheScreen()
        {
            LineDisplay display = Open();
            try
            {
                // Column 15 plus ten columns runs past the 20th column.
                Illegal(() => display.CreateWindow(1, 15, 1, 10, 1, 10));
                // A window of two rows by twenty columns is larger than its one-by-ten viewport in
                // both directions, and is refused.
                Illegal(() => display.CreateWindow(0, 0, 1, 10, 2, 20));
                // With only window 0 present, destroying is refused.
                Illegal(() => display.DestroyWindow());
                display.CreateWindow(0, 0, 1, 10, 1, 10);
                // Column 10 is one past the last column, 9, of the new ten-column window.
                Illegal(() => display.DisplayTextAt(0, 10, "x", DisplayTextMode.Normal));
                // Only windows 0 and 1 exist at this point.
                Illegal(() => display.CurrentWindow = 2);
            }
            finally
            {
                display.Close();
            }
        }

        // A window wider than its viewport: scrolling moves the viewport over it, no further than its edge.
        [Fact]
        public void ScrollStopsAtTheWindowEdge()
        {
            LineDisplay display = Open();
            try
            {
                // A 30-column window sits behind a ten-column viewport at row 0, column 0.
                display.CreateWindow(0, 0, 1, 10, 1, 30);
                display.DisplayText("0123456789abcdefghijklmnopqrst", DisplayTextMode.Normal);
                Assert.Equal("0123456789", Line(0).Substring(0, 10));
                display.ScrollText(DisplayScrollText.Left, 5);
                // Left by 5 shows window columns 5 to 14.
                Assert.Equal("56789abcde", Line(0).Substring(0, 10));
                display.ScrollText(DisplayScrollText.Left, 50);
                // Left by 50 stops at the edge, showing the last ten columns, 20 to 29.
                Assert.Equal("klmnopqrst", Line(0).Substring(0, 10));
                display.ScrollText(DisplayScrollText.Right, 3);
                // Right by 3 moves back from column 20 to 17, showing hijklmnopq.
                Assert.Equal("hijklmnopq", Line(0).Substring(0, 10));
            }
            finally
            {
                display.Close();
            }
        }

        // Init keeps the text out of sight; Left walks it in from the right, one column at a time.
        [Fact]
        public void MarqueeMovesTheText()
        {
            LineDisplay display = Open();
            try
            {
                display.ClearText();
                display.MarqueeType = DisplayMarqueeType.Init;
                display.DisplayText("ABC", DisplayTextMode.Normal);
                Assert.Equal("                    ", Line(0));
                display.MarqueeUnitWait = 50;
                display.MarqueeFormat = DisplayMarqueeFormat.Walk;
                display.MarqueeType = DisplayMarqueeType.Left;
                int column = -1;
                // Records the first column right of 0 where ABC appears. The next wait needs ABC
                // further left than that, which shows the text is moving left.
                WaitFor(() => (column = Line(0).IndexOf("ABC")) > 0);
                WaitFor(() => Line(0).IndexOf("ABC") >= 0 && Line(0).IndexOf("ABC") < column);
                display.MarqueeType = DisplayMarqueeType.None;
                // The pause gives the marquee time to come to rest before the line is read.
                Thread.Sleep(150);
                // Once stopped, the text is shown from column 0 again.
                Assert.Equal("ABC                 ", Line(0));
            }
            finally
            {
                display.Close();
            }
        }

        [Fact]
        public void DefinedGlyphIsShownByItsCode()
        {
            LineDisplay display = Open();
            try
            {
                // 0x7E is the ASCII code for ~, so writing ~ uses the glyph just defined from
                // seven row bytes.
                display.DefineGlyph(0x7E, new byte[] { 0x04, 0x0E, 0x1F, 0x04, 0x04, 0x04, 0x04 });
                display.DisplayTextAt(0, 0, "~", DisplayTextMode.Normal);
                // The screen file still records the character ~, and the setting lists the code in
                // hex.
                Assert.Equal('~', Line(0)[0]);
                Assert.Equal("7E", Setting("defined glyphs"));
            }
            finally
            {
                display.Close();
            }
        }

        [Fact]
        public void SettingsReachTheDevice()
        {
            LineDisplay display = Open();
            try
            {
                display.BlinkRate = 370;
                display.DisplayTextAt(0, 0, "blink", DisplayTextMode.Blink);
                // The rate reaches the device only with Blink text, where 370 shows as setting 10.
                Assert.Equal("10", Setting("blink"));
                // blink asked by its escape sequence, after one the display does not know
                display.DisplayTextAt(0, 0, "\u001b|bCsale", DisplayTextMode.Normal);
                Assert.Equal("0", Setting("blink"));
                display.DisplayTextAt(0, 0, "\u001b|bCsale\u001b|kC", DisplayTextMode.Normal);
                Assert.Equal("10", Setting("blink"));
                display.DeviceBrightness = 30;
                // Brightness 30 reaches the device as 2, the same value the form test gets from
                // 50.
                Assert.Equal("2", Setting("brightness"));
                display.CursorType = DisplayCursors.Underline;
                display.CursorType = DisplayCursors.None;
                // The first comma-separated field of the cursor setting is its on or off state.
                Assert.Equal("off", Setting("cursor").Split(',')[0]);
                display.CharacterSet = 850;
                Assert.Equal("2", Setting("code page"));
                Illegal(() => display.CharacterSet = 864);
                // A refused character set leaves the stored code page as it was.
                Assert.Equal("2", Setting("code page"));
            }
            finally
            {
                display.Close();
            }
        }

        [Fact]
        public void DirectIOCommandsReachTheDevice()
        {
            LineDisplay display = Open();
            try
            {
                display.DisplayText("text", DisplayTextMode.Normal);
                // Command 5 with no data clears the screen.
                display.DirectIO(5, 0, null);
                Assert.Equal("                    ", Line(0));
                // Command 22 writes the given bytes as text, the number of them given by the
                // second argument.
                display.DirectIO(22, 3, Encoding.ASCII.GetBytes("raw"));
                Assert.Equal("raw", Line(0).Substring(0, 3));
                // A count of 5 with only three bytes is refused.
                Illegal(() => display.DirectIO(22, 5, Encoding.ASCII.GetBytes("raw")));
                Illegal(() => display.DirectIO(27, 0, null));               // display counter: hour and minutes
                Illegal(() => display.DirectIO(27, 0, new byte[] { 12 }));
                Illegal(() => display.DirectIO(33, 0x41, new byte[] { 1, 2 }));    // user character: 5 bytes
            }
            finally
            {
                display.Close();
            }
        }

        [Fact]
        public void ExternalHealthShowsTheTestPattern()
        {
            LineDisplay display = Open();
            try
            {
                // The external check reports success in its return text and shows a fixed test
                // pattern on both lines.
                Assert.Equal("Test message is sent to display", display.CheckHealth(HealthCheckLevel.External));
                Assert.Equal("     This is a      ", Line(0));
                Assert.Equal("    test string     ", Line(1));
                // Only the external level is supported here.
                Illegal(() => display.CheckHealth(HealthCheckLevel.Internal));
            }
            finally
            {
                display.Close();
            }
        }

        // Each claim that times out while another application holds the display gives its device handle
        // back: more tries than the device stand-in has handles, and the display is still claimed after.
        [Fact]
        public void ClaimTimesOutWhileAnotherHoldsTheDisplay()
        {
            LineDisplay display = Open();
            var other = (LineDisplay)Setup.Create(DeviceType.LineDisplay, d => d.HardwareId.IndexOf("Vid_0d3a") != -1);
            other.Open();
            try
            {
                for (int i = 0; i < 64; i++)
                    Assert.Equal(ErrorCode.Timeout, Assert.Throws<PosControlException>(() => other.Claim(0)).ErrorCode);
                display.Release();
                other.Claim(1000);
                // Once released, the second display claims within the timeout.
                Assert.True(other.Claimed);
            }
            finally
            {
                other.Close();
                display.Close();
            }
        }

        // Claim reads the statistics from the device; updates and resets go back to it, as the next claim shows.
        [Fact]
        public void StatisticsAreReadUpdatedAndReset()
        {
            LineDisplay display = Open();
            // Claim read the statistics from the device, so the serial number is already there.
            Assert.Contains("<Value>PD2300000001</Value>", display.RetrieveStatistic("SerialNumber"));
            display.UpdateStatistic("HoursPoweredCount", 7);
            // A negative count is refused.
            Illegal(() => display.UpdateStatistic("HoursPoweredCount", -1));
            display.Release();
            Assert.False(display.Claimed);
            display.Close();
            // After Release and Close, the next Open claims again and reads the statistics back
            // from the device.
            Assert.Equal(ControlState.Closed, display.State);

            display = Open();
            // The value written before Close is still there, read back from the device.
            Assert.Contains("<Value>7</Value>", display.RetrieveStatistic("HoursPoweredCount"));
            display.ResetStatistic("HoursPoweredCount");
            display.Close();

            display = Open();
            // The reset reached the device, so the next claim reads 0.
            Assert.Contains("<Value>0</Value>", display.RetrieveStatistic("HoursPoweredCount"));
            display.Close();
        }
    }
}
