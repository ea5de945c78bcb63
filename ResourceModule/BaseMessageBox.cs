using System.Windows;

namespace ResourceModule
{
    /// <summary>
    /// Base of the message boxes. The derived box fills the fields before InitializeComponent, its
    /// XAML reads them through the properties, and the caller reads the answer after ShowDialog.
    /// </summary>
    public class BaseMessageBox : Window
    {
        protected string _message;
        protected bool _dontShowThisMessage;
        protected CustomMessageBoxButton _customMsgBtnType;
        protected MessageBoxImage _customMsgImage;
        protected bool _useDontShowMessage;
        private MessageBoxResult _result = MessageBoxResult.None;

        public string Message { get { return _message; } }
        public bool DontShowThisMessage { get { return _dontShowThisMessage; } }
        public CustomMessageBoxButton CustomMsgBtnType { get { return _customMsgBtnType; } }
        public bool UseDontShowMessage { get { return _useDontShowMessage; } }
        /// <summary> None when the box was closed without one of its buttons </summary>
        public MessageBoxResult Result { get { return _result; } }

        public BaseMessageBox()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        protected void CloseWindow(MessageBoxResult result)
        {
            _result = result;
            Close();
        }
    }
}
