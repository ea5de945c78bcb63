/*
 * Enumerations for stroke placement and for the button sets of a custom message box.
 */
namespace ResourceModule
{
    public enum StrokePosition
    {
        Center,
        Outside,
        Inside
    }
    public enum CustomMessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
        /// <summary>
        /// Value 2 is skipped, so these numbers are not contiguous.
        /// </summary>
        YesNoCancel = 3,
        YesNo = 4,
        SaveNo = 5,
        NewOverwirteNo = 6,
        NewOverwrite = 7
    };
}
