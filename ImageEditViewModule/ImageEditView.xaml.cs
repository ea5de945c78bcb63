/*
 * Hosts the image-editing area and adds the overlay and rotation tool panel at run time once its
 * grid loads. The panel type depends on the configured program mode. The panel's Overlay and
 * RotationType are bound two-way to the view model, so choices made in the panel and changes made
 * in the view model stay in step. Callers reach the crop view declared in XAML through
 * LoadCropView.
 */
using System.Windows.Input;
using ImageEditViewModule.Config;
using ImageEditViewModule.View;
using DataModule;
using LogModule;
using UtilityModule;
using ResourceModule;
using ImageEditViewModule.ViewModel;
using System;
using System.Windows.Controls;
using System.Windows;

namespace ImageEditViewModule
{
	/// <summary>
	/// ImageEditView.xaml 的交互逻辑
	/// </summary>
	public partial class ImageEditView : BaseUserControl
	{
		public ImageEditView()
		{
			InitializeComponent();

		}

		/// <summary>
		/// Clicking anywhere on the control takes keyboard focus away from whatever element holds
		/// it.
		/// </summary>
		private void _this_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Keyboard.ClearFocus();
		}

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Passes the crop view declared in XAML to the caller's callback. A null callback does
        /// nothing.
        /// </summary>
        public void LoadCropView(LoadControlEventHandler loadEvent)
        {
            if(loadEvent!=null)
            {
                loadEvent(_cropView);
            }
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
		{
            var editGrid = sender as Grid;
            try
            {
                BaseEditToolView toolView;
                // ONE2 mode gets its own tool panel. Every other mode falls back to the default
                // ImageEditToolView.
                if (ImageEditConfigModel.Handle.CurrentMode == ProgramMode.ONE2)
                {
                    toolView = new One2ImageEditToolView();
                }
                else
                {
                    toolView = new ImageEditToolView();
                }
                var viewModel = this.DataContext as ImageEditViewModel;
                // Bindings are made only when DataContext is an ImageEditViewModel. Otherwise the
                // panel is still added, but it is not bound.
                if (viewModel != null)
                {
                    // Two-way binding lets a selection in the panel write SelectedOverlay back to
                    // the view model, and lets the view model update the panel.
                    CommonUtility.PropertyBinding(viewModel,
                             toolView,
                             BaseEditToolView.OverlayProperty,
                             "SelectedOverlay", System.Windows.Data.BindingMode.TwoWay);
                    CommonUtility.PropertyBinding(viewModel,
                        toolView,
                        BaseEditToolView.RotationTypeProperty,
                        "SelectedRotation", System.Windows.Data.BindingMode.TwoWay);
                }
                editGrid.Children.Add(toolView);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
		}
    }
}
