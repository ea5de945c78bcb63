/*
 * Maps shape and layout enum values to what the UI shows. ShapeConvert builds a new outline
 * element, ShapeToStringConvert looks up a display label in application resources, and
 * LayoutConvert turns an ImageLayoutType name into spaced text. Each reads the input through its
 * string form, returns null input as is, and logs exceptions instead of throwing them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using DataModule;
using LogModule;
using UtilityModule;

namespace ResourceModule
{
    /// <summary>
    /// 0 橢圓外切圓  1 長方
    /// </summary>
    public class ShapeConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FrameworkElement result = null;
            if (value == null)
                return value;
            try
            {
                ShapeType shape = ShapeType.Ellipse;
                // On a failed parse TryParse overwrites shape with the enum's zero value, so the
                // Ellipse assignment above only satisfies definite assignment. Numeric strings
                // such as "1" also parse.
                Enum.TryParse(value.ToString(), out shape);
                // A new element is built on every call because a WPF element can sit under only
                // one parent, so a shared instance could not appear in two places at once.
                var borderColor = (SolidColorBrush)(new BrushConverter().ConvertFromString("#5E5E5E"));

                switch (shape)
                {
                    case ShapeType.Ellipse:
                        result = new Ellipse()
                        {
                            Fill = Brushes.Transparent,
                            Stroke = borderColor,
                            StrokeThickness = 1
                        };
                        break;
                    case ShapeType.Rectangle:
                        result = new Border()
                        {
                            BorderThickness = new Thickness(1),
                            BorderBrush = borderColor,
                            CornerRadius = new CornerRadius(2)
                        };
                        break;
                }

                // The result is null when the shape is neither Ellipse nor Rectangle, or when an
                // exception was logged, and that null is what the binding receives.
                if (result != null)
                {
                    result.VerticalAlignment = VerticalAlignment.Stretch;
                    result.HorizontalAlignment = HorizontalAlignment.Stretch;
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 0 橢圓外切圓  1 長方
    /// </summary>
    public class ShapeToStringConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string returnValue = string.Empty;
            if (value == null)
                return value;
            try
            {
                ShapeType shape = ShapeType.Ellipse;
                Enum.TryParse(value.ToString(), out shape);

                switch (shape)
                {
                    case ShapeType.Ellipse:
                        // FindResource throws when the key is missing. The catch logs it and the
                        // empty string is returned, just as it is for an unmatched shape.
                        returnValue = Application.Current.FindResource("Shape_Ellipse").ToString();
                        break;
                    case ShapeType.Rectangle:
                        returnValue = Application.Current.FindResource("Shape_Rectangle").ToString();
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return returnValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class LayoutConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return value;
            try
            {
                ImageLayoutType layout = value.ToEnum<ImageLayoutType>();
                // Splits the enum name on the upper-case letter L and keeps the last piece:
                // "MUL_1L2R" gives "MU", "_1" and "2R", so the last piece is "2R".
                string[] layout_split = value.ToString().Split('L');
                // Only MUL_1L2R with no converter parameter keeps the piece intact and adds a
                // trailing " *", giving "2R *". Otherwise the piece's characters are spaced, so
                // "2R" becomes "2 R".
                if (layout == ImageLayoutType.MUL_1L2R && parameter == null)
                {
                    return layout_split.Last() + " *";
                }
                else
                {
                    return string.Join(" ", layout_split.Last().ToCharArray());
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Passes the value back unchanged rather than rebuilding the enum.
            return value;
        }
    }
}
