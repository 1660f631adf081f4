/*
 * Drives a USB line display through the USBDriver base class. The Epson command object writes its
 * output through WriteDataToDevice. The statistics overrides give each name an id and turn the
 * device's replies into text or counter values. GetCommandEmulationMode asks the display which
 * command set it emulates by a set-feature then get-feature round trip on the HID handle.
 */
using System;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    public class USBLineDisplay : USBDriver 
    {
        #region Public Properties
        /// <summary>
        /// Commands built by this object are written to the device through WriteDataToDevice.
        /// </summary>
        public LineDisplayEpsonCommands Epson;
      
        #endregion

        public enum CommandMode
        {
            Unknown,
            Epson,
            Noritake
        }

        public USBLineDisplay()
        {
            Epson = new LineDisplayEpsonCommands(new LineDisplayEpsonCommands.SendCommandsDelegate(WriteDataToDevice));
        }

        /// <summary>
        /// Maps names to ids 1 to 13, and an unknown name gives 0 rather than throwing.
        /// </summary>
        public override byte GetStaticticIndex(string stat)
        {
            switch (stat)
            {
                case "UnifiedPOSVersion":
                    return 1;
                case "DeviceCategory":
                    return 2;
                case "ManufacturerName":
                    return 3;
                case "ModelName":
                    return 4;
                case "SerialNumber":
                    return 5;
                case "ManufactureDate":
                    return 6;
                case "MechanicalRevision":
                    return 7;
                case "FirmwareRevision":
                    return 8;
                case "Interface":
                    return 9;
                case "InstallationDate":
                    return 10;

                case "HoursPoweredCount":
                    return 11;
                case "CommunicationErrorCount":
                    return 12;
                case "OnlineTransitionCount":
                    return 13;
                default:
                    return 0;
            }
        }
       
        public override string ValidateBytes(byte[] info, string stat)
        {
            if (stat == "ModelName")
            {
                // The reply is changed in place before extraction, so the caller's array keeps ')'
                // at index 2 and '*' at index 6 afterwards. info needs at least 7 bytes.
                info[2] =(byte)')';
                info[6] =(byte)'*';
            }
            string strRet = ExtractString(info);
            if (stat == "InstallationDate" || stat == "ManufactureDate")
            {
                // Same date shaping as the cash drawer: 12345678 becomes 1234/56/78, and six
                // characters or fewer give an empty string.
                if (strRet.Length > 6)
                {
                    strRet = strRet.Insert(6, "/");
                    strRet = strRet.Insert(4, "/");
                }
                else
                    return "";
            }
            if (stat == "DeviceCategory")
            {
                // The text is upper-cased first, so only LINEDISPLAY in any case becomes
                // LineDisplay. Other categories come back upper-cased.
                strRet = strRet.ToUpper();
                if (strRet == "LINEDISPLAY" || strRet == "LineDisplay")
                    strRet = "LineDisplay";
            }
            if (stat == "HoursPoweredCount" || stat == "CommunicationErrorCount" || stat == "OnlineTransitionCount")
            {
                // Counters ignore the extracted text and read the raw reply. The byte at index 1
                // must be 4, and bytes 2 to 5 form a little-endian int: 0x10 0x27 0x00 0x00 gives
                // 10000. A top byte of 0x80 or more gives a negative value in the default
                // unchecked context.
                if (info[1] != 4)
                    return "";
                int val = (int)info[2] + ((int)info[3] << 8) + ((int)info[4] << 16) + ((int)info[5] << 24);
                return Convert.ToString(val);
            }
            else return strRet;
        }
        public override void UpdateStat(object val)
        {
            // Writes the same value to all three counters, with no pause between the writes.
            UpdateStat("HoursPoweredCount", val);
            UpdateStat("CommunicationErrorCount", val);
            UpdateStat("OnlineTransitionCount", val);
        }

        public override void ResetStat()
        {
            ResetStat("HoursPoweredCount");
            ResetStat("CommunicationErrorCount");
            ResetStat("OnlineTransitionCount");
        }

        private int RetriveEmulationMode()
        {
            // A handle equal to -1 as int is invalid. No request is made then, and 0 is returned,
            // which GetCommandEmulationMode reports as unknown.
            if ((int)m_HidHandle == -1)
                return 0;

            Byte[] myBuffer = new Byte[m_FeatureReportByteLength];

            // Byte 0 stays 0 and byte 1 carries the request. The reply is read back into the same
            // buffer, so the feature report must be at least 3 bytes long.
            myBuffer[1] = 0xBE;

            if (NativeMethods.HidD_SetFeature( m_HidHandle,myBuffer ,  m_FeatureReportByteLength))
            {
                
                // Waits 50 ms in all between setting and getting the feature report.
                System.Threading.Thread.Sleep(25);                
                System.Threading.Thread.Sleep(25);            

                if (NativeMethods.HidD_GetFeature(m_HidHandle, myBuffer, m_FeatureReportByteLength))
                {
                    System.Threading.Thread.Sleep(25); 
                    // The mode comes back at index 2. A failed set or get returns 0 instead.
                    return myBuffer[2];
                }
                else
                    return 0;
            }
            else
                return 0;

        }

        /// <summary>
        /// Maps the returned character to a name, so byte 0x34, the character '4', gives Epson. A 0
        /// from a failed request, and any other value, gives the default text.
        /// </summary>
        public string GetCommandEmulationMode()
        {
            string emulationMode = "";
            switch (RetriveEmulationMode())
            {
                case (int)'1':
                    emulationMode = "UTC";
                    break;

                case (int)'2':
                    emulationMode = "Aedex";
                    break;

                case (int)'3':
                    emulationMode = "Noritake";
                    break;

                case (int)'4':
                    emulationMode = "Epson";
                    break;

                case (int)'5':
                    emulationMode = "Futaba";
                    break;

                case (int)'6':
                    emulationMode = "ADM";
                    break;

                case (int)'7':
                    emulationMode = "Noritake + Hungary";
                    break;

                case (int)'8':
                    emulationMode = "Reserved";
                    break;

                case (int)'9':
                    emulationMode = "PST";
                    break;

                default:
                    emulationMode = "Unknown PD Emulation Mode";
                    break;

            }
            return emulationMode;
        }
    }
}
