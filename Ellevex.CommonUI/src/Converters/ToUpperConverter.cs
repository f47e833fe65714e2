using System;
using System.Globalization;
using System.Windows.Data;

namespace Ellevex.CommonUI.Converters
{
    /// <summary>
    /// Shows a library name in upper case, as the library holds it; written back unchanged.
    /// </summary>
    public class ToUpperConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => (value as string)?.ToUpper() ?? value;

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => value;
    }
}
