/*
 * Code-behind for a message box that asks how to save an edited image. The constructor sets the
 * title, joins the message lines and records the button layout before the markup is loaded. Each
 * save button stores its choice in SaveResult and closes the window, so the caller reads the
 * choice afterward. A checkbox toggles the don't-show flag.
 */
using DataModule;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ResourceModule
{
    /// <summary>
    /// One2V2MessageBox.xaml 的互動邏輯
    /// </summary>
    public partial class One2V2MessageBox : BaseMessageBox
    {
        private ImageEditSaveType _saveResult;
        /// <summary>
        /// Written only by the Overwrite, NewFile, NoSave and Cancel handlers. After OK it keeps
        /// its previous value, which is the enum's zero value if no other button ran.
        /// </summary>
        public ImageEditSaveType SaveResult
        {
            get { return _saveResult; }
        }


        public One2V2MessageBox()
        {
        }

        public One2V2MessageBox(CustomMessageBoxButton messageType, params object[] args)
            :this(null, messageType, args)
        {


        }


        /// <summary>
        /// A null or empty title falls back to the "TeltaLorTitle" resource, which must exist or
        /// FindResource throws.
        /// </summary>
        public One2V2MessageBox(string messageTitle, CustomMessageBoxButton messageType, params object[] args)
        {
            if (!string.IsNullOrEmpty(messageTitle))
            {
                this.Title = messageTitle;
            }
            else
            {
                
                this.Title = this.FindResource("TeltaLorTitle").ToString();
            }
            _message = string.Empty;
            _dontShowThisMessage = false;
            _customMsgBtnType = messageType;
            // Only SaveNo turns on the don't-show option, and other types leave that flag as it
            // was.
            if (messageType == CustomMessageBoxButton.SaveNo)
            {
                _useDontShowMessage = true;
            }

            // Each argument is cast to string, so a non-string argument throws. For example "A",
            // "B" becomes "A\r\nB", and a leading empty argument adds no blank line.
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


        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, and this handler's event guarantees that.
            this.DragMove();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            _dontShowThisMessage = true;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            _dontShowThisMessage = false;
        }

        private void Overwrite_Click(object sender, RoutedEventArgs e)
        {
            _saveResult = ImageEditSaveType.OverWirte;
            Close();

        }

        private void NewFile_Click(object sender, RoutedEventArgs e)
        {

            _saveResult = ImageEditSaveType.NewFile;
            Close();
        }

        private void NoSave_Click(object sender, RoutedEventArgs e)
        {

            _saveResult = ImageEditSaveType.NoSave;
            Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow(MessageBoxResult.OK);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            _saveResult = ImageEditSaveType.Cancel;
            Close();
        }
    }
}
