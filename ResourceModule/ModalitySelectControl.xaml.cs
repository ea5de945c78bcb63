/*
 * Lets the user pick a set of modality types through checkboxes inside a popup and keeps
 * SelectedModalityList in step with them. Each Checked or Unchecked event adds or removes the
 * checkbox's modality, then SettingSelectionText rebuilds the summary text and the state of the
 * select-all toggle. AllModality_Click sets every checkbox at once, with _changing raised so the
 * summary is rebuilt only once at the end. Grid_Loaded collects the checkboxes on first load and
 * fills an empty list with all seven modalities. The popup opens only when a mouse press on the
 * button set _isPopupOpen before its Click; closing the popup resets that flag.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using LanguageModule;
using UtilityModule;
using WebDataModule;

namespace ResourceModule
{
    public partial class ModalitySelectControl : BaseUserControl
    {
        public ObservableCollection<ModalityType> SelectedModalityList
        {
            get { return (ObservableCollection<ModalityType>)GetValue(SelectedModalityListProperty); }
            set { SetValue(SelectedModalityListProperty, value); }
        }
        public static readonly DependencyProperty SelectedModalityListProperty = DependencyProperty.Register("SelectedModalityList", typeof(ObservableCollection<ModalityType>), typeof(ModalitySelectControl));
        
        /// <summary>
        /// Equals the seven modalities Grid_Loaded adds by default; SettingSelectionText treats a
        /// list of this size as all selected.
        /// </summary>
        private const int AllCount = 7;

        private bool _isPopupOpen;
        private Popup _popup;
        /// <summary>
        /// True while AllModality_Click changes checkboxes, so each per-checkbox event skips
        /// rebuilding the summary.
        /// </summary>
        private bool _changing;
        private bool _isLoaded;
        private List<CheckBox> _modalityList;

        private string _selectionText;
        public string SelectionText
        {
            set
            {
                _selectionText = value;
                OnPropertyChanged("SelectionText");

            }
            get { return _selectionText; }
        }

        /// <summary>
        /// The value AllModality_Click gives every checkbox; SettingSelectionText keeps it equal to
        /// ModalityAllSelect.
        /// </summary>
        private bool _allModalitySelect;
        private bool _modalityAllSelect;
        public bool ModalityAllSelect
        {
            set
            {
                _modalityAllSelect = value;
                OnPropertyChanged("ModalityAllSelect");
            }
            get { return _modalityAllSelect; }
        }

        private string _allSelectionText;
        public string AllSelectionText
        {
            set
            {
                _allSelectionText = value;
                OnPropertyChanged("AllSelectionText");
            }
            get { return _allSelectionText; }
        }

        public ModalitySelectControl()
        {
            // Init runs first so the collection and checkbox list exist before any handler fires
            // while the XAML loads.
            Init();
            InitializeComponent();
        }

        private void Init()
        {
            _isPopupOpen = false;
            _allModalitySelect = false;
            _changing = false;
            _isLoaded = false;
            SelectedModalityList = new ObservableCollection<ModalityType>();
            _modalityList = new List<CheckBox>();
        }

        private void Modality_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if(checkBox != null)
            {
                ModalityType modality = checkBox.Tag.ToEnum<ModalityType>();
                // Skipping duplicates keeps Count a true count of distinct modalities, which the
                // comparison with AllCount relies on.
                if(!SelectedModalityList.Contains(modality))
                {
                    SelectedModalityList.Add(modality);
                }
                SettingSelectionText();
            }
        }

        private void Modality_UnChecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if(checkBox != null)
            {
                ModalityType modality = checkBox.Tag.ToEnum<ModalityType>();
                // Removing a modality that is not in the list leaves it unchanged.
                SelectedModalityList.Remove(modality);
                SettingSelectionText();
            }
        }

        private void SettingSelectionText()
        {
            if(_changing)
            {
                return;
            }
            string selectionText = string.Empty;
            int count = SelectedModalityList.Count;
            // checkedValue is what the select-all toggle would apply next. With seven selected the
            // text is Modality_All and it becomes false, so a click clears every box. With three
            // selected the text is Modality_MultiCheck and it stays true. With one, e.g. CT, the
            // enum name is shown.
            bool checkedValue = true;
            if(count == 0)
            {
                selectionText = "-";
            }
            else if(count == AllCount)
            {
                selectionText = StringResource.Find("Modality_All");
                checkedValue = false;
            }
            else if(SelectedModalityList.Count > 1)
            {
                selectionText = StringResource.Find("Modality_MultiCheck");
            }
            else
            {
                selectionText = SelectedModalityList.First().ToString();
            }
            // The toggle state and its label change only when the target value differs.
            if(_modalityAllSelect != checkedValue)
            {
                ModalityAllSelect = _allModalitySelect = checkedValue;
                AllSelectionText = checkedValue ? StringResource.Find("Modality_CheckedAll") : StringResource.Find("Modality_UnCheckedAll");
            }
            SelectionText = selectionText;
        }

        private void AllModality_Click(object sender, RoutedEventArgs e)
        {
            // Each IsChecked change still raises Checked or Unchecked, which updates the list but
            // returns early from SettingSelectionText.
            _changing = true;
            foreach(CheckBox checkBox in _modalityList)
            {
                checkBox.IsChecked = _allModalitySelect;
            }
            _changing = false;
            SettingSelectionText();
        }

        private void _popup_Loaded(object sender, RoutedEventArgs e)
        {
            _popup = sender as Popup;
            _popup.Closed += _popup_Closed;
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the grid re-enters the visual tree; the flag keeps the
            // checkbox collection and defaults to the first load.
            if(_isLoaded)
            {
                return;
            }
            _modalityList =(sender as Grid).FindChildren<CheckBox>().ToList();
            if(SelectedModalityList.IsNullOrEmpty())
            {
                SelectedModalityList.Add(ModalityType.US);
                SelectedModalityList.Add(ModalityType.MG);
                SelectedModalityList.Add(ModalityType.CT);
                SelectedModalityList.Add(ModalityType.RF);
                SelectedModalityList.Add(ModalityType.DX);
                SelectedModalityList.Add(ModalityType.XA);
                SelectedModalityList.Add(ModalityType.ETC);
            }
            _isLoaded = true;
        }

        private void _popup_Closed(object sender, System.EventArgs e)
        {
            _isPopupOpen = false;
        }

        private void PopupOpenClick(object sender, RoutedEventArgs e)
        {
            // Opens only if Button_PreviewMouseLeftButtonDown set the flag first.
            _popup.IsOpen = _isPopupOpen;
        }

        private void Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The preview mouse event fires before Click, so PopupOpenClick sees this flag as
            // true.
            _isPopupOpen = true;
        }
    }
}
