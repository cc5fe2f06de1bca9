/*
 * Maps a bound value to localized text by using its ToString() result as the resource key, and
 * maps a null value to an empty string. Only one-way binding works, because ConvertBack throws.
 */
using evdaro.Localization;
using System;
using System.Globalization;
using System.Windows.Data;

namespace QuariRex.Localization
{
    internal class TextToLocalizedStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null) return AppLocalization.GetLocalizedText(value.ToString());
            else return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
