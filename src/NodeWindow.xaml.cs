/*
 * A window whose only code-behind action is closing itself from its close button.
 */
using System.Windows;
using System.Windows.Controls;

namespace NewSES_Editor_WPF
{
    /// <summary>
    /// Interaction logic for NodeWindow.xaml
    /// </summary>
    public partial class NodeWindow : Window
    {
        public NodeWindow()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();  
        }


    }
}
