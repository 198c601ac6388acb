/*
 * Shows the answer options of a picture test item and lets the user pick one. Items with more than
 * four answers use the two-row panel `region2`; smaller items use the one-row panel `region`. Each
 * option slot is a `Border` that wraps a `Grid`. The grid's first child is a `Button` holding the
 * `Image`, and its second child is a marker `Button` whose `Tag` ("0" or "1") and style show
 * whether it is selected. `ShowAnswer` fills the slots and clears any earlier choice. The click
 * handlers record the chosen slot's index in `_userAnswer`. `GetUserAnswer` then restyles that
 * marker as right or wrong.
 */
using Model;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using CommonUtils;
using AdvancedCard.ClassTest.Model;
using System.Windows.Controls.Primitives;

namespace AdvancedCard.ClassTest
{
    /// <summary>
    /// PictureTestCardPreview.xaml 的交互逻辑
    /// </summary>
    public partial class PictureTestCardPreview : UserControl
    {
        /// <summary>
        /// Fallback picture used when an answer's `Option` string is empty; otherwise `Option` is
        /// used as the picture URI.
        /// </summary>
        public const string KIMG_DEFAULT = "pack://application:,,,/AdvancedCard.ClassTest;component/images/kongbai.png";
        /// <summary>
        /// Selected option index, or -1 when nothing is chosen. It is taken from the slot Border's
        /// `Tag`, not from the slot's position in the panel.
        /// </summary>
        private int _userAnswer = -1;
        public PictureTestCardPreview()
        {
            InitializeComponent();
        }

        public void ShowAnswer(TestItem item)
        {
            // The selection is reset before the null check, so even a null item leaves no option
            // selected.
            _userAnswer = -1;
            CancelOption();
            if (item == null || item.Answers == null)
            {
                return;
            }
            int count = item.Answers.Count;
            // The layout is chosen from the answer count. For example, 6 answers use `region2` and
            // 3 answers use `region`. The unused panel is hidden but keeps its old content.
            if (count > 4)
            {
                //2 row
                this.region2.Visibility = System.Windows.Visibility.Visible;
                this.region.Visibility = System.Windows.Visibility.Hidden;
                // The loop runs over the panel's slots, not over the answers. Slots with an index
                // below `count` are filled and the rest are hidden. With 3 answers and 4 slots,
                // slot 3 is hidden. Answers beyond the slot count are never shown.
                for (int i = 0; i < this.region2.Children.Count; i++)
                {
                    // These casts assume the XAML layout Border → Grid → Button → Image; any other
                    // layout throws `InvalidCastException` here.
                    Border grid = (Border)this.region2.Children[i];
                    if (i < count)
                    {
                        string imgUri = item.Answers[i].Option != "" ? item.Answers[i].Option : KIMG_DEFAULT;
                        grid.Visibility = System.Windows.Visibility.Visible;
                        Grid containerUc = (grid.Child as Grid);
                        Button imgUcn = containerUc.Children[0] as Button;
                        Image img = (Image)imgUcn.Content;
                        img.Source = PictureTestCard.CreateBitmapImage(new Uri(imgUri, UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        grid.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
            else
            {
                //1 row
                this.region2.Visibility = System.Windows.Visibility.Hidden;
                this.region.Visibility = System.Windows.Visibility.Visible;
                for (int i = 0; i < this.region.Children.Count; i++)
                {
                    Border grid = (Border)this.region.Children[i];
                    if (i < count)
                    {
                        string imgUri = item.Answers[i].Option != "" ? item.Answers[i].Option : KIMG_DEFAULT;
                        grid.Visibility = System.Windows.Visibility.Visible;
                        Grid containerUc = (grid.Child as Grid);
                        Button imgUcn = (Button)containerUc.Children[0];
                        Image img = (Image)imgUcn.Content;
                        img.Source = PictureTestCard.CreateBitmapImage(new Uri(imgUri, UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        grid.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Resets the marker button (grid child 1) in every slot of both panels to Tag "0" and the
        /// "unselect" style, whichever panel is visible. It does not change `_userAnswer`.
        /// </summary>
        public void CancelOption()
        {
            for (int i = 0; i < this.region.Children.Count; i++)
            {
                Border wrap = this.region.Children[i] as Border;
                Grid containerBtn = wrap.Child as Grid;
                Button btn = containerBtn.Children[1] as Button;
                btn.Tag = "0";
                // `SetResourceReference` looks the style up by key, so "unselect", "selected",
                // "right" and "wrong" must be found in resources reachable from this control.
                btn.SetResourceReference(Button.StyleProperty, "unselect");
            }
            for (int i = 0; i < this.region2.Children.Count; i++)
            {
                Border wrap = this.region2.Children[i] as Border;
                Grid containerBtn = wrap.Child as Grid;
                Button btn = containerBtn.Children[1] as Button;
                btn.Tag = "0";
                btn.SetResourceReference(Button.StyleProperty, "unselect");
            }
        }
        /// <summary>
        /// Hover highlight: the slot border turns orange (255,180,0) on enter and returns to grey
        /// (204,204,204) on leave.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Controls.Border btn = sender as System.Windows.Controls.Border;
            btn.BorderBrush = new SolidColorBrush(Color.FromRgb(255, 180, 0));
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Controls.Border btn = sender as System.Windows.Controls.Border;
            btn.BorderBrush = new SolidColorBrush(Color.FromRgb(204, 204, 204));
        }

        /// <summary>
        /// A click on the picture acts on its sibling marker button in the same Grid.
        /// `CancelOption` runs first, so at most one marker stays selected.
        /// </summary>
        private void Image_Click(object sender, RoutedEventArgs e)
        {
            CancelOption();
            Button chiled = (((Grid)((Button)sender).Parent).Children[1] as Button);
            if (chiled.Tag.ToString() == "0")
            {
                chiled.Tag = "1";
                chiled.SetResourceReference(Button.StyleProperty, "selected");
                // The index comes from the Tag of the Grid's parent Border. A Border tagged "2"
                // sets `_userAnswer` to 2. The Tag must parse as an int.
                int idx = int.Parse(((sender as Button).Parent as Grid).Parent.GetValue(Grid.TagProperty).ToString());
                _userAnswer = idx;
            }
            else
            {
                chiled.Tag = "0";
                chiled.SetResourceReference(Button.StyleProperty, "unselect");
            }
        }

        /// <summary>
        /// Same selection logic as `Image_Click`, for a click on the marker button itself.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CancelOption();
            Button chiled = sender as Button;
            if (chiled.Tag.ToString() == "0")
            {
                chiled.Tag = "1";
                chiled.SetResourceReference(Button.StyleProperty, "selected");
                int idx = int.Parse((chiled.Parent as Grid).Parent.GetValue(Grid.TagProperty).ToString());
                _userAnswer = idx;
            }
            else
            {
                chiled.Tag = "0";
                chiled.SetResourceReference(Button.StyleProperty, "unselect");
            }
        }

        //选项答题
        public void GetUserAnswer(TestItem item)
        {
            // Grades only the chosen option. It returns without change when nothing is selected,
            // and it never highlights the correct option when the choice is wrong.
            Border answerContainer = null;
            if (_userAnswer == -1)
            {
                return;
            }
            // This uses the same split as `ShowAnswer`, so it must be called with the item last
            // shown; otherwise `_userAnswer` can index the wrong panel.
            if (item.Answers.Count <= 4)
            {
                //1 row
                answerContainer = (Border)(this.region.Children[_userAnswer]);
            }
            else
            {
                answerContainer = (Border)(this.region2.Children[_userAnswer]);
            }
            Grid containerBtn = (Grid)answerContainer.Child;
            Button btnResult = (Button)containerBtn.Children[1];
            // For example, if the choice is 1 and `RightAnswerIndex` is 1, the marker gets
            // "right"; a choice of 0 gets "wrong". This only works if the Border Tags match
            // `RightAnswerIndex` numbering.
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
