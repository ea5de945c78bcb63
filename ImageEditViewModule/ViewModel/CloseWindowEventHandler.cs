/*
 * Declares a parameterless void delegate used as a notification callback.
 */
namespace ImageEditViewModule.ViewModel
{
    public delegate void CloseWindowEventHandler();
}
