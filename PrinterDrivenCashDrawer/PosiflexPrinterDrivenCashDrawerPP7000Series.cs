/*
 * Runs a UnifiedPOS cash drawer service object for a serial and USB printer-driven drawer, listed
 * under several hardware IDs. Open starts the helper object and initializes it with the device
 * path, a baud rate from configuration and "N". The helper's callback keeps DrawerOpened current,
 * and both OpenDrawerImpl and CheckHealth rely on it. Enabling the device first copies identity
 * and counter statistics from the hardware, reading each identity value only once. Statistic
 * resets and updates change the base class first and are then passed on to the helper, except for
 * the two drawer open counts, and updates are rolled back if the helper throws.
 */
using System;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    [ServiceObject(DeviceType.CashDrawer, "Posiflex Printer Driven Cash Drawer Series", "Service Object for Posiflex Printer-Driven Cash Drawer", 1, 8)]
    [HardwareId("FTDIBUS\\COMPORT&VID_0D3A&PID_0300")]
    [HardwareId("FTDIBUS\\COMPORT&VID_0D3A&PID_0310")]
    [HardwareId("USB\\Vid_0d3a&Pid_0330")]
    [HardwareId("USB\\Vid_0d3a&Pid_0368")]
    public class PosiflexPrinterDrivenCashDrawerPP7000Series : Microsoft.PointOfService.BaseServiceObjects.CashDrawerBase
    {
        /// <summary>
        /// Created in the constructor with the status callback; every hardware call goes through
        /// it, and Close disposes it.
        /// </summary>
        private SerialPortPP7000CashDrawerBase m_Drawer;
        /// <summary>
        /// Each flag becomes true after its statistic is first read, so later enables do not query
        /// that value again; nothing resets them for this instance.
        /// </summary>
        private bool _StatisticUnifiedPOSVersion = false;
        private bool _StatisticManufacturerName = false;
        private bool _StatisticModelName = false;
        private bool _StatisticFirmwareRevision = false;
        private bool _StatisticSerialNumber = false;
        private bool _StatisticManufactureDate = false;
        private bool _StatisticMechanicalRevision = false;
        /// <summary>
        /// Result text of the last External health check, empty before the first one.
        /// </summary>
        private String _CheckHealthText = "";

        public PosiflexPrinterDrivenCashDrawerPP7000Series()
        {
            // The delegate is how drawer open and close changes reach DrawerOpened.
            m_Drawer = new SerialPortPP7000CashDrawerBase(new SerialPortPP7000CashDrawerBase.DrawerStatusChanged(OnCashDrawerStatusChanged));
            this.Properties.DeviceDescription = "Posiflex Printer-Driven Cash Drawer Series";
            this.Properties.CapStatus = true;
            this.Properties.CapStatusMultiDrawerDetect = false;
        }

        /// <summary>
        /// The only place this class writes DrawerOpened, so the open-wait loop sees a change only
        /// after the helper calls back.
        /// </summary>
        private void OnCashDrawerStatusChanged(bool Opened)
        {
            this.Properties.DrawerOpened = Opened;
        }

        /// <summary>
        /// Waits 100 ms, then reads each of the seven identity statistics once per instance and the
        /// two counters on every call.
        /// </summary>
        private void GetUPosDeviceInformationStatistics()
        {
            System.Threading.Thread.Sleep(100);
            if (!_StatisticUnifiedPOSVersion)
            {
                this.SetStatisticValue("UnifiedPOSVersion", m_Drawer.GetHardwareInfo("UnifiedPOSVersion"));
                _StatisticUnifiedPOSVersion = true;
            }
            if (!_StatisticManufacturerName)
            {
                this.SetStatisticValue("ManufacturerName", m_Drawer.GetHardwareInfo("ManufacturerName"));
                _StatisticManufacturerName = true;
            }
            if (!_StatisticModelName)
            {
                this.SetStatisticValue("ModelName", m_Drawer.GetHardwareInfo("ModelName"));
                _StatisticModelName = true;
            }
            if (!_StatisticSerialNumber)
            {
                this.SetStatisticValue("SerialNumber", m_Drawer.GetHardwareInfo("SerialNumber"));
                _StatisticSerialNumber = true;
            }
            if (!_StatisticManufactureDate)
            {
                this.SetStatisticValue("ManufactureDate", m_Drawer.GetHardwareInfo("ManufactureDate"));
                _StatisticManufactureDate = true;
            }
            if (!_StatisticMechanicalRevision)
            {
                this.SetStatisticValue("MechanicalRevision", m_Drawer.GetHardwareInfo("MechanicalRevision"));
                _StatisticMechanicalRevision = true;
            }
            if (!_StatisticFirmwareRevision)
            {
                this.SetStatisticValue("FirmwareRevision", m_Drawer.GetHardwareInfo("FirmwareRevision"));
                _StatisticFirmwareRevision = true;
            }
            // These two counters are unguarded, so each enable refreshes them from the device.
            this.SetStatisticValue("HoursPoweredCount", m_Drawer.GetHardwareInfo("HoursPoweredCount"));
            this.SetStatisticValue("CommunicationErrorCount", m_Drawer.GetHardwareInfo("CommunicationErrorCount"));
        }

        public override void Open()
        {
            base.Open();
            // StartServer must come before InitCashDrawer, and there is a 300 ms pause between
            // them.
            m_Drawer.StartServer(this.DevicePath);
            System.Threading.Thread.Sleep(300);
            // Defaults to 19200 when the BaudRate property is missing or not numeric. For example,
            // "9600" gives 9600, and "abc" or "0" gives 19200.
            int baudrate = 19200;
            try
            {
                baudrate = Convert.ToInt32(this.GetConfigurationProperty("BaudRate"), 10);
            }
            catch { baudrate = 19200; }
            // A parsed zero or negative rate also falls back, so InitCashDrawer never gets a value
            // of zero or below.
            if (baudrate <= 0)
                baudrate = 19200;
            m_Drawer.InitCashDrawer(this.DevicePath, baudrate, "N");
        }

        public override bool DeviceEnabled
        {
            get
            {
                return base.DeviceEnabled;
            }
            set
            {
                // Requires neither a claim nor an enabled device at this point.
                this.VerifyState(false, false);
                if (value)
                {
                    // If a statistics query throws, base.DeviceEnabled is never set and the device
                    // stays disabled.
                    GetUPosDeviceInformationStatistics();
                }
                base.DeviceEnabled = value;
            }

        }

        public override void Close()
        {
            // Disables first, while the helper is still initialized.
            if (this.DeviceEnabled)
                this.DeviceEnabled = false;
            // Whether or not UnInitCashDrawer throws, the finally block still closes the base and
            // disposes the helper.
            try
            {
                m_Drawer.UnInitCashDrawer();
            }
            finally
            {
                base.Close();
                m_Drawer.Dispose();
            }
        }

        /// <summary>
        /// Sends the open command, then checks DrawerOpened up to 20 times at 50 ms intervals,
        /// about one second. It leaves early when the drawer reports open and returns quietly if it
        /// never does.
        /// </summary>
        protected override void OpenDrawerImpl()
        {
            m_Drawer.OpenDrawer();
            for (int i = 0; i < 20; i++)
            {
                if (this.Properties.DrawerOpened)
                    return;
                System.Threading.Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Supports only External, which really opens the drawer and records Success or Fail from
        /// DrawerOpened. Other levels throw Illegal without changing the stored text.
        /// </summary>
        public override string CheckHealth(HealthCheckLevel level)
        {
            if (level == HealthCheckLevel.External)
            {
                this.OpenDrawer();
                if (this.Properties.DrawerOpened)
                    _CheckHealthText = "Success";
                else
                    _CheckHealthText = "Fail";
            }
            else
                throw new PosControlException("The specified health check level is not supported by the service object", ErrorCode.Illegal);
            return _CheckHealthText;
        }

        public override string CheckHealthText
        {
            get { return _CheckHealthText; }
        }


        public override void WaitForDrawerClose(int beepTimeout, int beepFrequency, int beepDuration, int beepDelay)
        {
            // Negative values fail the unsigned check, and zero fails the positive check. For
            // example, -1 and 0 produce different messages.
            if (CheckedUInteger(beepTimeout) && CheckedUInteger(beepFrequency) && CheckedUInteger(beepDuration) && CheckedUInteger(beepDelay))
            {
                if (beepTimeout > 0 && beepFrequency > 0 && beepDuration > 0 && beepDelay > 0)
                    base.WaitForDrawerClose(beepTimeout, beepFrequency, beepDuration, beepDelay);
                else
                    throw new PosControlException("The Entered Integers should be larger than zero", ErrorCode.Illegal);
            }
            else
                throw new PosControlException("The Entered Integers should be Unsigned Integers", ErrorCode.Illegal);
        }

        /// <summary>
        /// Returns an empty DirectIOData whatever command is given.
        /// </summary>
        public override DirectIOData DirectIO(int command, int data, object obj)
        {
            return new DirectIOData();
        }

        public override string RetrieveStatistic(string statistic)
        {
            // Each retrieval variant first requires the device to be enabled.
            this.VerifyState(false, true);
            return base.RetrieveStatistic(statistic);
        }

        public override string RetrieveStatistics()
        {
            this.VerifyState(false, true);
            return base.RetrieveStatistics();
        }

        public override string RetrieveStatistics(StatisticCategories statistics)
        {
            this.VerifyState(false, true);
            return base.RetrieveStatistics(statistics);
        }

        public override string RetrieveStatistics(string[] statistics)
        {
            this.VerifyState(false, true);
            return base.RetrieveStatistics(statistics);
        }

        public override void ResetStatistics()
        {
            this.VerifyState(false, true);
            base.ResetStatistics();
            // Clears the base values and then the helper's counters.
            m_Drawer.ResetStat();
        }

        public override void ResetStatistic(string statistic)
        {
            this.VerifyState(false, true);
            base.ResetStatistic(statistic);
            // The drawer open counts live only in the base class and are not forwarded.
            if (!(statistic == "DrawerGoodOpenCount" || statistic == "DrawerFailedOpenCount"))
            {
                m_Drawer.ResetStat(statistic);
            }

        }

        public override void ResetStatistics(StatisticCategories statistics)
        {
            this.VerifyState(false, true);
            base.ResetStatistics(statistics);
            // The helper is reset only for the All or Upos categories.
            if (statistics == StatisticCategories.All || statistics == StatisticCategories.Upos)
            {
                m_Drawer.ResetStat();
            }
        }

        public override void ResetStatistics(string[] statistics)
        {
            this.VerifyState(false, true);
            base.ResetStatistics(statistics);
            for (int i = 0; i < statistics.Length; i++)
            {
                if (!(statistics[i] == "DrawerGoodOpenCount" || statistics[i] == "DrawerFailedOpenCount"))
                {
                    m_Drawer.ResetStat(statistics[i]);
                }
            }
        }

        /// <summary>
        /// Reads the old value, updates the base, and forwards the new value to the helper. On a
        /// helper exception it writes the old value back to the base and rethrows.
        /// </summary>
        public override void UpdateStatistic(string name, object value)
        {
            // A non-numeric or negative value is rejected before the state check runs.
            if (CheckedUInteger(value))
            {
                this.VerifyState(false, true);
                string valOld = RetrieveXMLNodeVal(name);
                base.UpdateStatistic(name, value);
                try
                {
                    if (!(name == "DrawerGoodOpenCount" || name == "DrawerFailedOpenCount"))
                    {
                        m_Drawer.UpdateStat(name, value);
                    }
                }
                catch (Exception e)
                {
                    base.UpdateStatistic(name, valOld);
                    throw e;
                }
            }
            else
                throw new PosControlException("Please enter Unsigned Integers as inputs for the statistics", ErrorCode.Illegal);
        }

        public override void UpdateStatistics(Statistic[] statistics)
        {
            this.VerifyState(false, true);
            // Validates every entry before any statistic changes.
            for (int i = 0; i < statistics.Length; i++)
            {
                if (!CheckedUInteger(statistics[i].Value))
                {
                    throw new PosControlException("Please enter Unsigned Integers as inputs for the statistics", ErrorCode.Illegal);
                }
            }
            // an empty name stands for the statistics the device updates: each keeps its own old value
            Statistic[] saved = statistics;
            // Example: a single entry ("", 7) makes saved the two hardware counters, stores their
            // present values, and forwards 7 alone to the helper.
            if (statistics[0].Name == "" && statistics.Length == 1)
                saved = new Statistic[] { new Statistic("HoursPoweredCount", null), new Statistic("CommunicationErrorCount", null) };
            Object[] valsOld = new Object[saved.Length];
            for (int i = 0; i < saved.Length; i++)
            {
                valsOld[i] = RetrieveXMLNodeVal(saved[i].Name);
            }
            // The caller's array goes to the base class first; the helper loop follows.
            base.UpdateStatistics(statistics);
            try
            {
                for (int i = 0; i < statistics.Length; i++)
                {
                    // The single unnamed entry sends just the value; named entries send name and
                    // value one by one.
                    if (statistics[0].Name == "" && statistics.Length == 1)
                    {
                        System.Diagnostics.Debug.WriteLine("statistics: Name ");
                        m_Drawer.UpdateStat(statistics[0].Value);
                    }
                    else
                    {
                        System.Diagnostics.Debug.WriteLine("statistics: Name & Value");
                        m_Drawer.UpdateStat(statistics[i].Name, statistics[i].Value);
                    }
                }
            }
            catch (Exception e)
            {
                // When entries are named, saved is the caller's array, so after a failure its
                // Value fields hold the restored old values.
                for (int i = 0; i < saved.Length; i++)
                {
                    saved[i].Value = valsOld[i];
                }
                base.UpdateStatistics(saved);
                throw e;
            }
        }

        public override void UpdateStatistics(StatisticCategories statistics, Object value)
        {
            if (CheckedUInteger(value))
            {
                this.VerifyState(false, true);
                // Captures only the two hardware counters, which are all a rollback restores.
                string[] valOld = new string[2];
                valOld[0] = RetrieveXMLNodeVal("HoursPoweredCount");
                valOld[1] = RetrieveXMLNodeVal("CommunicationErrorCount");
                base.UpdateStatistics(statistics, value);
                try
                {
                    // Other categories update the base class only.
                    if (statistics == StatisticCategories.All || statistics == StatisticCategories.Upos)
                    {
                        m_Drawer.UpdateStat(value);
                    }
                }
                catch (Exception e)
                {
                    base.UpdateStatistic("HoursPoweredCount", valOld[0]);
                    base.UpdateStatistic("CommunicationErrorCount", valOld[1]);
                    throw e;
                }
            }
            else
                throw new PosControlException("Please enter Unsigned Integers as inputs for the statistics", ErrorCode.Illegal);
        }

        /// <summary>
        /// Parses the XML from RetrieveStatistic, which checks the enabled state, and returns the
        /// first Value element's text.
        /// </summary>
        private String RetrieveXMLNodeVal(String stat)
        {
            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
            xml.LoadXml(this.RetrieveStatistic(stat));
            System.Xml.XmlNodeList nodeList = xml.GetElementsByTagName("Value");
            return nodeList[0].InnerText;
        }

        /// <summary>
        /// Returns true when Convert.ToUInt32 succeeds. Null counts as 0 and passes, while text
        /// like "x" or values outside 0 to 4294967295 return false.
        /// </summary>
        private Boolean CheckedUInteger(Object variable)
        {
            try
            {
                Convert.ToUInt32(variable);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
