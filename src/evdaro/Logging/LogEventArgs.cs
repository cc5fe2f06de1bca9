/*
 * Carries one log entry (time, severity, category, text and an optional exception) and derives
 * display values from it. These are formatted strings, a background brush per severity from a
 * static table, and a race time parsed out of the text.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Media;
using evdaro.Assorted;

namespace evdaro.Logging
{
	public class LogEventArgs : EventArgs
	{
		public DateTime Timestamp { get; set; }
		public LogTypes Type { get; set; }
		public string Category { get; set; }
		/// <summary>
		/// Does not include category
		/// </summary>
		public string Text { get; set; }
		public Exception Exception { get; set; }

		public object Tag { get; set; }
		public LogEventArgs()
		{
			// Timestamp starts at DateTime.MinValue, so creators must set it; TimestampString
			// shows only the long time part.
			Timestamp = DateTime.MinValue;
			Type = LogTypes.Information;
			Category = "";
			Text = "";
			Exception = null;
		}
		/// <summary>
		/// Runs after the static field initializers, so TypeBrushes already exists. Any severity
		/// without an entry here makes TypeBrush throw KeyNotFoundException.
		/// </summary>
		static LogEventArgs()
		{
			TypeBrushes[LogTypes.Information] = new SolidColorBrush(Colors.White);
			TypeBrushes[LogTypes.Success] = new SolidColorBrush(Colors.LightGreen);
			TypeBrushes[LogTypes.Error] = new SolidColorBrush(Colors.Salmon);
			TypeBrushes[LogTypes.Exception] = new SolidColorBrush(Colors.Salmon);
			TypeBrushes[LogTypes.Warning] = new SolidColorBrush(Colors.Orange);
		}
		public override string ToString()
		{
			return TimestampString + ": " + Category + ": " + TextString;
		}

		public string TimestampString 
		{
			get { return Timestamp.ToLongTimeString(); }
		}
		public string TextString
		{
			get
			{
				if (Exception != null)
					return Text + " | " + Exception.ToCombinedString("", false, int.MaxValue) + "";
				else return Text;
			}
		}
		public object ToLongString() { return TimestampString + ": " + TextString; }
		static Dictionary<LogTypes, Brush> TypeBrushes = new Dictionary<LogTypes, Brush>();
		public Brush TypeBrush { get { return TypeBrushes[Type]; } }

		/// <summary>
		/// Matches colon-separated digits with a fractional part, such as "1:02:03.4";
		/// TimeWithinText parses the first match, or returns null when there is none.
		/// </summary>
		static Regex RegTime = new Regex(@"\d+:\d+:\d+\.\d+");
		public Competition.Time TimeWithinText
		{
			get
			{
				var match = RegTime.Match(Text);
				if (match.Success)
					return new Competition.Time(Text.Substring(match.Index,match.Length),true);
				else
					return null;
			}
		}
	}
}
