/*
 * Code-behind for two image-edit tool panels, both derived from BaseEditToolView. Each panel turns
 * clicks on its controls into settings on the inherited RotationType and Overlay properties,
 * taking the value from the control's Tag converted to the matching enum. Overlay radio buttons
 * act as toggles: a mouse-down on a checked one unchecks it and sets Overlay to None. The
 * overridden OverlayUnSelected hook then unchecks every checked radio button in the panel whenever
 * Overlay is None.
 */
using DataModule;
using LogModule;
using ResourceModule;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using UtilityModule;

namespace ImageEditViewModule.View
{
    /// <summary>
    /// 图片编辑工具View
    /// </summary>
    public partial class ImageEditToolView : BaseEditToolView
    {
        #region constructor
        public ImageEditToolView()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates the named crop controls; both get
            // the same list of every CropRatioType value.
            _crop.ComboboxList = _one2Crop.ComboboxList = CommonUtility.GetAllEnums<CropRatioType>();
        }
        #endregion

        #region event
        private void Rotation_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                // The button's Tag holds the name of the rotation to apply.
                RotationType = btn.Tag.ToEnum<RotationType>();
            }
        }

        /// <summary>
        /// Shared by plain buttons, which always set their overlay, and toggle buttons, whose
        /// checked state decides between their overlay and None.
        /// </summary>
        private void OverlayButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                Overlay = button.Tag.ToEnum<OverlayType>();
                return;
            }

            ToggleButton toggleButton = sender as ToggleButton;
            if (toggleButton != null)
            {
                if (toggleButton.IsChecked.Value)
                {
                    Overlay = toggleButton.Tag.ToEnum<OverlayType>();
                }
                else
                {
                    // Unchecking a toggle button clears the overlay instead of leaving its type
                    // set.
                    Overlay = OverlayType.None;
                }
            }
        }
        #endregion

        #region override
        /// <summary>
        /// 叠图未选择
        /// </summary>
        protected override void OverlayUnSelected()
        {
            // While an overlay is still selected the radio buttons keep their state; they are only
            // reset once Overlay has become None.
            if (this.Overlay != OverlayType.None)
            {
                return;
            }
            try
            {
                //查找当前checked的radioButton
                List<RadioButton> children = this.FindChildren<RadioButton>().ToList();
                if (children.IsNullOrEmpty())
                {
                    return;
                }

                // Only the radio buttons currently checked need resetting.
                List<RadioButton> radioButtons = children.Where(r => r.IsChecked == true).ToList();
                if (children.IsNullOrEmpty())
                {
                    return;
                }

                foreach (RadioButton rb in radioButtons)
                {
                    rb.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                // A failure while searching or unchecking is logged and swallowed, so the overlay
                // change itself is not interrupted.
                Log.Error(ex);
            }
        }
        #endregion

        #region event
        /// <summary>
        /// Lets a radio button be unchecked by clicking it again, which a RadioButton does not do
        /// on its own.
        /// </summary>
        private void MouseLeftButtonDownClick(object sender, MouseButtonEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            try
            {
                if (radioButton == null)
                {
                    return;
                }

                if (radioButton.IsChecked.Value)
                {
                    // Marking the event handled stops the normal click handling from checking the
                    // button again straight after it is cleared.
                    radioButton.IsChecked = false;
                    e.Handled = true;
                    Overlay = OverlayType.None;
                }
                else if (radioButton.Tag != null)
                {
                    // For an unchecked button only the overlay is set here; the event is left
                    // unhandled, so the normal click handling still checks the button.
                    Overlay = radioButton.Tag.ToEnum<OverlayType>();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
        #endregion
    }

    /// <summary>
    /// 图片编辑工具View
    /// </summary>
    public partial class One2ImageEditToolView : BaseEditToolView
    {
        #region constructor
        /// <summary>
        /// Same as the panel above, but with only the one crop control to fill.
        /// </summary>
        public One2ImageEditToolView()
        {
            InitializeComponent();
            _crop.ComboboxList = CommonUtility.GetAllEnums<CropRatioType>();
        }
        #endregion

        #region event
        /// <summary>
        /// Same toggle behaviour as the first panel: a checked button is cleared and Overlay set to
        /// None, while an unchecked one with a Tag sets Overlay from that Tag.
        /// </summary>
        private void MouseLeftButtonDownClick(object sender, MouseButtonEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            try
            {
                if (radioButton == null)
                {
                    return;
                }

                if (radioButton.IsChecked.Value)
                {
                    radioButton.IsChecked = false;
                    e.Handled = true;
                    Overlay = OverlayType.None;
                }
                else if (radioButton.Tag != null)
                {
                    Overlay = radioButton.Tag.ToEnum<OverlayType>();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
        #endregion

        #region override
        /// <summary>
        /// 叠图未选择
        /// </summary>
        protected override void OverlayUnSelected()
        {
            // Same rule as the first panel: radio buttons are reset only when Overlay is None.
            if (this.Overlay != OverlayType.None)
            {
                return;
            }
            try
            {
                //查找当前checked的radioButton
                List<RadioButton> children = this.FindChildren<RadioButton>().ToList();
                if (children.IsNullOrEmpty())
                {
                    return;
                }

                List<RadioButton> radioButtons = children.Where(r => r.IsChecked == true).ToList();
                if (children.IsNullOrEmpty())
                {
                    return;
                }

                foreach (RadioButton rb in radioButtons)
                {
                    rb.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
        #endregion

        /// <summary>
        /// Same as the first panel's rotation handler: the clicked button's Tag names the
        /// RotationType.
        /// </summary>
        private void Rotation_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                RotationType = btn.Tag.ToEnum<RotationType>();
            }
        }
    }
}
