/*
 * Binding converter between a string array and one comma-separated string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Talbevia.Reports.Mvvm.Converter
{
    internal class StringArrayStringConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var array = value as string[];
            // A null, non-array or empty value shows as null rather than an empty string.
            if (array == null || array.Length == 0) return null;
            // Example: {"a", "b", "c"} becomes "a, b, c".
            return array.Aggregate((a, b) => a + ", " + b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = value as string;
            // Non-string input leaves the source unchanged.
            if (str == null) return DependencyProperty.UnsetValue;
            // Example: " a, ,b " gives {"a", "b"}, because blank pieces are dropped and the rest
            // are trimmed.
            return str.Split(',')                      // Cut at ','
                .Where(s => !string.IsNullOrWhiteSpace(s)) // Exclude empty or whitespace
                .Select(s => s.Trim())                     // Trim each string
                .ToArray();
        }
    }
}
