/*
 * CPriority holds a priority number and a name and raises change notifications through its
 * setters. PriorityEditWindow edits one entry of a relation's Priority list. Its combo box offers
 * the relation's parent and children, and its text box holds the number. On OK the number is
 * parsed, then verifyPriority checks it against the other entries and the entity tree. Only when
 * both pass is the entry changed in place and the window closed with true.
 */
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace NewSES_Editor_WPF
{

    public class CPriority : Notifier
    {
        int pri;
        string name;

        public CPriority(int pri, string name)
        {
            this.pri = pri;
            this.name = name;
        }

        /// <summary>
        /// Leaves the priority at 0 and the name at null.
        /// </summary>
        public CPriority()
        {
        }

        public int Priority
        {
            get { return pri; }
            set
            {
                pri = value;
                OnPropertyChanged("Priority");
            }

        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }

        }
    }

    /// <summary>
    /// Interaction logic for PriorityEditWindow.xaml
    /// </summary>
    public partial class PriorityEditWindow : Window
    {
        Relation mRelation;
        int pos = 0;
        CPriority mPriority;

        public PriorityEditWindow(Relation relation, int priIndex)
        {
            InitializeComponent();
            mRelation = relation;
            // This is the list's own object, so setting its properties later changes the
            // relation's entry directly and notifies any bindings.
            mPriority = relation.Priority[priIndex];
            this.DataContext = relation;


            ObservableCollection<string> observableMembers = new ObservableCollection<string>();
            // The parent's name comes first, followed by each child's name in order.
            observableMembers.Add(relation.getParent().getName());
            foreach (INode node in relation.Children)
            {
                observableMembers.Add(node.getName());
            }

            this.nameCB.ItemsSource = observableMembers;
            this.nameCB.Text = mPriority.Name;


            this.priorityTB.Text = mPriority.Priority.ToString();
            // pos is the index that verifyPriority skips, so the edited entry is never compared
            // with itself.
            pos = priIndex;
        }

        // 숫자입력 제외.
        private void TBNumberOnly(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void OnPriorityEditClick(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;

            string name = this.nameCB.Text;

            int priValue;
            try
            {
                // A parse failure logs a message and leaves the window open with nothing changed.
                priValue = int.Parse(this.priorityTB.Text.Trim());
            }
            catch (System.ArgumentNullException)
            {
                mainWindow.printLog("Prioity value cannot be empty");
                return;
            }
            catch (System.FormatException)
            {
                mainWindow.printLog("Priority value should be a number");
                return;
            }
            catch (System.OverflowException)
            {
                mainWindow.printLog("Priority value is too big");
                return;
            }

            if (!this.verifyPriority(this.mRelation, name, priValue)) return;

            mPriority.Name = name;
            mPriority.Priority = priValue;

            DialogResult = true;
            this.Close();
        }

        private bool verifyPriority(Relation relation, string name, int priority)
        {
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;

            // A priority of zero is refused outright.
            if (priority == 0)
            {
                mainWindow.printLog("Cannot edit zero priority");
                return false;
            }

            // Take entries (A,1) and (B,2) while editing index 0. Name A with 2 fails the first
            // check, because index 1 already has priority 2 under another name. Name B with 1
            // fails the second check, because B is already used at index 1.
            for (int i = 0; i < relation.Priority.Count; ++i)
            {
                // 수정할 priority 이외에 같은 priority가 있으면 경고한다.
                // pos는 수정되는 priority의 index 정보를 가지고 있음 , 
                // 접근하는 priority가 자기 자신이 아니때 여전히 같은 값이라면 exception이다!
                if (relation.Priority[i].Priority == priority && name != relation.Priority[i].Name && pos != i)
                {
                    mainWindow.printLog("Cannot edit the same priority or name");
                    return false;
                }


                // pos번째 priority의 index 와는 다른 이름을 가지고 있는곳에 name이 있다면?
                if (name == relation.Priority[i].Name && pos != i)
                {
                    mainWindow.printLog("Cannot edit the same priority or name");
                    return false;
                }

            }

            Entity targetEntity = Entity.findEntityByName(name);

            if (targetEntity == null)
                return false; // error is already declared in function
            if (relation == null)
                return false;
            // 같은 레벨에 없을 때
            // (selected entity의 parent가 entity가 아닐 때)
            // (selected relation의 parent의 parent가 entity가 아닐 때)
            if (relation.getParent() as Entity != targetEntity
                && relation != targetEntity.getParent() as Relation)
                return false;


            // Reaching here means the name is either the relation's parent entity or an entity
            // whose parent is this relation.
            return true;
        }
    }
}
