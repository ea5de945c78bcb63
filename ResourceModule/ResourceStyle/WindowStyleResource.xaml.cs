/*
 * Handles the caption bar and caption buttons of a custom window style. A single press on the
 * title border drags the window, and a double click toggles between maximized and normal. Each
 * handler finds its window by walking up from the sender, so the same handlers serve any window
 * that uses the style. Maximizing removes the window border, and restoring puts back a 5-unit
 * border.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UtilityModule;

namespace ResourceModule.ResourceStyle
{
    public partial class WindowStyleResource : ResourceDictionary
    {        

        public WindowStyleResource()
        {
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = (sender as Border).FindParent<Window>();
            if (null == element)
            {
                return;
            }

            // The second press of a double click toggles the state instead of starting a drag.
            if (2 == e.ClickCount)
            {
                if (element.WindowState == WindowState.Normal)
                {
                    // The title bar is passed as sender, so the handlers find the same window.
                    this.MaxWindow_Click(sender, null);
                }
                else
                {
                    this.RestoreWindow_Click(sender, null);
                }
            }
            else
            {
                // DragMove needs the left button to be down, which holds inside this mouse-down
                // handler.
                element.DragMove();
            }
        }

        private void MinWindow_Click(object sender, RoutedEventArgs e)
        {
            (sender as DependencyObject).FindParent<Window>().WindowState = WindowState.Minimized;
        }

        private void MaxWindow_Click(object sender, RoutedEventArgs e)
        {
            var window = (sender as DependencyObject).FindParent<Window>();
            window.WindowState = WindowState.Maximized;
            // A maximized window gets no border; the restore handler puts back the 5-unit border.
            window.BorderThickness = new Thickness(0);
        }

        private void CloseWindow_Click(object sender, RoutedEventArgs e)
        {
            (sender as DependencyObject).FindParent<Window>().Close();
        }

        private void RestoreWindow_Click(object sender, RoutedEventArgs e)
        {
            var window = (sender as DependencyObject).FindParent<Window>();
            window.WindowState = WindowState.Normal;
            window.BorderThickness = new Thickness(5);
        }

      
    }
}
