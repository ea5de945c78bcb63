/*
 * A drawing surface that paints nothing of its own: each WPF render pass first does the base
 * rendering, then hands the DrawingContext to the attached OnRenderEvent handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ImageEditViewModule.View
{
    /// <summary>
    /// DrawImageView.xaml 的交互逻辑
    /// </summary>
    public partial class DrawImageView : UserControl
    {
        public event OnRenderEventHandler OnRenderEvent;
        public DrawImageView()
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            OnRenderEvent?.Invoke(drawingContext);
        }
    }
}
