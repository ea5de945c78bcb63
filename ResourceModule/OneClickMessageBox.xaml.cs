/*
 * Code-behind for a message box with an icon and OK/Cancel buttons. The constructor stores the
 * button type, image and message lines before loading the markup. The buttons close the window
 * with the matching MessageBoxResult through CloseWindow, and the checkbox toggles the don't-show
 * flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace ResourceModule
{
    /// <summary>
    /// OneClickMessageBox.xaml 的互動邏輯
    /// </summary>
    public partial class OneClickMessageBox : BaseMessageBox
    {
        public OneClickMessageBox()
        {
        }


        public OneClickMessageBox(CustomMessageBoxButton messageType, MessageBoxImage messageImage, params object[] args)
        {
            _message = string.Empty;
            _dontShowThisMessage = false;
            _customMsgBtnType = messageType;
            _customMsgImage = messageImage;
            // The don't-show option is enabled only for SaveNo.
            if (messageType == CustomMessageBoxButton.SaveNo)
            {
                _useDontShowMessage = true;
            }

            // Lines are joined with "\r\n", and every argument must be a string or the cast
            // throws.
            foreach (string message in args)
            {
                if (!string.IsNullOrEmpty(_message))
                {
                    _message += "\r\n";
                }
                _message += message;
            }
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.CloseWindow(MessageBoxResult.OK);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.CloseWindow(MessageBoxResult.Cancel);
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            _dontShowThisMessage = true;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            _dontShowThisMessage = false;
        }
    }
}
