/*
 * Offers every CropRatioType value in a toggle combo box. CropTypeList and ItemsSource are set to
 * the same list instance, and items use the default container style.
 */
using System.Collections.Generic;
using DataModule;
using UtilityModule;

namespace ResourceModule
{
    public class TeltaLorCropToggleComboBoxControl : ToggleComboBoxControl
    {
        private List<CropRatioType> _cropTypeList;
        public List<CropRatioType> CropTypeList
        {
            set
            {
                _cropTypeList = value;
                OnPropertyChanged("CropTypeList");
            }
            get { return _cropTypeList; }
        }

        public TeltaLorCropToggleComboBoxControl()
        {
            CropTypeList = CommonUtility.GetAllEnums<CropRatioType>();
            ItemsSource = CropTypeList;
        }
    }
}
