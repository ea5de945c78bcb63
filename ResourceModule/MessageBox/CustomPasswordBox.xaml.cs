/*
 * Password prompt dialog. The constructor joins the message parts and stores the DeleteOption, and
 * the state properties raise PropertyChanged for binding. OK or the Return key runs CheckPassword.
 * For ClearHistory the check passes without the server; for any other option the typed password
 * goes to ServerManager.Handle.CheckPassword. The outcome lands in PasswordValid, and the window
 * closes itself only when it is true, so after a failure it stays open for another try. Cancel
 * closes without changing PasswordValid, which stays null if no check ran.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.ComponentModel;
using System.Threading;
using LogModule;
using DataModule;
using WebServerModule;
using WebDataModule;

namespace ResourceModule.MessageBox {
    /// <summary>
    /// CustomPasswordBox.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CustomPasswordBox : Window, INotifyPropertyChanged {

        #region 속성
        #region 메시지
        private string _message;
        public string Message {
            get { return _message; }
            set { _message = value; }
        }
        #endregion

        #region 비밀번호 유효 여부
        /// <summary>
        /// Has three states: null until a check runs, then true or false from the latest check.
        /// </summary>
        private Nullable<bool> _passwordValid;
        public Nullable<bool> PasswordValid {
            get { return _passwordValid; }
            set {
                _passwordValid = value;
                OnPropertyChanged("PasswordValid");
            }
        }
        #endregion

        #region 삭제 옵션

        private DeleteOption _deleteOption;
        public DeleteOption DeleteOption {
            get { return _deleteOption; }
        }

        #endregion

        #region 비밀번호 인증
        public bool PasswordVisible {
            // True only for RetryPassword; ClearHistory and any other option give false.
            get { return _deleteOption == DeleteOption.RetryPassword; }
        }
        #endregion

        #region 비밀번호 입력 확인
        private bool _isPasswordEmpty;
        public bool IsPasswordEmpty {
            get { return _isPasswordEmpty; }
            set {
                _isPasswordEmpty = value;
                OnPropertyChanged("IsPasswordEmpty");
            }
        }
        #endregion

        #region Caps Lock on 확인
        private bool _capsLockIsOn;
        public bool CapsLockIsOn {
            get { return _capsLockIsOn; }
            set {
                _capsLockIsOn = value;
                OnPropertyChanged("CapsLockIsOn");
            }
        }
        #endregion

        #endregion

        #region 생성자
        public CustomPasswordBox() {
            InitializeComponent();
        }

        public CustomPasswordBox(DeleteOption deleteOption, params object[] args) {
            // Each argument is cast to string, so a non-string argument throws
            // InvalidCastException. Parts are joined with CRLF, so "A", "B" gives A, CRLF, B. The
            // separator is added only once _message is non-empty, so leading empty or null parts
            // add nothing: "", "B" gives just B.
            foreach (string message in args) {
                if (!string.IsNullOrEmpty(_message)) {
                    _message += "\r\n";
                }
                _message += message;
            }

            _deleteOption = deleteOption;
            _passwordValid = default(Nullable<bool>);
            // Starts true because the PasswordBox is empty until PasswordChanged fires.
            _isPasswordEmpty = true;
            InitializeComponent();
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

        #region Click Event

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            this.DragMove();
        }

        private void OK_Click(object sender, RoutedEventArgs e) {
            CheckPassword();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e) {
            CloseWindow();
        }

        #endregion

        #region KeyDown Event
        private void Password_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return) {
                CheckPassword();
            } else {
                // Every key other than Return refreshes the Caps Lock flag.
                this.CapsLockIsOn = IsCapsLockOn();
            }
        }
        #endregion

        #region private methods
        private void CheckPassword() {
            bool result = false;

            try {
                if (_deleteOption == DeleteOption.ClearHistory) {
                    result = true;
                } else {
                    // A thrown exception is logged and counted as a failed check, which keeps the
                    // window open.
                    result = ServerManager.Handle.CheckPassword(this._password.Password);
                }
            } catch (Exception ex) {
                Log.Error(ex);
                result = false;
            } finally {
                this.PasswordValid = result;

                // Value cannot throw here because PasswordValid was just set to a bool. It is set
                // before Close, so listeners get the result before the window goes away.
                if (_passwordValid.Value == true) {
                    CloseWindow();
                }
            }


            
        }

        private void CloseWindow() {
            this.Close();
        }
        #endregion

        #region Loaded Event
        private void _password_Loaded(object sender, RoutedEventArgs e) {
            // Focuses the box on load so typing can start without a click.
            PasswordBox pb = sender as PasswordBox;
            if (pb != null) {
                pb.Focus();
            }
        }
        #endregion

        #region PasswordChanged Event
        private void _password_PasswordChanged(object sender, RoutedEventArgs e) {
            this.IsPasswordEmpty = string.IsNullOrEmpty(this._password.Password);
        }
        #endregion

        #region 입력필드 포커스 얻음 이벤트
        private void _password_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            this.CapsLockIsOn = IsCapsLockOn();
        }
        #endregion

        private bool IsCapsLockOn() {
            // Reads the keyboard toggle state directly. It is polled on focus and on key presses
            // rather than tracked by an event.
            return Console.CapsLock;
        }
    }
}
