/*
 * Keeps grid view columns from being dragged narrower than their header text. When a header loads,
 * its text is measured in the header's font family and size, and a minimum width is stored under
 * that text. When the header's gripper is dragged, the minimum is looked up by the header's
 * content and the new width is clamped to it. The dictionary is the shared state, so a header must
 * have loaded before its drag is clamped, and headers with the same text share one minimum.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using LogModule;

namespace ResourceModule.ResourceStyle
{
    public partial class AcquisitionResource : ResourceDictionary
    {
        /// <summary>
        /// Maps header text to a minimum column width; an entry is added once per distinct text and
        /// never removed.
        /// </summary>
        private Dictionary<string, double> _minWidthList;
        /// <summary>
        /// Read on the first header load and reused after that; null means it has not been read
        /// yet.
        /// </summary>
        private double? _dpiScale;

        public AcquisitionResource()
        {
            _minWidthList = new Dictionary<string, double>();
            _dpiScale= null;
        }
        private void ScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                scrollViewer.ScrollToTop();
            }
        }

        private void GridViewColumnHeader_Loaded(object sender, RoutedEventArgs e)
        {
            var headerColumn = sender as GridViewColumnHeader;
            var text = headerColumn.Content as string;
            if (_dpiScale == null)
            {
                _dpiScale = GetDpiScale();
            }
            if (null == headerColumn?.Column)
            {
                return;
            }


            if (!string.IsNullOrEmpty(text))
            {
                // The first measurement of a text is kept, which also stops Add from throwing on a
                // duplicate key.
                if (_minWidthList.ContainsKey(text))
                {
                    return;
                }

                var textWidth = MeasureTextWidth(text, headerColumn.FontFamily, headerColumn.FontSize);
                // The measured text width is in the same device-independent units as the column
                // width, and 25 is added. For example, a width of 60 gives 60 + 25 = 85.
                var minWidth = textWidth + 25;
                _minWidthList.Add(text, minWidth);
            }
        }

        /// <summary>
        /// Measures one line in an upright, normal-weight typeface, whatever the header's own
        /// weight or style.
        /// </summary>
        private double MeasureTextWidth(string text, FontFamily fontFamily, double fontSize)
        {
            var formattedText = new FormattedText(
            text,
            CultureInfo.CurrentCulture,
            FlowDirection.LeftToRight,
            new Typeface(fontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
            fontSize,
            Brushes.Black);
            return formattedText.Width;
        }

        /// <summary>
        /// Falls back to 1.0 when the main window has no presentation source or composition target
        /// yet.
        /// </summary>
        private static double GetDpiScale()
        {
            var source = PresentationSource.FromVisual(Application.Current.MainWindow);
            if (source != null && source.CompositionTarget != null)
            {
                return source.CompositionTarget.TransformToDevice.M11;
            }
            return 1.0;
        }

        private void PART_HeaderGripper_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                var thumb = sender as Thumb;
                var header = thumb?.TemplatedParent as GridViewColumnHeader;

                if (null == header || null == header.Column)
                {
                    return;
                }

                // For example, a width of 100 dragged by -30 gives 70; with a minimum of 85 the
                // column is set to 85 and the delta is marked handled.
                double width = header.Column.Width + e.HorizontalChange;

                // Content that is not a string becomes null and matches no key; an unmatched
                // lookup yields the default pair, which the next check rejects, so this handler
                // then sets no width.
                var kvp=_minWidthList.Where(p=>p.Key== header.Content as string).FirstOrDefault();

                if (!kvp.Equals(default(KeyValuePair<string, double>)))
                {
                    var minWidth = kvp.Value;
                    if (width < minWidth)
                    {
                        e.Handled = true;
                        header.Column.Width = minWidth;
                    }
                    else
                    {
                        header.Column.Width = width;
                    }


                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so they do not escape the drag event.
                Log.Error(ex);
                return;
            }


        }
    }
}
