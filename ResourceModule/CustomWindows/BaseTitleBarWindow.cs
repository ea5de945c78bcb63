using System;
using System.Windows;
using System.Windows.Interop;
using LogModule;

namespace ResourceModule.CustomWindows {
    public class BaseTitleBarWindow : BaseWindow {
        #region CaptionButtonMargin
        /// <summary>
        /// Computed from WindowState, so callers must raise CaptionButtonMargin when the state
        /// changes. Maximized gives an 8-unit inset, otherwise 0.
        /// </summary>
        public Thickness CaptionButtonMargin {
            get {
                if (this.WindowState == WindowState.Maximized) {
                    return new Thickness(8);
                } else {
                    return new Thickness(0);
                }
            }
        }
        #endregion

        #region Field
        private WindowPositionProvider _windowPositionProvider;
        protected bool _useESCKeyClose;
        #endregion

        #region 생성자
        public BaseTitleBarWindow() {
            // On by default. A derived constructor must change _useESCKeyClose before
            // SourceInitialized, because the hook is only added there.
            this._useESCKeyClose = true;
            this.SourceInitialized += new EventHandler(BaseWindow_SourceInitialized);
        }
        #endregion

        #region SourceInitialized Event
        private void BaseWindow_SourceInitialized(object sender, EventArgs e) {
            // ESC Key Event를 처리할 수 있는 Window Proc을 준비합니다.
            if (this._useESCKeyClose) {
                // The window handle exists only from SourceInitialized on, so the hook cannot be
                // added in the constructor.
                HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                source.AddHook(new HwndSourceHook(WndProc));
            }
        }
        #endregion

        #region User Method
        // 윈도우의 위치를 설정 파일에 따라 불러옵니다.
        protected void LoadWindowPosition(string appName) {
            Log.Debug("Start to load window location");
            this._windowPositionProvider = new WindowPositionProvider();
            this._windowPositionProvider.Init(this, appName);
            this.Title = appName;

            // Restores the maximized state saved for this appName. The margin is raised here as
            // well as in OnStateChanged.
            if (this._windowPositionProvider.CustomWindowPos.IsMaximizedWindow) {
                this.WindowState = WindowState.Maximized;
                OnPropertyChanged("CaptionButtonMargin");
            }
            Log.Debug("End to load window location");
        }

        // 메인윈도우가 Maximized가 되면 DWM에 대한 처리
        protected override void OnStateChanged(EventArgs e) {
            base.OnStateChanged(e);
            OnPropertyChanged("CaptionButtonMargin");
        }

        // 윈도우의 위치를 설정 파일에 저장합니다.
        protected void SaveWindowAttributes() {
            // Does nothing unless LoadWindowPosition ran first.
            if (this._windowPositionProvider != null)
                this._windowPositionProvider.Term();
        }

        // ESC Key를 처리할 수 있는 Window Proc을 정의 합니다.
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            // Escape Key를 Window Close로 처리합니다.
            if ((msg == 0x0100) && ((int) wParam == 0x1B)) {
                Log.Debug("ESCAPE key entered! The program will be closed");
                this.Close();
            }

            return IntPtr.Zero;
        }
        #endregion



        #region Dispose
        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        protected override void Dispose(bool disposing) {
            // Check to see if Dispose has already been called.
            if (!this._disposed) {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing) {
                    // Remove event handlers
                    this.SourceInitialized -= new EventHandler(BaseWindow_SourceInitialized);

                    // Dispose.
                    this._windowPositionProvider = null;
                }
            }
            // Called outside the guard so the base sets _disposed. This override never sets it
            // itself.
            base.Dispose(disposing);
        }
        #endregion
    }
}
