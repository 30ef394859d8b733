/*
 * A window whose code-behind only initializes it and closes it when its close button is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace NewSES_Editor_WPF
{
    /// <summary>
    /// Interaction logic for PanelWindow.xaml
    /// </summary>
    public partial class PanelWindow : Window
    {


        public PanelWindow()
        {
            InitializeComponent();
            
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
