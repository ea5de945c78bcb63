/*
 * Code-behind for a waiting indicator control that starts its rotation animation as soon as it is
 * constructed.
 */
using DataModule;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ResourceModule.CustomControls
{
    public partial class WaitDialogView : UserControl
    {
        public WaitDialogView()
        {
            InitializeComponent();

            // Must follow InitializeComponent, because the storyboard is looked up among the
            // resources that the XAML loads.
            StartImageRotation();
        }

        void StartImageRotation()
        {
            (FindResource("RotateStoryboard") as Storyboard).Begin();
        }
    }
}
