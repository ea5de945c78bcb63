using System;
using System.Windows;
using System.Windows.Data;

namespace ResourceModule
{
    /// <summary>
    /// Visible when the value's text is the converter parameter (a member name, or True for a
    /// bool), otherwise collapsed.
    /// </summary>
    public class EnumVisibilityConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value != null && value.ToString() == parameter as string ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
