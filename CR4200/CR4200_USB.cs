/*
 * Drives a USB cash drawer as a POS for .NET CashDrawer service object; each device access opens
 * the USB handle through USBCashDrawer, sends one command or status read, and closes it again. Two
 * named mutexes keyed by the drawer id coordinate instances and processes: one picks the single
 * instance whose background monitor thread polls the drawer state, the other serializes all USB
 * traffic. Most public operations first ask the monitor thread to park through a pair of events,
 * take the USB mutex, do their work, then set the resume event in a finally block. Statistics
 * calls read or write counters on the device and keep the base class's cached values in step,
 * restoring the cached values when an update fails. Open has to run before any call that touches
 * the device, because it creates the mutexes and the monitor thread that Close later stops.
 */
namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    using System;
    using System.Diagnostics;
    using Microsoft.PointOfService;
    using System.Threading;
    using Microsoft.PointOfService.BaseServiceObjects;
    using System.Xml;


    /// <summary>
    /// Registers the class as a CashDrawer service object; the HardwareId attributes list the HID
    /// device identities the object is offered for.
    /// </summary>
    [ServiceObject(DeviceType.CashDrawer, "Posiflex USB Cash Drawer Series", "Service object for Posiflex USB Cash Drawer Series", 1, 12)] 
    [HardwareId("HID\\VID_0D3A&PID_0201")]
    [HardwareId("HID\\VID_0D3A&PID_0202")]
    [HardwareId("HID\\VID_0D3A&PID_0203")]
    [HardwareId("HID\\VID_0D3A&PID_0204")]
    [HardwareId("HID\\VID_0D3A&PID_0205")]
    [HardwareId("HID\\VID_0D3A&PID_0206")]
    [HardwareId("HID\\VID_0D3A&PID_0207")]
    [HardwareId("HID\\VID_0D3A&PID_0208")]
    [HardwareId("HID\\VID_0D3A&PID_0209")]
    /// <summary>
    /// Implements CashDrawerBase for the USB Cash Drawer.
    /// </summary>
    public class CR4200_USB :
        CashDrawerBase 
    {
        #region Variables
        /// <summary>
        /// Result of the last CheckHealth call, returned by CheckHealthText; Open clears it to an
        /// empty string.
        /// </summary>
        string checkhealthtext;
        /// <summary>
        /// Result of the last TryToOpenPort call. Both caller threads and the monitor thread write
        /// it, so the methods that must know whether they themselves opened the port copy it into a
        /// local right after opening.
        /// </summary>
        bool USBPortOpen;

        /// <summary>
        /// Wrapper used for every USB transfer; its DrawerId, set in Open, selects the drawer in
        /// each command and also names the two mutexes.
        /// </summary>
        USBCashDrawer newUSBDriver;

        /// <summary>
        /// True while this instance owns the Master mutex; either Open or the monitor thread can
        /// acquire it, and only the owner runs status polls.
        /// </summary>
        bool MasterF = false;

        /// <summary>
        /// Named mutexes created in Open. Master picks one polling instance per drawer id;
        /// MutexUsbFree is held around every open, command and close of the USB device so no two
        /// instances or threads talk to it at once.
        /// </summary>
        Mutex MutexUsbFree, Master;
        /// <summary>
        /// DrawerMonitorResume and DrawerMonitorSuspended form the park-and-resume handshake with
        /// the monitor thread; TimerInUse is unsignalled while the monitor thread runs and is set
        /// when it exits, which Close waits on.
        /// </summary>
        ManualResetEvent DrawerMonitorResume, DrawerMonitorSuspended, TimerInUse;
        /// <summary>
        /// Passed as false so creating a mutex never takes ownership; ownership comes only from
        /// WaitOne.
        /// </summary>
        bool requestInitialOwnership = false;
        bool mutexWasCreated = false;
        /// <summary>
        /// Handshake flag: waitForDrawerMonitorSuspend clears it to ask the monitor to park, and
        /// the monitor sets it back to true when it parks.
        /// </summary>
        bool PortNotInUse = true;

        Thread DrawerMonitorThread;                  // thread used to access port 
        /// <summary>
        /// Loop condition of DrawerMonitor; Close clears it and the thread stops after finishing
        /// its current pass.
        /// </summary>
        bool IsThreadRunning = false;                // variable for running thread 

        // variables for setting and checking if setup values are got only once during claim                 
        bool IsManufacturerNameGot, IsModelNameGot,
            IsSerialNumberGot, IsManufactureDateGot, IsMechanicalRevisionGot,
            IsFirmwareRevisionGot, IsInterfaceGot, IsUnifiedPOSVersionGot,
            IsDeviceCategoryGot, IsHoursPoweredGot,
            IsCommunicationErrorGot, IsGoodOpenCountGot, IsFailedOpenCountGot
            ,IsInstallationDateGot = false;

        /// <summary>
        /// Set while the drawer is reported open and reset when it is reported closed;
        /// OpenDrawerImpl waits on it for up to 2 s after firing the drawer.
        /// </summary>
        ManualResetEvent DrawerMonEvent = new ManualResetEvent(false);
        #endregion

        #region Constructor Destructor

        /// <summary>
        /// Initializes a new instance of the CR4200_USB class.
        /// </summary>
        public CR4200_USB()
            : base()
        {
            // Only objects are created here; the mutexes and the monitor thread come later in
            // Open, because the drawer id they depend on is read from DevicePath there.
            newUSBDriver = new USBCashDrawer();
            // Starts signalled so a wait on it does not block while no monitor thread exists; Open
            // resets it before starting the thread.
            TimerInUse = new ManualResetEvent(true);

            DrawerMonitorResume = new ManualResetEvent(false);
            DrawerMonitorResume.Reset();

            DrawerMonitorSuspended = new ManualResetEvent(false);
            DrawerMonitorSuspended.Reset();

            // CapStatus advertises that drawer status can be read, which the monitor thread
            // supplies through DrawerOpened.
            this.Properties.DeviceDescription = "USB CashDrawer - CR4200";
            this.Properties.CapStatus = true;
            this.Properties.CapStatusMultiDrawerDetect = true;

            // Clears the identity flags so the first SetUPOSStats reads every identity value from
            // the device.
            IsManufacturerNameGot = false;
            IsModelNameGot = false;
            IsSerialNumberGot = false;
            IsManufactureDateGot = false;
            IsMechanicalRevisionGot = false;
            IsFirmwareRevisionGot = false;
            IsInterfaceGot = false;
            IsUnifiedPOSVersionGot = false;
            IsDeviceCategoryGot = false;
            IsInstallationDateGot=false;

        }

        /// <summary>
        /// Releases the handles of the two handshake events when the object is collected.
        /// </summary>
        ~CR4200_USB()
        {
            DrawerMonitorResume.Close();
            DrawerMonitorSuspended.Close();
        }

        #endregion

        #region Region Device Common Methods

        /// <summary>
        /// Device Enable Disable
        /// </summary>
        public override bool DeviceEnabled
        {
            get
            {
                return base.DeviceEnabled;
            }

            set
            {
                // After the base changes the enabled state, the setter refreshes statistics from
                // the device, which blocks the caller: the monitor handshake can wait up to 5 s,
                // the USB mutex up to 1 s, and SetUPOSStats sleeps about 3 s once the port opens.
                // This runs on both enabling and disabling.
                base.DeviceEnabled = value;
                this.GetUposStats();
            }
        }
        #endregion

        #region Region CashDrawer class Methods and Properties

        /// <summary>
        /// Returns a the text resulting from the last call to the CheckHealth method.
        /// </summary>
        public override string CheckHealthText
        {
            get
            {
                // Checks state before returning the stored text, which is whatever the last
                // CheckHealth produced, or empty after Open.
                VerifyState(false, false);
                return checkhealthtext;
            }
        }

        /// <summary> 
        /// Checks the health of the device.
        /// This overridden method supports the following option: <list type="bullet">
        ///  <item>Internal test</item>
        /// <item>External test</item></list>
        /// </summary>
        /// <param name="level">The level of test that should be performed.</param> 
        /// <returns>The results of the tests</returns>
        public override string CheckHealth(HealthCheckLevel level)
        {
            // Both arguments are true here, a stricter check than the false, false used by the
            // CheckHealthText getter and DirectIO.
            VerifyState(true, true);

            switch (level)
            {
                case HealthCheckLevel.Internal:
                    // The internal test reports OK only if a status read through the USB wrapper
                    // returns true; a busy mutex, a port that will not open or an exception all
                    // give Failed.
                    if (IsDevicepresent())
                    {
                        checkhealthtext = "Internal Test OK";
                    }
                    else
                    {
                        checkhealthtext = "Internal Test Failed";
                    }
                    break;

                case HealthCheckLevel.External:
                    // The external test fires the drawer first and then reads the open bit, so OK
                    // means the drawer reported open after the open command.
                    OpenDrawerImpl();

                    if (ISDrawerOpenDirect())
                    {
                        checkhealthtext = "External Test OK";
                    }
                    else
                        checkhealthtext = "External Test Failed";
                    break;
                default:
                    // Any other level, such as Interactive, is rejected with ErrorCode.Illegal.
                    throw new PosControlException("The specified health check level is not supported by the service object", ErrorCode.Illegal);

            }
            // The same text is kept for CheckHealthText.
            return checkhealthtext;
        }

        /// <summary> 
        /// Command is not supported. 
        /// </summary>
        /// <returns> DirectIOData object. </returns>
        public override DirectIOData DirectIO(int command, int data, object obj)
        {
            // State is checked first, so a state error surfaces instead of the not-supported
            // error.
            VerifyState(false, false);
            throw new PosControlException("DirectIO is not supported by the service object", ErrorCode.Illegal);
        }
        #endregion

        #region Region Common Device Methods and Properties

        /// <summary>
        /// Opens the USB handle for this object's DevicePath and records the result in USBPortOpen;
        /// callers hold MutexUsbFree around it and close the handle themselves with CloseUSBDevice.
        /// </summary>
        public bool TryToOpenPort()
        {
            USBPortOpen =  newUSBDriver.OpenUSBDevice(this.DevicePath);
            return USBPortOpen;
        }

        /// <summary>
        /// DeviceOpen
        /// </summary>
        public override  void Open()
        {
            // Clears the identity flags so the first statistics refresh after each Open reads them
            // from the device again.
            IsInstallationDateGot = IsDeviceCategoryGot = IsUnifiedPOSVersionGot
            = IsInterfaceGot = IsFirmwareRevisionGot = IsMechanicalRevisionGot
            = IsManufactureDateGot = IsSerialNumberGot = IsModelNameGot =
            IsManufacturerNameGot = false;

            // The drawer id comes from the single character at index 24 of DevicePath, which must
            // be a digit; a path shorter than 25 characters or a non-digit there makes Substring
            // or byte.Parse throw before anything is created. Example: a 3 there gives id 3.
            string DevicePath1 = this.DevicePath;
            string DevicePathForId = DevicePath1.Substring(8, 17);
            DevicePath1 = DevicePath1.Substring(24, 1);
            byte result = byte.Parse(DevicePath1);

            // A digit 8 is mapped to id 0 and any other digit is used as is, so ids span 0 to 7
            // and 9.
            if (result == 8)
                result = 0;

            newUSBDriver.DrawerId = result;

            // Mutex names include the id, so id 3 yields MutexMaster3 and MutexUsb3, shared by
            // every instance and process opening that drawer id. Waiting 100 ms on Master decides
            // whether this instance polls right away; if not, the monitor thread keeps retrying.
            Master = new Mutex(requestInitialOwnership, "MutexMaster" + newUSBDriver.DrawerId.ToString(), out mutexWasCreated);
            MasterF = Master.WaitOne(100, false);

            // Not acquired here; every device access takes it with a timed WaitOne.
            MutexUsbFree = new Mutex(requestInitialOwnership, "MutexUsb" + newUSBDriver.DrawerId.ToString(), out mutexWasCreated);

            base.Open();
            checkhealthtext = "";

            USBPortOpen = false;

            // The monitor is a low-priority background thread, so it does not keep the process
            // alive on exit.
            DrawerMonitorThread = new Thread(new ThreadStart(DrawerMonitor));
            DrawerMonitorThread.IsBackground = true; // thread used to access  
            DrawerMonitorThread.Priority = ThreadPriority.Lowest;
            IsThreadRunning = true;      // variable for running thread  
            // Reset before Start so a Close issued right after Open still waits for the thread to
            // finish instead of passing on the signal left from construction.
            TimerInUse.Reset();
            DrawerMonitorThread.Start();

            // Subscribes the handler that mirrors drawer-open reports into DrawerMonEvent; Close
            // removes it.
            base.OnDrawerStateChanged += new DrawerStateChangedEventHandler(CR4200_USB_OnDrawerStateChanged);
        }

        /// <summary>
        /// Claims exclusive-use of the USB CashDrawer.
        /// </summary> 
        public override void Claim(int timeout)
        {
            Debug.WriteLine("In Claim B4 Get UPosStats");
            // Statistics are refreshed from the device before base.Claim, so the refresh and its
            // delay of several seconds happen even if the claim itself fails.
            this.GetUposStats();
            Debug.WriteLine("Claimed");
            base.Claim(timeout);

        }

        /// <summary>
        /// Releases exclusive-use of the USB CashDrawer.
        /// </summary>   
        public override void Release()
        {
            // Drops the claim through the base only; unlike Claim, no statistics are read here.
            base.Release();
        }

        /// <summary>
        /// Closes the device and shuts it down cleanly before making it unavailable for use.
        /// </summary>
        public override  void Close()
        {
            // base.Close runs first; then the monitor is told to stop and Close blocks on
            // TimerInUse until the thread has left its loop, at least until its current pass and
            // 400 ms sleep end.
            base.Close();
            try
            {
                IsThreadRunning = false;
                TimerInUse.WaitOne();

                // Checked only after the monitor thread has exited, because that thread releases
                // any Master ownership it took itself and clears MasterF; what remains here is the
                // ownership taken in Open.
                if (MasterF)
                {
                    Master.ReleaseMutex();
                    MasterF=false;
                }
                Master.Close();

            }
            catch
            {
            }
            finally
            { 

                // Any outstanding claim is dropped and the USB mutex handle closed even if the
                // steps above failed.
                if (this.Claimed)
                    this.Release();

                MutexUsbFree.Close();

                // Removing a fresh delegate works because delegates compare equal by target and
                // method.
                base.OnDrawerStateChanged -= new DrawerStateChangedEventHandler(CR4200_USB_OnDrawerStateChanged);
            }
        }

        #region UPOSStats

        /// <summary>
        /// Refreshes all statistics under the full handshake: park the monitor, take MutexUsbFree
        /// for up to 1 s, open the port, read through SetUPOSStats, close. If the mutex or the port
        /// is unavailable, the cached values stay as they were and no error is raised.
        /// </summary>
        private void GetUposStats()
        {
            bool MutexHold = false;

            try
            {
                // The handshake result is only logged, so the method continues after the 5 s limit
                // even if the monitor never parked.
                Debug.WriteLine("Wait Value is " + waitForDrawerMonitorSuspend());

                MutexHold = MutexUsbFree.WaitOne(1000, false);
                Debug.WriteLine("Acquiring result Get UPOS Stats is" + MutexHold.ToString());
                if (MutexHold)

                {
                    if(this.TryToOpenPort())
                    {
                        SetUPOSStats();

                        newUSBDriver.CloseUSBDevice();
                    }
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                   
                }                                  
            }
            catch (Exception e)
            {
                // On failure the port and mutex are released here before the error is rethrown as
                // a PosControlException whose message is the full exception text.
                if (USBPortOpen)
                {
                    newUSBDriver.CloseUSBDevice();
                    USBPortOpen = false;
                }
                if (MutexHold)
                {
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                    MutexHold = false;
                }
                throw new PosControlException(e.ToString(), ErrorCode.Illegal);
            }
            finally
            {
                // Resume is set on every exit path so the parked monitor thread can go on polling.
                DrawerMonitorResume.Set();              
                Debug.WriteLine("Set the Drawer Resume Event");
            }
        }
        #endregion

        /// <summary>
        /// Is Drawer Open - Direct
        /// Posiflex cash drawer sends a pulse in response to command for open cash drawer, 
        /// cash drawer will send pulse or no response if drawer is opened or drawer not connected.
        /// As no feedback is received when the Cash Drawer is opened, but a pulse is generated when the Drawer is closed,
        /// ring the cash register to check if the Cash Drawer is open.
        /// Hence this method can use only for CheckHealth - External Test. 
        /// </summary>
        private bool ISDrawerOpenDirect()
        {
            // Reads the status without parking the monitor thread; only MutexUsbFree keeps it from
            // colliding with a poll. Returns false when the drawer reports closed, when the mutex
            // or port is unavailable, or when an exception occurs.
            byte[] actualStatus = new byte[20];
            byte dat1;

            bool drawerOpen = false;
            bool MutexHold = false;
             bool UsbPortOpen = false;
            try
            {
                MutexHold = MutexUsbFree.WaitOne(1000, false);
                Debug.WriteLine("Acquiring result is" + MutexHold.ToString());
                if (MutexHold)
                {
                    if (this.TryToOpenPort())
                    {
                        // The local copy records that this call opened the port, so the catch
                        // closes only a handle it opened.
                        UsbPortOpen = USBPortOpen;

                        newUSBDriver.DrawerStatus( newUSBDriver.DrawerId, ref actualStatus);
                        // Bit 0 of status byte 1 holds the state. Example: 0x03 & 0x01 = 1,
                        // closed; 0x02 & 0x01 = 0, open.
                        dat1 = actualStatus[1];
                        dat1 &= 0x01;// 1- closed; 0-opened

                        if (dat1 == 1)
                        {
                            drawerOpen = false; // Drawer is closed
                        }
                        else
                            drawerOpen = true; // Drawer is opened

                        newUSBDriver.CloseUSBDevice();
                    }
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                }
            }
            catch(Exception e)
            {
                if(UsbPortOpen)
                {
                    newUSBDriver.CloseUSBDevice();
                    USBPortOpen = false;
                }
                if (MutexHold)
                {
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                    MutexHold = false;
                }
            }
            return drawerOpen;
        }

        /// <summary>
        /// To check if the Drawer device is present.
        /// </summary>
        private bool IsDevicepresent()
        {
            // Presence is the boolean returned by a status read for this drawer id; the status
            // bytes themselves are ignored. Like ISDrawerOpenDirect, it relies on MutexUsbFree
            // alone and does not park the monitor.
            int[] read = new int[20];
            int x = newUSBDriver.DrawerId;
            bool present = false;
            byte[] actualStatus = new byte[20];

            bool MutexHold = false;
            bool UsbPortOpen = false;
            try
            {
                MutexHold = MutexUsbFree.WaitOne(1000, false);
                Debug.WriteLine("Acquiring result is" + MutexHold.ToString());
                if (MutexHold)
                {
                    if (this.TryToOpenPort())
                    {
                        UsbPortOpen = USBPortOpen;
                        present = newUSBDriver.DrawerStatus(newUSBDriver.DrawerId, ref actualStatus);
                        newUSBDriver.CloseUSBDevice();
                    }
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                }
            }
            catch
            {
                if (UsbPortOpen)
                {
                    newUSBDriver.CloseUSBDevice();
                    USBPortOpen = false;
                }
                if (MutexHold)
                {
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                    MutexHold = false;
                }
            }
            return present;
        }
        /// <summary>
        /// Waits for the drawer to close after checking that the beep parameters are not negative.
        /// </summary>
        public override void WaitForDrawerClose(int BeepTimeout, int BeepFrequency, int BeepDuration, int BeepDelay)
        {
            string value = "" ;
            bool setvalue = false;
            // The base wait runs only when all four beep values are non-negative. Otherwise the
            // branches find the first negative parameter in the order Timeout, Frequency,
            // Duration, Delay, and each branch appends any later negative ones before throwing
            // Illegal. Example: 5, -1, -2, 0 reaches the BeepTimeout >= 0 branch and yields
            // BeepFrequency ,BeepDuration , Values are negative or not  valid numbers.
            if ((BeepTimeout >= 0) && (BeepFrequency >= 0) && (BeepDuration >= 0) && (BeepDelay >= 0))
                base.WaitForDrawerClose(BeepTimeout, BeepFrequency, BeepDuration, BeepDelay);

            else if ((BeepTimeout >= 0) && (BeepFrequency >= 0) && (BeepDuration >= 0))
            {
                value = "BeepDelay ,";
                if (setvalue )
                    value += " Values are negative or not  valid numbers. ";
                else
                    value += " Value is negative or not a valid number. ";
                throw new PosControlException(value, ErrorCode.Illegal);
            }
            else if ((BeepTimeout >= 0) && (BeepFrequency >= 0))
            {
                value = "BeepDuration ,";
                if (BeepDelay < 0)
                {
                    value += "BeepDelay ,";
                    setvalue = true;
                }
                if (setvalue )
                    value += " Values are negative or not  valid numbers. ";
                else
                    value += " Value is negative or not a valid number. ";
                throw new PosControlException(value, ErrorCode.Illegal);
            }
            else if (BeepTimeout >= 0)
            {
                value = "BeepFrequency ,";
                if (BeepDuration < 0)
                {
                    value += "BeepDuration ,";
                    setvalue = true;
                }
                if (BeepDelay < 0)
                {
                    value += "BeepDelay ,";
                    setvalue = true;
                }
                if (setvalue )
                    value += " Values are negative or not  valid numbers. ";
                else
                    value += " Value is negative or not a valid number. ";
                throw new PosControlException(value, ErrorCode.Illegal);
            }
            else
            {
                value = "BeepTimeout ,";
                if (BeepFrequency < 0)
                {
                    value += "BeepFrequency ,";
                    setvalue = true;
                }
                if (BeepDuration < 0)
                {
                    value += "BeepDuration ,";
                    setvalue = true;
                }
                if (BeepDelay < 0)
                {
                    value += "BeepDelay ,";
                    setvalue = true;
                }

                if (setvalue )
                    value += " Values are negative or not  valid numbers. ";
                else
                    value += " Value is negative or not a valid number. ";
                throw new PosControlException(value, ErrorCode.Illegal);
            }
        }
        

        #region Device Contention
        /// <summary>
        /// To check and wait till other Instances or processes have free access to the dll.
        /// </summary>
        private bool IsDrawerFree()
        {
            // Polls the wrapper's DrawerClaimed flag up to 100 times with 1 ms sleeps. Example:
            // the flag clears on the fifth check, count is 5 and the result is true; if it is
            // still set on the 100th check, count reaches 100 and the result is false.
            int count = 0;
            do
            {
                count++;
                Thread.Sleep(1);
            }
            while (newUSBDriver.DrawerClaimed && count < 100);
            if (count < 100)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion Contention
        #region Statistics
        /// <summary>
        /// Reads each statistic from the device and stores it in the base's cache under the same
        /// name; the caller must already hold MutexUsbFree with the port open. A value is read only
        /// while its flag is false, and every flag is set after the first pass, so only pass one
        /// talks to the device; passes two and three just sleep, making a call last about 3 s.
        /// </summary>
        void SetUPOSStats()
        {
            int counter = 3;
            // Counter flags are cleared on every call so counters are reread each time, while
            // identity flags carry over until Open clears them.
            IsHoursPoweredGot = IsCommunicationErrorGot = IsGoodOpenCountGot = IsFailedOpenCountGot = false;
            while (counter > 0)
            {
                if (!IsHoursPoweredGot)
                    this.SetStatisticValue("HoursPoweredCount", newUSBDriver.DrawerRetrieveStatistic(newUSBDriver.DrawerId, "HoursPoweredCount"));
                IsHoursPoweredGot = true;

                if (!IsCommunicationErrorGot)
                    this.SetStatisticValue("CommunicationErrorCount", newUSBDriver.DrawerRetrieveStatistic(newUSBDriver.DrawerId, "CommunicationErrorCount"));
                IsCommunicationErrorGot = true;

                if (!IsGoodOpenCountGot)
                    this.SetStatisticValue("DrawerGoodOpenCount", newUSBDriver.DrawerRetrieveStatistic(newUSBDriver.DrawerId, "DrawerGoodOpenCount"));
                IsGoodOpenCountGot = true;

                if (!IsFailedOpenCountGot)
                    this.SetStatisticValue("DrawerFailedOpenCount", newUSBDriver.DrawerRetrieveStatistic(newUSBDriver.DrawerId, "DrawerFailedOpenCount"));
                IsFailedOpenCountGot = true;

                if (!IsManufacturerNameGot)
                    this.SetStatisticValue("ManufacturerName", newUSBDriver.DrawerRetrieveStatistic(newUSBDriver.DrawerId, "ManufacturerName"));
                IsManufacturerNameGot = true;

                if (!IsModelNameGot)
                    this.SetStatisticValue("ModelName", newUSBDriver.DrawerRetrieveStatistic(newUSBDriver.DrawerId, "ModelName"));
                IsModelNameGot = true;

                if (!IsSerialNumberGot)
                    this.SetStatisticValue("SerialNumber", newUSBDriver.DrawerRetrieveStatistic(newUSBDriver.DrawerId, "SerialNumber"));
                IsSerialNumberGot = true;

                if (!IsManufactureDateGot)
                    this.SetStatisticValue("ManufactureDate", newUSBDriver.DrawerRetrieveStatistic(newUSBDriver.DrawerId, "ManufactureDate"));
                IsManufactureDateGot = true;

                if (!IsMechanicalRevisionGot)
                    this.SetStatisticValue("MechanicalRevision", newUSBDriver.DrawerRetrieveStatistic(newUSBDriver.DrawerId, "MechanicalRevision"));
                IsMechanicalRevisionGot = true;

                if (!IsFirmwareRevisionGot)
                    this.SetStatisticValue("FirmwareRevision", newUSBDriver.DrawerRetrieveStatistic(newUSBDriver.DrawerId, "FirmwareRevision"));
                IsFirmwareRevisionGot = true;

                if (!IsInterfaceGot)
                    this.SetStatisticValue("Interface", newUSBDriver.DrawerRetrieveStatistic(newUSBDriver.DrawerId, "Interface"));
                IsInterfaceGot = true;

                if (!IsUnifiedPOSVersionGot)
                    this.SetStatisticValue("UnifiedPOSVersion", newUSBDriver.DrawerRetrieveStatistic(newUSBDriver.DrawerId, "UnifiedPOSVersion"));
                IsUnifiedPOSVersionGot = true;

                if (!IsDeviceCategoryGot)
                    this.SetStatisticValue("DeviceCategory", newUSBDriver.DrawerRetrieveStatistic(newUSBDriver.DrawerId, "DeviceCategory"));
                IsDeviceCategoryGot = true;
                if (!IsInstallationDateGot)
                    this.SetStatisticValue("InstallationDate", newUSBDriver.DrawerRetrieveStatistic(newUSBDriver.DrawerId, "InstallationDate"));
                IsInstallationDateGot = true;

                Thread.Sleep(1000);

                counter--;


            }
            Debug.WriteLine("Out of  UPOS SStats");
        }

        /// <summary>
        /// Retrieves all previously defined statistics for the device.
        /// </summary>        
        /// <returns>The device's vendor defined XML statistics string.</returns>
       
        public override string RetrieveStatistics()
        {
            // Refreshes every statistic from the device under the handshake, then returns the
            // base's XML; if the mutex or port cannot be obtained, the refresh is skipped silently
            // and the previously cached values are returned.
            bool MutexHold = false;
            bool UsbPortOpen = false;

            try
            {
                Debug.WriteLine("Wait Value is " + waitForDrawerMonitorSuspend());

                MutexHold = MutexUsbFree.WaitOne(1000, false);
                Debug.WriteLine("Acquiring result is" + MutexHold.ToString());
                if (MutexHold)
                {
                    if (this.TryToOpenPort())
                    {
                        UsbPortOpen = USBPortOpen;
                        SetUPOSStats();

                        newUSBDriver.CloseUSBDevice();
                    }
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                }
            }
            catch (Exception e)
            {
                if (UsbPortOpen)
                {
                    newUSBDriver.CloseUSBDevice();
                    USBPortOpen = false;
                }
                if (MutexHold)
                {
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                    MutexHold = false;
                }
                throw new PosControlException(e.ToString(), ErrorCode.Illegal);

            }
            finally
            {
                DrawerMonitorResume.Set();
                Debug.WriteLine("Set the Drawer Resume Event");
            }
            return base.RetrieveStatistics();
        }

        /// <summary>
        /// Retrieves all previously defined statistics for the device.
        /// The values returned from the physical device should not be cached by the service object.
        /// Retrieves all previously defined statistics for the device.
        /// </summary>
        /// <param name = "statistics">Required statistics.</param>
        /// <returns>The device's vendor defined XML statistics string.</returns>
        public override string RetrieveStatistics(StatisticCategories statistics)
        {
            // For All and Upos the cache is refreshed from the device first; Manufacturer triggers
            // no device read, so its result comes from the cache. The base then builds the XML for
            // the requested category.
            bool MutexHold = false;
            bool UsbPortOpen = false;
            try
            {
                Debug.WriteLine("Wait Value is " + waitForDrawerMonitorSuspend());

                MutexHold = MutexUsbFree.WaitOne(1000, false);
                Debug.WriteLine("Acquiring result is" + MutexHold.ToString());
                if (MutexHold)
                {
                    if (this.TryToOpenPort())
                    {
                        UsbPortOpen = USBPortOpen;
                        if (statistics == StatisticCategories.All || statistics == StatisticCategories.Upos)
                            SetUPOSStats();
                        else if (statistics == StatisticCategories.Manufacturer)
                        {
                        }
                        newUSBDriver.CloseUSBDevice();
                    }
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                }               
            }
            catch (Exception e)
            {
                if (UsbPortOpen)
                {
                    newUSBDriver.CloseUSBDevice();
                    USBPortOpen = false;
                }
                if (MutexHold)
                {
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                    MutexHold = false;
                }
                throw new PosControlException(e.ToString(), ErrorCode.Illegal);
            }
            finally
            {
                DrawerMonitorResume.Set();
                Debug.WriteLine("Set the Drawer Resume Event");
            }
            return base.RetrieveStatistics(statistics);
        }

        /// <summary>
        /// Retrieves the value of an individual statistic as a string.
        /// The values returned from the physical device should not be cached by the service object.
        /// </summary>
        /// <param name="statistic">The name of the statistic to be retrieved.</param>
        /// <returns>The device's vendor defined XML statistics string.</returns>
        public override string RetrieveStatistic(string statistic)
        {
            // Reads one counter from the device into the cache, then returns the base's XML for
            // it.
            bool MutexHold = false;
            bool UsbPortOpen = false;
            try
            {

                // Only the four counters and the empty name pass, so identity names such as
                // ModelName are rejected here even though SetUPOSStats caches them. The throw
                // lands in this method's own catch and is rethrown with the full exception text as
                // its message.
                if (!ValidateStatisticsName(statistic))
                    throw new PosControlException("Statistic Names given are incorrect ", ErrorCode.Illegal);

                // An empty name means all statistics and goes to the no-argument overload, which
                // runs its own handshake.
                if (statistic == "")
                    return this.RetrieveStatistics();

                Debug.WriteLine("Wait Value is " + waitForDrawerMonitorSuspend());

                MutexHold = MutexUsbFree.WaitOne(1000, false);
                Debug.WriteLine("Acquiring result is" + MutexHold.ToString());
                if(MutexHold)
                {
                    if (this.TryToOpenPort())
                    {
                        UsbPortOpen = USBPortOpen;

                        // The value read from the device replaces the cached one before the XML is
                        // built.
                        base.SetStatisticValue(statistic, newUSBDriver.DrawerRetrieveStatistic(newUSBDriver.DrawerId, statistic));
                        Thread.Sleep(10);
                        newUSBDriver.CloseUSBDevice();
                    }
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                }
                

            }
            catch (Exception e)
            {
                if (UsbPortOpen )
                {
                    newUSBDriver.CloseUSBDevice();
                    USBPortOpen = false;
                }
                if (MutexHold)
                {
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                    MutexHold = false;
                }
                throw new PosControlException(e.ToString(), ErrorCode.Illegal);
            }
            finally
            {
                DrawerMonitorResume.Set();
                Debug.WriteLine("Set the Drawer Resume Event");
            }
            return base.RetrieveStatistic(statistic);
        }

        /// <summary>
        /// Retrieves an array of statistics for the device.
        /// The values returned from the physical device should not be cached by the service object.
        /// </summary>
        /// <param name="statistics">A list of statistics to be retrieved.</param>
        /// <returns>The device's vendor defined XML statistics string.</returns>
        public override string RetrieveStatistics(string[] statistics)
        {
            // A single empty name stands for all statistics; any other list must contain only
            // valid counter names.
            bool MutexHold = false;
            bool statValid = false;
            bool UsbPortOpen = false;
            try
            {
                // For the single empty name, a full refresh runs here through the no-argument
                // overload, whose XML is not used, and again through SetUPOSStats in the loop
                // below; statValid stays false, so the final XML covers all statistics.
                if (statistics.Length == 1 && statistics[0] == "")
                {
                    Debug.WriteLine("Caught the Exception!!!");
                    this.RetrieveStatistics();
                }
                else
                {
                    if (!ValidateStatisticsName(statistics))
                        throw new PosControlException("Statistic Names given are incorrect ", ErrorCode.Illegal);
                }

                Debug.WriteLine("Wait Value is " + waitForDrawerMonitorSuspend());

                MutexHold = MutexUsbFree.WaitOne(1000, false);
                Debug.WriteLine("Acquiring result is" + MutexHold.ToString());

                if (MutexHold)
                {
                    if (this.TryToOpenPort())
                    {
                        UsbPortOpen = USBPortOpen;
                        int x = newUSBDriver.DrawerId;
                        for (int i = 0; i < statistics.Length; i++)
                        {
                            if (statistics[0] == "" && statistics.Length == 1)
                            {
                                SetUPOSStats();
                                statValid = false;
                            }
                            else
                            {
                                base.SetStatisticValue(statistics[i], newUSBDriver.DrawerRetrieveStatistic(newUSBDriver.DrawerId, statistics[i]));
                                statValid = true; 
                            }
                        }
                        Thread.Sleep(10);
                        newUSBDriver.CloseUSBDevice();
                    }
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                }

            }
            catch (Exception e)
            {
                if (UsbPortOpen)
                {
                    newUSBDriver.CloseUSBDevice();
                    USBPortOpen = false;
                }
                if (MutexHold)
                {
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                    MutexHold = false;
                }
                throw new PosControlException(e.ToString(), ErrorCode.Illegal);
            }
            finally
            {
                DrawerMonitorResume.Set();
                Debug.WriteLine("Set the Drawer Resume Event");
            }
            // statValid is true only when named statistics were read; otherwise, including when
            // the mutex or port was unavailable, the XML for all statistics is returned.
            if (statValid)
                return base.RetrieveStatistics(statistics);
            else
                return base.RetrieveStatistics();
        }

        /// <summary>
        ///  This method is used to check whether the statistics name is valid or not. 
        /// </summary>       
        /// <param name="statistic"></param>
        /// <returns>returns true if the given string is a valid statistic name,else returns false</returns>
        bool ValidateStatisticsName(string statistic)
        {
            // Accepts exactly the four counter names and the empty string, which other methods
            // treat as all statistics; matching is case-sensitive.
            bool retVal = true;

            switch (statistic)
            {
                case "HoursPoweredCount":
                case "DrawerGoodOpenCount":
                case "DrawerFailedOpenCount":
                case "CommunicationErrorCount":
                case "":
                    break;
                default:                    
                    retVal = false;
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// True only if every element passes; an empty array passes.
        /// </summary>
        bool ValidateStatisticsName(string[] statistics)
        {
            bool retVal = true;
            for (int i = 0; i < statistics.Length; i++)
            {
                if ( ! ValidateStatisticsName(statistics[i]) )
                    return false;
            }
            return retVal;
        }
        /// <summary>
        /// Same check applied to the Name of each Statistic.
        /// </summary>
        bool ValidateStatisticsName(Statistic[] statistics)
        {
            bool retVal = true;


            for (int i = 0; i < statistics.Length; i++)
            {
                if (!ValidateStatisticsName(statistics[i].Name))
                    return false;
            }
            return retVal;
        }
        /// <summary>
        /// Accepts a string holding a non-negative int: a non-string value fails the cast, a
        /// non-numeric or out-of-range string fails Convert.ToInt32, and a negative number throws.
        /// The catch tells its own negative error apart by its message text, since both kinds of
        /// throw pass through it, and turns every other failure into the not-a-valid-number
        /// message.
        /// </summary>
        bool ValidateStatisticsValue(object value)
        {
            string val = "";
            int retval;
            bool retVal = true;
            try
            {
                val = (string)value;
                retval = Convert.ToInt32(val);
                if (retval < 0)
                    throw new PosControlException("Specified statistic value cannot be written to the device as it is negative.", ErrorCode.Illegal);
            }
            catch (Exception e)
            {
                if (e.Message == "Specified statistic value cannot be written to the device as it is negative.")
                    throw new PosControlException(e.Message, ErrorCode.Illegal);
                throw new PosControlException("Specified statistic value cannot be written to the device as it is not a valid number. ", ErrorCode.Illegal);
            }
            return retVal;
        }

        /// <summary>
        /// Applies the same rule to each Statistic's Value, converting an int to its string first.
        /// A value of another type keeps val from the previous element, or the empty string for the
        /// first one, which Convert.ToInt32 rejects; a null Value makes GetType throw, and that
        /// ends in the not-a-valid-number message too.
        /// </summary>
        bool ValidateStatisticsValue(Statistic[] statistics)
        {
            int retval;
            bool retVal = true;
            string val = "";
            try
            {
                for (int i = 0; i < statistics.Length; i++)
                {
                    Type valType = statistics[i].Value.GetType();

                    if (valType == Type.GetType("System.String"))
                        val = (string)statistics[i].Value;
                    else if (valType == Type.GetType("System.Int32"))
                        val = Convert.ToString((int)statistics[i].Value);

                    retval = Convert.ToInt32(val);
                    if (retval < 0)
                        throw new PosControlException("Specified statistic value cannot be written to the device as it is negative.", ErrorCode.Illegal);

                }
            }
            catch (Exception e)
            {
                if (e.Message == "Specified statistic value cannot be written to the device as it is negative.")
                    throw new PosControlException(e.Message, ErrorCode.Illegal);
                throw new PosControlException("Specified statistic value cannot be written to the device as it is not a valid number. ", ErrorCode.Illegal);
            }
            return retVal;
        }

        /// <summary>
        /// Returns Value fro node with given stat
        /// </summary>
        /// <param name="stat">Stat Name</param>
        /// <returns></returns>
        private string RetrieveXMLNodeVal(string stat)
        {
            // Gets the current value of one statistic by calling the public RetrieveStatistic, so
            // each call makes a full device read with its own handshake, then returns the text of
            // the first Value element in the XML. Names that RetrieveStatistic rejects make this
            // throw.
            XmlDocument statXmlDoc = new XmlDocument();
            // A null resolver keeps the parser from fetching external resources named in the
            // document.
            statXmlDoc.XmlResolver = null;
            statXmlDoc.LoadXml(this.RetrieveStatistic(stat));
            XmlNodeList statValXmlNode = statXmlDoc.GetElementsByTagName("Value");
            return statValXmlNode[0].InnerText;
        }

        /// <summary>
        /// Updates the value of an individual statistic for the device.
        /// The values sent to the physical device can be cached by the service object.
        /// </summary>           
        /// <param name="name">Statistic name.</param>
        /// <param name="value">Statistic value.</param>       
        public override void UpdateStatistic(string name, object value)
        {
            bool MutexHold = false;
            bool UsbPortOpen = false;

            string stat = "";

            int retval;

            // The current value is fetched before anything changes so the cache can be rolled
            // back; an invalid name throws here, before the cache is touched.
            string prevVal = RetrieveXMLNodeVal(name);
            // The cache is updated first and the device afterwards; any later failure restores
            // prevVal into the cache.
            base.UpdateStatistic(name, value);

            try
            {
                // Only string and int values are converted; any other type leaves stat empty,
                // which Int32.Parse rejects, ending in the generic incorrect-values message.
                Type valType = value.GetType();

                if (valType == Type.GetType("System.String"))
                    stat = (string)value;
                else if (valType == Type.GetType("System.Int32"))
                    stat = Convert.ToString((int)value);

                //checks for overflow
                retval = Int32.Parse(stat);
                if (retval > Int32.MaxValue)
                {
                    throw new PosControlException("Statistic Values given are out of range  ", ErrorCode.Illegal);
                }

                if (!ValidateStatisticsName(name))
                    throw new PosControlException("Statistic Names given are incorrect ", ErrorCode.Illegal);
                // The return value is not needed, because a bad value throws. Example: "-3" parses
                // to -3 and passes the name check, then throws the negative message here; the
                // catch rolls back and, since that message is not one of the two it passes
                // through, reports Statistic Values given are incorrect.
                ValidateStatisticsValue(stat);



                Debug.WriteLine("Wait Value is " + waitForDrawerMonitorSuspend());

                MutexHold = MutexUsbFree.WaitOne(1000, false);
                Debug.WriteLine("Acquiring result is" + MutexHold.ToString());

                if (MutexHold)
                {
                    if (this.TryToOpenPort())
                    {
                        UsbPortOpen = USBPortOpen;

                        // The device is written only with the mutex held and the port open; if
                        // either is unavailable, the method returns with the cache already holding
                        // the new value.
                        newUSBDriver.UpdateDrawerStat(name, stat, newUSBDriver.DrawerId);

                        newUSBDriver.CloseUSBDevice();
                    }
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                }

                

            }
            catch (Exception e)
            {
                if (UsbPortOpen)
                {
                    newUSBDriver.CloseUSBDevice();
                    USBPortOpen = false;
                }
                if (MutexHold)
                {
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                    MutexHold = false;
                }
                // Restores the value read at the start; only the name and out-of-range messages
                // pass through, and every other error becomes the generic message.
                base.UpdateStatistic(name, prevVal);
                if ( e.Message == "Statistic Names given are incorrect " || e.Message == "Statistic Values given are out of range  " )
                    throw new PosControlException(e.Message, ErrorCode.Illegal);
                throw new PosControlException("Statistic Values given are incorrect ", ErrorCode.Illegal);
            }
            finally
            {
                DrawerMonitorResume.Set();
                Debug.WriteLine("Set the Drawer Resume Event");
            }
        }

        /// <summary>
        /// Updates the value of a list of statistics for the device.
        /// The values sent to the physical device can be cached by the service object.
        /// </summary>
        /// <param name="statistics">Array of name/value pairs.</param>           
        public override void UpdateStatistics(Statistic[] statistics)
        {
            bool MutexHold = false;
            bool UsbPortOpen = false;
            int retval;
            // an empty name stands for all the drawer's statistics: each keeps its own old value
            Statistic[] saved = statistics;
            // saved is the caller's own array unless the single empty name is given; then it lists
            // the four counters with null values that are filled from the device below.
            if (statistics[0].Name == "" && statistics.Length == 1)
                saved = new Statistic[] { new Statistic("HoursPoweredCount", null), new Statistic("DrawerGoodOpenCount", null), new Statistic("DrawerFailedOpenCount", null), new Statistic("CommunicationErrorCount", null) };
            object[] prevVal = new object[saved.Length];
            for (int i = 0; i < saved.Length; i++)
                prevVal[i] = RetrieveXMLNodeVal(saved[i].Name);
            base.UpdateStatistics(statistics);
            string val = "";
            
            try
            {
                // Validation runs after the cache update, so a rejected name is rolled back in the
                // catch.
                if (!ValidateStatisticsName(statistics))
                {
                    throw new PosControlException("Statistic Names given are incorrect ", ErrorCode.Illegal);
                }
                ValidateStatisticsValue(statistics);
                

                Debug.WriteLine("Wait Value is " + waitForDrawerMonitorSuspend());
                MutexHold = MutexUsbFree.WaitOne(1000, false);
                Debug.WriteLine("Acquiring result is" + MutexHold.ToString());
                if (MutexHold)
                {
                    if (this.TryToOpenPort())
                    {
                        UsbPortOpen = USBPortOpen;
                        for (int i = 0; i < statistics.Length; i++)
                        {
                            // Each value is converted again to a string here, the same way
                            // ValidateStatisticsValue did, before it is sent.
                            Type valType = statistics[i].Value.GetType();

                            if (valType == Type.GetType("System.String"))
                                val = (string)statistics[i].Value;
                            else if (valType == Type.GetType("System.Int32"))
                                val = Convert.ToString((int)statistics[i].Value);

                            retval = Int32.Parse(val);

                                if (retval > Int32.MaxValue)
                                {
                                    throw new PosControlException("Statistic Values given are out of range  ", ErrorCode.Illegal);
                                }

                                // For the single empty name, the value goes to the wrapper with
                                // the empty name, and the loop runs only once because Length is 1.
                                if (statistics[0].Name == "" && statistics.Length == 1)
                                {
                                    //No need to Validate anything since Statistics string contains ""
                                    newUSBDriver.UpdateDrawerStat(statistics[0].Name, val, newUSBDriver.DrawerId);
                                    }
                                else
                                {
                                    newUSBDriver.UpdateDrawerStat(statistics[i].Name, val, newUSBDriver.DrawerId);
                                }
                        }
                        newUSBDriver.CloseUSBDevice();
                    }
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                }

            }
            catch (Exception e)//setting the statistics to previous value when error occured
            {
                if (UsbPortOpen)
                {
                    newUSBDriver.CloseUSBDevice();
                    USBPortOpen = false;
                }
                if (MutexHold)
                {
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                    MutexHold = false;
                }
                // Old values are written into saved before the base update; when saved is the
                // caller's array, the caller's Statistic objects end up holding the old values.
                for (int i = 0; i < saved.Length; i++)
                    saved[i].Value = prevVal[i];
                base.UpdateStatistics(saved);
                if (e.Message == "Statistic Names given are incorrect " || e.Message == "Statistic Values given are out of range  ")
                    throw new PosControlException(e.Message, ErrorCode.Illegal);
                throw new PosControlException("Statistic Values given are incorrect ", ErrorCode.Illegal);
            }
            finally
            {
                DrawerMonitorResume.Set();
                Debug.WriteLine("Set the Drawer Resume Event");
            }
        }

        /// <summary>
        /// Updates the value of the specified category of statistics for the device.
        /// The values returned from the physical device should not be cached by the service object.
        /// </summary>
        /// <param name="statistics">Statistics category.</param>
        /// <param name="value">Statistic value.</param>
        public override void UpdateStatistics(StatisticCategories statistics, object value)
        {
            bool MutexHold = false;
            bool UsbPortOpen = false;
           int retval;

           // The four counters are captured in the order noted, each through a full device read,
           // before the cache changes.
           string[] prevVal = new string[4];// GoodCount,FailedCount,HoursCount,CommErrCount
           prevVal[0] = RetrieveXMLNodeVal("DrawerGoodOpenCount");
           prevVal[1] = RetrieveXMLNodeVal("DrawerFailedOpenCount");
           prevVal[2] = RetrieveXMLNodeVal("HoursPoweredCount");
           prevVal[3] = RetrieveXMLNodeVal("CommunicationErrorCount");

            base.UpdateStatistics(statistics,value);
            try
            {
                string val = "";

                // Same string-or-int conversion as UpdateStatistic; any other type leaves val
                // empty and parsing fails.
                Type valType = value.GetType();

                if (valType == Type.GetType("System.String"))
                    val = (string)value;
                else if (valType == Type.GetType("System.Int32"))
                    val = Convert.ToString((int)value);
                
                //checks for overflow
                retval = Int32.Parse(val);
                if (retval > Int32.MaxValue)
                {
                    throw new PosControlException("Statistic Values given are out of range  ", ErrorCode.Illegal);
                }

                Debug.WriteLine("Wait Value is " + waitForDrawerMonitorSuspend());

                MutexHold = MutexUsbFree.WaitOne(1000, false);
                Debug.WriteLine("Acquiring result is" + MutexHold.ToString());
                if (MutexHold)
                {
                    if (this.TryToOpenPort())
                    {
                        UsbPortOpen = USBPortOpen;
                        // All and Upos write the one value to all four counters on the device.
                        // Manufacturer throws inside this block with the mutex held and the port
                        // open, and the catch closes and releases both before rolling back.
                        if (statistics == StatisticCategories.All || statistics == StatisticCategories.Upos)
                        {
                            newUSBDriver.UpdateDrawerStat("DrawerFailedOpenCount", val, newUSBDriver.DrawerId);
                            newUSBDriver.UpdateDrawerStat("DrawerGoodOpenCount", val, newUSBDriver.DrawerId);
                            newUSBDriver.UpdateDrawerStat("HoursPoweredCount", val, newUSBDriver.DrawerId);
                            newUSBDriver.UpdateDrawerStat("CommunicationErrorCount", val, newUSBDriver.DrawerId);
                        }
                        else if (statistics == StatisticCategories.Manufacturer)
                        {
                            throw new PosControlException(" Manufacturer statistics not present in the device", ErrorCode.Illegal);
                        }
                        newUSBDriver.CloseUSBDevice();
                    }
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                }
                
            }
            catch (Exception e) //setting the statistics to previous value when error occured
            {
                if (UsbPortOpen)
                {
                    newUSBDriver.CloseUSBDevice();
                    USBPortOpen = false;
                }
                if (MutexHold)
                {
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                    MutexHold = false;
                }

                // Rollback goes counter by counter through base.UpdateStatistic, whatever category
                // was given.
                base.UpdateStatistic("DrawerGoodOpenCount",prevVal[0]);
                base.UpdateStatistic("DrawerFailedOpenCount",prevVal[1]);
                base.UpdateStatistic("HoursPoweredCount",prevVal[2]);
                base.UpdateStatistic("CommunicationErrorCount", prevVal[3]);

                // Three messages pass through, including the Manufacturer one; the rest become the
                // generic message.
                if (e.Message == "Statistic Names given are incorrect " || e.Message == "Statistic Values given are out of range  " || e.Message == " Manufacturer statistics not present in the device")
                    throw new PosControlException(e.Message, ErrorCode.Illegal);
                throw new PosControlException("Statistic Values given are incorrect ", ErrorCode.Illegal);
            }
            finally 
            {
                DrawerMonitorResume.Set();
                Debug.WriteLine("Set the Drawer Resume Event");
            }
        }

        /// <summary>
        /// Resets all the updateable statistics to their default values.
        /// </summary>
        public override void ResetStatistics()
        {
            // Resets all counters on the device, then in the cache. The cache reset runs only if
            // no exception escaped; if the mutex or port was unavailable, the device is left as it
            // was while the cache is still reset.
            bool MutexHold = false;
            bool UsbPortOpen = false;

            try
            {
                Debug.WriteLine("Wait Value is " + waitForDrawerMonitorSuspend());

                MutexHold = MutexUsbFree.WaitOne(1000, false);
                Debug.WriteLine("Acquiring result is" + MutexHold.ToString());
                
                if (MutexHold)
                {
                    if (this.TryToOpenPort())
                    {
                        UsbPortOpen = USBPortOpen;
                        newUSBDriver.ResetDrawerStat(newUSBDriver.DrawerId);
                        newUSBDriver.CloseUSBDevice();
                    }
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                }
            }
            catch (Exception e)
            {
                if (UsbPortOpen)
                {
                    newUSBDriver.CloseUSBDevice();
                    USBPortOpen = false;
                }
                if (MutexHold)
                {
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                    MutexHold = false;
                }
                throw new PosControlException(e.ToString(), ErrorCode.Illegal);
            }
            finally
            {
                DrawerMonitorResume.Set();
                Debug.WriteLine("Set the Drawer Resume Event");
            }
            base.ResetStatistics();
        }
        
        /// <summary>
        /// Resets an individual statistic back to its default value.
        /// </summary>
        /// <param name="statistic"> Specific statistic.</param>
        public override void ResetStatistic(string statistic)
        {
            // The name goes to the device without validation here; the base reset runs only after
            // the device step returns normally.
            bool MutexHold = false;
            bool UsbPortOpen = false;

            try
            {
                Debug.WriteLine("Wait Value is " + waitForDrawerMonitorSuspend());

                MutexHold = MutexUsbFree.WaitOne(1000, false);
                Debug.WriteLine("Acquiring result is" + MutexHold.ToString());
                
                if (MutexHold)
                {
                    if (this.TryToOpenPort())
                    {
                        UsbPortOpen = USBPortOpen;
                        newUSBDriver.ResetDrawerStat(statistic, newUSBDriver.DrawerId);

                        newUSBDriver.CloseUSBDevice();
                    }
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                }
            }
            catch (Exception e)
            {
                if (UsbPortOpen)
                {
                    newUSBDriver.CloseUSBDevice();
                    USBPortOpen = false;
                }
                if (MutexHold)
                {
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                    MutexHold = false;
                }
                throw new PosControlException(e.ToString(), ErrorCode.Illegal);
            }
            finally
            {
                DrawerMonitorResume.Set();
                Debug.WriteLine("Set the Drawer Resume Event");
            }
            base.ResetStatistic(statistic);
        }

        /// <summary>
        /// Resets an array of statistics back to their default values.
        /// </summary>
        public override void ResetStatistics(string[] statistics)
        {
            // Unlike the first two reset overloads, the cache is reset before validation and
            // device work, so a rejected name or a device failure leaves the cache reset but the
            // device unchanged.
            base.ResetStatistics(statistics);
            bool MutexHold = false;
            bool UsbPortOpen = false;

            try
            {
                if (!ValidateStatisticsName(statistics))
                {
                    throw new PosControlException("Statistic Names given are incorrect ", ErrorCode.Illegal);
                }

                Debug.WriteLine("Wait Value is " + waitForDrawerMonitorSuspend());

                MutexHold = MutexUsbFree.WaitOne(1000, false);
                Debug.WriteLine("Acquiring result is" + MutexHold.ToString());
                if (MutexHold)
                {
                    if (this.TryToOpenPort())
                    {
                        UsbPortOpen = USBPortOpen;

                        for (int i = 0; i < statistics.Length; i++)
                        {
                            // A single empty name resets every statistic; otherwise each name is
                            // reset on its own.
                            if (statistics[i] == "" && statistics.Length == 1)
                                newUSBDriver.ResetDrawerStat(newUSBDriver.DrawerId);
                            else
                                newUSBDriver.ResetDrawerStat(statistics[i], newUSBDriver.DrawerId);
                        }
                        newUSBDriver.CloseUSBDevice();
                    }
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                }
            }
            catch (Exception e)
            {
                if (UsbPortOpen)
                {
                    newUSBDriver.CloseUSBDevice();
                    USBPortOpen = false;
                }
                if (MutexHold)
                {
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                    MutexHold = false;
                }
                throw new PosControlException(e.ToString(), ErrorCode.Illegal);
            }
            finally
            {
                DrawerMonitorResume.Set();
                Debug.WriteLine("Set the Drawer Resume Event");
            }
        }

        /// <summary>
        /// Resets the statistics of a specified category.
        /// </summary>
        public override void ResetStatistics(StatisticCategories statistics)
        {
            // The cache is reset first, as in the array overload; All and Upos then reset every
            // statistic on the device, while Manufacturer changes nothing there.
            base.ResetStatistics(statistics);
            bool MutexHold = false;
            bool UsbPortOpen = false;

            try
            {
                Debug.WriteLine("Wait Value is " + waitForDrawerMonitorSuspend());

                MutexHold = MutexUsbFree.WaitOne(1000, false);
                Debug.WriteLine("Acquiring result is" + MutexHold.ToString());
                if (MutexHold)
                {
                    if (this.TryToOpenPort())
                    {
                        UsbPortOpen = USBPortOpen;

                        if (statistics == StatisticCategories.All || statistics == StatisticCategories.Upos)
                            newUSBDriver.ResetDrawerStat(newUSBDriver.DrawerId);
                        else if (statistics == StatisticCategories.Manufacturer)
                        {
                        }
                        newUSBDriver.CloseUSBDevice();
                    }
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                }
            }
            catch (Exception e)
            {
                if (UsbPortOpen)
                {
                    newUSBDriver.CloseUSBDevice();
                    USBPortOpen = false;
                }
                if (MutexHold)
                {
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                    MutexHold = false;
                }
                throw new PosControlException(e.ToString(), ErrorCode.Illegal);
            }
            finally
            {
                DrawerMonitorResume.Set();
                Debug.WriteLine("Set the Drawer Resume Event");
            }
        }
        #endregion Statistics
        #endregion

        #region Drawer Monitor Thread
        /// <summary>
        /// To monitor the Drawer, every 400 ms
        /// </summary>
        private void DrawerMonitor()
        {
            // Runs until IsThreadRunning is cleared. Each pass either tries for Master or, once it
            // is owned, takes MutexUsbFree briefly and reads the drawer state into DrawerOpened;
            // then it checks for a park request and sleeps 400 ms.
            TimerInUse.Reset();
            // Remembers whether Open took Master, because a mutex can be released only by the
            // thread that owns it: Close releases Open's ownership, and this thread releases only
            // ownership it took itself.
            bool MasterFromOpen = MasterF;
            Debug.WriteLine("Drawer Timer enter");

            do
            {
                bool MutexHold = false;
                try
                {
                    if (!MasterF)
                    {
                        // An instance that is not the master retries on every pass with a 100 ms
                        // wait, so it takes over polling once the current owner releases Master.
                        MasterF = Master.WaitOne(100, false);
                        Debug.WriteLine("Drawer Acquiring Master in Timer result is" + MasterF.ToString() + System.DateTime.UtcNow);
                    }
                    else
                    {
                        // The 10 ms wait means a busy USB mutex only skips this poll instead of
                        // delaying the loop. The USB mutex is not tried in the pass that first
                        // wins Master, so polling starts on the next pass.
                        MutexHold = MutexUsbFree.WaitOne(10, false);
                        Debug.WriteLine("Drawer Acquiring in Timer result is" + MutexHold.ToString() + System.DateTime.Now);
                    }
                    if ( MasterF && MutexHold ) 
                    {
                        byte dat1;
                        byte[] actualStatus = new byte[120];
                        
                        Debug.WriteLine("Drawer Trying to Open port" + System.DateTime.Now);

                        if (TryToOpenPort())
                        {
                            Debug.WriteLine("Drawer TryToOpenPort" + System.DateTime.Now);
                            newUSBDriver.DrawerStatus(newUSBDriver.DrawerId, ref actualStatus);
                            // Same bit test as ISDrawerOpenDirect; the result is written to
                            // DrawerOpened on each successful poll.
                            dat1 = actualStatus[1];
                            dat1 &= 0x01;// 1- closed; 0-opened
                            if (dat1 == 1)
                            {
                                base.Properties.DrawerOpened = false;
                                Debug.WriteLine("Drawer closed drawer" + System.DateTime.Now);
                            }
                            else
                            {
                                base.Properties.DrawerOpened = true;
                                Debug.WriteLine("Drawer drawer opened" + System.DateTime.Now);
                            }


                            newUSBDriver.CloseUSBDevice();
                            USBPortOpen = false;
                            Debug.WriteLine("Drawer CloseUSBDevice" + System.DateTime.Now);
                        }
                        MutexUsbFree.ReleaseMutex();

                        Debug.WriteLine("Drawer Releasing the Mutex" + System.DateTime.Now);
                        Debug.WriteLine("Drawer Mutex released" + System.DateTime.Now);


                    }
                    // Park point of the handshake, reached on every pass whether or not this
                    // instance polls, so non-master instances can be parked too. PortNotInUse is
                    // set back to true to acknowledge the request before Suspended is signalled.
                    if (!PortNotInUse)
                    {
                        lock (this)
                        {
                            PortNotInUse = true;
                        }
                        Debug.WriteLine("Drawer Suspended Event Set" + System.DateTime.Now);
                        
                        DrawerMonitorSuspended.Set();
                        
                        Debug.WriteLine("Drawer Waiting for Resume Event" + System.DateTime.Now);
                        // Waits without limit for a caller to set Resume, then resets it for the
                        // next round. Resume is manual-reset and is reset only here, so a Set made
                        // while the thread is not parked stays signalled and lets the next park
                        // return at once.
                        DrawerMonitorResume.WaitOne(-1, true);
                        DrawerMonitorResume.Reset();
                        Debug.WriteLine("Drawer Resume Event Set" + System.DateTime.Now);
                    }
                }
                catch (Exception e)
                {
                    // On error only the port and mutex are released; the loop goes on with the
                    // next pass.
                    if (USBPortOpen)
                    {
                        newUSBDriver.CloseUSBDevice();
                    }
                    if (MutexHold)
                    {
                        MutexUsbFree.ReleaseMutex();
                        Debug.WriteLine("Drawer Releasing the Mutex");
                        MutexHold = false;
                    }
                }

                Thread.Sleep(400);
            } while (IsThreadRunning);
            if (MasterF && !MasterFromOpen)
            {
                Master.ReleaseMutex();
                MasterF=false;
            }
            // Tells Close, which waits on TimerInUse, that the thread has left its loop.
            TimerInUse.Set();
            Debug.WriteLine("Drawer Timer Exit");
        }

        /// <summary>
        /// Implementation of OpenDrawer,method to open the cash drawer through sending pulse to port
        /// </summary>
        protected override void OpenDrawerImpl()
        {
            // Overrides the base hook and is also called by the external health test. Parks the
            // monitor, takes MutexUsbFree for up to 1 s, sends the open command, reopens the port
            // to read the state into DrawerOpened, releases the mutex, resumes the monitor, then
            // waits up to 2 s for DrawerMonEvent. The result of that wait is only logged, so a
            // drawer that never reports open still returns normally.
            bool MutexHold = false;

            Debug.WriteLine("OpenDrawerImpl" + System.DateTime.Now);

            try
            {
                waitForDrawerMonitorSuspend();
                MutexHold = MutexUsbFree.WaitOne(1000, false);
                Debug.WriteLine("Acquiring in Open drawer result is" + MutexHold.ToString() + System.DateTime.Now);
                
                if (MutexHold)
                {
                    Debug.WriteLine("OpenDrawerImpl - PortFree" + System.DateTime.Now);
                    if (this.TryToOpenPort())
                    {
                        Debug.WriteLine("OpenDrawerImpl - TryToOpenPort" + System.DateTime.Now);
                        newUSBDriver.USBDrawerOpen(newUSBDriver.DrawerId);
                        newUSBDriver.CloseUSBDevice();
                    }
                    byte dat1;
                    byte[] actualStatus = new byte[120];
                    
                    Debug.WriteLine("Drawer Trying to Open port" + System.DateTime.Now);

                    // The port is opened a second time for the status read because the handle was
                    // closed right after the open command.
                    if (TryToOpenPort())
                    {
                        Debug.WriteLine("Drawer TryToOpenPort" + System.DateTime.Now);
                        newUSBDriver.DrawerStatus(newUSBDriver.DrawerId, ref actualStatus);
                        dat1 = actualStatus[1];
                        dat1 &= 0x01;// 1- closed; 0-opened
                        if (dat1 == 1)
                        {
                            base.Properties.DrawerOpened = false;
                            Debug.WriteLine("Drawer closed drawer" + System.DateTime.Now);
                        }
                        else
                        {
                            base.Properties.DrawerOpened = true;
                            Debug.WriteLine("Drawer drawer opened" + System.DateTime.Now);
                        }


                        newUSBDriver.CloseUSBDevice();
                        USBPortOpen = false;
                        Debug.WriteLine("Drawer CloseUSBDevice" + System.DateTime.Now);
                    }
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex" + System.DateTime.Now);
                    
                    // Resume is set here, before the 2 s wait, so polling is not held up during
                    // it; the finally block sets it again.
                    DrawerMonitorResume.Set();
                    Debug.WriteLine("Set the Drawer Resume Event" + System.DateTime.Now);

                    bool signaled = DrawerMonEvent.WaitOne(2000, true);
                    Debug.WriteLine("After Waiting for Drawer Monitor Event " + signaled);

                }
                else
                    throw new PosControlException("The drawer is in use by another application", ErrorCode.Busy);

            }
            catch (Exception e)
            {
                if (USBPortOpen)
                {
                    newUSBDriver.CloseUSBDevice();
                    USBPortOpen = false;
                }
                if (MutexHold)
                {
                    MutexUsbFree.ReleaseMutex();
                    Debug.WriteLine("Releasing the Mutex");
                    DrawerMonitorResume.Set();
                    Debug.WriteLine("Set the Drawer Resume Event" + System.DateTime.Now);
                    MutexHold = false;
                }
                // Rethrows with the original message, keeping the error code of a
                // PosControlException, such as Busy when the mutex was not obtained, and using
                // Illegal for any other exception.
                throw new PosControlException(e.Message, e is PosControlException ? ((PosControlException)e).ErrorCode : ErrorCode.Illegal);
            }
            finally
            {
                DrawerMonitorResume.Set();
            }
        }

        #region POSIFLEX_WEPOS_SO_Drawer_NOTINUSE
        /// <summary>
        /// Asks the monitor thread to park and waits up to 5 s for it. Clearing PortNotInUse is the
        /// request, and Suspended is reset so only a signal sent after this request counts. The
        /// return value tells whether the monitor parked in time; the caller must set
        /// DrawerMonitorResume afterwards.
        /// </summary>
        private bool waitForDrawerMonitorSuspend()
        {
            PortNotInUse = false;
            DrawerMonitorSuspended.Reset();
            Debug.WriteLine("Waiting for signal from Drawer Monitor");
            bool signal = DrawerMonitorSuspended.WaitOne(5000, false);
            Debug.WriteLine("Got signal from Drawer Monitor n PortNotinUse is " + PortNotInUse);
            return signal;
        }

        /// <summary>
        /// Keeps DrawerMonEvent in step with the latest reported state, so OpenDrawerImpl's wait
        /// ends as soon as an open report arrives.
        /// </summary>
        void CR4200_USB_OnDrawerStateChanged(object sender, DrawerStateChangedEventArgs e)
        {
            if (e.DrawerOpened)
                DrawerMonEvent.Set();
            else
                DrawerMonEvent.Reset();
        }
                #endregion
        #endregion

    }
}
