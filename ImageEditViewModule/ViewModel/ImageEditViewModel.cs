/*
 * Keeps an edit history of picture files, shows the top file in the crop view, and turns screen
 * actions into new files. LoadView seeds the history with an entry for the edit copy itself. Each
 * rotation or crop writes a new file from the top entry through ImageDataProvider, pushes it and
 * reloads the picture. Saving copies the top file over the edit copy, writes the exit code into
 * the shared ImageEditConfigModel and records the top entry as saved, so unsaved change is found
 * by comparing entries. One screen rectangle, rebuilt from the view size, fit ratio, zoom and pan,
 * serves drawing, the crop editor and crop mapping alike.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DataModule;
using ImageEditViewModule.Config;
using ImageEditViewModule.DataProvider;
using ImageEditViewModule.View;
using LanguageModule;
using LogModule;
using ResourceModule;
using ResourceModule.MessageBox;
using UtilityModule;

namespace ImageEditViewModule.ViewModel
{
    /// <summary>
    /// Joins the editing screen: shows the top picture of the edit history fitted in the crop view,
    /// zooms and pans it, applies rotations and crops as new history entries, and saves the result
    /// into the edit copy.
    /// </summary>
    public class ImageEditViewModel : INotifyPropertyChanged
    {
        private const int UNDO_CAPACITY = 20;

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _editPath;
        private ProgramMode _mode;
        private Window _window;
        private ImageCropView _cropView;
        private CropEditor _cropEditor;
        private BitmapSource _picture;

        /// <summary>
        /// The top entry is the picture on screen and the source for the next edit. After LoadView,
        /// the bottom entry is the edit copy.
        /// </summary>
        private LimitedStack<UndoRedo> _undoStack = new LimitedStack<UndoRedo>(UNDO_CAPACITY);
        /// <summary> The history entry the user last saved or declined to save </summary>
        private UndoRedo _lastSaveEntry;

        /// <summary>
        /// The zoom multiplies the fitted size. The pan is the offset in view units from the
        /// centred position, and _panStart is the last middle-drag point.
        /// </summary>
        private double _zoom = 1d;
        private Vector _pan;
        private Point _panStart;
        /// <summary>
        /// Where the picture lies on screen, in view units; UpdateImageRect rebuilds it before each
        /// use.
        /// </summary>
        private Rect _imageRect;

        /// <summary> True when the shown picture is not the edit copy as it was loaded </summary>
        public bool IsImageChanged
        {
            // Any rotation or crop still on the history counts here, even one already saved;
            // IsChangedSinceSave is the test against the last save.
            get { return _undoStack.Count > 0 && !_undoStack.Peek().IsOriginImage; }
        }

        public LoadControlEventHandler LoadControlEvent
        {
            get { return OnLoadControl; }
        }

        private OverlayType _selectedOverlay;
        /// <summary>
        /// A ratio puts a crop editor of that ratio over the picture; back to None, the crop area
        /// drawn is applied.
        /// </summary>
        public OverlayType SelectedOverlay
        {
            get { return _selectedOverlay; }
            set
            {
                // Picking the same ratio again keeps the area already drawn.
                if (_selectedOverlay == value)
                {
                    return;
                }
                if (_cropEditor != null)
                {
                    // Only a switch to None crops; moving from one ratio to another drops the
                    // drawn area. The rectangle is read before the editor is removed and disposed.
                    if (value == OverlayType.None && _cropEditor.IsCropAreaCreated)
                    {
                        ApplyCrop(_cropEditor.CropRect);
                    }
                    RemoveCropEditor();
                }
                _selectedOverlay = value;
                if (value != OverlayType.None)
                {
                    // Without a crop view AddCropEditor does nothing, so the overlay can be set
                    // while no editor exists.
                    AddCropEditor(value.ToEnum<CropRatioType>());
                }
                OnPropertyChanged("SelectedOverlay");
            }
        }

        private RotationType _selectedRotation;
        /// <summary> Each rotation is applied at once and the value goes back to None </summary>
        public RotationType SelectedRotation
        {
            get { return _selectedRotation; }
            set
            {
                _selectedRotation = value;
                if (value != RotationType.None)
                {
                    // The current top entry is the source, so rotations build on each other: two
                    // RotateRight picks give a half turn across two history entries.
                    ApplyEdit(target => ImageDataProvider.Rotate(_undoStack.Peek().EditImgPath, target, value));
                    // Reset before the change notice, so the screen shows None and the same
                    // rotation can be picked again.
                    _selectedRotation = RotationType.None;
                }
                OnPropertyChanged("SelectedRotation");
            }
        }

        private bool IsChangedSinceSave
        {
            // This compares references. For example, load, rotate and save makes the rotated entry
            // the saved one; an undo then shows the first entry again, which counts as a change.
            get { return _undoStack.Peek() != _lastSaveEntry; }
        }

        #region Public Method
        public void LoadView(string originPath, string editPath, ProgramMode mode)
        {
            _editPath = editPath;
            _mode = mode;
            // The fresh first entry is also the saved one, so a just-loaded picture has nothing to
            // save. Its path is the edit copy itself, and FinishSave and OnKeyDown both test
            // IsOriginImage on the top entry.
            _undoStack.Clear();
            _lastSaveEntry = new UndoRedo(UndoRedoType.FileChanged, editPath, true);
            _undoStack.Push(_lastSaveEntry);
            LoadPicture();
        }

        public void SetWindow(Window window)
        {
            _window = window;
        }

        /// <summary> Asks with One2MessageBox, unless isAutoSave </summary>
        public void SaveImageForOne2_1(bool isAutoSave, out bool isSuccess)
        {
            // The dialog runs only when something changed and isAutoSave is false; its answer goes
            // to FinishSave.
            isSuccess = Save(isAutoSave, () =>
            {
                var messageBox = new One2MessageBox(true, ImageEditConfigModel.Handle.PixelspacingExists) { Owner = _window };
                messageBox.ShowDialog();
                return messageBox.SaveResult;
            });
        }

        /// <summary> Asks with One2V2MessageBox, unless isAutoSave </summary>
        public void SaveImageForOne2_2(bool isAutoSave, out bool isSuccess)
        {
            isSuccess = Save(isAutoSave, () =>
            {
                var messageBox = new One2V2MessageBox(StringResource.Find("EditImage_SaveTitle"), CustomMessageBoxButton.NewOverwirteNo,
                    StringResource.Find("One2EditImage_SaveMessage")) { Owner = _window };
                messageBox.ShowDialog();
                return messageBox.SaveResult;
            });
        }

        /// <summary>
        /// Whether the window may close: true when nothing changed since the last save or the
        /// change was saved or dropped, false when the user backed out.
        /// </summary>
        public bool ViewCloseEvent()
        {
            bool isSuccess;
            // The two OneToTwo modes ask through their own boxes and never auto-save here. All
            // other modes fall through to the remembered or asked choice.
            switch (_mode)
            {
                case ProgramMode.OneToTwoMode:
                    SaveImageForOne2_1(false, out isSuccess);
                    return isSuccess;
                case ProgramMode.OneToTwoModeWrinkle:
                    SaveImageForOne2_2(false, out isSuccess);
                    return isSuccess;
            }

            // A drawn but unapplied crop area becomes a history entry first, so it counts as a
            // change.
            ApplyPendingCrop();
            if (!IsChangedSinceSave)
            {
                return true;
            }

            var config = ImageEditConfigModel.Handle;
            if (config.DontAskAutoSave)
            {
                // A remembered choice: auto-save overwrites with the Skip exit code, and otherwise
                // NoSave sets UserCancel. Either way the window may close.
                return FinishSave(config.IsAutoSave ? ImageEditSaveType.OverWirte : ImageEditSaveType.NoSave, config.IsAutoSave);
            }

            var messageBox = new OneClickMessageBox(CustomMessageBoxButton.SaveNo, MessageBoxImage.Question, StringResource.Find("EditImage_CloseMessage")) { Owner = _window };
            messageBox.ShowDialog();
            // None means the box was closed without an answer; the window stays open and nothing
            // is saved.
            if (messageBox.Result == MessageBoxResult.None)
            {
                return false;
            }
            if (messageBox.DontShowThisMessage)
            {
                // An OK remembered here makes later closes overwrite without asking.
                config.DontAskAutoSave = true;
                config.IsAutoSave = messageBox.Result == MessageBoxResult.OK;
                config.Save();
            }
            // Passes false even when the choice was just remembered, so this close gets
            // VIisionVI_Success rather than the Skip code.
            return FinishSave(messageBox.Result == MessageBoxResult.OK ? ImageEditSaveType.OverWirte : ImageEditSaveType.NoSave, false);
        }
        #endregion

        #region Save
        private bool Save(bool isAutoSave, Func<ImageEditSaveType> ask)
        {
            try
            {
                // Inside the try, so a failing copy or dialog is logged and the save is reported
                // as failed.
                ApplyPendingCrop();
                if (!IsChangedSinceSave)
                {
                    return true;
                }
                return FinishSave(isAutoSave ? ImageEditSaveType.OverWirte : ask(), isAutoSave);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Writes the shown picture into the edit copy for a save answer and sets the exit code.
        /// False when the answer was Cancel.
        /// </summary>
        private bool FinishSave(ImageEditSaveType answer, bool isAutoSave)
        {
            var config = ImageEditConfigModel.Handle;
            switch (answer)
            {
                case ImageEditSaveType.NewFile:
                case ImageEditSaveType.OverWirte:
                    // An entry marked as origin already points at the edit copy, so nothing is
                    // copied for it.
                    if (!_undoStack.Peek().IsOriginImage)
                    {
                        File.Copy(_undoStack.Peek().EditImgPath, _editPath, true);
                    }
                    // isAutoSave wins over the answer, so an automatic save gets the Skip code
                    // whichever save answer was passed.
                    config.AppExitCode = isAutoSave ? ExitCodeType.VIisionVI_Success_Skip
                        : answer == ImageEditSaveType.NewFile ? ExitCodeType.Success : ExitCodeType.VIisionVI_Success;
                    break;
                case ImageEditSaveType.NoSave:
                    config.AppExitCode = ExitCodeType.UserCancel;
                    break;
                default:
                    return false;
            }
            // Set for NoSave too, so another close asks nothing until a new edit is pushed.
            _lastSaveEntry = _undoStack.Peek();
            return true;
        }
        #endregion

        #region Picture
        /// <summary> Writes the edited picture to a new file beside the edit copy and shows it </summary>
        private void ApplyEdit(Action<string> write)
        {
            try
            {
                // The entry is pushed only after write returns; a failing write is logged and
                // leaves the history and the picture as they were.
                string target = CommonUtility.GetNextFileName(_editPath, "edit");
                write(target);
                _undoStack.Push(new UndoRedo(UndoRedoType.FileChanged, target, false));
                LoadPicture();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary> Crops to the on-screen rectangle, mapped to the picture's pixels </summary>
        private void ApplyCrop(Rect cropRect)
        {
            // Screen-to-pixel scale. For example, a 2000 px wide picture shown 500 wide at X 100
            // gives 4, so a crop from X 150 that is 100 wide becomes pixels 200 to 600. Crop then
            // trims the area to the picture's bounds.
            double scaleX = _picture.PixelWidth / _imageRect.Width;
            double scaleY = _picture.PixelHeight / _imageRect.Height;
            var area = new System.Drawing.Rectangle(
                (int)Math.Round((cropRect.X - _imageRect.X) * scaleX),
                (int)Math.Round((cropRect.Y - _imageRect.Y) * scaleY),
                (int)Math.Round(cropRect.Width * scaleX),
                (int)Math.Round(cropRect.Height * scaleY));
            ApplyEdit(target => ImageDataProvider.Crop(_undoStack.Peek().EditImgPath, target, area));
        }

        private void ApplyPendingCrop()
        {
            if (_cropEditor != null && _cropEditor.IsCropAreaCreated)
            {
                // Goes through the setter, which crops and removes the editor.
                SelectedOverlay = OverlayType.None;
            }
        }

        private void LoadPicture()
        {
            try
            {
                var picture = new BitmapImage();
                picture.BeginInit();
                // OnLoad decodes the whole file at once and lets it go. IgnoreImageCache makes WPF
                // read the file again instead of reusing a cached image for the same path. Freeze
                // makes the bitmap read-only.
                picture.CacheOption = BitmapCacheOption.OnLoad;
                picture.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                picture.UriSource = new Uri(_undoStack.Peek().EditImgPath);
                picture.EndInit();
                picture.Freeze();
                _picture = picture;
            }
            catch (Exception ex)
            {
                // On failure _picture keeps the previous picture, and the view is still refreshed.
                Log.Error(ex);
            }
            RefreshView();
        }

        /// <summary> The picture fitted and centred in the view, times the zoom, moved by the pan </summary>
        private void UpdateImageRect()
        {
            if (_picture == null || _cropView == null)
            {
                return;
            }
            double ratio;
            CommonUtility.IsFitToHorizontal(_cropView.ActualWidth, _cropView.ActualHeight, _picture.PixelWidth, _picture.PixelHeight, out ratio);
            double width = _picture.PixelWidth * ratio * _zoom;
            double height = _picture.PixelHeight * ratio * _zoom;
            // For example, with ratio 0.5, zoom 1 and no pan, a 1600 by 900 picture in an 800 by
            // 600 view becomes 800 by 450 at (0, 75).
            _imageRect = new Rect((_cropView.ActualWidth - width) / 2 + _pan.X, (_cropView.ActualHeight - height) / 2 + _pan.Y, width, height);
        }

        private void RefreshView()
        {
            if (_cropView == null)
            {
                return;
            }
            UpdateImageRect();
            if (_cropEditor != null)
            {
                // The editor is handed the current picture rectangle after every zoom, pan or
                // reload.
                _cropView.Refresh(_cropEditor, _imageRect.X, _imageRect.Y, _imageRect.Width, _imageRect.Height, true);
            }
            _cropView.UpdateUI(false);
        }

        private void AddCropEditor(CropRatioType ratio)
        {
            if (_cropView == null)
            {
                return;
            }
            // Rebuilt first so the new editor is placed over the picture as it now lies.
            UpdateImageRect();
            _cropEditor = new CropEditor(ratio);
            _cropView.AddCropEditor(_cropEditor, _imageRect.X, _imageRect.Y, _imageRect.Width, _imageRect.Height);
        }

        private void RemoveCropEditor()
        {
            // Callers reach this only with an editor present. The view may be absent, and the
            // editor is still disposed.
            _cropView?.ClearCropEditor(_cropEditor);
            _cropEditor.Dispose();
            _cropEditor = null;
        }
        #endregion

        #region Crop view events
        private void OnLoadControl(UserControl control)
        {
            // Any other control leaves the view unset and every handler unattached.
            _cropView = control as ImageCropView;
            if (_cropView == null)
            {
                return;
            }
            _cropView.AddOnRenderEvent(OnRender);
            _cropView.OnMouseWheelEvent += OnMouseWheel;
            _cropView.OnMouseEvent += OnMouse;
            _cropView.OnViewSizeChangedEvent += OnViewSizeChanged;
            _cropView.OnKeyDownEvent += OnKeyDown;
            // Draws a picture that LoadView loaded before the view arrived.
            RefreshView();
        }

        private void OnRender(DrawingContext drawingContext)
        {
            if (_picture == null)
            {
                return;
            }
            // Rebuilt on every render, so drawing uses the current view size.
            UpdateImageRect();
            drawingContext.DrawImage(_picture, _imageRect);
        }

        /// <summary> Zooms around the pointer: the picture point under it stays in place </summary>
        private void OnMouseWheel(double zoomFactor, Point point)
        {
            if (_picture == null)
            {
                return;
            }
            UpdateImageRect();
            // New X = point.X - (point.X - old X) * factor, and the pan is that minus the centred
            // offset. For example, with an 800 wide view, the picture at X 100 and 600 wide, the
            // pointer at 300 and factor 2: width 1200, X -100, centred X -200, so pan X 100, and
            // the pointer stays one third across.
            _zoom *= zoomFactor;
            double width = _imageRect.Width * zoomFactor;
            double height = _imageRect.Height * zoomFactor;
            _pan = new Vector(point.X - (point.X - _imageRect.X) * zoomFactor - (_cropView.ActualWidth - width) / 2,
                              point.Y - (point.Y - _imageRect.Y) * zoomFactor - (_cropView.ActualHeight - height) / 2);
            RefreshView();
        }

        private void OnMouse(Point point, MouseDragType type, MouseDragType? subType)
        {
            // Each middle event stores its point, but only one with subtype MOUSEDRAG_MOVE shifts
            // the pan by the distance since the last point, so the first press moves nothing.
            if (type == MouseDragType.MOUSEDRAG_DOWN_MIDDLE)
            {
                if (subType == MouseDragType.MOUSEDRAG_MOVE)
                {
                    _pan += point - _panStart;
                    RefreshView();
                }
                _panStart = point;
                return;
            }

            // Left-button events matter only while a ratio is chosen.
            if (_cropEditor == null)
            {
                return;
            }
            switch (type)
            {
                case MouseDragType.MOUSEDRAG_DOWN:
                    // A press on the existing area moves it; a press anywhere else starts a new
                    // area.
                    if (_cropEditor.CheckDetectHit(point))
                    {
                        _cropEditor.StartMoveCropEditor(point);
                    }
                    else
                    {
                        _cropEditor.CreateCropView(point);
                    }
                    break;
                case MouseDragType.MOUSEDRAG_MOVE:
                    _cropEditor.MoveCropEditor(point);
                    break;
                case MouseDragType.MOUSEDRAG_UP:
                    _cropEditor.EndCropViewMove();
                    break;
                // Other types cause no redraw.
                default:
                    return;
            }
            _cropEditor.InvalidateVisual();
        }

        private void OnViewSizeChanged()
        {
            // A size change drops zoom and pan, so the picture is fitted and centred again.
            _zoom = 1d;
            _pan = new Vector();
            RefreshView();
        }

        /// <summary> Undoes the last edit; the edit copy itself is never undone </summary>
        private void OnKeyDown()
        {
            // Count > 1 keeps the bottom entry in every case; each call pops at most one edit.
            if (_undoStack.Count > 1 && !_undoStack.Peek().IsOriginImage)
            {
                _undoStack.Pop();
                LoadPicture();
            }
        }
        #endregion
    }
}
