/*
 * Makes a click on an already-selected combo box item or list view item re-select it. Each handler
 * sets IsSelected to false and then true before the item's own click handling runs, so the item
 * raises its Unselected and Selected events again.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using WebServerModule;
using DataModule;
using WebDataModule;
using UtilityModule;
using LanguageModule;
using System.Windows.Threading;

namespace ResourceModule.ResourceStyle
{
    public partial class ViewStyleResource : ResourceDictionary
    {
        public ViewStyleResource()
        {
        }

        private void ComboBoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var combo = sender as ComboBoxItem;

            if (combo.IsSelected)
            {
                combo.IsSelected = false;
            }

            combo.IsSelected = true;
        }

        private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var listItem = sender as ListViewItem;

            // The same deselect-then-select sequence is used for list view items.
            if (listItem.IsSelected)
            {
                listItem.IsSelected = false;
            }

            listItem.IsSelected = true;
        }
    }
}
