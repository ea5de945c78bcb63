/*
 * Lets a checked radio button be unchecked by clicking it again: the mouse-down handler clears
 * IsChecked and marks the event handled so the normal click does not check it again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ResourceModule.ResourceStyle
{
    public partial class ButtonStyleResource : ResourceDictionary
    {
        public ButtonStyleResource()
        {
        }

        private void ToggleRadioClick(object sender, RoutedEventArgs e)
        {
        }

        private void MouseLeftButtonDownClick(object sender, MouseButtonEventArgs e)
        {
            var radioChk = sender as RadioButton;

            if (null != radioChk)
            {
                if (radioChk.IsChecked.Value)
                {
                    radioChk.IsChecked = false;
                    // Without this, the click that follows would re-check the button.
                    e.Handled = true;
                }
            }
        }
    }
}
