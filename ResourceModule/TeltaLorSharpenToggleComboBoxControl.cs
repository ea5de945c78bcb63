/*
 * Offers every SharpenType value in a toggle combo box. Unlike SharpenToggleComboBoxControl, it
 * sets no item container style, so items show in the default style.
 */
using System.Collections.Generic;
using DataModule;
using UtilityModule;

namespace ResourceModule
{
    public class TeltaLorSharpenToggleComboBoxControl : ToggleComboBoxControl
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

        public TeltaLorSharpenToggleComboBoxControl()
        {
            SharpenList = CommonUtility.GetAllEnums<SharpenType>();
            ItemsSource = SharpenList;
        }
    }
}
