/*
 * Binds an enum property to a bool, as for a group of radio buttons: Convert yields true when the
 * bound value equals the converter parameter, and the class can be written inline as a markup
 * extension.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace ZENVELOR.WPFControls
{
    [ValueConversion(typeof(Boolean), typeof(Enum))]
    public class EnumToBoolConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return parameter.Equals(value);
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Unchecking returns UnsetValue, so the binding leaves the source untouched and only
            // the newly checked option writes its parameter back.
            return (bool)value ? parameter : DependencyProperty.UnsetValue;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
