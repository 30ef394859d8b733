/*
 * A reusable button control that shows a bindable label (BtnTextStr) and raises its own Click
 * event when the inner button is clicked, so a host subscribes to the TextBtn rather than to the
 * button inside it.
 */
using System.Windows;
using System.Windows.Controls;

namespace NewSES_Editor_WPF
{
    /// <summary>
    /// Interaction logic for TextBtn.xaml
    /// </summary>
    public partial class TextBtn : UserControl
    {
        public TextBtn()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Defaults to "Depth" when no label is bound.
        /// </summary>
        public static readonly DependencyProperty BtnTextStrProperty = DependencyProperty.Register("BtnTextStr", typeof(string), typeof(TextBtn), new UIPropertyMetadata("Depth"));

        /// <summary>
        /// The get and set go through GetValue and SetValue, so a binding or style that sets
        /// BtnTextStr and code that sets this property change the same value.
        /// </summary>
        public string BtnTextStr
        {
            get { return (string)GetValue(BtnTextStrProperty); }
            set { SetValue(BtnTextStrProperty, value); }
        }

        public event RoutedEventHandler Click;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The sender passed on is this control, not the inner button.
            this.Click(this, e);
        }
    }
}
