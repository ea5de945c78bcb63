/*
 * Shared enumerations for the editor and its settings. No member has an explicit value, so each
 * takes its position counting from zero. The view model compares OverlayType with None, converts
 * the other overlay members to CropRatioType, and turns ImageEditSaveType answers into
 * ExitCodeType codes.
 */
namespace DataModule
{
    public enum ProgramMode
    {
        ONE2,
        OneIntegMode,
        OneToOneMode,
        OneToTwoMode,
        OneToTwoModeWrinkle
    }

    public enum ExitCodeType
    {
        /// <summary>
        /// FinishSave sets Success for a NewFile answer, VIisionVI_Success for an OverWirte the
        /// user chose, VIisionVI_Success_Skip for an automatic overwrite, and UserCancel for
        /// NoSave.
        /// </summary>
        NORMAL,
        Success,
        UserCancel,
        VIisionVI_Success,
        VIisionVI_Success_Skip
    }

    /// <summary>
    /// One member per crop ratio, named as in CropRatioType, so a ratio's name converts to its
    /// overlay.
    /// </summary>
    public enum OverlayType
    {
        /// <summary>
        /// None has no CropRatioType member of that name; choosing it removes the crop editor, and
        /// it is never converted.
        /// </summary>
        None,
        Free,
        Normal,
        Ratio3_2,
        Ratio2_3,
        Ratio4_3,
        Ratio16_9,
        Ratio9_16
    }

    public enum CropRatioType
    {
        Free,
        Normal,
        Ratio3_2,
        Ratio2_3,
        Ratio4_3,
        Ratio16_9,
        Ratio9_16
    }

    public enum RotationType
    {
        /// <summary>
        /// None stands for no pending rotation: SelectedRotation goes back to it after each
        /// rotation, and ImageDataProvider maps it to no rotate or flip.
        /// </summary>
        None,
        RotateLeft,
        RotateRight,
        FlipHorizontal,
        FlipVertical
    }

    public enum MouseDragType
    {
        MOUSEDRAG_HOVER,
        MOUSEDRAG_DOWN,
        MOUSEDRAG_MOVE,
        MOUSEDRAG_UP,
        /// <summary>
        /// MOUSEDRAG_DOWN_MIDDLE arrives with a subtype, and with MOUSEDRAG_MOVE it pans the
        /// picture.
        /// </summary>
        MOUSEDRAG_DOWN_MIDDLE,
        MOUSEDRAG_MOVE_RIGHT,
        MOUSEDRAG_UP_RIGHT
    }

    public enum ConfigType
    {
        Common
    }

    public enum HitItemEditType
    {
        None,
        CornerTopLeft,
        CornerTopRight,
        InnerCross
    }

    public enum PositionType
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    public enum CropRangeType
    {
        LimitRange,
        TransllateRect,
        Resize
    }

    public enum SharpenType
    {
        Weak,
        Normal,
        Strong
    }

    public enum ShapeType
    {
        Ellipse,
        Rectangle
    }

    public enum ImageLayoutType
    {
        MUL_1L2R
    }

    public enum LineThicknessType
    {
        Default
    }

    public enum RightBtnType
    {
        Overlay
    }

    public enum ErrorType
    {
        None
    }

    public enum DeleteOption
    {
        RetryPassword,
        ClearHistory
    }

    public enum ImageEditSaveType
    {
        /// <summary>
        /// Cancel, or any answer FinishSave does not list, makes the save report false, so the
        /// window stays open.
        /// </summary>
        Cancel,
        OverWirte,
        NewFile,
        NoSave
    }
}
