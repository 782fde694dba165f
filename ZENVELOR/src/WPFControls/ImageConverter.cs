/*
 * Turns a System.Drawing image into a WPF BitmapImage by encoding it as PNG into a memory stream;
 * any other value, and every ConvertBack, yields null.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using ImageFormat = System.Drawing.Imaging.ImageFormat;

namespace ZENVELOR.WPFControls
{
    [ValueConversion(typeof(System.Drawing.Image), typeof(System.Windows.Media.ImageSource))]
    public sealed class ImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Image image)
            {
                var ms = new MemoryStream();

                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                image.Save(ms, ImageFormat.Png);
                // Save leaves the stream positioned at its end, so rewinding lets the decoder read
                // the PNG from its first byte.
                ms.Seek(0, SeekOrigin.Begin);
                bitmapImage.StreamSource = ms;
                bitmapImage.EndInit();
                return bitmapImage;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
