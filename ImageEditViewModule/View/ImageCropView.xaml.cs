/*
 * Turns raw mouse, wheel, resize and key input over the image into events for a listener, which
 * does the actual cropping, zooming and panning. One DrawImageView layer is created on demand, and
 * the listener draws the image into it. CropEditor controls are placed on the main grid and sized
 * against this view's current actual size. A window message hook, attached when the control loads,
 * catches key-down messages at window level.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using DataModule;
using ImageEditViewModule.ViewModel;

namespace ImageEditViewModule.View
{
    /// <summary>
    /// ImageCropView.xaml 的交互逻辑
    /// </summary>
    public partial class ImageCropView : ResourceModule.BaseUserControl
    {
        public event OnMouseWheelEventHandler OnMouseWheelEvent;
        public event OnMouseEventHandler OnMouseEvent;
        public event OnViewSizeChangedEventHandler OnViewSizeChangedEvent;
        public event OnKeyDownEventHandler OnKeyDownEvent;
        private DrawImageView _imageView;

        /// <summary>
        /// Set by any button press and cleared by any release. It decides whether a mouse move
        /// counts as a drag or a hover.
        /// </summary>
        private bool _mouseDown;
        /// <summary>
        /// Position of the last press. The up and right-button events report this point, not the
        /// point where the button is released.
        /// </summary>
        private Point _startPoint;
        /// <summary>
        /// Stays false until Loaded, so size changes during the first layout raise no
        /// OnViewSizeChangedEvent.
        /// </summary>
        private bool _thisLoaded;
        private HwndSource _source;

        public DrawImageView ImageView
        {
            get { return _imageView; }
        }

        public ImageCropView()
        {
            RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.LowQuality);
            _thisLoaded = false;
            InitializeComponent();
        }

        /// <summary>
        /// The editor is added before Initialize runs, and it is given this view's ActualWidth and
        /// ActualHeight as its bounds. Both are 0 before the first layout.
        /// </summary>
        public void AddCropEditor(CropEditor editor, double left, double top, double width, double height)
        {
            _mainGrid.Children.Add(editor);
            editor.Initialize(left, top, width, height, this.ActualWidth, this.ActualHeight, false);
        }

        public void ClearCropEditor(CropEditor editor)
        {
            _mainGrid.Children.Remove(editor);
        }

        public void Refresh(CropEditor editor, double left, double top, double width, double height, bool updateUI)
        {
            editor.Initialize(left, top, width, height, this.ActualWidth, this.ActualHeight, updateUI);
        }

        /// <summary>
        /// Passing true forces a layout pass before the image layer is redrawn. This view is
        /// redrawn whether or not the layer exists.
        /// </summary>
        public void UpdateUI(bool isUpdateLayout)
        {
            if (ImageView != null)
            {
                if (isUpdateLayout)
                {
                    UpdateLayout();
                }
                ImageView.InvalidateVisual();
            }
            InvalidateVisual();
        }

        /// <summary>
        /// 添加绘制图层
        /// </summary>
        public void AddOnRenderEvent(OnRenderEventHandler eventHandler)
        {
            // Only the first call creates the layer and attaches its handler. Later calls return
            // early, and their handler is never attached.
            if (_imageView != null)
            {
                return;
            }
            _imageView = new DrawImageView();
            // The layer takes the DataContext this view has at this moment. A later change to this
            // view's DataContext does not reach it.
            _imageView.DataContext = this.DataContext;
            _imageView.OnRenderEvent += eventHandler;
            _imageGrid.Children.Add(_imageView);
        }
        /// <summary>
        /// 销毁
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    OnMouseWheelEvent = null;
                    OnMouseEvent = null;
                    _imageView = null;
                    if (_source != null)
                    {
                        _source.RemoveHook(WndProc);
                    }
                }
            }
            base.Dispose(disposing);
        }


        private void _this_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _mouseDown = true;
            _startPoint = e.GetPosition(this);
            // A middle press reports MOUSEDRAG_DOWN_MIDDLE, with MOUSEDRAG_DOWN as the second
            // argument. A left press reports MOUSEDRAG_DOWN alone. A right press only records the
            // start point.
            if (e.MiddleButton == MouseButtonState.Pressed)
            {
                OnMouseEvent?.Invoke(_startPoint, MouseDragType.MOUSEDRAG_DOWN_MIDDLE, MouseDragType.MOUSEDRAG_DOWN);
            }
            else if (e.LeftButton == MouseButtonState.Pressed)
            {
                OnMouseEvent?.Invoke(_startPoint, MouseDragType.MOUSEDRAG_DOWN, null);
            }
        }

        private void _mainGrid_MouseMove(object sender, MouseEventArgs e)
        {
            // With a button held, a left drag is reported as a move and a middle drag as MIDDLE
            // with MOVE. With no button held, the move is reported as a hover.
            if (_mouseDown)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    DragMove(e.GetPosition(this));
                }
                else if (e.MiddleButton == MouseButtonState.Pressed)
                {

                    OnMouseEvent?.Invoke(e.GetPosition(this), MouseDragType.MOUSEDRAG_DOWN_MIDDLE, MouseDragType.MOUSEDRAG_MOVE);
                }
            }
            else
            {
                OnMouseEvent?.Invoke(e.GetPosition(this), MouseDragType.MOUSEDRAG_HOVER, null);
            }
        }

        void DragMove(Point point)
        {
            // Capturing the mouse keeps move events coming when the cursor leaves the control
            // during a left drag.
            if (!IsMouseCaptured)
                CaptureMouse();
            OnMouseEvent?.Invoke(point, MouseDragType.MOUSEDRAG_MOVE, null);
        }

        private void _this_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _mouseDown = false;
        }

        private void _mainGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Reports the press position, not the release position, then ends any capture taken by
            // DragMove.
            OnMouseEvent?.Invoke(_startPoint, MouseDragType.MOUSEDRAG_UP, null);
            if (IsMouseCaptured)
                ReleaseMouseCapture();
        }

        private void UserControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            Point point = e.GetPosition(this);
            // Each wheel notch zooms by a fixed step: a positive delta gives 1.1 and any other
            // delta, including 0, gives 0.9.
            double scale = e.Delta > 0 ? 1.1 : 0.9;
            OnMouseWheelEvent?.Invoke(scale, point);
        }

        private void Border_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnMouseEvent?.Invoke(_startPoint, MouseDragType.MOUSEDRAG_MOVE_RIGHT, null);
        }

        private void _this_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnMouseEvent?.Invoke(_startPoint, MouseDragType.MOUSEDRAG_UP_RIGHT, null);
        }

        private void _this_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_thisLoaded)
            {
                OnViewSizeChangedEvent?.Invoke();
            }
        }

        private void _this_Loaded(object sender, RoutedEventArgs e)
        {
            _thisLoaded = true;
            // Loaded can run more than once, for example after the control is re-parented.
            // Removing the old hook first keeps WndProc from being attached twice.
            if (_source != null)
            {
                _source.RemoveHook(WndProc);
            }
            Window window = Window.GetWindow(this);
            if(window!=null)
            {
                _source = HwndSource.FromHwnd(new WindowInteropHelper(window).Handle);
                _source.AddHook(WndProc);
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // 0x100 is the Win32 WM_KEYDOWN message. OnKeyDownEvent is raised only for
                // virtual-key codes 17 or 25, and the message is never marked handled.
                case 0x100:
                    if (OnKeyDownEvent == null)
                    {
                        return IntPtr.Zero;
                    }
                    else if ((int)wParam == 17 || (int)wParam == 25)
                    {
                        OnKeyDownEvent();
                    }
                    break;
            }
            return IntPtr.Zero;
        }
    }
}
