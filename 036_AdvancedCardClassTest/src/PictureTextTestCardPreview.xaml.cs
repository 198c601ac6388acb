/*
 * Shows a picture test item as one question image plus a single row of text options. Each option
 * is a `StackPanel` whose child 0 is a marker `Button` and whose child 2 is a `TextBox` holding
 * the option text. `ShowAnswer` fills the options and clears any earlier choice. Clicks on the
 * marker or the text record the option's index in `_userAnswer`. `GetUserAnswer` then styles that
 * marker right or wrong.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using CommonUtils;
using AdvancedCard.ClassTest.Model;

namespace AdvancedCard.ClassTest
{
    /// <summary>
    /// PictureTextTestCardPreview.xaml 的交互逻辑
    /// </summary>
    public partial class PictureTextTestCardPreview : UserControl
    {
        /// <summary>
        /// Fallback question image used when `ImgUrl` is empty.
        /// </summary>
        private const string KIMG_DEFAULT = "pack://application:,,,/AdvancedCard.ClassTest;component/images/kongbai.png";
        private int _userAnswer = -1;   //用户选项,-1 表示没有选择
        public PictureTextTestCardPreview()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 显示答案
        /// </summary>
        public void ShowAnswer(TestItem item)
        {
            // The selection is cleared even when `item` is null; a null item otherwise leaves the
            // texts and image unchanged.
            _userAnswer = -1;
            CancelOption();

            if (item != null)
            {
                int count = item.Answers.Count;
                // Slots with an index below the answer count show their option text, and the rest
                // are hidden. With 2 answers and 4 slots, slots 2 and 3 are hidden. Extra answers
                // beyond the slot count are dropped.
                for (int i = 0; i < region.Children.Count; i++)
                {
                    StackPanel containerUc = (StackPanel)region.Children[i];
                    if (i < count)
                    {
                        string text = item.Answers[i].Option;
                        TextBox txt = containerUc.Children[2] as TextBox;
                        txt.Text = text;
                        containerUc.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        region.Children[i].Visibility = System.Windows.Visibility.Hidden;
                    }
                }

                // The image belongs to the question, not to any option, so one `img` serves all
                // options.
                string uri = item.ImgUrl != "" ? item.ImgUrl : KIMG_DEFAULT;
                img.Source = PictureTestCard.CreateBitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
            }
        }
        /// <summary>
        /// 取消用户选项
        /// </summary>
        public void CancelOption()
        {
            // Only the marker buttons are reset; `_userAnswer` keeps its value.
            for (int i = 0; i < this.region.Children.Count; i++)
            {
                var ct = this.region.Children[i] as StackPanel;
                var btn = ct.Children[0] as Button;
                btn.Tag = "0";
                btn.SetResourceReference(Button.StyleProperty, "unselect");
            }
        }
        /// <summary>
        /// 鼠标移动边框样式显示
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Controls.Border btn = sender as System.Windows.Controls.Border;
            btn.BorderBrush = new SolidColorBrush(Color.FromRgb(255, 180, 0));
        }

        /// <summary>
        /// 鼠标离开边框样式显示
        /// </summary>
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Controls.Border btn = sender as System.Windows.Controls.Border;
            btn.BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(204, 204, 204));
        }
        #region 选项事件处理
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CancelOption();
            Button chiled = sender as Button;
            if (chiled.Tag.ToString() == "0")
            {
                chiled.Tag = "1";
                chiled.SetResourceReference(Button.StyleProperty, "selected");

                // `Grid.TagProperty` is the inherited `FrameworkElement` Tag, so this reads the
                // StackPanel's own Tag. A StackPanel tagged "1" sets `_userAnswer` to 1.
                int idx = int.Parse((chiled.Parent as StackPanel).GetValue(Grid.TagProperty).ToString());
                _userAnswer = idx;
            }
            else
            {
                chiled.Tag = "0";
                chiled.SetResourceReference(Button.StyleProperty, "unselect");
            }
        }

        /// <summary>
        /// Lets a click on the option text select the option by forwarding it to the marker button.
        /// The sender must be a TextBox placed directly in the option StackPanel.
        /// </summary>
        private void Text_Click(object sender, RoutedEventArgs e)
        {
            Button chiled = ((StackPanel)((TextBox)sender).Parent).Children[0] as Button;
            Button_Click(chiled, e);
        }

        #endregion

        //选项答题
        public void GetUserAnswer(TestItem item)
        {
            // With no choice the method changes nothing.
            if (_userAnswer == -1)
            {
                return;
            }
            // `_userAnswer` indexes `region.Children` directly, so each StackPanel's Tag must
            // equal its position in the panel.
            StackPanel answerContainer = (StackPanel)(this.region.Children[_userAnswer]);
            Button btnResult = (Button)(answerContainer).Children[0];
            if (_userAnswer != item.RightAnswerIndex)
            {
                btnResult.SetResourceReference(Button.StyleProperty, "wrong");
            }
            else
            {
                btnResult.SetResourceReference(Button.StyleProperty, "right");
            }
        }
    }
}
