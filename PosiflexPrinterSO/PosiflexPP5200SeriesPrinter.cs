using System;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    [ServiceObject(DeviceType.PosPrinter, "Posiflex PP5200 Parallel POS Printer", "Service Object for Posiflex PP5200 POS Printer", 1, 8)]
    [HardwareId("LPTENUM\\PosiflexPP5200E106")]
    public class PosiflexPP5200SeriesPrinter : PosiflexPosPrinter
    {
        private ParrallelPortPrinter m_Printer;

        public PosiflexPP5200SeriesPrinter()
            : base("Posiflex PP5200 Parallel POS Printer")
        {
            m_Printer = new ParrallelPortPrinter(new ParrallelPortPrinter.PrinterStatusReceived(OnPrinterStatus));
            // Attach makes the printer commands write through PosiflexPosPrinter.Send, so an open
            // transaction can hold their output.
            Attach(m_Printer, m_Printer.Epson);
        }

        protected override bool InitPrinter()
        {
            return m_Printer.InitPrinter(this.DevicePath);
        }

        protected override void UnInitPrinter()
        {
            m_Printer.UnInitPrinter();
        }

        protected override void RequestStatus()
        {
            // Reset first so an earlier signal can't end the wait at once; after 2 seconds
            // enabling goes on with or without a status.
            m_Printer._InitialStatusGot.Reset();
            m_Printer.InitializeStatus();
            m_Printer._InitialStatusGot.WaitOne(2000, false);
        }
    }
}
