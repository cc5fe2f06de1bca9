/*
 * Binding converter that returns a background brush for a LogEventArgs by severity, from a table
 * built once in the static constructor. Information maps to null, meaning no background, and input
 * that is not a LogEventArgs also gives null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Media;
using evdaro.Logging;

namespace evdaro.Logging
{
	public class LogEventArgsBackgroundConverter : IValueConverter
	{
		static Dictionary<LogTypes, SolidColorBrush> _Brushes = new Dictionary<LogTypes, SolidColorBrush>();
		static LogEventArgsBackgroundConverter()
		{
			// Casts each index from 0 to the name count minus one to LogTypes, so the enum's
			// values must run consecutively from zero. A member without a case makes the static
			// constructor throw, after which the converter type cannot be used.
			for (int i = 0; i < Enum.GetNames(typeof(LogTypes)).Length; i++)
			{
				var type = (LogTypes)i;
				switch (type)
				{
					case LogTypes.Success:
						_Brushes[type] = new SolidColorBrush(Colors.LightGreen);      
						break;
					case LogTypes.Information: _Brushes[type] = null;
						break;
					case LogTypes.Warning:
						_Brushes[type] = new SolidColorBrush(Colors.Orange); 
						break;
					case LogTypes.Error:
					case LogTypes.Exception:
						_Brushes[type] = new SolidColorBrush(Colors.Salmon); 
						break;
					default:
						throw new NotImplementedException();
				}           
			}
		}
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var e = value as LogEventArgs;
			if (e == null)
				return null;
			return _Brushes[e.Type];
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) { throw new NotImplementedException(); }
	}
}
