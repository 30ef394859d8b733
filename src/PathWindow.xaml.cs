/*
 * A dialog for picking a folder. Browse opens the Windows Forms folder browser and copies the
 * chosen path into P_PATH, and OK closes the dialog with true.
 */
using System.Windows;
using System.Windows.Forms;

namespace NewSES_Editor_WPF
{
    /// <summary>
    /// Interaction logic for PathWindow.xaml
    /// </summary>
    public partial class PathWindow : Window
    {
        public PathWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            
        }

        private void Button_Click_Path_Select(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            // Cancelling the browser leaves the text that is already in P_PATH unchanged.
            if(dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) // Test result.
            {
                P_PATH.Text = dlg.SelectedPath;
            }
        }
    }
}
