/*
 * Gives user controls a PropertyChanged event with a raiser method, plus a dispose step that
 * detaches every PropertyChanged subscriber.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System;

namespace ResourceModule
{
    public class BaseUserControl : UserControl, INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        protected bool _disposed = false;

        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// The _disposed flag makes calls after the first one return at once. Subscribers are
        /// released only on the disposing path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this._disposed)
                return;
            if (disposing)
            {
                PropertyChanged = null;
            }
            this._disposed = true;
        }
    }
}
