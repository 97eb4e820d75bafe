/*
 * Declares named numeric codes and the native entry points of JM4.dll, so the rest of the program
 * can call the DLL as plain static methods. Every import uses the Cdecl convention and returns a
 * uint, and most take a device number JMNO as their first argument. Port and channel identifiers
 * are added where a call works below the device level. The constant groups sit in separate value
 * ranges, so one returned uint can be compared against any group without two names sharing a
 * value.
 */
using System.Runtime.InteropServices;

namespace WindowsFormsApp1
{
    /// <summary>
    /// Holds only constants and extern declarations, with no state, so calls can be made from
    /// anywhere without creating an instance.
    /// </summary>
    class JM4
    {
        /// <summary>
        /// Zero is the only non-error value here; the error codes come in three bands, 1 to 10, 20
        /// to 24 and 70 to 79, with unused gaps between them.
        /// </summary>
        public const uint    OK=0, ERROR_MONI=1, ERROR_ALGO=2, ERROR_RTC=3;
        public const uint    ERROR_FLASH_FORMAT=4, ERROR_FLASH_TF=5;
        public const uint    ERROR_FPGA_ID=6, ERROR_FPGA_CFG=7, ERROR_FPGA_IP=8;
        public const uint    ERROR_FLASH_ID=9, ERROR_FLASH_CFG=10;
        public const uint    ERROR_CHIPTYPE=20, ERROR_PROGID=21, ERROR_COUNTER=22, ERROR_AES=23, ERROR_CHKSUM=24;
        public const uint    ERROR_CONNECT=70, ERROR_PARAMETER=71, ERROR_FILE_NOT_FOUND=72, ERROR_READ_FILE=73, ERROR_WRITE_FILE=74;
        public const uint    ERROR_TOO_MANY_COMMAND=75, ERROR_UNKNOWN_COMMAND=76, ERROR_JMO_FILE=77;
        public const uint    ERROR_JMO_DOWNLOAD=78, ERROR_UNKNOWN=79;

        /// <summary>
        /// Step codes run without gaps from 31 to 63, between the first two error bands, so none of
        /// them equals an error code.
        /// </summary>
        public const uint    PROG_NULL=31, PROG_INIT=32, PROG_WAIT_START=33, PROG_WAIT_CONNECT=34, PROG_WAIT_DISCONNECT=35;
        public const uint    PROG_CONNECT=36, PROG_RESTORE=37, PROG_ACQUIRESNO=38, PROG_UPDATESNO=39, PROG_CHECKCHIPID=40;
        public const uint    PROG_CHECKSECURE=41, PROG_READUCID=42;
        public const uint    PROG_ERASE=43, PROG_PROG_FLASH=44, PROG_PROG_EPROM=45, PROG_PROG_OTP=46, PROG_PROG_BOOTLOAD=47, PROG_PROG_OPTION=48;
        public const uint    PROG_READ=49, PROG_VERIFY=50, PROG_UNPROTECT=51;
        public const uint    PROG_BLANKCHECK=52, PROG_TEST=53, PROG_EXECUTE=54, PROG_DOWNLOAD=55, PROG_F24=56,PROG_F25=57,PROG_F26=58,PROG_F27=59,PROG_F28=60;
        public const uint    PROG_POWERON=61, PROG_POWEROFF=62, PROG_FINISH=63;
        /// <summary>
        /// The two mode values, 80 and 81, sit just past the last error code (79).
        /// </summary>
        public const uint    MODE_MONITOR=80, MODE_PROGRAM=81;

        /// <summary>
        /// Each of these is a single bit (bits 8, 9 and 10), above every code declared above, so
        /// they can be tested with a bitwise AND while a code sits in the low byte.
        /// </summary>
        public const uint    bBUSY=0x100, bOK=0x200, bNG=0x400;

        /// <summary>
        /// Cdecl must match how the native functions were built, because with it the caller clears
        /// the arguments off the stack; a mismatch corrupts the stack after each call.
        /// </summary>
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint JM_SCANJM();
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint JM_LST();
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint JM_LSTMATCH();
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint JM_JMNUM();
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint JM_JMID(uint JMNO);
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint JM_RESET(uint JMNO);
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint JM_MODE(uint JMNO);
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)] // Load the JMO data file
        public static extern uint JM_OPENJMO(uint JMNO, uint JMONO);
        /// <summary>
        /// A byte array is marshaled as a pointer to its first element, so the native side receives
        /// only the bytes and not the array length.
        /// </summary>
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)] // Load a JMO data file from the PC
        public static extern uint JM_OPENPCJMO(uint JMNO, byte[] FILENAME);
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint JM_CLOSEJMO(uint JMNO);
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint JM_PORTNUM(uint JMNO);
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint JM_PORTID(uint JMNO, uint PORTSID);
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint JM_CHNUM(uint JMNO, uint PORTSID);
        /// <summary>
        /// Channels are addressed through three levels: device JMNO, then port PORTSID, then
        /// channel CHSID.
        /// </summary>
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint JM_CHID(uint JMNO, uint PORTSID, uint CHSID);
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint JM_MESSAGE(uint JMNO);
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint JM_STATUS(uint JMNO, uint CHID);
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint JM_RUN(uint JMNO, uint PORTID);
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)] // Start operation
        public static extern uint JM_START(uint JMNO, uint PORTID);
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint JM_FINISH();
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)] // Execute download
        public static extern uint JM_DOWNLOAD(uint JMNO, uint JMONO);
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint JM_DELETE(uint JMNO, uint JMONO);
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint JM_LASTERROR(uint JMNO);
        /// <summary>
        /// Unlike the JMO calls above, this one takes no device number, only the file name bytes.
        /// </summary>
        [DllImport("JM4.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint JM_SETFILENAME(byte[] FILENAME);
    }
}
