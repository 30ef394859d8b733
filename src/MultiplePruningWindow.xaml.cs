/*
 * A dialog that reads a positive member count and a broadcast or controlled choice for a relation.
 * Call setNode before showing it, because setNode labels the relation and decides whether the
 * controlled option can be picked. The OK handler parses the count and logs any error to the main
 * window, and on bad input the dialog stays open. On success it exposes Numbers and Broadcast and
 * closes with true.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace NewSES_Editor_WPF
{
    /// <summary>
    ///     This is a class for a dialog window that helps multiple pruning process
    ///     such as 'organ x N' or 'N x organ'.    
    /// </summary>
    public partial class MultiplePruningWindow : Window
    {
        public MultiplePruningWindow()
        {
            InitializeComponent();
        }

        public void setNode(Relation node)
        {
            nodeName.Text = " " + node.Name;

            // The relation's parent is cast directly to Entity; the cast throws if that node is of
            // another type.
            Entity parentEntity = (Entity)node.getParent();

            if (parentEntity.getParent() == null) // Root relation은 RB_Controll을 Disable시킨다.
            {
                RB_Controlled.IsEnabled = false;
            }

            else
            {
                // Controlled is enabled only when the grandparent relation has exactly two
                // children and the one other than parentEntity is atomic. For example, children A
                // (parentEntity) and atomic B enable it and name B as the controller.
                Relation parentRelation = (Relation)parentEntity.getParent();

                bool hasController = false; // 조건을 만족하는 녀석이 하나라도 있는지를 판단하기 위한 bool변수

                for (int i = 0; i < parentRelation.Children.Count; i++)
                {
                    Entity entityObject = parentRelation.Children[i] as Entity; 

                    if (entityObject != parentEntity
                        && entityObject.ModelType == Model.ATOMIC && parentRelation.Children.Count == 2)
                    {
                        hasController = true;

                        ControllerName.Text = ": " + parentRelation.Children[i].Name;
                        // The controller name is filled in but stays hidden until the controlled
                        // button is clicked.
                        ControllerName.Visibility = Visibility.Hidden;

                    }
                }
                RB_Controlled.IsEnabled = hasController;
            }
        }

        public int Numbers { get; private set; }

        public bool Broadcast { get; private set; }

        // 숫자입력 제외.
        private void TBNumberOnly(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;

            try
            {
                // The text-input filter only sees typed characters, so pasted text can still reach
                // int.Parse and is handled by the catches below.
                this.Numbers = int.Parse(numberInput.Text.Trim());

                // Zero members is rejected, and so is a pasted negative number.
                if (this.Numbers <= 0)
                {
                    mainWindow.printLog("Member number should be greater than zero");
                    return;
                }

            }
            catch (ArgumentNullException)
            {
                mainWindow.printLog("Member number should be a number");
                return;
            }
            catch (FormatException)
            {
                mainWindow.printLog("Member number should be a number");
                return;
            }
            catch (OverflowException)
            {
                mainWindow.printLog("Member number is too big");
                return;
            }

            // Broadcast is true only when its button is checked; any other state counts as
            // controlled.
            this.Broadcast = RB_Broadcast.IsChecked == true;

            DialogResult = true;
        }

        private void onBroadCast_Click(object sender, RoutedEventArgs e)
        {
            ControllerName.Visibility = Visibility.Hidden;

        }

        private void onControlled_Click(object sender, RoutedEventArgs e)
        {
            ControllerName.Visibility = Visibility.Visible;
        }
    }
}
