/*
 * Delegate signatures for view input and drawing: key presses, mouse drags with a drag type and
 * optional sub-type, wheel zoom at a point, rendering into a DrawingContext, and size changes.
 */
using DataModule;
using System.Windows;

namespace ImageEditViewModule.View
{
    public delegate void OnKeyDownEventHandler();
    public delegate void OnMouseEventHandler(Point point, MouseDragType type, MouseDragType? subType = null);
    public delegate void OnMouseWheelEventHandler(double zoomFactor, Point point);
    public delegate void OnRenderEventHandler(System.Windows.Media.DrawingContext drawingContext);
    public delegate void OnViewSizeChangedEventHandler();
}
