/*
 * Avalonia binding converter that negates booleans in both directions; non-boolean values,
 * including null, pass through unchanged.
 */
using System;
using System.Globalization;

using Avalonia.Data;
using Avalonia.Data.Converters;

namespace DYMOScale
{
    /// <summary>
    /// This inverts a boolean value
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        #region Public methods
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // A null or non-bool value is returned as is rather than turned into a binding error.
            return value is bool b ? !b : value;
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Negation is its own inverse, so the same rule serves the reverse direction.
            return value is bool b ? !b : value;
        }
        #endregion
    }
}
