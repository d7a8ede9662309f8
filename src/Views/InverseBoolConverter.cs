/*
 * Converts a bound value to its boolean opposite in both directions, so a view can bind to the
 * reverse of a bool property. Any non-bool value passes through unchanged.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using System;

namespace DYMOScale.Views
{
    public class InverseBoolConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool b)
            {
                return !b;
            }
            // Null and other non-bool values are returned as they are, not rejected.
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool b)
            {
                return !b;
            }
            return value;
        }
    }
    
}
