using System;
using System.Threading;
using evdaro.Competition;
using Xunit;

namespace QuariRex.Tests
{
    public class TimeTests
    {
        [Fact]
        public void TypedTimeIsFormattedAtEachPrecisionAndConverted()
        {
            var t = new Time("1:02:03.4567", true);
            // Trim drops .4567 at whole seconds, Round gives .5 at tenths, and the bool chooses
            // "01" over "1" for the hours.
            Assert.Equal("01:02:03", t.ToString(Precision.p1_1, true, RoundingMode.Trim));
            Assert.Equal("01:02:03.5", t.ToString(Precision.p1_10, true, RoundingMode.Round));
            Assert.Equal("1:02:03.45", t.ToString(Precision.p1_100, false, RoundingMode.Trim));
            // At 1/1000, .4567 rounds to .457; Trim at 1/100 gives .45.
            Assert.Equal("1:02:03.457", t.ToString(Precision.p1_1000, false, RoundingMode.Round));
            Assert.Equal("01:02:03.4567", t.ToString());
            Assert.Equal("+1:02:03.4", t.ToDifferenceString(Precision.p1_10));

            // 1:02:03.4567 + 60 s + 0.5 s − 2:03 = 1:01:00.9567.
            var sum = t.AddSeconds(60) + Time.FromSeconds(0.5) - new Time("2:03", false);
            Assert.Equal("01:01:00.9567", sum.ToString());
            Assert.True(sum < t && t > sum);
            // .4567 s is 456 ms plus 7000 ticks (0.7 ms).
            Assert.Equal(new TimeSpan(0, 1, 2, 3, 456) + TimeSpan.FromTicks(7000), t.ToTimeSpan());
            Assert.Equal(t.Value, Time.FromDateTime(t.ToDateTime()).Value);
            Assert.Equal(t.Value, Time.FromTimeSpan(t.ToTimeSpan()).Value);
            // OLE automation time counts days, so the value is seconds / 86400.
            Assert.Equal(t.TotalSeconds / 86400, t.ToOLEAutomationTime(), 9);
        }

        [Fact]
        public void CountdownFormsReadAlikeAndBadTextGivesNoTime()
        {
            // GeneralUserControl builds "005:30", ProgramConfigurationControl "00:05:30"
            Assert.Equal(new Time("00:05:30", true).Value, new Time("005:30", true).Value);
            // Text that cannot be parsed gives 0.
            Assert.Equal(0, new Time("12:xx", true).Value);
            // 1 − 2.5 = −1.5 s, printed with a leading minus sign.
            Assert.Equal("-0:01.5", (Time.FromSeconds(1) - Time.FromSeconds(2.5)).ToString(Precision.p1_10, false, RoundingMode.Trim));
            // Rounding 59.96 to tenths carries into the minutes: 1:00.0.
            Assert.Equal("1:00.0", new Time("59.96", false).ToString(Precision.p1_10, false, RoundingMode.Round));
        }

        [Fact]
        public void ClockIsSetToATimeOrDateTimeAndReset()
        {
            var sync = new Time("10:00:00", true);
            Clock.Set(sync);
            // Values are in 1/10000 s, so 20000 allows 2 s between Set and this reading.
            Assert.InRange(Clock.CurrentTime.Value - sync.Value, 0, 20000);
            var syncDate = DateTime.Today.AddHours(8);
            Clock.Set(syncDate);
            Assert.InRange((Clock.CurrentDateTime - syncDate).TotalSeconds, 0, 2);
            Assert.InRange(Clock.CurrentTime.Value - Time.FromDateTime(syncDate).Value, 0, 20000);
            Clock.Reset();
            // After Reset the clock follows the system time again. Now is read after CurrentTime,
            // so the difference lies between −2 s and 0.
            Assert.InRange(Clock.CurrentTime.Value - Time.FromDateTime(DateTime.Now).Value, -20000, 0);

            var g = new GameClock();
            g.StartStopwatch(Time.FromSeconds(60));
            Assert.Equal("RUNNING", g.StatusString);
            Assert.Equal("1:00", g.CurrentClock.ToString(Precision.p1_1, false, RoundingMode.Trim));
            g.Pause();
            var paused = g.CurrentClock.Value;
            Thread.Sleep(20);
            Assert.Equal("PAUSED", g.StatusString);
            // A paused clock does not move during the 20 ms sleep.
            Assert.Equal(paused, g.CurrentClock.Value);
            g.Resume();
            Assert.InRange(g.CurrentClock.Value - paused, 0, 20000);
            g.Stop(Time.FromSeconds(75));
            Assert.Equal("STOPPED", g.StatusString);
            // Stop(75 s) sets the clock to 75 s = 750000.
            Assert.Equal(750000, g.CurrentClock.Value);

            g.StartCountdown(Time.FromSeconds(10));
            Thread.Sleep(2);
            // 2 ms after a 10 s countdown starts, CurrentClock trims to 0:09 while the display
            // value still shows 0:10.
            Assert.Equal("0:09", g.CurrentClock.ToString(Precision.p1_1, false, RoundingMode.Trim));
            Assert.Equal("0:10", g.CurrentClockForDisplay.ToString(Precision.p1_1, false, RoundingMode.Trim));
            g.Stop();
            // With no argument, the 10 s from before is used again.
            g.StartCountdown();
            Thread.Sleep(2);
            Assert.Equal("0:09", g.CurrentClock.ToString(Precision.p1_1, false, RoundingMode.Trim));
            // Time(10) is 1 ms, so after 2 ms the display value stops at 0 instead of going
            // negative.
            g.StartCountdown(new Time(10));
            Thread.Sleep(2);
            Assert.Equal(0, g.CurrentClockForDisplay.Value);
        }

        [Fact]
        public void RunningTimeOfABibPausesAndFinishes()
        {
            var r = new RunningTime();
            r.Start(7, Time.FromSeconds(65.5));
            // Time passes between Start and the check, so both 1:05 and 1:06 are accepted.
            Assert.Matches(@"^1:0[56]\.\d$", r.Runtime(7));
            Assert.Matches(@"^1:0[56]$", r.RuntimeWithoutTenths(7));
            r.Pause(7, 10, "PAUSE");
            Assert.Equal("PAUSE", r.Runtime(7));
            // A second Pause replaces the text of the first.
            r.Pause(7, 10, "BREAK");
            Assert.Equal("BREAK", r.Runtime(7));
            r.RemovePause(7);
            Assert.Matches(@"^1:0[56]\.\d$", r.Runtime(7));
            r.ApplyPenaltySeconds(7, 10);
            // The 10 penalty seconds move the runtime from 1:05 to 1:15.
            Assert.Matches(@"^1:1[56]\.\d$", r.Runtime(7));
            r.Finish(7);
            // A finished bib gives an empty string.
            Assert.Equal("", r.Runtime(7));
        }
    }
}
