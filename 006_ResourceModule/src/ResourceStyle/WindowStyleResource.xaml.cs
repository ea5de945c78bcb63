using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UtilityModule;

namespace ResourceModule.ResourceStyle
{
    public partial class WindowStyleResource : ResourceDictionary
    {        

        /// <summary>
        /// Holds the last window whose Loaded fired with this style. The caption button handlers
        /// act on it, so they depend on Window_Loaded having run first.
        /// </summary>
        private Window _currentWindow;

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

            // A double click on the title bar toggles between maximized and normal. A single press
            // starts a window drag.
            if (2 == e.ClickCount)
            {
                if (element.WindowState == WindowState.Normal)
                {
                    // Sender and arguments are passed as null because the handlers use neither.
                    this.MaxWindow_Click(null, null);
                }
                else
                {
                    this.RestoreWindow_Click(null, null);
                }
            }
            else
            {
                element.DragMove();
            }
        }

        private void MinWindow_Click(object sender, RoutedEventArgs e)
        {
            _currentWindow.WindowState = WindowState.Minimized;
        }

        private void MaxWindow_Click(object sender, RoutedEventArgs e)
        {
            _currentWindow.WindowState = WindowState.Maximized;
            // The border is removed while maximized and set back to 5 on restore.
            _currentWindow.BorderThickness = new Thickness(0);
        }

        private void CloseWindow_Click(object sender, RoutedEventArgs e)
        {
            _currentWindow.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _currentWindow = sender as Window;
        }

        private void RestoreWindow_Click(object sender, RoutedEventArgs e)
        {
            _currentWindow.WindowState = WindowState.Normal;
            _currentWindow.BorderThickness = new Thickness(5);
        }

      
    }
}
