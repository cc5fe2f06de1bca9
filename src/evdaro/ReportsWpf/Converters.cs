/*
 * WPF value converters for report bindings: length text to double, a path or source to
 * ImageSource, and a page-number rule to Visibility. The length and image converters share one
 * static framework converter each, created in their static constructors. Their binding entry
 * points turn failed conversions into 0.0 or null instead of throwing. All three converters work
 * one way only, since ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace evdaro.ReportsWpf
{
    public class LengthConverter : IValueConverter
    {
        static System.Windows.LengthConverter _converter;

        static LengthConverter()
        {
            _converter = new System.Windows.LengthConverter();
        }

        public double Convert(string value)
        {
            // Unlike the IValueConverter method below, this overload lets parse errors and the
            // cast to double throw.
            return (double)_converter.ConvertFromString(value);
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return _converter.ConvertFrom(value);
            }
            catch (Exception)
            {
                // Any conversion failure returns 0.0, so a bad length binds as zero instead of
                // breaking the binding.
                return 0.0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    public class ImageSourceConverter : IValueConverter
    {
        static System.Windows.Media.ImageSourceConverter _converter;
        static ImageSourceConverter()
        {
            _converter = new System.Windows.Media.ImageSourceConverter();
        }

        public System.Windows.Media.ImageSource Convert(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return (System.Windows.Media.ImageSource)_converter.ConvertFromString(value);
            }
            else
                return null;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object img = null;

            // Null and empty strings return null before the framework converter is called.
            if (value == null)
                return null;
            else
            {
                if (value is string)
                {
                    if ((string)value == "")
                        return null;
                }

                try
                {
                    img = _converter.ConvertFrom(value);
                }
                catch (Exception)
                { }

            }

            return img;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    public class VisibleOnFirstPageConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            PageSettingsBase s = value as PageSettingsBase;
            if (s == null)
                return Visibility.Visible;

            string showOnFirstPageStr = parameter as string;
            if (showOnFirstPageStr == null)
                return Visibility.Visible;

            // The parameter must be "True" or "False" in any casing; any other string makes
            // Boolean.Parse throw.
            bool showOnFirstPage = Boolean.Parse(showOnFirstPageStr);

            // With parameter "True", the element is visible only on page 1; with "False", it is
            // visible only from page 2 on. A Page value of 0 or less is collapsed in both cases.
            if (s.Page == 1 && showOnFirstPage)
                return Visibility.Visible;
            else if (s.Page > 1 && !showOnFirstPage)
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

}
