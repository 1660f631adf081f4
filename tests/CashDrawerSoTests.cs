/*
 * Tests the two printer-driven cash drawer service objects through the POS for .NET CashDrawer
 * API: opening and closing the drawer, status events, statistics, health check, claim rules and a
 * printer that goes away. One test also calls the two driver classes directly. Create sets
 * PORTSERVER_DRAWER_CLOSE_MS to 1000 in the process environment before each drawer is built, so
 * every test starts from the same setting. Drawers are closed at the end of each test, in a
 * finally block wherever an assertion could otherwise leave one open.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using Microsoft.PointOfService;
using Microsoft.PointOfService.POSIFLEX_WEPOS_SO;
using Xunit;

namespace Tests
{
    // The 004 printer-driven cash drawers as CashDrawerApp runs them: PosExplorer -> service object ->
    // ParrallelPortCashDrawer / SerialPortPP7000CashDrawerBase -> ClientSocket -> the port server stand-in,
    // which the service object starts through the registry.
    public class CashDrawerSoTests
    {
        /// <summary>
        /// The two names differ only by a hyphen; each InlineData picks one model.
        /// </summary>
        const string PP5200 = "Posiflex Printer-Driven Cash Drawer Series";
        const string PP7000 = "Posiflex Printer Driven Cash Drawer Series";

        static CashDrawer Create(string serviceObject)
        {
            Environment.SetEnvironmentVariable("PORTSERVER_DRAWER_CLOSE_MS", "1000");
            // Setup.Create returns the first device of the type whose DeviceInfo passes the
            // predicate.
            return (CashDrawer)Setup.Create(DeviceType.CashDrawer, d => d.ServiceObjectName == serviceObject);
        }

        static CashDrawer OpenEnabled(string serviceObject)
        {
            CashDrawer drawer = Create(serviceObject);
            // Cash drawers are sharable in UnifiedPOS, so the drawer can be enabled without a
            // Claim.
            drawer.Open();
            drawer.DeviceEnabled = true;
            return drawer;
        }


        static void WaitFor(Func<bool> condition)
        {
            // Polls at most 100 times, 50 ms apart (about 5 s), and returns silently on timeout;
            // the caller's next assertion reports the failure.
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
        }

        [Theory]
        [InlineData(PP5200)]
        [InlineData(PP7000)]
        public void DrawerOpensReportsAndClosesByItself(string serviceObject)
        {
            CashDrawer drawer = Create(serviceObject);
            List<int> updates = new List<int>();
            // Attached before Open so no update is missed; the lock guards the list between the
            // thread raising the event and the test's reads.
            drawer.StatusUpdateEvent += (s, e) => { lock (updates) updates.Add(e.Status); };
            drawer.Open();
            try
            {
                drawer.DeviceEnabled = true;
                drawer.OpenDrawer();
                Assert.True(drawer.DrawerOpened);
                // The counter reads 1 after a single OpenDrawer, so it must start at 0 for this
                // device.
                Assert.Equal("1", Setup.Value(drawer, "DrawerGoodOpenCount"));
                // In UnifiedPOS the arguments are beep timeout, frequency, duration and delay; the
                // call returns once the drawer reports closed.
                drawer.WaitForDrawerClose(5000, 1000, 100, 1000);
                Assert.False(drawer.DrawerOpened);
                // The closed update can arrive after WaitForDrawerClose returns, so the test waits
                // until two updates are in.
                WaitFor(() => { lock (updates) return updates.Count >= 2; });
                lock (updates)
                    Assert.Equal(new[] { CashDrawer.StatusOpen, CashDrawer.StatusClosed }, updates.ToArray());

                Assert.Equal("Success", drawer.CheckHealth(HealthCheckLevel.External));
                // A second wait on a drawer that is already closed must return without throwing.
                drawer.WaitForDrawerClose(5000, 1000, 100, 1000);
            }
            finally
            {
                drawer.Close();
            }
        }

        [Theory]
        [InlineData(PP5200, "PP5200")]
        [InlineData(PP7000, "PP7000")]
        public void StatisticsComeFromAndGoToThePortServer(string serviceObject, string model)
        {
            CashDrawer drawer = OpenEnabled(serviceObject);
            Assert.Equal("POSIFLEX", Setup.Value(drawer, "ManufacturerName"));
            Assert.Equal(model, Setup.Value(drawer, "ModelName"));
            // Counts written here survive Close and a new CashDrawer object, so they are kept
            // outside the object.
            drawer.UpdateStatistic("HoursPoweredCount", 5);
            drawer.UpdateStatistic("CommunicationErrorCount", 7);
            drawer.Close();

            // Enabling reads the counters from the printer again.
            drawer = OpenEnabled(serviceObject);
            Assert.Equal("5", Setup.Value(drawer, "HoursPoweredCount"));
            Assert.Equal("7", Setup.Value(drawer, "CommunicationErrorCount"));
            // Resets only the named counter: HoursPoweredCount reads 0 afterwards while
            // CommunicationErrorCount keeps its 7.
            drawer.ResetStatistic("HoursPoweredCount");
            drawer.Close();

            drawer = OpenEnabled(serviceObject);
            Assert.Equal("0", Setup.Value(drawer, "HoursPoweredCount"));
            Assert.Equal("7", Setup.Value(drawer, "CommunicationErrorCount"));
            // Resets every counter, so CommunicationErrorCount also reads 0 after the next enable.
            drawer.ResetStatistics();
            drawer.Close();

            drawer = OpenEnabled(serviceObject);
            Assert.Equal("0", Setup.Value(drawer, "CommunicationErrorCount"));
            drawer.Close();
        }

        // The drivers under the service objects give the drawer's category, not that of its printer.
        [Fact]
        public void DriversGiveTheDrawersCategory()
        {
            // Installed here because the drivers are built directly, not through Setup.Create.
            Setup.Install();
            var pp5200 = new ParrallelPortCashDrawer(opened => { });
            Assert.True(pp5200.Init("LPT1"));
            Assert.Equal("CashDrawer", pp5200.GetHardwareInfo("DeviceCategory"));
            // Each driver is uninitialised before the next, so the two never hold the port server
            // at once.
            pp5200.UnInitCashDrawer();
            var pp7000 = new SerialPortPP7000CashDrawerBase(opened => { });
            Assert.True(pp7000.InitCashDrawer("COM3", 19200, "N"));
            Assert.Equal("CashDrawer", pp7000.GetHardwareInfo("DeviceCategory"));
            pp7000.UnInitCashDrawer();
        }

        // The printer unplugged while its drawer is enabled: the drawer's calls fail, and the drawer still closes.
        [Theory]
        [InlineData(PP5200)]
        [InlineData(PP7000)]
        public void DrawerClosesAfterItsPrinterIsUnplugged(string serviceObject)
        {
            // One status file per model, in the test's base directory; writing it marks that
            // printer unplugged.
            string status = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (serviceObject == PP5200 ? "pp5200" : "pp7000") + ".status");
            CashDrawer drawer = OpenEnabled(serviceObject);
            try
            {
                System.IO.File.WriteAllText(status, "unplugged");
                // Returns false while UpdateStatistic still succeeds, and true at the first
                // PosControlException.
                WaitFor(() => { try { drawer.UpdateStatistic("HoursPoweredCount", 1); return false; } catch (PosControlException) { return true; } });
                // Close may fail too; only the resulting state is checked.
                try { drawer.Close(); } catch (PosControlException) { }
                Assert.Equal(ControlState.Closed, drawer.State);
            }
            finally
            {
                // Deleted in finally so later tests find the printer plugged in again.
                System.IO.File.Delete(status);
            }
        }

        static ErrorCode Error(Action action)
        {
            // Fails the test unless the action throws a PosControlException; only its ErrorCode is
            // returned.
            return Assert.Throws<PosControlException>(action).ErrorCode;
        }

        [Fact]
        public void StateRulesHoldForTheDrawer()
        {
            // Two objects for the same service object, so one can hold the claim while the other
            // asks for it.
            CashDrawer drawer = Create(PP7000), other = Create(PP7000);
            // Enabling before Open gives Closed.
            Assert.Equal(ErrorCode.Closed, Error(() => drawer.DeviceEnabled = true));
            drawer.Open();
            other.Open();
            try
            {
                // Opened but not enabled gives Disabled.
                Assert.Equal(ErrorCode.Disabled, Error(() => drawer.OpenDrawer()));
                // Releasing a device that was never claimed gives Illegal.
                Assert.Equal(ErrorCode.Illegal, Error(() => drawer.Release()));
                drawer.Claim(0);
                // A timeout of 0 makes the second Claim fail at once with Timeout rather than
                // wait.
                Assert.Equal(ErrorCode.Timeout, Error(() => other.Claim(0)));
                drawer.Release();
                other.Claim(0);
                Assert.True(other.Claimed);
            }
            finally
            {
                drawer.Close();
                other.Close();
            }
        }
    }
}
