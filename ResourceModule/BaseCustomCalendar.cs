/*
 * Provides a base for date-picker controls whose SelectedDate dependency property forwards each
 * change to an overridable SetCalendarDate hook. Derived classes override that hook to update
 * their own calendar display. The two protected popup handlers can be attached to a popup's Opened
 * and Closed events. Opening sets the IsOpened property, and closing clears the _isPopupOpen
 * field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ResourceModule
{
    public class BaseCustomCalendar : BaseUserControl
    {
	    protected DateTime _tempSelectedDate;

        /// <summary>
        /// The default is DateTime.Today read once, when the static field is initialised, so a
        /// control created the next day still defaults to the earlier date.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate", typeof(DateTime), typeof(BaseCustomCalendar), new PropertyMetadata(DateTime.Today, new PropertyChangedCallback(OnSelectedDateChanged)));
        public DateTime SelectedDate
        {
            get { return (DateTime)GetValue(SelectedDateProperty); }
            set
            {
                SetValue(SelectedDateProperty, value);
            }
        }

        protected bool _isPopupOpen = false;
        protected bool _isSelected = false;
        protected Popup i;

        public static readonly DependencyProperty IsOpenedProperty = DependencyProperty.Register("IsOpened", typeof(bool), typeof(BaseCustomCalendar), new PropertyMetadata(false));
        public bool IsOpened
        {
            get { return (bool)GetValue(IsOpenedProperty); }
            set
            {
                SetValue(IsOpenedProperty, value);
            }
        }

        public BaseCustomCalendar()
        {

        }

        /// <summary>
        /// WPF raises this callback only when the value actually changes, so assigning the current
        /// date again, or leaving the default in place, never reaches SetCalendarDate.
        /// </summary>
        private static void OnSelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cus = (d as BaseCustomCalendar);
            cus.SetCalendarDate((DateTime)e.NewValue);
        }

        /// <summary>
        /// Does nothing here. Derived controls override it to show the new date.
        /// </summary>
        protected virtual void SetCalendarDate(DateTime newDate)
        {

        }

        protected void _calendarPopup_Opened(object sender, EventArgs e)
        {
            IsOpened = true;
        }

        protected void _calendarPopup_Closed(object sender, EventArgs e)
        {
            _isPopupOpen = false;
        }

    }
}
