using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using evdaro.Competition;
using Xunit;

namespace QuariRex.Tests
{
    public class StartClockTests
    {
        static readonly Assembly Program = typeof(QuariRex.Program).Assembly;

        /// <summary>
        /// mode and horn are plain ints here and are turned into the program's enums, which are
        /// looked up by name.
        /// </summary>
        static string Format(string method, Time time, Time countdown, int mode, int horn, int bib, bool relay)
        {
            var type = Program.GetType("QuariRex.Communication.AssassinMachine");
            // The constructor is skipped, so no port is opened.
            var machine = FormatterServices.GetUninitializedObject(type); // the formatters read nothing of the port
            return (string)type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(machine, new object[] {
                time, countdown, Enum.ToObject(Program.GetType("StartReglementTimerModes"), mode),
                Enum.ToObject(Program.GetType("SoftwareTimerOutputs"), horn), bib, relay });
        }

        [Fact]
        public void SoftwareCountdownLineHasItsFieldsWhereTheLiveDisplayReadsThem()
        {
            string line = Format("GetFormattedSoftwareTimerAndStartMsg", new Time("9:05:07", true), new Time("1:30", false), 2, 1, 12, true);
            // The fields sit in fixed columns: time at 3–10, countdown at 12–15, mode and horn at
            // 17–18, bib right-aligned at 20–22, and the relay mark at 23.
            Assert.Equal('\x0F', line[0]);
            Assert.Equal("09:05:07", line.Substring(3, 8));
            Assert.Equal("1:30", line.Substring(12, 4));
            // Mode 2 and horn 1 give "21".
            Assert.Equal("21", line.Substring(17, 2));
            Assert.Equal(" 12", line.Substring(20, 3));
            Assert.Equal("▲", line.Substring(23, 1));

            // relay off, seconds only; the program's own display line (GeneralUserControl) has the same layout
            line = Format("GetFormattedRelaisMsg", new Time("14:00:00", true), new Time("0:05", false), 0, 0, 0, false);
            Assert.Equal("14:00:00", line.Substring(3, 8));
            // 5 s is right-aligned in the four-character countdown field.
            Assert.Equal("   5", line.Substring(12, 4));
            // Bib 0 and relay off leave the field blank.
            Assert.Equal("    ", line.Substring(20, 4));
        }

        [Fact]
        public void StarttimePacketsHoldEightTimesInSeconds()
        {
            var type = Program.GetType("QuariRex.Communication.AssassinMachine");
            var machine = FormatterServices.GetUninitializedObject(type); // a port-less link that only queues
            // These collections would have come from the skipped constructor, and GetStarttimes
            // needs them.
            foreach (var name in new[] { "PacketQueue", "Packets" })
                type.GetProperty(name).SetValue(machine, Activator.CreateInstance(type.GetProperty(name).PropertyType));
            type.BaseType.GetField("responseEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(machine, new AutoResetEvent(false));

            var times = new List<Starttime>();
            // Nine start times 60 s apart, from 0 to 480 s.
            for (int i = 0; i < 9; i++)
                times.Add(new Starttime { Bib = i + 1, Time = Time.FromSeconds(60 * i) });
            var packets = (IList)type.GetMethod("GetStarttimes").Invoke(machine, new object[] { times });
            // Eight times fit in one packet, so nine make two. The second packet holds the ninth
            // time (480 s, "00480") and seven empty fields.
            Assert.Equal(2, packets.Count);
            Assert.Equal("$8M2801" + "00480" + string.Concat(Enumerable.Repeat("00000", 7)), packets[1].GetType().GetProperty("LineToSend").GetValue(packets[1]));
        }

        [Fact]
        public void ProgramChoiceShowsItsHelpText()
        {
            Assert.Equal("Prog. 51 (" + QuariRex.Localization.Strings.Program51Help + ")", new StatusProgram { Number = 51 }.ToString());
        }

        [Fact]
        public void CountdownsOfANewProgramShowBeforeTheirIntervalsAreRead()
        {
            // The text "CD3" is available before any interval has been read.
            Assert.Equal("CD3", new QuariRex.Program(1).Countdowns[3].ToString());
        }

        [Fact]
        public void MemoryLineGivesBibStartAndDifference()
        {
            var time = new MemoryTime("$T  12 S< 10:15:30.1234 D 0:30.5000");
            Assert.Equal("12", time.Bib);
            Assert.Equal(new Time("10:15:30.1234", true).Value, time.Starttime.Value);
            // "0:30.5000" is 30.5 s; in units of 1/10000 s that is 305000.
            Assert.Equal(305000, time.Difference.Value);
        }
    }
}
