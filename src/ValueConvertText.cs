/*
 * A Xamarin.Forms binding converter whose Convert returns the string "Green" for any input,
 * ignoring the value, target type, parameter and culture.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
namespace com.jalletix.prog
{
    public class ValueConvertText : IValueConverter
    {
        public object Convert(object value, Type targetType, object parament, CultureInfo culture)
        {
            return "Green";
        }

        public object ConvertBack(object value, Type targetType, object parament, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
