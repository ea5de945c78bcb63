/*
 * Extends ScrollViewer with two Thickness dependency properties, HScrollMargin and VScrollMargin,
 * each zero on every side by default; the class itself only stores them, for a template or style
 * to bind to.
 */
using System.Windows;
using System.Windows.Controls;

namespace ResourceModule.CustomControls {
    public class CustomScrollViewer : ScrollViewer {

        public static readonly DependencyProperty HScrollMarginProperty = DependencyProperty.Register("HScrollMargin", typeof(Thickness), typeof(CustomScrollViewer), new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// Bindings and styles set the value through the dependency property rather than this
        /// wrapper, so logic added to the setter would be skipped.
        /// </summary>
        public Thickness HScrollMargin {
            get { return (Thickness)this.GetValue(HScrollMarginProperty); }
            set {
                this.SetValue(HScrollMarginProperty, value);
            }
        }

        public static readonly DependencyProperty VScrollMarginProperty = DependencyProperty.Register("VScrollMargin", typeof(Thickness), typeof(CustomScrollViewer), new PropertyMetadata(new Thickness(0)));

        public Thickness VScrollMargin {
            get { return (Thickness)this.GetValue(VScrollMarginProperty); }
            set {
                this.SetValue(VScrollMarginProperty, value);
            }
        }

        public CustomScrollViewer() { }
    }
}
