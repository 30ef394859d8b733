using System.Windows;
using System.Collections.ObjectModel;

namespace NewSES_Editor_WPF
{

    /// <summary>
    /// A coupling row: an outport of the source entity joined to an inport of the destination
    /// entity. The change notifications refresh bound views after an edit.
    /// </summary>
    public class CCoupling : Notifier
    {
        string src;
        string outport;
        string dst;
        string inport;

        public CCoupling(string src, string outport, string dst, string inport)
        {
            this.src = src;
            this.outport = outport;
            this.dst = dst;
            this.inport = inport;
        }

        public string Source
        {
            get { return src; }
            set
            {
                src = value;
                OnPropertyChanged("Source");
            }
        }

        public string Outport
        {
            get { return outport; }
            set
            {
                outport = value;
                OnPropertyChanged("Outport");
            }
        }

        public string Destination
        {
            get { return dst; }
            set
            {
                dst = value;
                OnPropertyChanged("Destination");
            }
        }

        public string Inport
        {
            get { return inport; }
            set
            {
                inport = value;
                OnPropertyChanged("Inport");
            }
        }
    }

    /// <summary>
    /// Interaction logic for CouplingEditWindow.xaml
    /// </summary>
    public partial class CouplingEditWindow : Window
    {
        CCoupling mCoupling;

        public CouplingEditWindow(Relation relation, CCoupling coupling)
        {
            InitializeComponent();
            // mCoupling is edited in place only after validation succeeds.
            mCoupling = coupling;
            this.DataContext = relation;

            ObservableCollection<string> observableMembers = new ObservableCollection<string>();
            // The parent entity and the relation's children can be source or destination, though
            // the boxes also accept free text.
            observableMembers.Add(relation.getParent().getName());
            foreach (INode node in relation.Children)
            {
                observableMembers.Add(node.getName());
            }

            this.srcCB.ItemsSource = observableMembers;
            this.dstCB.ItemsSource = observableMembers;
            this.srcCB.Text = mCoupling.Source;
            this.outportTB.Text = mCoupling.Outport;
            this.dstCB.Text = mCoupling.Destination;
            this.inportTB.Text = mCoupling.Inport;
        }

        private void OnCouplingEditClick(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;

            // Nothing is changed unless every check passes, so a rejected edit leaves the row
            // untouched.
            if (Entity.findEntityByName(this.srcCB.Text) == null)
            {
                mainWindow.printLog("The coupling source does not exist");
                return;
            }
            if (this.outportTB.Text.Trim() == "")
            {
                mainWindow.printLog("The coupling outport does not exist");
                return;
            }
            if (Entity.findEntityByName(this.dstCB.Text) == null)
            {
                mainWindow.printLog("The coupling destination does not exist");
                return;
            }
            if (this.inportTB.Text.Trim() == "")
            {
                mainWindow.printLog("The coupling inport does not exist");
                return;
            }

            mCoupling.Source = this.srcCB.Text;
            mCoupling.Outport = this.outportTB.Text;
            mCoupling.Destination = this.dstCB.Text;
            mCoupling.Inport = this.inportTB.Text;

            DialogResult = true;
        }
    }
}
