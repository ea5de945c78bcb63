/*
 * Makes a window base class that exposes minimize, maximize and close as commands for a custom
 * title bar. After its native handle exists, it hooks the window procedure so that, when
 * maximized, the window fills only the monitor's work area. MaxClick and a double-click both go
 * through RestoreWindow, which switches the window state and the border thickness together.
 * Dispose unhooks the SourceInitialized handler and drops the commands and the PropertyChanged
 * subscribers, and it does this only once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.ComponentModel;
using UtilityModule.Win32;

namespace ResourceModule
{
    public class BaseWindow2 : Window, INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public ICommand MinClickCommand { get; set; }
        public ICommand MaxClickCommand { get; set; }
        public ICommand CloseClickCommand { get; set; }

        public BaseWindow2()
        {
            Initialize();
        }

        private void Initialize()
        {
            MinClickCommand = new RelayCommand(new Action<object>(MinClick));
            MaxClickCommand = new RelayCommand(new Action<object>(MaxClick));
            CloseClickCommand = new RelayCommand(new Action<object>(CloseClick));
            // The HWND does not exist yet in the constructor, so hooking the window procedure has
            // to wait until SourceInitialized.
            SourceInitialized+= BaseCustomWindow_SourceInitialized;
        }

        private void BaseCustomWindow_SourceInitialized(object sender, EventArgs e)
        {           
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source.AddHook(new HwndSourceHook(WndProc));
        }
             
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // When the message number matches, WmGetMinMaxInfo rewrites the structure at lParam,
            // and the message is marked handled. All other messages pass through untouched.
            if (msg == 0x0024)
            {
                WmGetMinMaxInfo(hwnd, lParam);
                handled = true;
            }

            return IntPtr.Zero;
        }

        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            // Copies the unmanaged size-limits structure, adjusts it, and writes it back to the
            // same pointer, so the system reads the new values.
            Win32ApiWrapper.MINMAXINFO mmi = (Win32ApiWrapper.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(Win32ApiWrapper.MINMAXINFO));

            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            IntPtr monitor = Win32ApiWrapper.MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            if (monitor != IntPtr.Zero)
            {
                Win32ApiWrapper.MONITORINFO monitorInfo = new Win32ApiWrapper.MONITORINFO();
                Win32ApiWrapper.GetMonitorInfo(monitor, monitorInfo);
                Win32ApiWrapper.RECT rcWorkArea = monitorInfo.rcWork;
                Win32ApiWrapper.RECT rcMonitorArea = monitorInfo.rcMonitor;

                // The maximized position is relative to the monitor. For example, if the monitor
                // is at left 1920, top 0 and its work area starts at the same point, the position
                // is (0,0). A taskbar on the left 40 px wide gives x = 40.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);

                // The size is the work area itself. On a 1920x1080 monitor with a 40 px taskbar at
                // the bottom, the work area is 0..1920 by 0..1040, so the maximized size is
                // 1920x1040.
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }

            Marshal.StructureToPtr(mmi, lParam, true);
        }

        private void MinClick(object obj)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void MaxClick(object obj)
        {
            ToggleButton tb = obj as ToggleButton;
            if (tb != null)
            {
                // The toggle's checked state picks the direction: checked maximizes and unchecked
                // restores.
                this.RestoreWindow(tb.IsChecked.Value);
            }            
        }

        private void RestoreWindow(bool isMax)
        {
            // The 8 px border is applied only while maximized and is reset to 0 when the window is
            // restored.
            this.BorderThickness = new Thickness(isMax ? 8 : 0);
            if (isMax)
            {
                this.WindowState = WindowState.Maximized;
                this.WindowStyle = WindowStyle.None;
              
            }
            else { this.WindowState = WindowState.Normal;        }

        }

        private void CloseClick(object obj)
        {
            this.Close();
        }

        private void WindowMouseLeftButtonDownClick(object sender, MouseButtonEventArgs e)
        {
           
            if (e.ClickCount == 2)
            {
                // A double-click maximizes from Normal and restores from any other state. It then
                // returns, so DragMove is not called for that click.
                this.RestoreWindow(this.WindowState == WindowState.Normal);
                return;
            }

            this.DragMove();
        }

        protected bool _disposed = false;

        public void Dispose()
        {
            Dispose(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (this._disposed)
                return;
            if (disposing)
            {
                PropertyChanged = null;
                // Removes the handler so that it does not run if the window's source is
                // initialised after disposal.
                SourceInitialized -= BaseCustomWindow_SourceInitialized;
                MinClickCommand = null;
                MaxClickCommand = null;
                CloseClickCommand = null;
            }
            this._disposed = true;
        }
    }
}
