using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace ResourceModule.CustomControls {
    /// <summary>
    /// A RadioButton that carries a list and a chosen item as bindable dependency properties.
    /// </summary>
    public class ListRadioButton : RadioButton, INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Separate from dependency property notifications. ItemsSource and SelectedItem never
        /// raise this event.
        /// </summary>
        public void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        // Using a DependencyProperty as the backing store for ItemsSource.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ListRadioButton), new PropertyMetadata(null, null));

        //Using a DependencyProperty as the backing store for SelectedItem.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(ListRadioButton), new PropertyMetadata(null, null));
        
        /// <summary>
        /// Both properties default to null and have no change callbacks. Nothing in this class ties
        /// SelectedItem to ItemsSource or to IsChecked.
        /// </summary>
        public IEnumerable ItemsSource {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
    }
}
