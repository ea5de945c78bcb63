/*
 * Defines an attached SortDirection property, null by default, that elements can carry to show a
 * sort order, with the typed Get and Set accessors XAML needs to use it.
 */
using System.ComponentModel;
using System.Windows;

namespace ResourceModule.ResourceStyle
{
    public static class GridViewSortHelper
    {
        /// <summary>
        /// AffectsRender makes WPF redraw the element whenever the value changes.
        /// </summary>
        public static readonly DependencyProperty SortDirectionProperty =
            DependencyProperty.RegisterAttached("SortDirection", typeof(ListSortDirection?), typeof(GridViewSortHelper),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
                
                
        /// <summary>
        /// Accessor names follow the Get/Set pattern that XAML attached-property syntax requires.
        /// </summary>
        public static void SetSortDirection(UIElement element, ListSortDirection? value)
        {
            element.SetValue(SortDirectionProperty, value);
        }

        public static ListSortDirection? GetSortDirection(UIElement element)
        {
            return (ListSortDirection?)element.GetValue(SortDirectionProperty);
        }
    }
}
