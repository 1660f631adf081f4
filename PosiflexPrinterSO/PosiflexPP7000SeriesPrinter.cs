using System;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    [ServiceObject(DeviceType.PosPrinter, "Posiflex PP7000 USB POS Printer", "Service Object for Posiflex PP7000 POS Printer", 1, 8)]
    [HardwareId("FTDIBUS\\COMPORT&VID_0D3A&PID_0300")]
    [HardwareId("FTDIBUS\\COMPORT&VID_0D3A&PID_0310")]
    [HardwareId("USB\\Vid_0d3a&Pid_0330")]
    [HardwareId("USB\\Vid_0d3a&Pid_0368")]
    public class PosiflexPP7000SeriesPrinter : PosiflexPosPrinter
    {
        private SerialPortPP7000PosPrinterBase m_Printer;

        public PosiflexPP7000SeriesPrinter()
            : base("Posiflex PP7000 USB POS Printer")
        {
            m_Printer = new SerialPortPP7000PosPrinterBase(new SerialPortPP7000PosPrinterBase.PrinterStatusReceived(OnPrinterStatus));
            Attach(m_Printer, m_Printer.Epson);
        }

        protected override bool InitPrinter()
        {
            // A missing BaudRate converts to 0 and an unreadable one throws; either one, like any
            // value of 0 or less, ends at 19200.
            int baudrate = 19200;
            try
            {
                baudrate = Convert.ToInt32(this.GetConfigurationProperty("BaudRate"), 10);
            }
            catch { baudrate = 19200; }
            if (baudrate <= 0)
                baudrate = 19200;
            return m_Printer.InitPrinter(this.DevicePath, baudrate, "N");
        }

        protected override void UnInitPrinter()
        {
            m_Printer.UnInitPrinter();
        }

        protected override void RequestStatus()
        {
            // Reset first so an earlier signal can't end the wait at once; the wait gives up after
            // 2 seconds without an error.
            m_Printer._InitialStatusGotPP7000.Reset();
            m_Printer.InitializeStatus();
            m_Printer._InitialStatusGotPP7000.WaitOne(2000, false);
        }
    }
}
