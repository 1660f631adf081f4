using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using Microsoft.PointOfService;
using Xunit;

namespace Tests
{
    // The CR4200 USB cash drawer as CashDrawerApp runs it: PosExplorer -> CR4200_USB -> USBCashDrawer /
    // CashDrawerDriver -> USBDriver -> NativeMethods -> the stand-in devices (libposdevices.so), which
    // close the drawer by themselves POSDEVICES_DRAWER_CLOSE_MS after it opened (read at each status).
    public class CR4200Tests
    {
        static CashDrawer Create()
        {
            // Set before Create so the 1500 ms close is in place from the first status. 1500 is
            // well under the 5000 ms beep timeout the tests pass to WaitForDrawerClose, so the
            // drawer closes before any beeping.
            Environment.SetEnvironmentVariable("POSDEVICES_DRAWER_CLOSE_MS", "1500");
            return (CashDrawer)Setup.Create(DeviceType.CashDrawer, d => d.HardwarePath.StartsWith(@"\\?\hid#vid_0d3a&pid_0201#"));
        }

        // The cash drawer is sharable: enabled without a claim unless the job needs one.
        static CashDrawer OpenEnabled(bool claim)
        {
            CashDrawer drawer = Create();
            drawer.Open();
            if (claim)
                drawer.Claim(2000);
            drawer.DeviceEnabled = true;
            return drawer;
        }


        [Fact]
        public void DrawerOpensReportsAndClosesByItself()
        {
            CashDrawer drawer = Create();
            List<int> updates = new List<int>();
            drawer.StatusUpdateEvent += (s, e) => { lock (updates) updates.Add(e.Status); };
            drawer.Open();
            try
            {
                drawer.Claim(2000);
                drawer.DeviceEnabled = true;
                drawer.OpenDrawer();
                Assert.True(drawer.DrawerOpened);
                // Arguments are beep timeout, frequency, duration and delay. The call returns once
                // the drawer closes by itself about 1500 ms after opening.
                drawer.WaitForDrawerClose(5000, 1000, 100, 1000);
                Assert.False(drawer.DrawerOpened);
                // DrawerOpened turning false does not mean both events have been delivered. Wait
                // up to 40 × 50 = 2000 ms for them.
                for (int i = 0; i < 40 && updates.Count < 2; i++)
                    Thread.Sleep(50);
                lock (updates)
                    Assert.Equal(new[] { CashDrawer.StatusOpen, CashDrawer.StatusClosed }, updates.ToArray());
                drawer.Release();
                Assert.False(drawer.Claimed);
            }
            finally
            {
                drawer.Close();
            }
        }

        [Fact]
        public void HealthChecksAskTheDevice()
        {
            CashDrawer drawer = OpenEnabled(true);
            try
            {
                Assert.Equal("Internal Test OK", drawer.CheckHealth(HealthCheckLevel.Internal));
                Assert.Equal("External Test OK", drawer.CheckHealth(HealthCheckLevel.External));
                // The external check opens the drawer, so wait for it to close before Close.
                Assert.True(drawer.DrawerOpened);
                drawer.WaitForDrawerClose(5000, 1000, 100, 1000);
            }
            finally
            {
                drawer.Close();
            }
        }

        [Fact]
        public void StatisticsAreReadUpdatedAndResetOnTheDevice()
        {
            // Not claimed: reading, updating and resetting statistics need only an open, enabled
            // drawer here.
            CashDrawer drawer = OpenEnabled(false);
            try
            {
                Assert.Contains("<Name>ModelName</Name><Value>CR4200</Value>", drawer.RetrieveStatistics());
                drawer.UpdateStatistic("HoursPoweredCount", 42);
                Assert.Equal("42", Setup.Value(drawer, "HoursPoweredCount"));
                drawer.ResetStatistic("HoursPoweredCount");
                Assert.Equal("0", Setup.Value(drawer, "HoursPoweredCount"));
            }
            finally
            {
                drawer.Close();
            }
        }

        // Close left the service object open (base.Close was never called): a second Open failed. And a
        // Close soon after Open did not wait for the drawer monitor, whose next look then failed on the
        // closed mutexes and ended the process.
        [Fact]
        public void OpensAgainAfterClose()
        {
            CashDrawer drawer = Create();
            drawer.Open();
            drawer.Close();
            Assert.Equal(ControlState.Closed, drawer.State);
            drawer.Open();
            drawer.Close();
        }

        // A negative value is refused before it reaches the device, and the statistic keeps its value.
        [Fact]
        public void NegativeStatisticValueIsRefusedAndKeepsTheOldValue()
        {
            CashDrawer drawer = OpenEnabled(false);
            try
            {
                drawer.UpdateStatistic("CommunicationErrorCount", 7);
                PosControlException e = Assert.Throws<PosControlException>(() => drawer.UpdateStatistic("CommunicationErrorCount", -3));
                Assert.Equal(ErrorCode.Illegal, e.ErrorCode);
                Assert.Equal("7", Setup.Value(drawer, "CommunicationErrorCount"));
            }
            finally
            {
                drawer.Close();
            }
        }

        // Two service objects of the drawer: each reports the counters the device keeps, whoever opened it;
        // and the first, refused the drawer (an error) while the second reads its statistics, still follows the drawer
        // that the second opens.
        [Fact]
        public void TwoServiceObjectsShareTheDrawer()
        {
            // Both are enabled without a claim. Claiming one would keep the other from being
            // enabled.
            CashDrawer first = OpenEnabled(false), second = OpenEnabled(false);
            List<int> updates = new List<int>();
            first.StatusUpdateEvent += (s, e) => { lock (updates) updates.Add(e.Status); };
            try
            {
                first.OpenDrawer();
                first.WaitForDrawerClose(5000, 1000, 100, 1000);
                string all = second.RetrieveStatistics();
                Assert.Contains("<Name>DrawerGoodOpenCount</Name><Value>" + Setup.Value(second, "DrawerGoodOpenCount") + "</Value>", all);

                Thread reading = new Thread(() => second.RetrieveStatistics());
                reading.Start();
                Thread.Sleep(1000);
                // This holds only while the second read is still running 1000 ms after it started.
                Assert.Equal(ErrorCode.Busy, Assert.Throws<PosControlException>(() => first.OpenDrawer()).ErrorCode);
                reading.Join();
                // Drop the open and close events from the first OpenDrawer so only those of the
                // second's open are counted.
                lock (updates)
                    updates.Clear();
                second.OpenDrawer();
                // Up to 60 × 50 = 3000 ms, twice the 1500 ms auto-close.
                for (int i = 0; i < 60 && updates.Count < 2; i++)
                    Thread.Sleep(50);
                lock (updates)
                    Assert.Equal(new[] { CashDrawer.StatusOpen, CashDrawer.StatusClosed }, updates.ToArray());
            }
            finally
            {
                first.Close();
                second.Close();
            }
        }

        [Fact]
        public void WaitForDrawerCloseNamesTheNegativeBeepValues()
        {
            CashDrawer drawer = Create();
            drawer.Open();
            try
            {
                PosControlException e = Assert.Throws<PosControlException>(() => drawer.WaitForDrawerClose(1000, -1, 100, -1));
                Assert.Equal(ErrorCode.Illegal, e.ErrorCode);
                // Compared verbatim, including the odd spacing, so any change to the message text
                // breaks this test.
                Assert.Equal("BeepFrequency ,BeepDelay , Values are negative or not  valid numbers. ", e.Message);
            }
            finally
            {
                drawer.Close();
            }
        }
    }
}
