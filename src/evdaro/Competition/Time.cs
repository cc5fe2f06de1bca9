using System;
using System.Globalization;

namespace evdaro.Competition
{
    /// <summary>
    /// A time (of day or a duration) in 1/10000 s.
    /// </summary>
    [Serializable]
    public class Time
    {
        /// <summary>
        /// One unit of Value is 0.1 ms. An int holds about ±214,748 s, roughly 59.6 h.
        /// </summary>
        const int PerSecond = 10000;

        /// <summary>time in 1/10000 s</summary>
        public int Value { get; set; }

        public Time() { }

        public Time(int value) { Value = value; }

        /// <summary>a time of the given value (1/10000 s), cut to the precision</summary>
        public Time(int value, Precision precision) { Value = Cut(value, precision); }

        /// <summary>
        /// Reads "h:mm:ss.ffff", "m:ss.f", "ss.f" (also with a sign or a ','); parts are read from the right
        /// (seconds, minutes, hours). withHours tells that the text carries hours; a text that can't be read gives 0.
        /// </summary>
        public Time(string text, bool withHours)
        {
            // "1:02.5" gives (1*60+2)*10000 + 5000 = 625000, and "-3,25" gives -32500. Any
            // unreadable part leaves Value at 0.
            text = (text ?? "").Trim();
            int sign = 1;
            if (text.StartsWith("-") || text.StartsWith("+"))
            {
                sign = text[0] == '-' ? -1 : 1;
                text = text.Substring(1);
            }
            var parts = text.Split(':');
            if (parts.Length > 3)
                return;
            var secParts = parts[parts.Length - 1].Split('.', ',');
            if (secParts.Length > 2)
                return;
            long value = 0;
            for (int i = 0; i < parts.Length; i++)
            {
                int n;
                if (!int.TryParse((i == parts.Length - 1 ? secParts[0] : parts[i]).Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out n))
                    return;
                // Each part to the left is worth 60 of the next, so two parts are minutes and
                // seconds. Parts above 59 are accepted: "90:00" is 5400 s.
                value = value * 60 + n;
            }
            value *= PerSecond;
            if (secParts.Length == 2)
            {
                // The fraction is padded or cut to 4 digits: "5" becomes 5000, and "12345" becomes
                // 1234.
                string fraction = (secParts[1].Trim() + "0000").Substring(0, 4);
                int f;
                if (!int.TryParse(fraction, NumberStyles.None, CultureInfo.InvariantCulture, out f))
                    return;
                value += f;
            }
            Value = sign * (int)value;
        }

        public static Time Zero { get { return new Time(0); } }

        /// <summary>
        /// Integer / and % keep the sign, so for a negative time every part is zero or negative.
        /// For example, -1.5 s gives Seconds -1 and Fractions -5000.
        /// </summary>
        public int Hours { get { return Value / (3600 * PerSecond); } }
        public int Minutes { get { return Value / (60 * PerSecond) % 60; } }
        public int Seconds { get { return Value / PerSecond % 60; } }
        /// <summary>part of the second in 1/10000 s</summary>
        public int Fractions { get { return Value % PerSecond; } }
        public double TotalSeconds { get { return Value / (double)PerSecond; } }

        /// <summary>
        /// (int)precision is the number of decimals, the same count Decimals prints. 1 gives a unit
        /// of 1000, which is tenths.
        /// </summary>
        static int Unit(Precision precision)
        {
            return (int)Math.Pow(10, 4 - (int)precision);
        }

        static int Cut(int value, Precision precision)
        {
            int unit = Unit(precision);
            // Truncates toward zero: at one decimal, 12345 becomes 12000 and -12345 becomes
            // -12000.
            return value / unit * unit;
        }

        /// <summary>the value (1/10000 s) cut to the precision</summary>
        public int GetValue(Precision precision) { return Cut(Value, precision); }

        public static Time FromDateTime(DateTime dateTime) { return FromTimeSpan(dateTime.TimeOfDay); }
        /// <summary>
        /// Ticks below 0.1 ms are dropped.
        /// </summary>
        public static Time FromTimeSpan(TimeSpan timeSpan) { return new Time((int)(timeSpan.Ticks / 1000)); }
        public static Time FromSeconds(double seconds) { return new Time((int)Math.Round(seconds * PerSecond)); }

        /// <summary>
        /// Multiplying in long keeps large values from overflowing int.
        /// </summary>
        public TimeSpan ToTimeSpan() { return new TimeSpan(Value * 1000L); }
        /// <summary>this time of day today</summary>
        public DateTime ToDateTime() { return DateTime.Today.Add(ToTimeSpan()); }
        /// <summary>the time as a fraction of a day (Excel)</summary>
        public double ToOLEAutomationTime() { return Value / (24.0 * 3600 * PerSecond); }

        public Time Subtract(Time time) { return new Time(Value - time.Value); }
        public Time AddSeconds(int seconds) { return new Time(Value + seconds * PerSecond); }

        /// <summary>
        /// Operands must not be null. == is not overloaded, so == null compares references, as
        /// GameClock does.
        /// </summary>
        public static Time operator +(Time a, Time b) { return new Time(a.Value + b.Value); }
        public static Time operator -(Time a, Time b) { return a.Subtract(b); }
        public static bool operator <(Time a, Time b) { return a.Value < b.Value; }
        public static bool operator >(Time a, Time b) { return a.Value > b.Value; }

        /// <summary>
        /// "hh:mm:ss.f…" with hours, else "m:ss.f…" (hours only when there are any); as many decimals as the precision
        /// </summary>
        public static string ToString(int value, Precision precision, bool withHours, RoundingMode roundingMode)
        {
            int unit = Unit(precision);
            // Working in long means Math.Abs cannot overflow on int.MinValue.
            long v = Math.Abs((long)value);
            if (roundingMode == RoundingMode.Round)
                v += unit / 2;
            v = v / unit * unit;
            // No minus sign once rounding leaves zero: -0.04 s at one decimal prints "0:00.0".
            string sign = value < 0 && v > 0 ? "-" : "";
            long h = v / (3600 * PerSecond), m = v / (60 * PerSecond) % 60, s = v / PerSecond % 60;
            // 3725000 at one decimal prints "6:12.5", or "00:06:12.5" with hours.
            string text = withHours ? h.ToString("00") + ":" + m.ToString("00")
                : h > 0 ? h + ":" + m.ToString("00") : m.ToString();
            return sign + text + ":" + s.ToString("00") + Decimals(v, precision);
        }

        static string Decimals(long v, Precision precision)
        {
            int digits = (int)precision;
            if (digits == 0)
                return "";
            // v is already cut to the precision, so taking the leading digits loses nothing.
            return "." + (v % PerSecond).ToString("0000").Substring(0, digits);
        }

        public string ToString(Precision precision, bool withHours, RoundingMode roundingMode)
        {
            return ToString(Value, precision, withHours, roundingMode);
        }

        /// <summary>a signed difference: "+s.f…", "+m:ss.f…", "+h:mm:ss.f…"</summary>
        public string ToDifferenceString(Precision precision)
        {
            long v = Math.Abs((long)Value);
            // Under a minute only whole seconds come before the decimals: -12.34 s at one decimal
            // gives "-12.3". Zero gives "+0".
            string text = v < 60 * PerSecond ? (v / PerSecond).ToString() : ToString((int)v, Precision.p1_1, false, RoundingMode.Trim);
            return (Value < 0 ? "-" : "+") + text + Decimals(Cut((int)v, precision), precision);
        }

        public override string ToString()
        {
            // Always shows hours and all four decimals: 625000 prints "00:01:02.5000".
            return ToString(Precision.p1_10000, true, RoundingMode.Trim);
        }
    }
}
