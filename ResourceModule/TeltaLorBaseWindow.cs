/*
 * A base window whose CaptionButtonMargin is 8 on every side while maximized and 0 otherwise.
 * PropertyChanged is raised for that margin on every state change, so bindings pick up the new
 * value. Resizing is allowed only while the window is maximized, and this is rechecked on each
 * size change. Dispose clears all PropertyChanged subscribers the first time it runs; later calls
 * do nothing.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace ResourceModule
{
    public class TeltaLorBaseWindow: Window, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Set by the first Dispose call; derived classes can check it to skip cleanup that has
        /// already run.
        /// </summary>
        protected bool _disposed;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 속성 변경 시 실행 되는 이벤트
        /// </summary>
        /// <param name="propertyName"></param>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 윈도우가 최대 라는 상태에 따라서 버튼 여백 변경
        /// </summary>
        public Thickness CaptionButtonMargin
        {
            get
            {
                if (WindowState == WindowState.Maximized)
                {
                    return new Thickness(8);
                }
                return new Thickness(0);
            }
        }

        public TeltaLorBaseWindow()
        {
            this.SizeChanged += TeltaLorBaseWindow_SizeChanged;
        }

        private void TeltaLorBaseWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Maximizing or restoring changes the size, so this runs then; a normal or minimized
            // window is set to NoResize.
            if (this.WindowState == WindowState.Maximized)
            {
                this.ResizeMode = ResizeMode.CanResize;
            }
            else
            {
                this.ResizeMode = ResizeMode.NoResize;
            }
        }

        /// <summary>
        /// Window 상태 변경 시 발생 하는 이벤트
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            // The property has no setter, so this call is its only change notification.
            this.OnPropertyChanged("CaptionButtonMargin");
        }

        #region IDisposable 멤버

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Clearing the delegate drops this window's references to every subscriber's
                // handler.
                PropertyChanged = null;
            }

            _disposed = true;
        }

        #endregion
    }
}
