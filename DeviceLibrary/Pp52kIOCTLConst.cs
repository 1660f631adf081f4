/*
 * Holds Windows device I/O control codes, computed by a C# copy of the CTL_CODE macro when the
 * class is first used. Each public code combines device type 40000, a function number and buffered
 * transfer with an access right: read for the read codes, write for the write codes, and none for
 * the status and I/O base codes.
 */
namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
	using System;

    class Pp52kIOCTLConst
    {
        /*
        * Define the method codes for how buffers are passed for I/O and FS controls
        */
        const uint FILE_ANY_ACCESS = 0;
        const uint FILE_SPECIAL_ACCESS = FILE_ANY_ACCESS;
        const uint FILE_READ_ACCESS = 0x0001;    // file & pipe
        const uint FILE_WRITE_ACCESS = 0x0002;    // file & pipe
        const uint METHOD_BUFFERED = 0;
        const uint METHOD_IN_DIRECT = 1;
        const uint METHOD_OUT_DIRECT = 2;
        const uint METHOD_NEITHER = 3;
        const uint FILE_DEVICE_UNKNOWN = 0x00000022;
        const uint FILE_DEVICE_PARALLEL_PORT = 0x00000016;
        const uint GPD_TYPE = 40000;

        /*IOCTL FNCTL:
        #define CTL_CODE( DeviceType, Function, Method, Access ) (                 \
            ((DeviceType) << 16) | ((Access) << 14) | ((Function) << 2) | (Method) \
        )
        */
        static uint CTL_CODE(uint DEVICE_type, uint Function, uint Method, uint ACCESS)
        {
            // Packs the fields as the macro does: device type from bit 16 up, access in bits
            // 14-15, function in bits 2-13 and method in bits 0-1. For IOCTL_GPD_WRITE_PORT_ULONG,
            // 40000 << 16 is 0x9C400000, 2 << 14 is 0x8000 and 0x912 << 2 is 0x2448, giving
            // 0x9C40A448.
            return ((DEVICE_type) << 16) | ((ACCESS) << 14) | ((Function) << 2) | (Method);
        }


        public static UInt32 IOCTL_GPD_PORT_LPTIOBASE_USHORT = CTL_CODE(GPD_TYPE, 0x914, METHOD_BUFFERED, FILE_ANY_ACCESS);
        public static UInt32 IOCTL_GPD_PORT_STATUS_UCHAR = CTL_CODE(GPD_TYPE, 0x913, METHOD_BUFFERED, FILE_ANY_ACCESS);

        public static UInt32 IOCTL_GPD_WRITE_PORT_ULONG = CTL_CODE(GPD_TYPE, 0x912, METHOD_BUFFERED, FILE_WRITE_ACCESS);
        public static UInt32 IOCTL_GPD_WRITE_PORT_USHORT = CTL_CODE(GPD_TYPE, 0x911, METHOD_BUFFERED, FILE_WRITE_ACCESS);
        public static UInt32 IOCTL_GPD_WRITE_PORT_UCHAR = CTL_CODE(GPD_TYPE, 0x910, METHOD_BUFFERED, FILE_WRITE_ACCESS);

        public static UInt32 IOCTL_GPD_READ_PORT_ULONG = CTL_CODE(GPD_TYPE, 0x902, METHOD_BUFFERED, FILE_READ_ACCESS);
        public static UInt32 IOCTL_GPD_READ_PORT_USHORT = CTL_CODE(GPD_TYPE, 0x901, METHOD_BUFFERED, FILE_READ_ACCESS);
        public static UInt32 IOCTL_GPD_READ_PORT_UCHAR = CTL_CODE(GPD_TYPE, 0x900, METHOD_BUFFERED, FILE_READ_ACCESS);
    }
}
