/*
 * Turns two bound flags into a brush for a multi-binding. The first flag gives red and the second
 * gives yellow. Otherwise an empty brush comes back.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace UniversalTools.Converters
{
    public class BoolsToColorConverter : IMultiValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] is tested first, so red wins when both flags are true. A non-bool value is
            // skipped rather than cast.
            if (values[0] is bool)
            {
                bool val = (bool)values[0];
                if (val)
                    return new SolidColorBrush(Colors.Red);
            }

            if (values[1] is bool)
            {
                bool val = (bool)values[1];
                if (val)
                    return new SolidColorBrush(Colors.Yellow);
            }

            // A brush with the default color, which draws as fully transparent.
            return new SolidColorBrush();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
