/*
 * Save-choice dialog for an edited image. The main constructor fills the title and message from
 * StringResource, sets whether Cancel is offered and whether pixel spacing exists, and presets
 * SaveResult to Cancel. Each of the four buttons writes its ImageEditSaveType and closes the
 * window, so a caller reads SaveResult after the window closes. Closing the window any other way
 * keeps the preset Cancel. A left-button press on the window starts a drag.
 */
using DataModule;
using LanguageModule;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

namespace ResourceModule.MessageBox {
    /// <summary>
    /// One2MessageBox.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class One2MessageBox : Window, INotifyPropertyChanged {
        // 메시지 타이틀
        private string _messageTitle;
        public string MessageTitle {
            get { return this._messageTitle; }
            set {
                this._messageTitle = value;
                OnPropertyChanged("MessageTitle");
            }
        }
        
        // 메시지
        private string _message;
        public string Message {
            get { return _message; }
            set {
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        // 취소버튼 가능 여부
        private bool _canCancel;
        public bool CanCancel {
            get { return this._canCancel; }
            set {
                this._canCancel = value;
                OnPropertyChanged("CanCancel");
            }
        }

        // 값
        private ImageEditSaveType _saveResult;
        /// <summary>
        /// Read by the caller once the window closes. The button handlers write the field directly,
        /// so no change notification is raised for the chosen value.
        /// </summary>
        public ImageEditSaveType SaveResult {
            get { return _saveResult; }
            set {
                _saveResult = value;
                OnPropertyChanged("SaveResult");
            }
        }

        #region Pixel Spacing Check
        private bool _pixelspacingExists;
        /// <summary>
        /// Read-only; fixed by the constructor argument, which defaults to false.
        /// </summary>
        public bool PixelspacingExists {
            get { return this._pixelspacingExists; }
        }
        #endregion

        #region Event
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region 생성자
        /// <summary>
        /// Leaves every field at its default: no title or message text, and CanCancel false.
        /// </summary>
        public One2MessageBox() {            
            InitializeComponent();
        }

        public One2MessageBox(bool canCancel, bool pixelspacingExists = false) {
            this._messageTitle = StringResource.Find("EditImage_SaveTitle");
            this._message = StringResource.Find("One2EditImage_SaveMessage");
            this._canCancel = canCancel;
            // Preset so that closing without a button click reports Cancel.
            this._saveResult = ImageEditSaveType.Cancel;
            this._pixelspacingExists = pixelspacingExists;
            InitializeComponent();
        }
        #endregion

        #region Button Event
        private void Overwrite_Click(object sender, RoutedEventArgs e) {
            this._saveResult = ImageEditSaveType.OverWirte;
            this.Close();
        }

        private void NewFile_Click(object sender, RoutedEventArgs e) {
            this._saveResult = ImageEditSaveType.NewFile;
            this.Close();
        }

        private void NoSave_Click(object sender, RoutedEventArgs e) {
            this._saveResult = ImageEditSaveType.NoSave;
            this.Close();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e) {
            this._saveResult = ImageEditSaveType.Cancel;
            this.Close();
        }
        #endregion

        #region MouseLeftButtonDown Event
        /// <summary>
        /// Starts a window drag while the left button is held.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            this.DragMove();
        }
        #endregion
    }
}
