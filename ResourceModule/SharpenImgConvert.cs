/*
 * Maps sharpen levels and crop ratios to icons or text for bindings. Three converters pick one of
 * three image resources per SharpenType level, one picks a label resource, and one turns a
 * CropRatioType into fixed text. All of them read the value through its string form with
 * Enum.TryParse, return null input unchanged, log exceptions, and fall through to a fixed result
 * after the switch. None converts back.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using DataModule;
using LogModule;

namespace ResourceModule
{
    /// <summary>
    /// Chooses one of the Sharpen1/2/3IconPath image resources for a SharpenType value, and
    /// defaults to the first.
    /// </summary>
    public class SharpenImgConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return value;
            try
            {
                SharpenType resultValue = SharpenType.Weak;
                // If parsing fails, TryParse sets resultValue to the enum's zero value rather than
                // keeping Weak, and that value then drives the switch.
                Enum.TryParse(value.ToString(), out resultValue);
                switch (resultValue)
                {
                    case SharpenType.Weak:
                        // TryFindResource returns null for a missing key, and the as cast returns
                        // null for a resource that is not an ImageSource. A bad key therefore
                        // yields a null image instead of an exception.
                        return Application.Current.TryFindResource("Sharpen1IconPath") as ImageSource;

                    case SharpenType.Normal:
                        return Application.Current.TryFindResource("Sharpen2IconPath") as ImageSource;

                    case SharpenType.Strong:
                        return Application.Current.TryFindResource("Sharpen3IconPath") as ImageSource;

                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            // Reached for a level outside the three cases or after a logged exception, and the
            // Weak icon is used as the default.
            return Application.Current.TryFindResource("Sharpen1IconPath") as ImageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Same flow as SharpenImgConvert, reading the One2-prefixed icon keys for the three levels.
    /// </summary>
    public class One2SharpenImgConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return value;
            try
            {
                SharpenType resultValue = SharpenType.Weak;
                Enum.TryParse(value.ToString(), out resultValue);
                switch (resultValue)
                {
                    case SharpenType.Weak:
                        return Application.Current.TryFindResource("One2Sharpen1IconPath") as ImageSource;

                    case SharpenType.Normal:
                        return Application.Current.TryFindResource("One2Sharpen2IconPath") as ImageSource;

                    case SharpenType.Strong:
                        return Application.Current.TryFindResource("One2Sharpen3IconPath") as ImageSource;

                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return Application.Current.TryFindResource("Sharpen1IconPath") as ImageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Returns a label rather than an image. Null input comes back as null, while an unmatched
    /// level or a failed lookup gives an empty string.
    /// </summary>
    public class SharpenToStringConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string returnValue = string.Empty;
            if (value == null)
                return value;
            try
            {
                SharpenType resultValue = SharpenType.Weak;
                Enum.TryParse(value.ToString(), out resultValue);
                switch (resultValue)
                {
                    case SharpenType.Weak:
                        // Unlike TryFindResource, FindResource throws for a missing key. The
                        // exception is logged and the empty string stands.
                        returnValue = Application.Current.FindResource("Sharpen_1").ToString();
                        break;

                    case SharpenType.Normal:
                        returnValue = Application.Current.FindResource("Sharpen_2").ToString();
                        break;

                    case SharpenType.Strong:
                        returnValue = Application.Current.FindResource("Sharpen_3").ToString();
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

    /// <summary>
    /// Same flow as SharpenImgConvert over the TeltaLorSharpen keys, falling back to the Weak key
    /// of that set.
    /// </summary>
    public class TeltaLorSharpenImgConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return value;
            try
            {
                SharpenType resultValue = SharpenType.Weak;
                Enum.TryParse(value.ToString(), out resultValue);
                switch (resultValue)
                {
                    case SharpenType.Weak:
                        return Application.Current.TryFindResource("TeltaLorSharpen1Path") as ImageSource;

                    case SharpenType.Normal:
                        return Application.Current.TryFindResource("TeltaLorSharpen2Path") as ImageSource;

                    case SharpenType.Strong:
                        return Application.Current.TryFindResource("TeltaLorSharpen3Path") as ImageSource;

                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return Application.Current.TryFindResource("TeltaLorSharpen1Path") as ImageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Turns a crop ratio into fixed display text instead of looking up a resource.
    /// </summary>
    public class TeltaLorCropStringConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return value;
            try
            {
                CropRatioType resultValue = CropRatioType.Free;
                // A failed parse leaves the zero value of CropRatioType, which is not necessarily
                // Free.
                Enum.TryParse(value.ToString(), out resultValue);
                switch (resultValue)
                {
                    case CropRatioType.Free:
                        // The texts are literals, written exactly as returned here: Ratio16_9
                        // shows "9 : 16" and Ratio3_2 shows "2 : 3".
                        return "Free";

                    case CropRatioType.Normal:
                        return "1 : 1";

                    case CropRatioType.Ratio3_2:
                        return "2 : 3";

                    case CropRatioType.Ratio2_3:
                        return "3 : 2";

                    case CropRatioType.Ratio4_3:
                        return "3 : 4";

                    case CropRatioType.Ratio16_9:
                        return "9 : 16";

                    case CropRatioType.Ratio9_16:
                        return "16 : 9";

                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return Application.Current.TryFindResource("Sharpen1IconPath") as ImageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
