/*
 * Shows a double as a mixed fraction and reads that text back. Convert approximates the value by a
 * Rational within 1e-6, formats it with "W", and collapses each run of spaces and plus signs into
 * one space. ConvertBack turns each run of spaces into " + " so Rational.TryParse sees that form
 * again. Other types, and text that fails to parse, pass through unchanged.
 */
using Rationals;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace UniversalTools.Converters
{
    public class DoubleToFractionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double)
            {
                var input = (double)value;
                var rational = Rational.Approximate(input, 1e-06);
                var pattern = "[ +]+";
                var rep = " ";
                Regex regEx = new Regex(pattern);
                var result = regEx.Replace(rational.ToString("W"), rep);
                return result;
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string s)
            {
                s = s.Trim();
                var pattern = "[ ]+";
                var rep = " + ";
                Regex regEx = new Regex(pattern);
                // For example, "1 1/2" becomes "1 + 1/2", which parses to 1.5.
                s = regEx.Replace(s, rep);
                if (Rational.TryParse(s, out Rational rational))
                {
                    return (double)rational;
                }
            }

            return value;
        }
    }


}
