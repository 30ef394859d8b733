using System.Windows;
using System.Windows.Documents;


namespace NewSES_Editor_WPF
{
    /// <summary>
    ///     This is a class for a dialog window that supplies overview of the curernt SES Model.
    /// </summary>
    public partial class PrintPreviewWindow : Window
    {
        public PrintPreviewWindow(IDocumentPaginatorSource document)
        {
            InitializeComponent();
            // The viewer binds its Document to this DataContext.
            this.DataContext = document;
        }
    }
}
