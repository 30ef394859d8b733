using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace NewSES_Editor_WPF
{
    /// <summary>
    ///     This is a class for a dialog window that helps specific prining process for X x M
    /// </summary>

    public partial class MultiSpecPruningWindow : Window
    {
        /// <summary>
        /// Holds one count box per specialized child, in the same order as mSpec_children.
        /// </summary>
        public TextBox[] textboxArray;

        private int mTotal_numbers;
        private int mNumber_of_children;

        private Button button;

        private ObservableCollection<INode> mSpec_children;

        public MultiSpecPruningWindow(int total_numbers, ObservableCollection<INode> spec_children, string relName)
        {
            InitializeComponent();

            mTotal_numbers = total_numbers;
            mNumber_of_children = spec_children.Count;
            name.Text = relName;
            numbers.Text = mTotal_numbers.ToString();


            // 이미 Spec관계가 생성되어 있으므로 이를 이용하여 각각의 숫자를 입력받는다.
            mSpec_children = spec_children;

            textboxArray = new TextBox[mNumber_of_children];

            // spec_children의 숫자 만큼 할 수 있는 행위인건 spec_children의 이름을 바탕으로 판단하여 알수 있다
            // ex)  1, 2, 3 이라는 녀석에 대응하는 number를 입력 할 수 있다.

            // 동일하게 children의 숫자 만큼 창을 생성해주는게 가능하다.
            for (int i = 0; i < mNumber_of_children; ++i)
            {
                StackPanel panel = new StackPanel();

                panel.HorizontalAlignment = HorizontalAlignment.Center;
                panel.Orientation = Orientation.Horizontal;

                TextBlock textBlock = new TextBlock();
                textBlock.Text = spec_children[i].Name + " : ";

                TextBox textBox = new TextBox();
                textBox.Width = 150;
                textBox.PreviewTextInput += new TextCompositionEventHandler(TBNumberOnly);
                textboxArray[i] = textBox;

                panel.Children.Add(textBlock);
                panel.Children.Add(textBox);

                this.panel.Children.Add(panel);
            }
        }

        // 숫자입력 제외.
        private void TBNumberOnly(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            int total = 0;
            int[] childNum = new int[mNumber_of_children];

            // texbox 내용을 int 배열로 변경하고 모두 더한다. ㄴ
            for (int idx = 0; idx < mNumber_of_children; ++idx)
            {
                TextBox box = textboxArray[idx];

                // A blank box counts as zero members for that child.
                if (box.Text == null || box.Text.Trim() == "")
                {
                    childNum[idx] = 0;
                }
                else
                {
                    // Only typed input is filtered, so pasted text that is not a count ends the
                    // click here.
                    if (!int.TryParse(box.Text, out childNum[idx]) || childNum[idx] < 0) return;
                    total += childNum[idx];
                }
            }

            // 각각의 하위 자식들의 합계가 정상적이 아니면 종료한다.
            if (total != mTotal_numbers)
            {
                return;
            }

            // 정상적일경우 파싱했던 값을 적용시킨다.
            for (int idx = 0; idx < mNumber_of_children; ++idx)
            {
                (mSpec_children[idx] as Entity).setMembers(childNum[idx]);
            }

            DialogResult = true;

        }
    }
}
