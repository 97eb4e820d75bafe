/*
 * Command-line example that programs every unit the driver finds with the JMO file path given as
 * the first argument. It scans for units, opens that file on each unit and starts each of its
 * ports. It then polls every channel until its busy bit clears and prints the result. Any driver
 * call whose code is not OK ends the process through Check.
 */
using System;
using System.Text;
using System.Threading;

namespace WindowsFormsApp1
{
    /// <summary>
    /// Programs every unit found with the JMO file given, and prints each channel's final stage.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Check("JM_SCANJM", JM4.JM_SCANJM());
            uint units = JM4.JM_JMNUM();
            // The path is passed as UTF-8 bytes with a trailing NUL byte; with no arguments,
            // args[0] throws.
            byte[] name = Encoding.UTF8.GetBytes(args[0] + "\0");
            for (uint n = 0; n < units; n++)
            {
                Console.WriteLine($"unit {n}: id {JM4.JM_JMID(n)}");
                Check("JM_OPENPCJMO", JM4.JM_OPENPCJMO(n, name));
                for (uint p = 0; p < JM4.JM_PORTNUM(n); p++)
                {
                    Check("JM_START", JM4.JM_START(n, JM4.JM_PORTID(n, p)));
                }
            }
            // Every port is started before any status is polled, so waiting on one channel never
            // delays starting another port.
            for (uint n = 0; n < units; n++)
            {
                for (uint p = 0; p < JM4.JM_PORTNUM(n); p++)
                {
                    for (uint c = 0; c < JM4.JM_CHNUM(n, p); c++)
                    {
                        uint status;
                        while (((status = JM4.JM_STATUS(n, JM4.JM_CHID(n, p, c))) & JM4.bBUSY) != 0)
                        {
                            Thread.Sleep(100);
                        }
                        // The stage is the low byte of the status word, and the bOK bit selects OK
                        // or NG.
                        Console.WriteLine($"unit {n} port {p} channel {c}: stage {status & 0xFF} {((status & JM4.bOK) != 0 ? "OK" : "NG")}");
                    }
                }
            }
            JM4.JM_FINISH();
        }

        static void Check(string call, uint code)
        {
            if (code != JM4.OK)
            {
                Console.WriteLine($"{call} returned {code}");
                Environment.Exit(1);
            }
        }
    }
}
