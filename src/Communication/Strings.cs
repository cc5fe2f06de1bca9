// The start clock's protocol table that AssassinMachine and SoftwareCountdown read as Strings.dic(id).
// Commands are "$8" + code (+ value), the clock acknowledges with "$7" + code, as the program
// requests in ProgramConfigurationControl ("$8D11" / "$7G11", "$8M12" / "$7M12"); D reads, M sets,
// G is the answer to a read. The display lines (33830, 33813) are in the live-line layout that
// GeneralUserControl.RawShowLive reads: 0x0F, time at [3..10], countdown at [12..15], reglement mode
// at [17], horn at [18], bib at [20..22], relay at [23].
using System.Collections.Generic;

namespace QuariRex.Communication
{
    /// <summary>
    /// Keys are fixed ids used by AssassinMachine. The live-line positions depend on the display
    /// entries keeping their widths.
    /// </summary>
    internal static class Strings
    {
        /// <summary>
        /// Some entries serve several roles. 33867 (and 33849 in the second set) is the hours
        /// prefix, the minutes number format ("" formats as plain digits) and relay off all at
        /// once, so changing it changes all three.
        /// </summary>
        static readonly Dictionary<int, string> table = new Dictionary<int, string>
        {
            { 34242, "$8M20" }, { 34247, "$7M20" },             // frame number + digit
            { 34244, "$8M21" }, { 34252, "1" }, { 34250, "0" },  // software start mode on / off
            { 34267, "$7G1" }, { 34261, "$7G0" },                // its ack: new state, then the command
            { 34265, "$8M22" }, { 34270, "HHmmss" }, { 34215, "$7M22" }, // time of day
            { 34212, "$8D22" },                                 // send/receive (no ack)
            { 34217, "$8D23" }, { 34222, "$7G23" },             // deactivated channels
            { 34227, "$8M231" }, { 34224, "$8M230" },           // enable / disable channels
            { 34229, "$8M24" },                                 // disable start messages
            { 34234, "$8M25" }, { 34239, "$7M25" },             // champion + number
            { 34236, "$8D26" }, { 34177, "$7G26" },             // request start times + number
            { 34182, "$8M27" }, { 34187, "00" }, { 34184, "0000" }, { 34188, "$7M27" }, // bibs: counter, 16 bibs
            { 34193, "$8M28" }, { 34198, "00" }, { 34203, "00000" }, { 34205, "$7M28" }, // start times in seconds
            { 33890, "$8M29" }, { 33895, "00" }, { 33892, "$7M29" }, // time of day HHMMSS
            { 33897, "$8M30" },                                 // free start
            { 33902, "$8M31" }, { 33907, "$7M31" },             // sound + id
            { 33904, "$8M32" }, { 33909, "$8M33" },             // no sound, extra sound
            { 33857, "$8M34" }, { 33862, "$7M34" },             // volume, digits only:
            { 33914, "0.0" }, { 33917, "." }, { 33859, "-" },
            { 34287, "$8M210" },                                // countdown stopped: software start mode off

            // display line sent to the clock: time, countdown (4 characters), mode, horn, bib, relay
            { 33830, "\u000FA {0} {1} {2}{3} {4}{5} " },
            { 33867, "" },                                      // no hours pad (Time gives "hh:mm:ss"), number format, relay off
            { 33865, " " }, { 33871, "-" }, { 33869, "00" },    // from 10 minutes: blink, minutes
            { 33874, ":" }, { 33872, "  " }, { 33877, "   " },  // m:ss, "  ss", "   s"
            { 33881, "-:--" }, { 33884, "0" }, { 33824, "▲" },  // no countdown, bib, relay on

            // the same line for the program's own live display (GeneralUserControl)
            { 33813, "\u000FB {0} {1} {2}{3} {4}{5} " },
            { 33849, "" },
            { 33855, " " }, { 33853, "-" }, { 33795, "00" },
            { 33792, ":" }, { 33798, "  " }, { 33803, "   " },
            { 33807, "-:--" }, { 33810, "0" }, { 33815, "▲" },
        };

        /// <summary>
        /// An unknown id throws KeyNotFoundException when a command is built, not at startup.
        /// </summary>
        public static string dic(int id)
        {
            return table[id];
        }
    }
}
