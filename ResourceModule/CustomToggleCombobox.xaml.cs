/*
 * Provides a toggle button with a popup ListView that works like a combo box. The ComboboxList
 * property is copied into a private list, which the ListView takes as its ItemsSource when it
 * loads. Picking an item stores it in ComboBoxSelection and closes the popup. Every close path
 * runs through PopupOpenChanged, which also clears the list's selection. Setting IsToggleChecked
 * to false from outside closes the popup, but setting it to true does not open it; only the toggle
 * and button clicks open it.
 */
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System;

namespace ResourceModule
{
    public partial class CustomToggleCombobox : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Property
        public static readonly DependencyProperty IsToggleCheckedProperty = DependencyProperty.Register("IsToggleChecked", typeof(bool), typeof(CustomToggleCombobox), new PropertyMetadata(false, new PropertyChangedCallback(OnToggleCheckedChanged)));
       
        public bool IsToggleChecked
        {

            get { return (bool)GetValue(IsToggleCheckedProperty); }
            set
            {

                SetValue(IsToggleCheckedProperty, value);
            }
        }

        /// <summary>
        /// Any value can be assigned, but only values that implement IEnumerable are copied into
        /// the item list. Other values are ignored.
        /// </summary>
        public static readonly DependencyProperty ComboboxListProperty = DependencyProperty.Register("ComboboxList", typeof(object), typeof(CustomToggleCombobox), new PropertyMetadata(false, new PropertyChangedCallback(OnListChanged)));
        public object ComboboxList
        {
            get { return GetValue(ComboboxListProperty); }
            set
            {
                SetValue(ComboboxListProperty, value);
            }
        }

        public static readonly DependencyProperty ComboBoxSelectionProperty = DependencyProperty.Register("ComboBoxSelection", typeof(object), typeof(CustomToggleCombobox));
        public object ComboBoxSelection
        {
            get { return GetValue(ComboBoxSelectionProperty); }
            set
            {
                SetValue(ComboBoxSelectionProperty, value);
            }
        }
      
        public static readonly DependencyProperty MainToggleStyleProperty = DependencyProperty.Register("MainToggleStyle", typeof(Style), typeof(CustomToggleCombobox));
        public Style MainToggleStyle
        {
            get { return (Style)GetValue(MainToggleStyleProperty); }
            set
            {
                SetValue(MainToggleStyleProperty, value);
            }
        }

        public static readonly DependencyProperty ListViewStyleProperty = DependencyProperty.Register("ListViewStyle", typeof(Style), typeof(CustomToggleCombobox));
        public Style ListViewStyle
        {
            get { return (Style)GetValue(ListViewStyleProperty); }
            set
            {
                SetValue(ListViewStyleProperty, value);
            }
        }

        public static readonly DependencyProperty ListViewItemStyleProperty = DependencyProperty.Register("ListViewItemStyle", typeof(Style), typeof(CustomToggleCombobox));
        public Style ListViewItemStyle
        {
            get { return (Style)GetValue(ListViewItemStyleProperty); }
            set
            {
                SetValue(ListViewItemStyleProperty, value);
            }
        }


        private Style _mainButtonStyle;
        public Style MainButtonStyle => _mainButtonStyle;

        public static readonly DependencyProperty PopupHOffsetProperty = DependencyProperty.Register("PopupHOffset", typeof(double), typeof(CustomToggleCombobox));
        public double PopupHOffset
        {
            get { return (double)GetValue(PopupHOffsetProperty); }
            set
            {
                SetValue(PopupHOffsetProperty, value);
            }
        }

        private IList<object> _itemSource;

        #endregion

        public CustomToggleCombobox()
        {
            // This runs before InitializeComponent, so the key has to resolve from resources
            // outside this control's own XAML. FindResource throws if the key is not found.
            this._mainButtonStyle = this.FindResource("One2TeltaLorSharpenToggleBtnStyle") as Style;
            InitializeComponent();
        }

        private static void OnListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cus = (d as CustomToggleCombobox);
            if (cus != null)
            {
                // This compares references, so assigning the same collection instance again does
                // not copy it a second time.
                if (e.OldValue != e.NewValue)
                {
                    var newList = e.NewValue as IEnumerable;
                    if (newList != null)
                    {
                        cus.SetListItem(newList);
                    }
                }

            }
        }

        private void SetListItem(IEnumerable list)
        {
            // Takes a snapshot. Items added to the source collection later do not appear, and the
            // ListView sees a new snapshot only when its Loaded handler assigns it.
            _itemSource = list.Cast<object>().ToList();
        }

        private static void OnToggleCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cus = (d as CustomToggleCombobox);
            if (cus != null)
            {
                // Only the change to false is acted on. For example, true to false closes the
                // popup, while false to true does nothing here.
                if (e.OldValue != e.NewValue && (bool)e.NewValue != true)
                {
                    cus.PopupOpenChanged(false);
                }
            }
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // Flips the popup from its current IsOpen value. A closed popup opens; an open one
            // closes and clears the selection.
            PopupOpenChanged(!_comboboxListPopup.IsOpen);
        }

        private void _comboboxList_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as ListView).ItemsSource = _itemSource;
        }

        private void _comboboxListPopup_Loaded(object sender, RoutedEventArgs e)
        {

            (sender as Popup).Closed += Popup_Closed;
        }

        /// <summary>
        /// Routes closes that the popup starts itself, such as a click outside it, through the same
        /// path, so the selection is cleared on those as well.
        /// </summary>
        private void Popup_Closed(object sender, EventArgs e)
        {
            this.PopupOpenChanged(false);
        }

        private void _comboboxList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing SelectedItem in PopupOpenChanged raises this event again with null. This
            // check makes that second event do nothing instead of overwriting ComboBoxSelection.
            if (_comboboxList.SelectedItem != null)
            {
                ComboBoxSelection = _comboboxList.SelectedItem;
                PopupOpenChanged(false);
            }
        }
        /// <summary>
        /// Clearing the ListView selection on every close lets the user pick the same item again
        /// next time. Without it, reselecting the item already selected would not raise
        /// SelectionChanged.
        /// </summary>
        private void PopupOpenChanged(bool isOpen)
        {
            if (_comboboxListPopup != null)
            {
                _comboboxListPopup.IsOpen = isOpen;
            }

            if (!isOpen)
            {
                _comboboxList.SelectedItem = null;
            }
        }


        /// <summary>
        /// This sets IsOpen directly, so the popup's Closed event still reaches Popup_Closed, which
        /// clears the selection.
        /// </summary>
        private void MainButton_Click(object sender, RoutedEventArgs e)
        {
            _comboboxListPopup.IsOpen = false;
        }

       

        private void _comboboxListPopup_Opened(object sender, EventArgs e)
        {
            Trace.TraceInformation("Open : " + _comboboxListPopup.IsOpen.ToString());
        }



        /// <summary>
        /// Toggles IsOpen directly, so opening this way skips PopupOpenChanged. Closing this way
        /// still clears the selection through Popup_Closed.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            _comboboxListPopup.IsOpen = !_comboboxListPopup.IsOpen;
        }

    }
}
