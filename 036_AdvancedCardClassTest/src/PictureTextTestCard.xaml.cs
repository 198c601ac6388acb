/*
 * Edits one picture-plus-text question: a single image plus rows of answers, each row a StackPanel
 * in region with a right-answer button at child 0 and an answer TextBox at child 2. The owner
 * learns of edits only through the three delegate fields GetAnswer, GetImgPath and GetRightAnswer.
 * Each starts as an empty lambda, so calling it before the owner assigns one does nothing. A grey
 * placeholder text stands for an empty answer: it is cleared on focus, put back when a box is left
 * empty, and reported as "". AddOption prepares rows for a new item, while PagingShow restores an
 * existing item's texts, right-answer mark and image.
 */
using AdvancedCard.ClassTest.Model;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AdvancedCard.ClassTest
{
    /// <summary>
    /// PictureTextTestCard.xaml 的交互逻辑
    /// </summary>
    public partial class PictureTextTestCard : UserControl
    {
        /// <summary>
        /// Shown in grey (102,102,102) in place of an empty answer; any box holding exactly this
        /// text is treated as empty.
        /// </summary>
        public const string VALUE_DEFAULT = "点击此处添加答案";
        /// <summary>
        /// OnMouseRightButtonUp compares against this exact string to tell that no picture has been
        /// chosen yet.
        /// </summary>
        private const string IMG_DEFAULT = "pack://application:,,,/AdvancedCard.ClassTest;component/images/default.png";
        public PictureTextTestCard()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Resets all texts, marks and the image, then shows only as many rows as the item has
        /// answers. For example, three answers in a region of four rows leave rows 0–2 Visible and
        /// row 3 Hidden. Hidden keeps the row's layout space.
        /// </summary>
        public void AddOption(TestItem item)
        {
            ClearAnswer();
            CancelOption();
            ClearImage();
            for (int i = 0; i < this.region.Children.Count; i++)
            {
                if (i < item.Answers.Count)
                {
                    this.region.Children[i].Visibility = Visibility.Visible;

                }
                else
                {
                    this.region.Children[i].Visibility = Visibility.Hidden;
                }
            }

        }
        /// <summary>
        /// Puts the grey placeholder back in every row, including hidden ones, so a reused row
        /// never carries an earlier question's text.
        /// </summary>
        public void ClearAnswer()
        {
            for (int i = 0; i < this.region.Children.Count; i++)
            {
                TextBox txtAnswer = (this.region.Children[i] as StackPanel).Children[2] as TextBox;
                txtAnswer.Foreground = new SolidColorBrush(Color.FromArgb(255, 102, 102, 102));
                txtAnswer.Text = VALUE_DEFAULT;
            }
        }
        public void ClearImage()
        {
            img.Source = new BitmapImage(new Uri(IMG_DEFAULT, UriKind.RelativeOrAbsolute));
        }
        /// <summary>
        /// CancelOption runs first so that at most the row matching RightAnswerIndex ends up
        /// marked. If item is null, only the marks are cleared.
        /// </summary>
        public void PagingShow(TestItem item)
        {
            CancelOption();
            if (item != null)
            {
                int count = item.Answers.Count;
                for (int i = 0; i < this.region.Children.Count; i++)
                {
                    StackPanel ele = this.region.Children[i] as StackPanel;
                    if (i < count)
                    {

                        // An empty stored option is shown as the grey placeholder, so it reads the
                        // same as a fresh row.
                        string answer = item.Answers[i].Option != "" ? item.Answers[i].Option : VALUE_DEFAULT;
                        TextBox txtAnswer = ele.Children[2] as TextBox;
                        txtAnswer.Text = answer;
                        txtAnswer.Foreground = answer == VALUE_DEFAULT ? new SolidColorBrush(Color.FromArgb(255, 102, 102, 102)) : Brushes.Black;



                        ele.Visibility = Visibility.Visible;
                        // The row's Tag, not the loop index i, is compared with RightAnswerIndex,
                        // so each row's Tag must parse as an int.
                        int index = int.Parse(ele.Tag.ToString());
                        if (index == item.RightAnswerIndex)
                        {

                            Button btn = ele.Children[0] as Button;
                            btn.Tag = "1";
                            ((Image)btn.Content).Source = new BitmapImage(new Uri("pack://application:,,,/AdvancedCard.ClassTest;component/images/right.png", UriKind.RelativeOrAbsolute));
                        }
                    }
                    else
                    {
                        // Rows past the answer count are reset as well as hidden, so stale text
                        // from a previous item cannot reappear later.
                        TextBox txtAnswer = ele.Children[2] as TextBox;
                        txtAnswer.Text = VALUE_DEFAULT;
                        txtAnswer.Foreground = new SolidColorBrush(Color.FromArgb(255, 102, 102, 102));

                        ele.Visibility = Visibility.Hidden;
                    }

                }
                // An empty ImgUrl falls back to the default picture.
                string imgPath = item.ImgUrl != "" ? item.ImgUrl : IMG_DEFAULT;
                img.Source = PictureTestCard.CreateBitmapImage(new Uri(imgPath, UriKind.RelativeOrAbsolute));
            }
        }
        /// <summary>
        /// While the button still shows the default picture, the right-click is marked handled so
        /// it is routed no further.
        /// </summary>
        private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button btn = sender as Button;
            BitmapImage bt = (BitmapImage)(btn.Content as Image).Source;
            if (bt.UriSource.OriginalString.Equals(IMG_DEFAULT))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Restores the default picture and reports "" so the owner can drop its stored image path.
        /// </summary>
        private void deletemItem_Click(object sender, RoutedEventArgs e)
        {
            img.Source = new BitmapImage(new Uri(IMG_DEFAULT, UriKind.RelativeOrAbsolute));
            GetImgPath("");
        }

        /// <summary>
        /// Reuses the picker handler. That handler ignores both of its arguments, so passing null
        /// is harmless.
        /// </summary>
        private void changeItem_Click(object sender, RoutedEventArgs e)
        {

            Button_PreviewMouseDoubleClick(null, null);
        }
        //获取用户选项
        public delegate void GetAnswerDelegate(int i, string answer);
        /// <summary>
        /// Receives the row's Tag index and its text, with "" in place of the placeholder.
        /// </summary>
        public GetAnswerDelegate GetAnswer = (int i, string answer) =>
        {
        };
        public delegate void GetImgPathDelegate(string imgPath);
        /// <summary>
        /// Receives the chosen file's full path, or "" after the picture is deleted.
        /// </summary>
        public GetImgPathDelegate GetImgPath = (string imgPath) =>
        {
        };
        public delegate void GetRightAnswerDelegate(int i);
        /// <summary>
        /// Receives the Tag index of the row just marked right. Nothing is reported when a mark is
        /// removed.
        /// </summary>
        public GetRightAnswerDelegate GetRightAnswer = (int i) =>
        {
        };

        /// <summary>
        /// ShowDialog returns true only when a file was picked. The path is shown and reported as
        /// is, without being copied here.
        /// </summary>
        private void Button_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = "所有图片文件(*.*)|*.bmp;*.jpg;*.jpeg;*.png;*.gif";
            bool? result = ofd.ShowDialog();
            if (result == true && result.HasValue)
            {
                img.Source = PictureTestCard.CreateBitmapImage(new Uri(ofd.FileName, UriKind.RelativeOrAbsolute));

                this.GetImgPath(ofd.FileName);
            }
        }
        /// <summary>
        /// The hover highlight is orange; MouseLeave restores the grey border.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            Border border = sender as Border;
            border.BorderBrush = new SolidColorBrush(Color.FromRgb(255, 180, 0));
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            Border border = sender as Border;
            border.BorderBrush = new SolidColorBrush(Color.FromRgb(204, 204, 204));
        }

        /// <summary>
        /// Because CancelOption resets every button first, at most one row can be marked as the
        /// right answer.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //先清空所有选择
            CancelOption();

            Button bnt = (Button)sender;
            if (bnt.Tag.ToString() == "0")
            {
                bnt.Tag = "1";
                ((Image)bnt.Content).Source = new BitmapImage(new Uri("pack://application:,,,/AdvancedCard.ClassTest;component/images/right.png", UriKind.RelativeOrAbsolute));
                StackPanel stackPanel = bnt.Parent as StackPanel;
                // The index reported is the row's Tag, which must parse as an int.
                int i = int.Parse(stackPanel.Tag.ToString());
                //正确答案出来
                this.GetRightAnswer(i);
            }
            else
            {
                bnt.Tag = "0";
                ((Image)bnt.Content).Source = new BitmapImage(new Uri("pack://application:,,,/AdvancedCard.ClassTest;component/images/unselect.png", UriKind.RelativeOrAbsolute));
            }
        }

        /// <summary>
        /// Reports on every focus loss, changed or not. An emptied box gets the placeholder back,
        /// and the placeholder is reported as "".
        /// </summary>
        private void txt_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtAnswer = (TextBox)sender;
            if (txtAnswer.Text == "")
            {
                txtAnswer.Text = VALUE_DEFAULT;
                txtAnswer.Foreground = new SolidColorBrush(Color.FromArgb(255, 102, 102, 102));
            }
            StackPanel stackPanel = txtAnswer.Parent as StackPanel;
            int i = int.Parse(stackPanel.Tag.ToString());
            string answer = (txtAnswer.Text == VALUE_DEFAULT ? "" : txtAnswer.Text);
            GetAnswer(i, answer);

        }

        /// <summary>
        /// Only the placeholder is cleared, so typing starts in an empty black box. Real answers
        /// stay untouched.
        /// </summary>
        private void txt_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtAnswer = (TextBox)sender;
            if (txtAnswer.Text == VALUE_DEFAULT)
            {
                txtAnswer.Text = "";
                txtAnswer.Foreground = Brushes.Black;
            }

        }

        /// <summary>
        /// Unmarks every row visually and by Tag, without reporting anything through the delegates.
        /// </summary>
        public void CancelOption()
        {
            for (int i = 0; i < this.region.Children.Count; i++)
            {
                Button bnt = (this.region.Children[i] as StackPanel).Children[0] as Button;
                bnt.Tag = "0";
                ((Image)bnt.Content).Source = new BitmapImage(new Uri("pack://application:,,,/AdvancedCard.ClassTest;component/images/unselect.png", UriKind.RelativeOrAbsolute));
            }
        }
    }
}
