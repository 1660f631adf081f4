// The tests share the stand-in devices and the port server: they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Every test that goes through POS for .NET needs what the installers write: the installer stand-in,
    // run once per test run.
    static class Setup
    {
        /// <summary>
        /// Guarded by the lock below. It is set only after Main returns, so a failed install is
        /// tried again by the next test.
        /// </summary>
        static bool done;

        public static void Install()
        {
            // Shared by every test class in the run.
            lock (typeof(Setup))
            {
                if (!done)
                    Installer.Program.Main();
                done = true;
            }
        }

        // The first <Value> of the statistics XML is the statistic asked for.
        public static string Value(Microsoft.PointOfService.PosCommon device, string statistic)
        {
            var xml = new System.Xml.XmlDocument();
            xml.LoadXml(device.RetrieveStatistic(statistic));
            // Only the first Value element is read; any later ones are ignored.
            return xml.GetElementsByTagName("Value")[0].InnerText;
        }

        // Creates, as the programs do, the service object PosExplorer lists for the first matching device.
        public static Microsoft.PointOfService.PosCommon Create(Microsoft.PointOfService.DeviceType type, System.Predicate<Microsoft.PointOfService.DeviceInfo> match)
        {
            Install();
            var explorer = new Microsoft.PointOfService.PosExplorer();
            // The first match in PosExplorer's order wins. If none matches, the exception below
            // names the device type.
            foreach (Microsoft.PointOfService.DeviceInfo device in explorer.GetDevices(type))
                if (match(device))
                    return explorer.CreateInstance(device);
            throw new System.Exception("No such " + type + " found");
        }
    }
}
