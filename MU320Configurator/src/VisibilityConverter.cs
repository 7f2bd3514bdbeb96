/*
 * Maps a nullable bool to Visibility and back: true is Visible, false is Collapsed and null is
 * Hidden.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace MU320Configurator.View
{
    internal class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;

            // The unboxing cast means value must be a bool or null; any other type throws
            // InvalidCastException.
            bool? isVisible = (bool?)value;

            if (isVisible != null)
            {
                if ((bool)isVisible)
                {
                    result = Visibility.Visible;
                }
                else
                {
                    result = Visibility.Collapsed;
                }
            }
            else
            {
                result = Visibility.Hidden;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Starts as false, so any Visibility outside the three cases converts back to false.
            // The value must be a Visibility, or the cast throws.
            bool? result = false;
            switch ((Visibility)value)
            {
                case Visibility.Collapsed:
                    result = false;
                    break;
                case Visibility.Hidden:
                    result = null;
                    break;
                case Visibility.Visible:
                    result = true;
                    break;
            }
            return result;
        }
    }
}
