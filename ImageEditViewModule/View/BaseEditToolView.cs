using DataModule;
using System.Windows;
using System.Windows.Controls;

namespace ImageEditViewModule.View
{
    /// <summary>
    /// 覆盖层类型选择和角度旋转视图，继承该类
    /// </summary>
    public class BaseEditToolView : UserControl
    {       
        public DataModule.OverlayType Overlay
        {
            get { return (DataModule.OverlayType)GetValue(OverlayProperty); }
            set { SetValue(OverlayProperty, value); }
        }
     
        public DataModule.RotationType RotationType
        {
            get { return (DataModule.RotationType)GetValue(RotationTypeProperty); }
            set { SetValue(RotationTypeProperty, value); }
        }

        public BaseEditToolView()
        {
        }

        /// <summary>
        /// Runs on every change of Overlay, including a change back to None. It lets a derived
        /// panel clear its own selection state.
        /// </summary>
        public static void OnOverlayTypeChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
            (d as BaseEditToolView).OverlayUnSelected();
        }

        protected virtual void OverlayUnSelected()
        {
        }

        /// <summary>
        /// The default is None, so the callback does not run until a value other than None is first
        /// set.
        /// </summary>
        public static readonly DependencyProperty OverlayProperty =
            DependencyProperty.Register("Overlay", typeof(DataModule.OverlayType), 
            typeof(BaseEditToolView), new PropertyMetadata(
                DataModule.OverlayType.None,new PropertyChangedCallback(
                    OnOverlayTypeChanged)));

        /// <summary>
        /// This property has no change callback and a default of the enum's zero value.
        /// </summary>
        public static readonly DependencyProperty RotationTypeProperty =
            DependencyProperty.Register(
                "RotationType", typeof(DataModule.RotationType),
                typeof(BaseEditToolView));
    }
}
