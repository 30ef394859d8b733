/*
 * A help dialog whose only logic is loading its XAML and closing itself when its close button is
 * clicked.
 */
using System.Windows;

namespace NewSES_Editor_WPF
{
    /// <summary>
    /// Interaction logic for HelpWindow.xaml
    /// </summary>
    public partial class HelpWindow : Window
    {
        public HelpWindow()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
