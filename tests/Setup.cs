// The tests share the stand-in devices and the port server: they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Every test that goes through POS for .NET needs what the installers write: the installer stand-in,
    // run once per test run.
    static class Setup
    {
        static bool done;

        public static void Install()
        {
            lock (typeof(Setup))
            {
                if (!done)
                    Installer.Program.Main();
                done = true;
            }
        }
    }
}
