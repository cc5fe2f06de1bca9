/*
 * Shows log entries in a list box, newest first, by subscribing to a Logging object's LogOccured
 * event. SetLogging attaches the source; Loaded re-attaches it and Unloaded detaches it, so an
 * unloaded control receives no entries. Each entry is added as its category and text with a
 * severity color and the current clock time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using evdaro.Competition;
using evdaro.Logging;

namespace evdaro.Logging
{
	/// <summary>
	/// Interaction logic for LogUserControl.xaml
	/// </summary>
	public partial class LogUserControl : UserControl
	{
		Logging Logging;
		public LogUserControl()
		{
			InitializeComponent();
		}
		void LogUserControl_Loaded(object sender, RoutedEventArgs e)
		{
			if (Logging != null)
			{
				// Removing before adding leaves exactly one subscription, even when Loaded follows
				// SetLogging or fires again.
				Logging.LogOccured -= Logging_LogOccured;
				Logging.LogOccured += Logging_LogOccured;
			}
		}
		public void SetLogging(Logging log)
		{
			Logging = log;
			Logging.LogOccured += Logging_LogOccured;
		}

		void LogUserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			if (Logging != null)
				Logging.LogOccured -= Logging_LogOccured;
		}

		void Logging_LogOccured(object sender, LogEventArgs e)
		{
			LogLine((!String.IsNullOrEmpty(e.Category) ? e.Category + ": " : "") + e.TextString, e.Type);
		}

		private void LogLine(string text, LogTypes type)
		{
			Color color;
			switch (type)
			{
				case LogTypes.Error: color = Colors.Salmon;
					break;
				case LogTypes.Exception: color = Colors.Salmon;
					break;
				case LogTypes.Information: color = Colors.Transparent;
					break;
				case LogTypes.Success: color = Colors.Transparent;
					break;
				case LogTypes.Warning: color = Colors.Orange;
					break;
				default: color = Colors.Transparent;
					break;
			}
			// The shown time comes from Clock.CurrentTime when the line is added, not from the
			// entry's Timestamp.
			var item = new { Brush = color, Time = Clock.CurrentTime.ToString(Precision.p1_10, true, RoundingMode.Trim), Text = text };
			LogListBox.Items.Insert(0, item);
		}
	}
}
