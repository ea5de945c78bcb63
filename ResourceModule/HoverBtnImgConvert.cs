using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using LogModule;

namespace ResourceModule
{
    /// <summary>
    /// Turns a button image into its hover variant by inserting "_hover" before ".png"; the result
    /// is a lowercased URI string, not an image.
    /// </summary>
    public class HoverBtnImgConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return value;
            try
            {
                BitmapImage orignal = value as BitmapImage;
                if (orignal != null)
                {
                    const string imgExt = @".png";
                    // The URI is lowercased before splitting, so ".PNG" also matches, but the
                    // returned path is all lowercase. This matters on case-sensitive sources.
                    string orignal_Url = orignal.UriSource.ToString().ToLowerInvariant();
                    string[] src_spilt = orignal_Url.Split(new string[] { imgExt }, StringSplitOptions.None);
                    // The rename happens only when ".png" occurs exactly once; with none, or more
                    // than one, the lowercased original URI is returned unchanged.
                    if (src_spilt.Count() == 2)
                    {
                        orignal_Url = src_spilt[0] + "_hover" + imgExt;
                    }
                    return orignal_Url;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            // Non-BitmapImage values are passed through unchanged. A BitmapImage with a null
            // UriSource throws, is logged, and also falls through here.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Same scheme as HoverBtnImgConvert, but with the "_pressed" suffix.
    /// </summary>
    public class PressedBtnImgConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return value;
            try
            {
                BitmapImage orignal = value as BitmapImage;
                if (orignal != null)
                {
                    const string imgExt = @".png";
                    string orignal_Url = orignal.UriSource.ToString().ToLowerInvariant();
                    string[] src_spilt = orignal_Url.Split(new string[] { imgExt }, StringSplitOptions.None);
                    // With no ".png", or more than one, the lowercased original URI is returned
                    // without the suffix.
                    if (src_spilt.Count() == 2)
                    {
                        orignal_Url = src_spilt[0] + "_pressed" + imgExt;
                    }
                    return orignal_Url;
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
