/*
 * Declares a callback delegate that hands a WPF UserControl to its subscribers.
 */
using System.Windows.Controls;

namespace ImageEditViewModule
{
    public delegate void LoadControlEventHandler(UserControl control);
}
