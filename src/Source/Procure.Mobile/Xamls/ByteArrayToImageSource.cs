/*
 * Converts a bound byte array into an ImageSource for one-way bindings; null or DBNull gives no
 * image, and any other non-byte[] value fails the cast. ConvertBack throws, so two-way binding is
 * not supported.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace Procure
{
    public class ByteArrayToImageSource : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }

            var bArray = (byte[])value;

            return ImageSource.FromStream(() =>
            {
                var stream = new MemoryStream(bArray);
                stream.Position = 0;

                return stream;
            });
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
