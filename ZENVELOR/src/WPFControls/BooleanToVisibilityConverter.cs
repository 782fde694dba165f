/*
 * Maps a bool binding value to Visible or Hidden (never Collapsed) for one-way bindings;
 * ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZENVELOR.WPFControls
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // A null value returns Hidden.
                return Visibility.Hidden;
            }
            var reverseLogic = parameter != null && bool.Parse(parameter.ToString());
            // A parameter that parses as true inverts the result through XOR: value true with
            // parameter "True" gives false, so Hidden.
            if ((bool)value ^ reverseLogic)
            {
                return Visibility.Visible;
            }

            return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
