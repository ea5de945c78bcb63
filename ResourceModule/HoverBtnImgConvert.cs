/*
 * Derives hover and pressed variants of a button image for WPF bindings by inserting a suffix
 * before the ".png" extension of the bound BitmapImage's source URI. Both converters run the same
 * steps: lower-case the URI, split it on ".png", rebuild it with the suffix when exactly one
 * extension is found, and return the result as a string. Anything that is not a BitmapImage, and
 * any failure, hands the input back unchanged, and neither converter maps back.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using LogModule;

namespace ResourceModule
{
    public class HoverBtnImgConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return value;
            try
            {
                BitmapImage original = value as BitmapImage;
                if (original != null)
                {
                    const string imgExt = @".png";
                    // Lower-casing before the split lets ".PNG" match as well, and the returned
                    // path is lower case even when no suffix is added.
                    string originalUrl = original.UriSource.ToString().ToLowerInvariant();
                    string[] srcSplit = originalUrl.Split(new string[] { imgExt }, StringSplitOptions.None);
                    // Exactly two parts means a single ".png": for example ".../img/btn.png"
                    // splits into ".../img/btn" and "", which gives ".../img/btn_hover.png". A
                    // path with no extension, or with a repeated one, is returned without the
                    // suffix.
                    if (srcSplit.Count() == 2)
                    {
                        originalUrl = srcSplit[0] + "_hover" + imgExt;
                    }
                    return originalUrl;
                }
            }
            catch (Exception ex)
            {
                // A null UriSource fails on ToString above and ends up here, and the original
                // value is returned below.
                Log.Error(ex);
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public class PressedBtnImgConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return value;
            try
            {
                BitmapImage original = value as BitmapImage;
                if (original != null)
                {
                    const string imgExt = @".png";
                    string originalUrl = original.UriSource.ToString().ToLowerInvariant();
                    string[] srcSplit = originalUrl.Split(new string[] { imgExt }, StringSplitOptions.None);
                    if (srcSplit.Count() == 2)
                    {
                        originalUrl = srcSplit[0] + "_pressed" + imgExt;
                    }
                    return originalUrl;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
