/*
 * Copies the configured original image into a freshly emptied "Temp" folder beside it and gives
 * the original and the copy to an ImageEditViewModel for editing. When the window closes, it
 * decides whether the edited copy is placed next to the original. The constructor prepares the
 * copy before InitializeComponent, so the copy already exists, or has failed, when
 * _cropView_Loaded wires the view model to the view. On closing, the view model can veto the close
 * unless a button has already handled saving. SetOutputImage then copies or deletes the output and
 * removes the Temp folder. The program mode, read from the shared config, picks the icon and the
 * window size.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using System.IO;
using LogModule;
using DataModule;
using ImageEditViewModule;
using SimpleAcquisition.TeltaLorData;
using ImageEditViewModule.Config;
using System.Windows.Interop;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using ImageEditViewModule.DataProvider;
using ImageEditViewModule.ViewModel;
using ResourceModule;
using UtilityModule;
using OneImageEditor.Properties;

namespace OneImageEditor
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : TeltaLorBaseWindow
    {
        /// <summary>
        /// Null when preparation failed or after the output has been handled; both the Loaded and
        /// Closing handlers then skip their work.
        /// </summary>
        private TeltaLorImage _editImage;
        private ImageEditViewModel _editViewModel;
        /// <summary>
        /// Cancel_Click clears this, and SaveImage_Click clears it after a successful save.
        /// SaveImage_Click_ForOne2 leaves it set, so closing after that save still goes through
        /// ViewCloseEvent.
        /// </summary>
        private bool _imageSaveNeeded;

        public ImageEditViewModel EditViewModel
        {
            get { return _editViewModel; }
        }

        public bool IsOne2V1Mode
        {
            get { return CurrentMode == ProgramMode.OneToTwoMode; }
        }

        public bool IsOne2V2Mode
        {
            get { return CurrentMode == ProgramMode.OneToTwoModeWrinkle; }
        }

        public ProgramMode CurrentMode
        {
            get { return ImageEditConfigModel.Handle.CurrentMode; }
        }

        public MainWindow()
        {
            Log.Debug("Start MainWindow");
            SetTaskbarIcon();

            _imageSaveNeeded = true;
            _editViewModel = new ImageEditViewModel();
            // Subscribed before PrepareEditImage runs, so a window whose copy failed still reaches
            // the null check in MainWindow_Closing.
            this.Closing += MainWindow_Closing;
            // 產生影像
            PrepareEditImage();
            // Runs after PrepareEditImage, so _editImage is settled before any Loaded event can
            // fire.
            InitializeComponent();
            
        }

        private void SetTaskbarIcon()
        {
            var one2Icon = Imaging.CreateBitmapSourceFromHIcon(Properties.Resources.One2Icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            var one2_2Icon = Imaging.CreateBitmapSourceFromHIcon(Properties.Resources.One2_2_Icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            var oneClickIcon = Imaging.CreateBitmapSourceFromHIcon(Properties.Resources.OneClickIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // Any mode other than the two one-to-two modes gets the one-click icon.
            switch (CurrentMode)
            {
                case ProgramMode.OneToTwoMode:
                    this.Icon = one2Icon;
                    break;
                case ProgramMode.OneToTwoModeWrinkle:
                    this.Icon = one2_2Icon;
                    break;
                default:
                    this.Icon = oneClickIcon;
                    break;
            }
        }

        private void _this_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the window background takes focus away from text inputs.
            Keyboard.ClearFocus();
        }

        private void SetViewModel()
        {
            // The view model gets both paths: the untouched original and the Temp copy that edits
            // are applied to.
            _editViewModel.LoadView(_editImage.OriginImagePath,
                                   _editImage.EditImagePath,
                                   ImageEditConfigModel.Handle.CurrentMode);
            _editViewModel.SetWindow(this);
        }

        void _cropView_Loaded(object sender, RoutedEventArgs e)
        {
            // Without an edit copy there is nothing to edit, so the window closes after loading.
            if (_editImage == null)
            {
                // The close is queued on the dispatcher rather than called inside the Loaded
                // handler. Closing then returns early because _editImage is null.
                Dispatcher.BeginInvoke(new Action(Close));
                return;
            }

            // The view model must be loaded before the view receives its LoadControlEvent and
            // DataContext.
            SetViewModel();
            (sender as ImageEditView).LoadCropView(_editViewModel.LoadControlEvent);
            (sender as ImageEditView).DataContext = _editViewModel;
        }

        /// <summary>
        /// Any "Temp" folder beside the original is wiped and made again, so leftovers from an
        /// earlier run are lost. On failure the error is logged and _editImage stays null.
        /// </summary>
        private void PrepareEditImage()
        {
            try
            {
                var inFile = new FileInfo(ImageEditConfigModel.Handle.ImageOriginPath);
                var tempDir = Path.Combine(inFile.Directory.FullName, "Temp");
                if (Directory.Exists(tempDir))
                {
                    Directory.Delete(tempDir, true);
                }
                Directory.CreateDirectory(tempDir);
                // make sure the out image is available..
                _editImage = new TeltaLorImage()
                {
                    OriginImagePath = ImageEditConfigModel.Handle.ImageOriginPath
                };

                // The output name is built inside the Temp folder from the original's file name
                // and "out"; any file already at that path is removed before the copy.
                var outFilePath = CommonUtility.GetNextFileName(Path.Combine(tempDir, inFile.Name), "out");
                if (File.Exists(outFilePath))
                {
                    File.Delete(outFilePath);
                }
                File.Copy(_editImage.OriginImagePath, outFilePath, true);
                // The rotated path starts out equal to the original path.
                _editImage.RotatedOriginPath = _editImage.OriginImagePath;
                //to use as EditImage.
                _editImage.EditImagePath = outFilePath;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // A failure after the copy also nulls _editImage, so the window closes on load and
                // the Temp folder is not removed.
                _editImage = null;
            }
        }

        private void Element_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            FrameworkElement ele = sender as FrameworkElement;
            if (ele != null)
            {
                // The crop view follows the sender's actual size.
                _cropView.Width = ele.ActualWidth;
                _cropView.Height = ele.ActualHeight;
            }
        }
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_editImage == null)
                return;

            if (_imageSaveNeeded)
            {
                // When ViewCloseEvent returns false, the close is cancelled and nothing is copied
                // or deleted.
                if (!_editViewModel.ViewCloseEvent())
                {
                    e.Cancel = true;
                    return;
                }
            }

            SetOutputImage();
        }

        private void SetOutputImage()
        {
            var exitType = ImageEditConfigModel.Handle.AppExitCode;
            // Takes the folder of the original and the file name of the edit copy: for an original
            // in folder D and a copy D\Temp\N, the output is D\N.
            var outFile = Path.Combine(Path.GetDirectoryName(_editImage.OriginImagePath),
                                                 Path.GetFileName(_editImage.EditImagePath));
            try
            {
                // For an unchanged image, any output file beside the original is removed, so no
                // output remains.
                if (!_editViewModel.IsImageChanged)
                {
                    File.Delete(outFile);
                    return;
                }

                switch (exitType)
                {
                    case ExitCodeType.Success:
                    // Only these three exit codes keep the edit. UserCancel, set by Cancel_Click,
                    // or any other code deletes the output instead.
                    case ExitCodeType.VIisionVI_Success:
                    case ExitCodeType.VIisionVI_Success_Skip:
                        File.Copy(_editImage.EditImagePath, outFile, true);
                        break;
                    default:
                        File.Delete(outFile);
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                // Runs even when the copy or delete throws, so the Temp folder goes away and
                // _editImage is cleared; a later Closing then returns at once.
                DeleteTempDirectory();
                _editImage = null;
            }
        }

        private void DeleteTempDirectory()
        {
            // This is the Temp folder holding the edit copy; it is deleted together with its
            // contents.
            var dir = Path.GetDirectoryName(_editImage.EditImagePath);
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            _imageSaveNeeded = false;
            // The exit code is set before Close, so SetOutputImage deletes the output even if the
            // image was changed.
            ImageEditConfigModel.Handle.AppExitCode = ExitCodeType.UserCancel;
            this.Close();
        }

        private void SaveImage_Click(object sender, RoutedEventArgs e)
        {
            bool isSuccess;
            // A failed save leaves the window open with _imageSaveNeeded still set.
            _editViewModel.SaveImageForOne2_1(false, out isSuccess);
            if (isSuccess)
            {
                _imageSaveNeeded = false;
                this.Close();
            }
        }

        private void SaveImage_Click_ForOne2(object sender, RoutedEventArgs e)
        {
            bool isSuccess;
            _editViewModel.SaveImageForOne2_2(false, out isSuccess);
            if (isSuccess)
            {
                this.Close();
            }
        }

        private void _this_Loaded(object sender, RoutedEventArgs e)
        {
            // These three modes get a fixed 1000 by 764 size; the other modes keep the size from
            // the XAML.
            switch (CurrentMode)
            {
                case ProgramMode.OneIntegMode:
                case ProgramMode.OneToOneMode:
                case ProgramMode.OneToTwoModeWrinkle:
                    this.Width = 1000;
                    this.Height = 764;
                    break;
            }
        }
    }
}
