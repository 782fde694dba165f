/*
 * Loads an image file named by a bound path string into a BitmapImage; a non-string, empty or
 * nonexistent path gives null, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace ZENVELOR.WPFControls
{
    public class StringToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object result = null;
            
            if (value is string uri && !string.IsNullOrEmpty(uri) && File.Exists(uri))
            {
                using (FileStream fs = File.OpenRead(uri))
                {
                    BitmapImage img = new BitmapImage();
                    img.BeginInit();
                    // OnLoad decodes the whole file during EndInit, so the image stays usable
                    // after the using block closes the stream and the file isn't held open.
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    img.StreamSource = fs;
                    img.EndInit();
                    result = img;
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
