/*
 * Edits the answer options of one text question. The options are a fixed set of option rows in
 * region; each row is a StackPanel whose Tag holds its answer number, with a mark button as child
 * 0 and a text box as child 2. AddOption and PagingShow fill the rows from a TestItem and show or
 * hide them. The click and focus handlers report edits back through GetRightAnswer and GetAnswer,
 * which do nothing until the owner replaces them. A grey placeholder stands in for an empty answer
 * and is reported as an empty string.
 */
using AdvancedCard.ClassTest.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AdvancedCard.ClassTest
{
    /// <summary>
    /// 文字试题
    /// </summary>
    public partial class TextTestCard : UserControl
    {
        /// <summary>
        /// 选项文本输入框默认文本
        /// </summary>
        public const string VALUE_DEFAULT = "点击此处添加答案";
        /// <summary>
        /// 获取用户答案的事件委托
        /// </summary>
        /// <param name="i">当前试卷问题合集中第几个问题</param>
        /// <param name="answer">答案</param>
        public delegate void GetAnswerDelegate(int i, string answer);
        /// <summary>
        /// 获取选项合集中的正确答案编号
        /// </summary>
        /// <param name="i">答案编号</param>
        public delegate void GetRightAnswerDelegate(int i);
        /// <summary>
        /// 获取文本用户答案的事件委托实现
        /// </summary>
        public GetAnswerDelegate GetAnswer = (i, answer) => { };
        /// <summary>
        /// 获选项合集中的正确答案编号的事件委托实现
        /// </summary>
        public GetRightAnswerDelegate GetRightAnswer = i => { };

        /// <summary>
        /// 初始化
        /// </summary>
        public TextTestCard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 添加答案选项
        /// </summary>
        public void AddOption(TestItem item)
        {
            // Resets every row's text and mark before any row is shown, so nothing is carried over
            // from an earlier question.
            ClearAnswer();
            CancelOption();
            // Only the first item.Answers.Count rows are shown. For example, 3 answers and 4 rows
            // leave rows 0 to 2 visible and row 3 collapsed.
            for (int i = 0; i < region.Children.Count; i++)
            {
                if (i < item.Answers.Count)
                {
                    region.Children[i].Visibility = Visibility.Visible;
                }
                else
                {
                    region.Children[i].Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 选择答案
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CancelOption();
            var button = sender as Button;
            // The button's Tag is "1" while it marks the right answer and "0" otherwise.
            // CancelOption has just reset every mark, so at most one row stays marked.
            if (button.Tag.ToString() == "0")
            {
                button.Tag = "1";
                (button.Content as Image).Source = new BitmapImage(new Uri("pack://application:,,,/AdvancedCard.ClassTest;component/images/right.png", UriKind.RelativeOrAbsolute));
                // The right answer is reported by the row's Tag number, not by the button's
                // position in region.
                var index = int.Parse((button.Parent as StackPanel).Tag.ToString());
                GetRightAnswer(index);
            }
            else
            {
                button.Tag = "0";
                (button.Content as Image).Source = new BitmapImage(new Uri("pack://application:,,,/AdvancedCard.ClassTest;component/images/unselect.png", UriKind.RelativeOrAbsolute));
            }
        }

        /// <summary>
        /// 失去焦点
        /// </summary>
        private void txt_LostFocus(object sender, RoutedEventArgs e)
        {
            var txt = sender as TextBox;
            // An emptied box gets the grey placeholder back, so a blank field is never left
            // without it.
            if (txt.Text == "")
            {
                txt.Text = VALUE_DEFAULT;
                txt.Foreground = new SolidColorBrush(Color.FromArgb(255, 102, 102, 102));
            }
            var index = int.Parse((txt.Parent as StackPanel).Tag.ToString());
            // The placeholder text is reported as "", so a user who clears the box sends
            // GetAnswer(index, "").
            var answer = txt.Text == VALUE_DEFAULT ? "" : txt.Text;
            GetAnswer(index, answer);
        }

        /// <summary>
        /// 获取焦点
        /// </summary>
        private void txt_GotFocus(object sender, RoutedEventArgs e)
        {
            var txt = sender as TextBox;
            // Removes the placeholder only; real text the user typed stays when the box is focused
            // again.
            if (txt.Text == VALUE_DEFAULT)
            {
                txt.Text = "";
                txt.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// 取消答案正确选择
        /// </summary>
        public void CancelOption()
        {
            for (int i = 0; i < region.Children.Count; i++)
            {
                // Relies on the row layout: child 0 of each StackPanel must be a Button whose
                // Content is an Image.
                var button = (((region.Children[i] as StackPanel).Children[0]) as Button);
                button.Tag = "0";
                (button.Content as Image).Source = new BitmapImage(new Uri("pack://application:,,,/AdvancedCard.ClassTest;component/images/unselect.png", UriKind.RelativeOrAbsolute));
            }
        }

        /// <summary>
        /// 清除输入框中内容
        /// </summary>
        public void ClearAnswer()
        {
            for (int i = 0; i < region.Children.Count; i++)
            {
                // Child 2 of each row must be the answer TextBox; the placeholder is written in
                // grey to match txt_LostFocus.
                var txt = (((region.Children[i] as StackPanel).Children[2]) as TextBox);
                txt.Foreground = new SolidColorBrush(Color.FromArgb(255, 102, 102, 102));
                txt.Text = VALUE_DEFAULT;
            }
        }

        /// <summary>
        /// 上一页或下一页
        /// </summary>
        /// <param name="item"></param>
        public void PagingShow(TestItem item)
        {
            CancelOption();
            // With a null item only the marks are cleared, and the rows' texts and visibility stay
            // as they were.
            if (item != null)
            {
                var count = item.Answers.Count;
                for (int i = 0; i < region.Children.Count; i++)
                {
                    var stk = (region.Children[i] as StackPanel);
                    if (i < count)
                    {
                        // An empty option is shown as the grey placeholder. Any other text is
                        // shown in black, so stored answers look like typed ones.
                        var txtAnswer = item.Answers[i].Option != "" ? item.Answers[i].Option : VALUE_DEFAULT;
                        var txt = ((stk.Children[2]) as TextBox);
                        txt.Foreground = txtAnswer == VALUE_DEFAULT ? new SolidColorBrush(Color.FromArgb(255, 102, 102, 102)) : Brushes.Black;
                        txt.Text = txtAnswer;
                        stk.Visibility = Visibility.Visible;
                        var index = int.Parse(stk.Tag.ToString());
                        // Compares the row's Tag number with RightAnswerIndex, the same number
                        // Button_Click passes to GetRightAnswer, so the saved right answer is
                        // marked again when paging.
                        if (index == item.RightAnswerIndex)
                        {
                            var button = ((stk.Children[0]) as Button);
                            button.Tag = "1";
                            (button.Content as Image).Source = new BitmapImage(new Uri("pack://application:,,,/AdvancedCard.ClassTest;component/images/right.png", UriKind.RelativeOrAbsolute));
                        }
                    }
                    else
                    {
                        var txt = ((stk.Children[2]) as TextBox);
                        // Rows beyond the item's answers are reset to the placeholder before being
                        // collapsed, so no old text remains if they are shown again.
                        txt.Text = VALUE_DEFAULT;
                        txt.Foreground = new SolidColorBrush(Color.FromArgb(255, 102, 102, 102));
                        stk.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
    }
}
