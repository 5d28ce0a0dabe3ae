/*
 * Turns a bound value into a WPF Visibility. A value that counts as true yields Visible and
 * anything else yields Mode. Inverse flips which case counts as true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using static System.Windows.Visibility;

namespace Telnerio.Media.Libaray.Model.Converter
{
    public class VisibilityConverter : IValueConverter
    {
        /// <summary>
        /// When true, the test result is negated before choosing, so a false or empty value shows
        /// the element.
        /// </summary>
        public bool Inverse { get; set; } = false;

        /// <summary>
        /// Visibility used for the non-matching case; Collapsed removes the element from layout,
        /// while Hidden keeps its space.
        /// </summary>
        public Visibility Mode { get; set; } = Collapsed;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A parameter switches to equality matching before any type test; value 2 with
            // parameter 2 gives Visible, but a string "2" parameter does not equal boxed int 2.
            if (parameter != null)
            {
                return Equals(value, parameter) != Inverse ? Visibility.Visible : Mode;
            }
            else if (value is bool boolean)
            {
                return boolean != Inverse ? Visibility.Visible : Mode;
            }
            else if (value is int count)
            {
                // Only int is tested here, and zero or negative counts as false; other numeric
                // types fall through to the null check.
                return count > 0 != Inverse ? Visibility.Visible : Mode;
            }
            else if (value is string str)
            {
                return !string.IsNullOrWhiteSpace(str) != Inverse ? Visibility.Visible : Mode;
            }
            else if (value is ICollection collection)
            {
                return collection.Count > 0 != Inverse ? Visibility.Visible : Mode;
            }
            else
            {
                return value != null != Inverse ? Visibility.Visible : Mode;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing leaves the source unchanged, so two-way bindings never write back.
            return Binding.DoNothing;
        }
    }
}
