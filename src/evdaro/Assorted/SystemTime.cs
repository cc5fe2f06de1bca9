using System;
using System.Runtime.InteropServices;

namespace evdaro.Assorted
{
	[StructLayout(LayoutKind.Sequential)]
	public struct SystemTime
	{
		private const string allData = ",";
		private static char[] separators = new char[] { ',' };

		public short sYear;
		public short sMonth;
		public short sDayOfWeek;
		public short sDay;
		public short sHour;
		public short sMinute;
		public short sSecond;
		public short sMilliSeconds;

		public static SystemTime Get()
		{
			return SystemTime.FromDateTime(DateTime.Now);
		}

		public static TimeSpan Set(DateTime time)
		{
			SystemTime newSystemTime = SystemTime.Get();
			
			TimeSpan timeDiff = new TimeSpan(0, newSystemTime.sHour - time.Hour,
				newSystemTime.sMinute - time.Minute,
				newSystemTime.sSecond - time.Second,
				newSystemTime.sMilliSeconds - time.Millisecond);

			newSystemTime.sHour = (short)time.Hour;
			newSystemTime.sMinute = (short)time.Minute;
			newSystemTime.sSecond = (short)time.Second;
			newSystemTime.sMilliSeconds = (short)time.Millisecond;
			
			if (!SystemTime.SetLocalTime(newSystemTime))
			{
				throw new System.Security.SecurityException("Be sure you have rights for this.");
			}
			return timeDiff;
		}

		public static TimeSpan Set(evdaro.Competition.Time time)
		{
			SystemTime newSystemTime = SystemTime.Get();
			TimeSpan timeDiff = new TimeSpan(0, newSystemTime.sHour - time.Hours,
				newSystemTime.sMinute - time.Minutes,
				newSystemTime.sSecond - time.Seconds,
				newSystemTime.sMilliSeconds - (time.Fractions / 10));
			newSystemTime.sHour = (short)time.Hours;
			newSystemTime.sMinute = (short)time.Minutes;
			newSystemTime.sSecond = (short)time.Seconds;
			newSystemTime.sMilliSeconds = (short)(time.Fractions / 10);
			if (!SystemTime.SetLocalTime(newSystemTime))
			{
				throw new System.Security.SecurityException("Be sure you have rights for this.");
			}
			return timeDiff;
		}


		public static TimeSpan Set(int hours, int minutes, int seconds, int milliseconds)
		{
			SystemTime newSystemTime = SystemTime.Get();

			TimeSpan timeDiff = new TimeSpan(0, newSystemTime.sHour - hours,
				newSystemTime.sMinute - minutes,
				newSystemTime.sSecond - seconds,
				newSystemTime.sMilliSeconds - milliseconds);

			newSystemTime.sHour = (short)hours;
			newSystemTime.sMinute = (short)minutes;
			newSystemTime.sSecond = (short)seconds;
			newSystemTime.sMilliSeconds = (short)milliseconds;

			if (!SystemTime.SetLocalTime(newSystemTime))
			{
				throw new System.Security.SecurityException("Be sure you have rights for this.");
			}
			return timeDiff;
		}

		private static bool SetLocalTime(SystemTime time)
		{
			return SystemTime.SetLocalTime(ref time);
		}

		private static SystemTime FromDateTime(DateTime time)
		{
			SystemTime systemTime = default(SystemTime);
			systemTime.sHour = (short)time.Hour;
			systemTime.sMonth = (short)time.Month;
			systemTime.sYear = (short)time.Year;
			systemTime.sMilliSeconds = (short)time.Millisecond;
			systemTime.sDayOfWeek = (short)time.DayOfWeek;
			systemTime.sSecond = (short)time.Second;
			systemTime.sDay = (short)time.Day;
			systemTime.sMinute = (short)time.Minute;
			return systemTime;
		}

		[DllImport("kernel32.dll")]
		private static extern bool SetLocalTime(ref SystemTime systemTime);
	}
}
