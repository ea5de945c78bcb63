/*
 * Draws and edits a rectangular crop selection over an image in a WPF control, with a dimmed
 * overlay outside it, an outline of the image bounds and four L-shaped corner handles. Callers
 * feed pointer positions in order: CheckDetectHit picks move or corner resize on press,
 * StartMoveCropEditor records the press point, MoveCropEditor applies each step and
 * EndCropViewMove commits the result; to draw a new box, CreateCropView replaces the first two
 * calls. During a drag the live rect is rebuilt from the committed corners in CropViewPosition
 * plus the total pointer offset, and only EndCropViewMove writes it back. Ratio modes derive the
 * height from the width through GetMaxSizeByRatio, while Free lets both sides vary.
 */
using DataModule;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using UtilityModule;
using LogModule;
using ResourceModule;
using LanguageModule;
using WebDataModule;

namespace ImageEditViewModule.ViewModel
{
    /// <summary>
    /// One corner handle of the crop rect: it keeps its corner type and an open two-arm figure that
    /// CropEditor rebuilds whenever the rect changes, and uses for both drawing and hit testing.
    /// </summary>
    public class ResizeItem : IDisposable
    {
        private PositionType _position;
        private Point _geometryPoint;
        private Geometry _resizeGeometry;
        protected bool _disposed;

        public PositionType Position { get => _position; }
        public Point GeometryPoint { get => _geometryPoint; }
        public Geometry ResizeGeometry { get => _resizeGeometry; }
        public ResizeItem(PositionType position)
        {
            _position = position;
        }

        /// <summary>
        /// Builds the handle as a path from p1 along one arm to the corner point and out along the
        /// other, each arm length units long. The arms point into the rect for the corner
        /// CropEditor.CreateGeometry places the item at: BottomLeft sits on the rect's end corner
        /// (bottom-right), so its arms run up and left, and BottomRight sits on (start.X, end.Y),
        /// so its arms run up and right. Example: TopLeft at (10,10) with length 20 gives (10,30)
        /// to (10,10) to (30,10).
        /// </summary>
        public void CreateResizeItemGeometry(Point point, double length)
        {
            try
            {
                _geometryPoint = point;
                if( _resizeGeometry != null)
                {
                    _resizeGeometry = null;
                }

                _resizeGeometry = new StreamGeometry();
            
                Point p2 = _geometryPoint;
                Point p1 = new Point();
                Point p3 = new Point();

                switch (_position)
                {
                    case PositionType.TopLeft:
                        p1 = new Point(_geometryPoint.X, _geometryPoint.Y + length);
                        p3 = new Point(_geometryPoint.X + length, _geometryPoint.Y);
                        break;
                    case PositionType.TopRight:
                        p1 = new Point( _geometryPoint.X , _geometryPoint.Y + length);
                        p3 = new Point(_geometryPoint.X - length, _geometryPoint.Y);
                        break; 
                    case PositionType.BottomLeft:
                        p1 = new Point(_geometryPoint.X , _geometryPoint.Y - length);
                        p3 = new Point(_geometryPoint.X - length, _geometryPoint.Y);
                        break;
                    case PositionType.BottomRight:
                        p1 = new Point(_geometryPoint.X, _geometryPoint.Y - length);
                        p3 = new Point(_geometryPoint.X + length, _geometryPoint.Y);
                        break;

                }

                // The figure is filled but not closed, so FillContains in CropEditor tests the
                // triangle spanned by the two arms, widened by the tolerance.
                using (StreamGeometryContext ctx = ((StreamGeometry)_resizeGeometry).Open())
                {
                    ctx.BeginFigure(p1, true, false);            
                    ctx.LineTo(p2, true, true);             
                    ctx.LineTo(p3, true, true);                                      
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }


        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Drops the geometry reference once; the _disposed flag makes later calls return at once,
        /// so disposing the same item twice does nothing more.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;
            
            if (disposing && _resizeGeometry != null)
            {
                _resizeGeometry = null;
            }

            _disposed = true;
        }
        #endregion
    }

    /// <summary>
    /// Holds the committed corners of the crop rect. Drags read StartPoint and EndPoint as the base
    /// they add the pointer offset to, so these stay fixed until EndCropViewMove, or a
    /// CreateRectGeometry call with overwrite true, updates them. While a new box is drawn,
    /// StartPoint is the anchor where the press began.
    /// </summary>
    public class CropViewPosition
    {
        private Point _startPoint;
        private Point _endPoint;
        public Point StartPoint { get => _startPoint;  set => _startPoint = value; }
        public Point EndPoint { get => _endPoint; set => _endPoint = value; }

        public CropViewPosition() { }
        
        public void ChangePosition(Point startPoint, Point endPoint)
        {
            this._startPoint = startPoint;
            _endPoint = endPoint;
        }
    }

    /// <summary>
    /// Its geometry fields are rebuilt together by CreateRectGeometry and drawn by OnRender.
    /// </summary>
    public class CropEditor : BaseUserControl
    {
        //Control size
        private const int RESIZELENGTH = 20;
        /// <summary>
        /// Smallest side a drawn box may have and still be kept, and the least width (and in Free
        /// mode height) a corner resize may shrink to.
        /// </summary>
        private const int MINSIZE = 60;

        /// <summary>
        /// Hit-test slack around the handles and the rect; CurrentTolerance scales it.
        /// </summary>
        private const double Tolerance = 8d;

        //Events
        public event CropChangedEventHandler CropChangedEvent
        {
            add { this._cropChangedEvent += value; }
            remove { this._cropChangedEvent -= value; }
        }
        /// <summary>
        /// Raised by MoveCropEditor before each move or resize step is applied, not while a new box
        /// is drawn.
        /// </summary>
        private CropChangedEventHandler _cropChangedEvent;

        public event ClearCropAreaEventHandler ClearCropAreaEvent
        {
            add { this._clearCropAreaEvent += value; }
            remove { this._clearCropAreaEvent -= value; }
        }
        /// <summary>
        /// Raised by ClearCropArea: when Free mode initializes without a rect, and when a drawn box
        /// ends up smaller than MINSIZE.
        /// </summary>
        private ClearCropAreaEventHandler _clearCropAreaEvent;
        

        private CropViewPosition _cropViewPosition;
        
        #region Properties
        private CropRatioType _selectedCropType;
        /// <summary>
        /// Set on every CheckDetectHit call, including to None on a miss or error; MoveCropEditor
        /// does nothing outside drawing mode while it is None.
        /// </summary>
        private HitItemEditType _selectedEditType;

        private bool _isCropAreaCreated;

        /// <summary>
        /// True between CreateCropView and EndCropViewMove or ClearCropArea; it routes
        /// MoveCropEditor to DragCropView instead of move or resize.
        /// </summary>
        private bool _isDrawingCropArea = false;
        /// <summary>
        /// Four handles in the fixed order TopLeft, TopRight, BottomLeft, BottomRight;
        /// ResizeItemHit takes the first match, so this order decides ties where handles overlap on
        /// a small rect.
        /// </summary>
        private List<ResizeItem> _resizeList;

        private Pen _cropRectPen;
        private Pen _cropCornerPen;
        private Brush _backgroundBrush;
        private Pen _limitRangePen;

        /// <summary>
        /// Outline of the image bounds, drawn on every render.
        /// </summary>
        private Geometry _limitRangeGeometry;
        /// <summary>
        /// Live crop rect, updated on every drag step, unlike _cropViewPosition, which changes only
        /// on commit; CropRect exposes it.
        /// </summary>
        private Rect _moveRect;
        private Geometry _moveRectGeometry;
        /// <summary>
        /// Window rect Xor crop rect, the area dimmed by _backgroundBrush; null when no crop area
        /// exists.
        /// </summary>
        private Geometry _backgroundGeometry;

        /// <summary>
        /// Window size from Initialize; it bounds the dimmed overlay.
        /// </summary>
        private double _windowWidth;
        private double _windowHeight;
        /// <summary>
        /// Image bounds in control coordinates; all clamping, centering and the Free-mode start
        /// check are made against it.
        /// </summary>
        private Rect _imageRect;

        //Move
        private ResizeItem _selectedResizeItem;
        /// <summary>
        /// Pointer position at press; MoveCropEditor measures each step from it, so
        /// StartMoveCropEditor must set it before a move or resize starts.
        /// </summary>
        private Point _startMovePoint;

        /// <summary>
        /// Setting this does not rebuild the current rect; the new ratio takes effect on the next
        /// Initialize or corner resize.
        /// </summary>
        public CropRatioType SelectedCropType { get { return _selectedCropType; } set { _selectedCropType = value; } }
        public HitItemEditType SelectedEditType { get => _selectedEditType; }
        public bool IsCropAreaCreated { get => _isCropAreaCreated; private set => _isCropAreaCreated = value; }

        public Rect CropRect { get => _moveRect; }


        #endregion

        double ImageScale = 1d;
        /// <summary>
        /// Tolerance divided by ImageScale: with ImageScale at 1, hits allow 8 units; a scale of 2
        /// would allow 4.
        /// </summary>
        protected double CurrentTolerance
        {
            get => Tolerance / ImageScale;
        }
        /// <summary>
        /// Only sets up pens, brushes and handles; no rect exists until Initialize builds one or a
        /// box is drawn.
        /// </summary>
        public CropEditor(CropRatioType cropType) :base()
        {
            _isDrawingCropArea = false; 
            _selectedCropType = cropType;

            InitializeCropEditor();

        }
        #region Public Method

        /// <summary>
        /// Creates a fresh position holder, the four handles and the overlay brush and pens, all
        /// frozen; frozen WPF objects cannot change and can be shared across render passes.
        /// </summary>
        public void InitializeCropEditor()
        {
            _cropViewPosition = new CropViewPosition();

            _resizeList = new List<ResizeItem>();
            _resizeList.Add(new ResizeItem(PositionType.TopLeft));
            _resizeList.Add(new ResizeItem(PositionType.TopRight));
            _resizeList.Add(new ResizeItem(PositionType.BottomLeft));
            _resizeList.Add(new ResizeItem(PositionType.BottomRight));


            //#A2000000
            _backgroundBrush = (SolidColorBrush)new BrushConverter().ConvertFromString("#A2000000");
            _backgroundBrush.Freeze();

            _limitRangePen = CreateDrawingPen(CropRangeType.LimitRange);
            _cropRectPen = CreateDrawingPen(CropRangeType.TransllateRect);
            _cropCornerPen = CreateDrawingPen(CropRangeType.Resize);
        }


        /// <summary>
        /// Sets the image bounds and the window size, then builds the starting rect for the current
        /// ratio mode, or clears it in Free mode. Within this class it is the only place that
        /// requests a redraw, and only when updateUI is true.
        /// </summary>
        public void Initialize(double left, double top, double width, double height, double windowWidth, double windowHeight, bool updateUI = false)
        {
            _imageRect = new Rect(left, top, width, height);
            _limitRangeGeometry = new RectangleGeometry( new Rect(left, top, width, height));
            CreateInitializeRect(left, top, width, height, windowWidth, windowHeight);

            if (updateUI)
            {
                this.InvalidateVisual();
            }
        }

        /// <summary>
        /// Starts drawing a new box by recording the anchor and switching MoveCropEditor to drag
        /// mode. No geometry exists until the first move, and in Free mode a press outside the
        /// image is ignored.
        /// </summary>
        public void CreateCropView(Point startPoint)
        {
            if (!IsValidPoint(startPoint)) return;

            _cropViewPosition.StartPoint = startPoint;
            _isDrawingCropArea = true;

        }
        /// <summary>
        /// Handles one pointer step. In drawing mode, movement is the current pointer position;
        /// otherwise it becomes an offset from _startMovePoint and is applied to the committed
        /// rect, moving the whole rect when no handle was hit and resizing from the handle
        /// otherwise.
        /// </summary>
        public void MoveCropEditor(Point movement)
        {
            //Draw
            if (_isDrawingCropArea)
            {
                DragCropView(movement);
            }
            else
            {
                try
                {
                    //Move
                    if (SelectedEditType == HitItemEditType.None) return;

                    // From here on, movement is the total offset since the press, not the last
                    // step, because MoveAll and ResizeCropRect add it to committed corners that
                    // stay fixed during the drag.
                    ExtensionUtility.Subtract(ref movement, _startMovePoint);

                    if (this._cropChangedEvent != null)
                    {
                        _cropChangedEvent();
                    }

                    if (_selectedResizeItem == null)
                    {
                        MoveAll(movement);
                    }
                    else
                    {
                        ResizeCropRect(movement);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }
        }
        /// <summary>
        /// Decides what a press would edit and stores it in _selectedEditType in the finally block,
        /// so every path sets it. Handles are tested before the rect interior, so a press on a
        /// handle inside the rect resizes rather than moves. Returns false when no crop rect
        /// exists.
        /// </summary>
        public bool CheckDetectHit(Point point)
        {
            bool ret = false;
            HitItemEditType itemType = HitItemEditType.None;
            try
            {
                if (_resizeList.IsNullOrEmpty() || _moveRectGeometry == null) return false;

                if (ResizeItemHit(point))
                {

                    // TopLeft and BottomLeft sit on the start and end corners, the top-left to
                    // bottom-right diagonal, so they share one edit type; TopRight and BottomRight
                    // lie on the other diagonal.
                    if (_selectedResizeItem.Position == PositionType.TopLeft || _selectedResizeItem.Position == PositionType.BottomLeft)
                    {
                        itemType = HitItemEditType.CornerTopLeft;
                    }
                    else
                    {
                        itemType = HitItemEditType.CornerTopRight;
                    }
                    ret = true;
                }
                else
                {
                    ret = _moveRectGeometry.FillContains(point, CurrentTolerance, ToleranceType.Absolute);
                    if (ret)
                    {
                        itemType = HitItemEditType.InnerCross;
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                ret = false;
                Log.Error(ex);
                return ret;
            }
            finally
            {
                _selectedEditType = itemType;
            }
        }
        /// <summary>
        /// Call with the press point before MoveCropEditor moves or resizes; see _startMovePoint.
        /// </summary>
        public void StartMoveCropEditor(Point point)
        {
            _startMovePoint = point;
        }
        /// <summary>
        /// Finishes a drag. A newly drawn box narrower or shorter than MINSIZE is discarded: 50 by
        /// 200 is cleared, while 60 by 60 is kept. The live _moveRect is then written to
        /// _cropViewPosition, so the next drag starts from it.
        /// </summary>
        public void EndCropViewMove()
        {
            Point startPoint = new Point(_moveRect.X, _moveRect.Y);
            Point endPoint = startPoint.AddPoint(new Point(_moveRect.Width, _moveRect.Height));

            if (_isDrawingCropArea)
            {
                if(Math.Abs(startPoint.X - endPoint.X) < MINSIZE || Math.Abs(startPoint.Y - endPoint.Y) < MINSIZE)
                {
                    //Draw box too small
                    ClearCropArea();
                }
                else
                {
                    IsCropAreaCreated = true;
                }
            }

            _isDrawingCropArea = false;

            //Update UI
            _cropViewPosition.ChangePosition(startPoint, endPoint);

        }
        #endregion

        #region Private Method
        /// <summary>
        /// Builds the starting rect for a ratio mode: the ratio-shaped box from GetMaxRectByRatio
        /// is scaled by the factor CommonUtility.IsFitToHorizontal reports for the image and box
        /// sizes, centered in the image and committed. Free mode gets no starting rect. Any
        /// exception, including one from GetMaxRectByRatio, is logged here.
        /// </summary>
        private void CreateInitializeRect(double left, double top, double width, double height, double windowWidth, double windowHeight)
        {
            // Stored before the Free-mode return, so a box drawn later still gets a correctly
            // sized overlay.
            _windowWidth = windowWidth;
            _windowHeight = windowHeight;

            try
            {
                if(SelectedCropType == CropRatioType.Free)
                {
                    ClearCropArea();
                    return;
                }

                Point startPoint = new Point(left, top);

                IsCropAreaCreated = true;
                Point endPoint = GetMaxRectByRatio(startPoint, width, height);
                
                Point sub = endPoint;
                ExtensionUtility.Subtract(ref sub, startPoint);
                double ratio = 1;
                CommonUtility.IsFitToHorizontal(width, height, sub.X, sub.Y, out ratio);


                double multipleWidth = sub.X * ratio;
                double multipleHeight = sub.Y * ratio;

                endPoint = new Point(startPoint.X + multipleWidth, startPoint.Y + multipleHeight);

                //Move to center
                MoveToCenter(ref startPoint, ref endPoint);

                // Negative start coordinates are raised to 0 without moving the end corner, so the
                // rect shrinks on that side.
                if (startPoint.X < 0)
                {
                    startPoint.X = 0;
                }
                if (startPoint.Y < 0)
                {
                    startPoint.Y = 0;
                }


                _cropViewPosition.StartPoint = startPoint;
                _cropViewPosition.EndPoint = endPoint;
                CreateRectGeometry(startPoint, endPoint);

            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }


        /// <summary>
        /// Removes the crop rect: it clears the flags and both geometries so OnRender skips the
        /// rect and its handles, then raises ClearCropAreaEvent. _moveRect keeps its last value.
        /// </summary>
        private void ClearCropArea()
        {
            IsCropAreaCreated = false;

            _backgroundGeometry = null;
            _moveRectGeometry = null;
            _isDrawingCropArea = false;

            if(_clearCropAreaEvent != null)
            {
                _clearCropAreaEvent();
            }
        }
        /// <summary>
        /// Returns the end corner of a ratio-shaped box starting at startPoint that uses one image
        /// side in full. When width &lt;= height the width is kept and the height is derived;
        /// otherwise the height is kept and the width is derived. With Ratio4_3, 400 by 600 gives a
        /// box 400 by 533.3, and 600 by 400 gives 300 by 400. Exceptions go on to
        /// CreateInitializeRect.
        /// </summary>
        private Point GetMaxRectByRatio(Point startPoint, double width, double height)
        {
            try
            {

                Point endPoint;
                
                //Ratio 3:2    1:2       1: (width/height)
                //Width: 1  =>  3: 2
                //Height: 1 =>  1: (width/height)
                bool isWidth = width <= height;
                double futureSize = 0;
                if (isWidth)
                {
                    futureSize = width;
                }
                else
                {
                    futureSize = height;
                }
                futureSize = GetMaxSizeByRatio(futureSize, isWidth);

                if (isWidth)
                {
                    endPoint = new Point(width + startPoint.X, futureSize + startPoint.Y);
                }
                else
                {
                    endPoint = new Point(futureSize + startPoint.X, height + startPoint.Y);
                }

                return endPoint;
            }
            catch (Exception ex)
            {
                throw ex;

            }
        }
        /// <summary>
        /// Shifts both corners by half the spare space between the image size and the box size;
        /// since the box starts at the image's top-left, this centers it in the image. The X offset
        /// is truncated to a whole number and the Y offset is not: an image 401 wide with a
        /// 300-wide box moves X by 50, and an image 301 high with a 200-high box moves Y by 50.5.
        /// </summary>
        private void MoveToCenter(ref Point startPoint, ref Point endPoint)
        {
            Point subPoint = new Point( endPoint.X, endPoint.Y);
            ExtensionUtility.Subtract(ref subPoint, startPoint);

            double offsetWidth = _imageRect.Width - subPoint.X;
            offsetWidth = (int)(offsetWidth / 2.0);
            startPoint.X += offsetWidth;
            endPoint.X += offsetWidth;

            double offsetHeight = _imageRect.Height - subPoint.Y;
            offsetHeight /= 2;
            startPoint.Y += offsetHeight;
            endPoint.Y += offsetHeight;

        }

        /// <summary>
        /// Draws the dimmed area outside the crop rect, then the white image outline, then the crop
        /// rect and its four handles only when a crop rect exists; each later call paints over the
        /// earlier ones.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            drawingContext.DrawGeometry(_backgroundBrush, null, _backgroundGeometry);
            drawingContext.DrawGeometry(Brushes.Transparent, _limitRangePen, _limitRangeGeometry);

            if( _moveRectGeometry != null )
            {
                drawingContext.DrawGeometry(Brushes.Transparent, _cropRectPen, _moveRectGeometry );


                foreach(ResizeItem item in _resizeList)
                {
                    drawingContext.DrawGeometry(null, _cropCornerPen, item.ResizeGeometry);
                }
            }

        }


        /// <summary>
        /// Builds the live box while drawing: the anchor and the pointer are sorted into top-left
        /// and bottom-right, so a drag in any direction works; anchor (100,100) and pointer
        /// (40,150) give (40,100) to (100,150). CommonUtility.CheckOverflow clamps the corners to
        /// the image, and overwrite is false so the anchor in _cropViewPosition survives until
        /// EndCropViewMove.
        /// </summary>
        private void DragCropView(Point end)
        {
            Point startPoint = _cropViewPosition.StartPoint;
            Point top = new Point(0, 0);
            Point bottom = new Point(0, 0);

            if (startPoint.X < end.X)
            {
                top.X = startPoint.X;
                bottom.X = end.X;
            }
            else
            {
                top.X = end.X;
                bottom.X = startPoint.X;
            }

            if (startPoint.Y < end.Y)
            {
                top.Y = startPoint.Y;
                bottom.Y = end.Y;
            }
            else
            {
                top.Y = end.Y;
                bottom.Y = startPoint.Y;
            }

            CommonUtility.CheckOverflow(_imageRect, ref top, ref bottom, false);
            CreateRectGeometry(top, bottom, false);

        }
        /// <summary>
        /// Makes a frozen pen with round caps and joins and thickness 2, or 5 for the handles. The
        /// rect and handle pens share one colour, and the image outline is white.
        /// </summary>
        private Pen CreateDrawingPen( CropRangeType cropType)
        {
            PenLineCap lineCap = PenLineCap.Round;
            Pen pen = new Pen();
            pen.EndLineCap = lineCap;
            pen.DashCap = lineCap;
            pen.LineJoin = PenLineJoin.Round;
            pen.StartLineCap = lineCap;
            pen.Thickness = 2;

            switch (cropType)
            {
                case CropRangeType.TransllateRect:
                    pen.Brush = (SolidColorBrush)new BrushConverter().ConvertFromString("#00ffff");
                    break;
                case CropRangeType.Resize:
                    pen.Thickness = 5;
                    pen.Brush = (SolidColorBrush)new BrushConverter().ConvertFromString("#00ffff");
                    break;
                case CropRangeType.LimitRange:
                    pen.Brush = Brushes.White;
                    break;
            }
            pen.Freeze(); 
            return pen;
        }
        /// <summary>
        /// Rebuilds every piece of crop geometry from two corners: the live rect, the overlay made
        /// by Xor-ing the window rect with the crop rect (the window minus the crop area when the
        /// crop lies inside it) and the four handles. Rect(Point, Point) orders the corners itself.
        /// With overwrite true the corners also become the committed position; drags pass false.
        /// </summary>
        private void CreateRectGeometry(Point startPoint, Point endPoint, bool overwrite = true)
        {
            try
            {
                _moveRect = new Rect(startPoint, endPoint);
                _moveRectGeometry = new RectangleGeometry(_moveRect);
                _backgroundGeometry = new CombinedGeometry(new RectangleGeometry(new Rect(0, 0, _windowWidth, _windowHeight)), _moveRectGeometry);
                ((CombinedGeometry)_backgroundGeometry).GeometryCombineMode = GeometryCombineMode.Xor;

                CreateCornerGeometry(startPoint, endPoint);

                if (overwrite)
                {
                    _cropViewPosition.ChangePosition(startPoint, endPoint);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// An error from any handle stops the loop and is logged here.
        /// </summary>
        private void CreateCornerGeometry(Point startPoint, Point endPoint)
        {
            try
            {
                foreach(ResizeItem item in _resizeList)
                {
                    CreateGeometry(item, startPoint, endPoint);
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Places the handle on its corner (TopLeft at start, TopRight at (end.X, start.Y),
        /// BottomLeft at end, BottomRight at (start.X, end.Y)), then builds its arms RESIZELENGTH
        /// long.
        /// </summary>
        private void CreateGeometry(ResizeItem item, Point startPoint, Point endPoint)
        {
            Point geometryPoint = new Point();
            try
            {

                switch (item.Position)
                {
                    case PositionType.TopLeft:
                        geometryPoint = startPoint;
                        break;
                    case PositionType.TopRight:
                        geometryPoint = new Point( endPoint.X, startPoint.Y);
                        break;
                    case PositionType.BottomLeft:
                        geometryPoint = endPoint;
                        break;
                    case PositionType.BottomRight:
                        geometryPoint = new Point(startPoint.X, endPoint.Y);
                        break;

                }

                item.CreateResizeItemGeometry(geometryPoint, RESIZELENGTH);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }     
        /// <summary>
        /// Finds the first handle whose figure contains the point within CurrentTolerance and
        /// stores it in _selectedResizeItem in the finally block, or null on a miss or error.
        /// CheckDetectHit reads that field right after this returns true.
        /// </summary>
        private bool ResizeItemHit(Point point)
        {
            ResizeItem resizeItem = null;
            try
            {
                foreach (ResizeItem tempItem in _resizeList)
                {
                    if(tempItem.ResizeGeometry != null && tempItem.ResizeGeometry.FillContains(point, CurrentTolerance, ToleranceType.Absolute))
                    {
                        resizeItem = tempItem;
                        return true;
                    }
                }

                return false;
            }
            catch(Exception ex)
            {
                resizeItem = null;
                Log.Error(ex);
                return false;
            }
            finally
            {
                _selectedResizeItem = resizeItem;
            }
        }

        /// <summary>
        /// Resizes by adding the total offset to the committed coordinates the handle controls:
        /// both of start for TopLeft, both of end for BottomLeft, and one of each for the other
        /// two. ResizeRectByRatio reshapes the result, which is shown without committing.
        /// </summary>
        private void ResizeCropRect(Point movement)
        {
            try
            {
                Point startPoint = _cropViewPosition.StartPoint;
                Point endPoint = _cropViewPosition.EndPoint;
                switch (_selectedResizeItem.Position)
                {
                    case PositionType.TopLeft:
                        ExtensionUtility.Add(ref startPoint, movement);
                        break;
                    case PositionType.TopRight:
                        endPoint.X += movement.X;
                        startPoint.Y += movement.Y;
                        break;
                    case PositionType.BottomLeft:
                        ExtensionUtility.Add(ref endPoint, movement);
                        break;
                    case PositionType.BottomRight:
                        startPoint.X += movement.X;
                        endPoint.Y += movement.Y;
                        break;
                }

                ResizeRectByRatio(ref startPoint, ref endPoint);
                CreateRectGeometry(startPoint, endPoint, false);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Turns the dragged corners into the new rect while the corner opposite the handle stays
        /// fixed. Width is end.X - start.X, at least MINSIZE; height comes from the points in Free
        /// mode (also at least MINSIZE) or from the width by the ratio. With Ratio4_3, the TopLeft
        /// handle and corners (100,100) to (300,400), width is 200 and height 266.7, so start
        /// becomes (100,133.3) with end fixed. The size is then kept inside the image, and an edge
        /// pushed past the image top or bottom is fixed by CheckStartPosition or CheckEndPosition.
        /// </summary>
        private void ResizeRectByRatio(ref Point moveStartPoint, ref Point moveEndPoint)
        {
            try
            {
                CommonUtility.CheckOverflow(_imageRect, ref moveStartPoint, ref moveEndPoint, false);

                //Without Radio
                double multipleWidth = moveEndPoint.X - moveStartPoint.X;
                if (multipleWidth < MINSIZE)
                {
                    multipleWidth = MINSIZE;
                }

                double multipleHeight;
                //With Ratio
                if (SelectedCropType == CropRatioType.Free)
                {
                    multipleHeight = moveEndPoint.Y - moveStartPoint.Y;
                    if (multipleHeight < MINSIZE)
                    {
                        multipleHeight = MINSIZE;
                    }
                }
                else
                {
                    multipleHeight = GetMaxSizeByRatio(multipleWidth, true);
                }
                Rect rect;
                switch (_selectedResizeItem.Position)
                {
                    case PositionType.TopLeft:
                        // The fixed corner is end, the bottom-right.
                        moveStartPoint = new Point( moveEndPoint.X - multipleWidth,  moveEndPoint.Y - multipleHeight );
                        // Only the size of the returned rect is used; the next line places it
                        // against the fixed corner again.
                        rect = KeepInsideContainerWithRatio(_imageRect, moveStartPoint, moveEndPoint);
                        moveStartPoint = new Point(moveEndPoint.X - rect.Width, moveEndPoint.Y  - rect.Height);
                        CheckStartPosition(ref moveStartPoint, ref moveEndPoint, true);
                        break;
                    case PositionType.TopRight:
                        // The fixed corner is (start.X, end.Y), the bottom-left.
                        moveStartPoint = new Point( moveStartPoint.X ,  moveEndPoint.Y - multipleHeight);
                        moveEndPoint = new Point(moveStartPoint.X + multipleWidth, moveEndPoint.Y);
                        rect = KeepInsideContainerWithRatio(_imageRect, moveStartPoint, moveEndPoint);
                        moveStartPoint.Y = moveEndPoint.Y - rect.Height;
                        moveEndPoint.X = moveStartPoint.X + rect.Width;
                        CheckStartPosition(ref moveStartPoint, ref moveEndPoint, false);
                        break;
                    case PositionType.BottomLeft:
                        // The fixed corner is start, the top-left.
                        moveEndPoint = new Point(moveStartPoint.X + multipleWidth, moveStartPoint.Y + multipleHeight);
                        rect = KeepInsideContainerWithRatio(_imageRect, moveStartPoint, moveEndPoint);
                        moveEndPoint = new Point(moveStartPoint.X + rect.Width, moveStartPoint.Y + rect.Height);

                        CheckEndPosition(ref moveStartPoint, ref moveEndPoint, true);
                        break;
                    case PositionType.BottomRight:
                        // The fixed corner is (end.X, start.Y), the top-right.
                        moveStartPoint = new Point( moveEndPoint.X - multipleWidth, moveStartPoint.Y);
                        moveEndPoint = new Point(moveEndPoint.X,moveStartPoint.Y + multipleHeight);
                        rect = KeepInsideContainerWithRatio(_imageRect, moveStartPoint, moveEndPoint);
                        moveStartPoint.X = moveEndPoint.X - rect.Width;
                        moveEndPoint.Y = moveStartPoint.Y + rect.Height;
                        CheckEndPosition(ref moveStartPoint, ref moveEndPoint, false);
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// In ratio modes, if the top edge went above the image, pins it to the image top and
        /// derives the width from the new height, moving the left edge when isLeft and the right
        /// edge otherwise. With Ratio4_3, end.Y 400 and image top 0 give height 400 and width 400 /
        /// 4 * 3 = 300.
        /// </summary>
        private void CheckStartPosition(ref Point moveStartPoint, ref Point moveEndPoint, bool isLeft)
        {
            if (_selectedCropType == CropRatioType.Free) return;

            if (moveStartPoint.Y < _imageRect.Y)
            {
                //Height
                moveStartPoint.Y = _imageRect.Y;
                double newSize = GetMaxSizeByRatio(moveEndPoint.Y - moveStartPoint.Y, false);
                if (isLeft)
                {
                    moveStartPoint.X = moveEndPoint.X - newSize;
                }
                else
                {
                    moveEndPoint.X = moveStartPoint.X + newSize;
                }
            }
        }

        /// <summary>
        /// Same for the bottom edge: pins it to the image bottom and derives the width from the
        /// height, moving the right edge when isLeft and the left edge otherwise.
        /// </summary>
        private void CheckEndPosition(ref Point moveStartPoint, ref Point moveEndPoint, bool isLeft)
        {
            if (_selectedCropType == CropRatioType.Free) return;

            if (moveEndPoint.Y > _imageRect.Y + _imageRect.Height)
            {
                //Height
                moveEndPoint.Y = _imageRect.Y + _imageRect.Height;
                double newSize = GetMaxSizeByRatio(moveEndPoint.Y - moveStartPoint.Y, false);
                if (isLeft)
                {
                    moveEndPoint.X = moveStartPoint.X + newSize;
                }
                else
                {
                    moveStartPoint.X = moveEndPoint.X - newSize;
                }
            }
        }



        /// <summary>
        /// Converts one side into the other for the selected ratio: with isWidth true, newSize is
        /// the width and the height is returned; with false, the reverse. Normal returns the same
        /// size, and Ratio3_2 turns width 200 into height 300 and height 300 back into width 200.
        /// Free and any unlisted type return 0, so every caller here handles Free before reaching
        /// it.
        /// </summary>
        private double GetMaxSizeByRatio(double newSize, bool isWidth)
        {
            double newChangeSize = 0;
            switch (_selectedCropType)
            {
                case CropRatioType.Normal:
                    newChangeSize = newSize;
                    break;
                case CropRatioType.Ratio3_2:
                    newChangeSize = isWidth ? ((newSize / 2) * 3) : ((newSize / 3) * 2);
                    break;
                case CropRatioType.Ratio2_3:
                    newChangeSize = isWidth ? ((newSize / 3) * 2) : ((newSize / 2) * 3);
                    break;
                case CropRatioType.Ratio4_3:
                    newChangeSize = isWidth ? ((newSize / 3) * 4) : ((newSize / 4) * 3);
                    break;
                case CropRatioType.Ratio16_9:
                    newChangeSize = isWidth ? ((newSize / 9) * 16) : ((newSize / 16) * 9);
                    break;
                case CropRatioType.Ratio9_16:
                    newChangeSize = isWidth ? ((newSize / 16) * 9) : ((newSize / 9) * 16);
                    break;
            }

            return newChangeSize;
        }

        /// <summary>
        /// Fits the rect's size inside the container without changing its aspect ratio, by capping
        /// the width first and then the height if it still overflows, and moves it only as far as
        /// needed to lie inside. Free mode returns the rect unchanged. A 600 by 300 rect in a 400
        /// by 300 container becomes 400 by 200.
        /// </summary>
        private Rect KeepInsideContainerWithRatio(Rect container, Point startPoint, Point endPoint)
        {
            Rect change = new Rect(startPoint, endPoint);
            if (SelectedCropType == CropRatioType.Free)
            {
                return change;
            }
            double ratio = change.Width / change.Height;
            double newWidth, newHeight;
            newWidth = Math.Min(change.Width, container.Width);
            newHeight = newWidth / ratio;
            if (newHeight > container.Height)
            {
                newHeight = Math.Min(change.Height, container.Height);
                newWidth = newHeight * ratio;
            }

            // If the resized child is still too wide to fit in the container, more resizing is needed.            

            if (newWidth > container.Width)
            {
                newWidth = Math.Min(change.Width, container.Width);
                newHeight = newWidth * (change.Height / change.Width);
            }

            // A rect whose right edge would pass container.Right is pulled left, but never past
            // container.X; Y is treated the same way.
            double newX = Math.Max(container.X, Math.Min(change.X, container.Right - newWidth));
            double newY = Math.Max(container.Y, Math.Min(change.Y, container.Bottom - newHeight));

            return new Rect(newX, newY, newWidth, newHeight);
        }

        /// <summary>
        /// Moves the whole rect by the total offset from the committed corners;
        /// CommonUtility.CheckOverflow with true handles a rect pushed past the image, and the
        /// result is shown without committing.
        /// </summary>
        private void MoveAll(Point movement)
        {
            try
            {
                Point startPoint = ExtensionUtility.AddPoint(movement, _cropViewPosition.StartPoint);
                Point endPoint = ExtensionUtility.AddPoint(movement, _cropViewPosition.EndPoint);

                CommonUtility.CheckOverflow(_imageRect, ref startPoint, ref endPoint, true);
                CreateRectGeometry(startPoint, endPoint, false);
            }
            catch(Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// In Free mode a new box must start inside the image; other modes accept any point.
        /// </summary>
        private bool IsValidPoint(Point startPoint)
        {
            if ( _selectedCropType != CropRatioType.Free) return true;

            return _imageRect.Contains(startPoint);
        }

        #endregion


        /// <summary>
        /// Releases the handles and drops references. _selectedResizeItem is one of the list items,
        /// so if the list helper already disposed it, ResizeItem's _disposed flag makes the second
        /// Dispose return at once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    try
                    {
                        _cropViewPosition = null;
                        CommonUtility.DisposeList(_resizeList);
                        _resizeList = null;
                        _cropRectPen = null;
                        _cropCornerPen = null;
                        _backgroundBrush = null;
                        _moveRectGeometry = null;
                        _backgroundGeometry = null;
                        _selectedResizeItem?.Dispose();
                        _selectedResizeItem = null;
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                    }
                }
            }

            base.Dispose(disposing);
        }
    }
}
