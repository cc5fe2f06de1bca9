/*
 * Keeps one process-wide offset between the computer clock and a synchronised clock, in both
 * TimeSpan and Time form. The two current-time properties subtract that offset from the computer
 * clock, and the Set overloads store a new offset. Every member is static, so the offset is shared
 * by all callers.
 */
using System;

namespace evdaro.Competition
{
    public static class Clock
    {
        public static TimeSpan TimeSpanDifferenceToComputerClock = TimeSpan.Zero;
        public static Time TimeDifferenceToComputerClock = Time.Zero;
        public static Time TimeDifferenceToCurrentClock = Time.Zero;

        public static DateTime CurrentDateTime
        {
            get
            {
                return DateTime.Now - TimeSpanDifferenceToComputerClock;
            }
        }

        public static Time CurrentTime
        {
            get
            {
                return Time.FromDateTime(DateTime.Now).Subtract(TimeDifferenceToComputerClock);
            }
        }

        public static Time GetTimeDifferenceToCurrentTime(Time syncTime)
        {
            return CurrentTime.Subtract(syncTime);
        }

        /// <summary>
        /// The difference to the current clock is measured before the offset changes, so it is the
        /// jump from the old corrected time to syncTime. The new offset is then taken against the
        /// raw computer clock.
        /// </summary>
        public static void Set(Time syncTime)
        {
            var differenceForAction = GetTimeDifferenceToCurrentTime(syncTime);
           
            TimeDifferenceToComputerClock = Time.FromDateTime(DateTime.Now).Subtract(syncTime);
            
            TimeDifferenceToCurrentClock = differenceForAction;
            
            TimeSpanDifferenceToComputerClock = TimeDifferenceToComputerClock.ToTimeSpan();
        }

        /// <summary>
        /// Example: if syncTime is 10:00:00 while the computer reads 10:00:05, the offset is 5 s,
        /// and CurrentDateTime then returns the computer time minus 5 s.
        /// </summary>
        public static void Set(DateTime syncTime)
        {
            var now = DateTime.Now;
            TimeSpanDifferenceToComputerClock = now.Subtract(syncTime);
            TimeDifferenceToComputerClock = Time.FromTimeSpan(TimeSpanDifferenceToComputerClock);
        }

        public static void Reset()
        {
            TimeDifferenceToComputerClock = Time.Zero;
            TimeSpanDifferenceToComputerClock = TimeSpan.Zero;
        }
    }
}
