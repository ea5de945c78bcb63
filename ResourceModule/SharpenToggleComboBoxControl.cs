/*
 * Offers every SharpenType value in a toggle combo box, with each item styled by the
 * SharpenComboboxItemStyle resource.
 */
using System.Collections.Generic;
using System.Windows;
using DataModule;
using UtilityModule;

namespace ResourceModule
{
    public class SharpenToggleComboBoxControl : ToggleComboBoxControl
    {
        private List<SharpenType> _sharpenList;
        public List<SharpenType> SharpenList
        {
            set
            {
                _sharpenList = value;
                OnPropertyChanged("SharpenList");
            }
            get { return _sharpenList; }
        }

        public SharpenToggleComboBoxControl()
        {
            SharpenList = CommonUtility.GetAllEnums<SharpenType>();
            ItemsSource = SharpenList;
            // FindResource throws if the key is missing; a resource that is not a Style gives
            // null.
            ItemContainerStyle = FindResource("SharpenComboboxItemStyle") as Style;
        }
    }
}
