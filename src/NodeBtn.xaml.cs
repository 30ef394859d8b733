/*
 * A user control that shows a bindable BtnNodeStr label and re-raises its inner button's click as
 * its own Click event, with the control itself as sender.
 */
using System.Windows;
using System.Windows.Controls;

namespace NewSES_Editor_WPF
{
    /// <summary>
    /// Interaction logic for NodeBtn.xaml
    /// </summary>
    public partial class NodeBtn : UserControl
    {
        public NodeBtn()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Registering the label as a dependency property lets XAML bind to it; the default text is
        /// "Node".
        /// </summary>
        public static readonly DependencyProperty BtnNodeStrProperty = DependencyProperty.Register("BtnNodeStr", typeof(string), typeof(NodeBtn), new UIPropertyMetadata("Node"));

        public string BtnNodeStr
        {
            get { return (string)GetValue(BtnNodeStrProperty); }
            set { SetValue(BtnNodeStrProperty, value); }
        }

        // 버튼 클릭시 Click 메소드 오버로딩
        public event RoutedEventHandler Click;

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            this.Click(this, e);
        }
    }
}
