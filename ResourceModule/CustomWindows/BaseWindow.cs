using System;
using System.Windows;
using System.Windows.Interop;
using System.ComponentModel;

namespace ResourceModule.CustomWindows {
    /// <summary>
    /// Base for windows that publish change notifications. Dispose drops all subscribers.
    /// </summary>
    public class BaseWindow : Window, INotifyPropertyChanged, IDisposable {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region 생성자
        public BaseWindow() {
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Guards Dispose so its work runs once. Derived overrides check the same flag and leave
        /// setting it to this class.
        /// </summary>
        protected bool _disposed = false;
	 
        // Implementing IDisposable's Dispose method.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose() {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue 
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
        
        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        protected virtual void Dispose(bool disposing) {
            // Check to see if Dispose has already been called.
            if (!this._disposed) {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing) {
                    // Clearing the event releases this window's references to subscriber handlers
                    // and stops further notifications.
                    PropertyChanged = null;
                }

                // Note disposing has been done.
                _disposed = true;
            }
        }

        #endregion
    }
}
