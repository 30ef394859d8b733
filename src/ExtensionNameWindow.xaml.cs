using System.Windows;

namespace NewSES_Editor_WPF
{
    /// <summary>
    ///     This is a class for a dialog window that asks the extension name of a pruned structure,
    ///     saved as [p]file@extension.xml.
    /// </summary>
    public partial class ExtensionNameWindow : Window
    {
        public ExtensionNameWindow()
        {
            InitializeComponent();
        }

        public string ExtensionName { get; private set; }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;

            string name = extensionTB.Text.Trim();
            if (name == "")
            {
                mainWindow.printLog("Extension name cannot be blank");
                return;
            }

            this.ExtensionName = name;
            DialogResult = true;
        }
    }
}
