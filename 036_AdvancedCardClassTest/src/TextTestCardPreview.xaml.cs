/*
 * Shows one text question for answering: ShowAnswer fills the visible rows with the item's
 * options. The user picks a row by clicking its button or its text, and the pick is stored in
 * _userAnswer as that row's Tag. GetUserAnswer then restyles the picked button "right" or "wrong"
 * by comparing it with RightAnswerIndex. Styles are switched through resource references to the
 * keys selected, unselect, right and wrong.
 */
using AdvancedCard.ClassTest.Model;
using Model;
using System.Windows;
using System.Windows.Controls;

namespace AdvancedCard.ClassTest
{
    /// <summary>
    /// TextTestCardPreview.xaml 的交互逻辑
    /// </summary>
    public partial class TextTestCardPreview : UserControl
    {
        public const string VALUE_DEFAULT = "点击此处添加答案";
        /// <summary>
        /// -1 means nothing is picked; GetUserAnswer does nothing in that state.
        /// </summary>
        private int _userAnswer = -1;
        public TextTestCardPreview()
        {
            InitializeComponent();

        }
        /// <summary>
        /// 恢复题目显示
        /// </summary>
        /// <param name="item"></param>
        public void ShowAnswer(TestItem item)
        {
            // The pick is cleared before a new item is shown, so a check on the next question
            // cannot reuse the old choice.
            _userAnswer = -1;
            CancelOption();
            if (item != null)
            {
                int count = item.Answers.Count;
                for (int i = 0; i < this.region.Children.Count; i++)
                {
                    StackPanel ele = this.region.Children[i] as StackPanel;
                    if (i < count)
                    {
                        // Options are shown exactly as stored; an empty option stays empty rather
                        // than getting a placeholder.
                        string answer = item.Answers[i].Option;
                        TextBox txtAnswer = ele.Children[2] as TextBox;
                        txtAnswer.Text = answer;
                        ele.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ele.Visibility = Visibility.Hidden;
                    }

                }
            }
        }

        /// <summary>
        /// CancelOption resets every button first, so only one row can hold the selected style, and
        /// _userAnswer takes that row's Tag.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //先清空所有选择
            CancelOption();

            Button bnt = (Button)sender;
            if (bnt.Tag.ToString() == "0")
            {
                bnt.Tag = "1";
                bnt.SetResourceReference(StyleProperty, "selected");
                StackPanel stackPanel = bnt.Parent as StackPanel;
                _userAnswer = int.Parse(stackPanel.Tag.ToString());
            }
            else
            {
                bnt.Tag = "0";
                bnt.SetResourceReference(StyleProperty, "unselect");
            }
        }

        /// <summary>
        /// Clicking an answer's text acts like clicking its row's button.
        /// </summary>
        private void Text_Click(object sender, RoutedEventArgs e)
        {
            TextBox t = (TextBox)sender;

            Button bnt = (t.Parent as StackPanel).Children[0] as Button;
            Button_Click(bnt, e);
        }

        public void GetUserAnswer(TestItem item)
        {
            if (_userAnswer == -1)
                return;
            // The stored Tag is used as a position in region.Children, which assumes each row's
            // Tag equals its index.
            StackPanel stackPanel = this.region.Children[_userAnswer] as StackPanel;

            Button bnt = stackPanel.Children[0] as Button;
            if (_userAnswer != item.RightAnswerIndex)
            {//错
                bnt.SetResourceReference(StyleProperty, "wrong");
            }
            else
            {//对
                bnt.SetResourceReference(StyleProperty, "right");
            }
        }
        /// <summary>
        /// 取消选项卡状态
        /// </summary>
        public void CancelOption()
        {
            for (int i = 0; i < this.region.Children.Count; i++)
            {
                Button bnt = (this.region.Children[i] as StackPanel).Children[0] as Button;
                bnt.Tag = "0";
                bnt.SetResourceReference(StyleProperty, "unselect");
            }
        }

    }
}
