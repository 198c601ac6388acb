/*
 * Shows the picture options of one test item in one of two panels of bordered slots: region for up
 * to four answers and region2 for more. The user can load, replace or delete each option picture
 * and mark the right answer. Each slot is a Border whose Tag holds its index. It wraps a Grid
 * whose first Button shows the option picture and whose second Button shows the mark, with that
 * Button's Tag "1" or "0" as the mark state. AddOption or PagingShow lay out an item, and slot
 * clicks and the right-click menu report changes through GetAnswer and GetRightAnswer; the
 * TestItem itself is never modified here.
 */
using AdvancedCard.ClassTest.Model;
using System;
using System.Linq;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;

namespace AdvancedCard.ClassTest
{
    /// <summary>
    /// PictureTestCard.xaml 的交互逻辑
    /// </summary>
    public partial class PictureTestCard : UserControl
    {

        /// <summary>
        /// 四个选项时的默认图片
        /// </summary>
       public const string BIMG_DEFAULT = "pack://application:,,,/AdvancedCard.ClassTest;component/images/default4.png";
       /// <summary>
       /// 五个或者六个选项时的默认先图片
       /// </summary>
       public const string SIMG_DEFAULT = "pack://application:,,,/AdvancedCard.ClassTest;component/images/default6.png";

        /// <summary>
        /// Receives the slot index, read from the Border Tag, and the chosen file path, or an empty
        /// string when the option picture was deleted.
        /// </summary>
        public delegate void GetAnswerDelegate(int i, string answer);
        /// <summary>
        /// Receives the slot index, read from the Border Tag, of the option just marked as the
        /// right answer.
        /// </summary>
        public delegate void GetRightAnswerDelegate(int i);

        /// <summary>
        /// 选项图片更改时的回调
        /// </summary>
        public GetAnswerDelegate GetAnswer = (i, answer) => { };
        /// <summary>
        /// 选中正确答案时的回调
        /// </summary>
        public GetRightAnswerDelegate GetRightAnswer = (i) => { };

        /// <summary>
        /// Button the context menu acts on; it is set only by OnMouseRightButtonUp, so the delete
        /// and change handlers need a right-button release on a slot first, otherwise they throw on
        /// null.
        /// </summary>
        private Button _currentButton;

        public PictureTestCard()
        {
            InitializeComponent();
        }

        #region 添加测试卡片的图片选项
        /// <summary>
        /// 添加测试卡片的图片选项
        /// </summary>
        public void AddOption(TestItem item)
        {
            // Clearing marks first keeps a right-answer mark from the previous item from showing
            // on this one.
            CancelOption();//先取消答案选项

            // Both panels get their default pictures here, so AddOption leaves every visible slot
            // blank instead of loading the item's option files.
            ClearImage();

            // More than four answers selects region2; zero to four answers use region. The other
            // panel is Hidden, not Collapsed, so it still keeps its layout space.
            if (item.Answers.Count>4)
            {
                this.region2.Visibility = System.Windows.Visibility.Visible;
                this.region.Visibility = System.Windows.Visibility.Hidden;
                // Slots at or beyond the answer count are hidden with their picture reset; e.g.
                // five answers in a six-slot panel show slots 0 to 4 and hide slot 5.
                int j = region2.Children.Count;
                for (int i = 0; i < j; i++)
                {
                    if (i < item.Answers.Count)
                    {
                        region2.Children[i].Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        ((Image)((Button)((Grid)((Border)region2.Children[i]).Child).Children[0]).Content).Source
                            = new BitmapImage(new Uri(SIMG_DEFAULT, UriKind.RelativeOrAbsolute));
                        region2.Children[i].Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
            else
            {
                this.region2.Visibility = System.Windows.Visibility.Hidden;
                this.region.Visibility = System.Windows.Visibility.Visible;
                int j=region.Children.Count ;
                for (int i = 0; i < j; i++)
                {
                    if (i < item.Answers.Count)
                    {
                        region.Children[i].Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        ((Image)((Button)((Grid)((Border)region.Children[i]).Child).Children[0]).Content).Source
                            = new BitmapImage(new Uri(BIMG_DEFAULT, UriKind.RelativeOrAbsolute));
                        region.Children[i].Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
        }
        #endregion

        #region 按钮单击事件
        /// <summary>
        /// Toggles the mark on the clicked button by its Tag string "0" or "1". CancelOption runs
        /// first and resets every mark Button in both panels to "0", so at most one mark stays set
        /// after a click.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CancelOption();//先取消答案选项
            Button btn = (Button)sender;
            if (btn.Tag.ToString() == "0")
            {
                btn.Tag = "1";
                ((Image)btn.Content).Source = new BitmapImage(new Uri("pack://application:,,,/AdvancedCard.ClassTest;component/images/right.png", UriKind.RelativeOrAbsolute));
                // The index comes from the enclosing Border's Tag, two parents up, and must parse
                // as an int or int.Parse throws.
                int i = int.Parse(((Border)((Grid)btn.Parent).Parent).Tag.ToString());
                GetRightAnswer(i);
            }
            else
            {
                btn.Tag = "0";
                ((Image)btn.Content).Source = new BitmapImage(new Uri("pack://application:,,,/AdvancedCard.ClassTest;component/images/unselect.png", UriKind.RelativeOrAbsolute));
            }
        }
        #endregion

        #region 边框的鼠标进入事件
        /// <summary>
        /// Orange border while the pointer is over a slot; Border_MouseLeave puts back the grey
        /// (204,204,204) one.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            Border btn = sender as Border;
            btn.BorderBrush = new SolidColorBrush(Color.FromRgb(255, 180, 0));
        }
        #endregion

        #region 边框的鼠标离开事件
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            Border btn = sender as Border;
            btn.BorderBrush = new SolidColorBrush(Color.FromRgb(204, 204, 204));
        }
        #endregion

        #region 图片按键鼠标的预览的双击时间
        /// <summary>
        /// Double-clicking an option picture opens a file picker. On OK the picture is shown at
        /// once, scaled by CreateBitmapImage, and the full file path goes to GetAnswer with the
        /// slot index. Cancelling changes nothing.
        /// </summary>
        private void Button_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            // The pattern after the bar limits the list to bmp, jpg, jpeg, png and gif files.
            openFileDialog.Filter = "所有图片文件(*.*)|*.bmp;*.jpg;*.jpeg;*.png;*.gif";
            if (openFileDialog.ShowDialog() == true)
            {
                Button btn = sender as Button;
                string path = openFileDialog.FileName;
                int number = int.Parse(((Border)((Grid)btn.Parent).Parent).Tag.ToString());
                ((Image)btn.Content).Source = CreateBitmapImage(new Uri(path, UriKind.RelativeOrAbsolute));
                GetAnswer(number, path);
            }
        }
        #endregion

        #region 取消掉所有选项的标志
        /// <summary>
        /// Resets the mark Button, the second child of each slot's Grid, in both panels to Tag "0"
        /// and the unselect picture; option pictures are left as they are.
        /// </summary>
        public void CancelOption()
        {
            int count = this.region.Children.Count;
            for (int i = 0; i < count; i++)
            {
                Button btn = (Button)((Grid)((Border)this.region.Children[i]).Child).Children[1];
                btn.Tag = "0";
                ((Image)btn.Content).Source = new BitmapImage(new Uri("pack://application:,,,/AdvancedCard.ClassTest;component/images/unselect.png", UriKind.RelativeOrAbsolute));
            }
            int count2 = this.region2.Children.Count;
            for (int i = 0; i < count2; i++)
            {
                Button btn = (Button)((Grid)((Border)this.region2.Children[i]).Child).Children[1];
                btn.Tag = "0";
                ((Image)btn.Content).Source = new BitmapImage(new Uri("pack://application:,,,/AdvancedCard.ClassTest;component/images/unselect.png", UriKind.RelativeOrAbsolute));
            }
        }
        #endregion

        #region 清除所有图片
        /// <summary>
        /// Resets the option picture, the first child of each slot's Grid, in both panels: region
        /// gets BIMG_DEFAULT and region2 gets SIMG_DEFAULT. OnMouseRightButtonUp recognises these
        /// as empty slots.
        /// </summary>
        public void ClearImage()
        {
            int count = this.region.Children.Count;
            for (int i = 0; i < count; i++)
            {
                Image img = ((Button)((Grid)((Border)this.region.Children[i]).Child).Children[0]).Content as Image;
                img.Source = new BitmapImage(new Uri(BIMG_DEFAULT, UriKind.RelativeOrAbsolute));
            }
            int count2 = this.region2.Children.Count;
            for (int i = 0; i < count2; i++)
            {
                Image img = ((Button)((Grid)((Border)this.region2.Children[i]).Child).Children[0]).Content as Image;
                img.Source = new BitmapImage(new Uri(SIMG_DEFAULT, UriKind.RelativeOrAbsolute));
            }
        }
        #endregion

        #region 分页加载
        /// <summary>
        /// 根据界面的数量来显示
        /// </summary>
        /// <param name="item"></param>
        public void PagingShow(TestItem item)
        {
            // Unlike AddOption, this loads each answer's Option path into its slot and restores
            // the right-answer mark. A null item or null Answers only clears the marks and leaves
            // panels and pictures as they were.
            CancelOption();//先取消答案选项
            if (item!=null&&item.Answers!=null)
            {
                int count = item.Answers.Count;
                if (count > 4)
                {
                    this.region2.Visibility = System.Windows.Visibility.Visible;
                    this.region.Visibility = System.Windows.Visibility.Hidden;
                    for (int i = 0; i < region2.Children.Count; i++)
                    {
                        Border border = (Border)region2.Children[i];
                        if (i < count)
                        {
                            // An empty Option, as produced by the empty path that
                            // deletemItem_Click reports, shows the default picture; any other
                            // value is taken as a file path or pack URI.
                            string pathImg = item.Answers[i].Option != "" ? item.Answers[i].Option : SIMG_DEFAULT;
                            border.Visibility = System.Windows.Visibility.Visible;
                            Button btn = (Button)((Grid)border.Child).Children[0];
                            ((Image)btn.Content).Source = CreateBitmapImage(new Uri(pathImg, UriKind.RelativeOrAbsolute));
                            // The mark is matched by comparing the Border Tag with
                            // RightAnswerIndex as text, so Tags must use the same numbering; e.g.
                            // Tag "2" matches RightAnswerIndex 2.
                            if (border.Tag.ToString() == item.RightAnswerIndex.ToString())
                            {
                                Button btn2 = (Button)((Grid)border.Child).Children[1];
                                btn2.Tag = "1";
                                ((Image)btn2.Content).Source = new BitmapImage(new Uri("pack://application:,,,/AdvancedCard.ClassTest;component/images/right.png", UriKind.RelativeOrAbsolute));
                            }
                        }
                        else
                        {
                            ((Image)((Button)((Grid)border.Child).Children[0]).Content).Source
                            = new BitmapImage(new Uri(SIMG_DEFAULT, UriKind.RelativeOrAbsolute));
                            // Leftover slots get their picture reset before hiding, so a later
                            // item with more answers does not show an old picture there.
                            border.Visibility = System.Windows.Visibility.Hidden;
                        }
                    }
                }
                else
                {
                    this.region2.Visibility = System.Windows.Visibility.Hidden;
                    this.region.Visibility = System.Windows.Visibility.Visible;
                    for (int i = 0; i < region.Children.Count; i++)
                    {
                        Border border = (Border)region.Children[i];
                        if (i < count)
                        {
                            // Same rules as the region2 branch, with BIMG_DEFAULT as the empty
                            // picture.
                            string pathImg = item.Answers[i].Option != "" ? item.Answers[i].Option : BIMG_DEFAULT;
                            border.Visibility = System.Windows.Visibility.Visible;
                            Button btn = (Button)((Grid)border.Child).Children[0];
                            ((Image)btn.Content).Source = CreateBitmapImage(new Uri(pathImg, UriKind.RelativeOrAbsolute));
                            if (border.Tag.ToString() == item.RightAnswerIndex.ToString())//如果这张图片是正确答案
                            {
                                Button btn2 = (Button)((Grid)border.Child).Children[1];
                                btn2.Tag = "1";
                                ((Image)btn2.Content).Source = new BitmapImage(new Uri("pack://application:,,,/AdvancedCard.ClassTest;component/images/right.png", UriKind.RelativeOrAbsolute));
                            }
                        }
                        else
                        {
                            ((Image)((Button)((Grid)border.Child).Children[0]).Content).Source
                            = new BitmapImage(new Uri(BIMG_DEFAULT, UriKind.RelativeOrAbsolute));
                            border.Visibility = System.Windows.Visibility.Hidden;
                        }
                    }
                }
            }
        }
        #endregion


        #region 右击选项后的右击菜单里面的功能选项
        #region 删除选项按钮
        /// <summary>
        /// Deletes the picture of the slot last right-clicked. It shows the default of whichever
        /// panel is visible and reports an empty path, which PagingShow later turns back into that
        /// default.
        /// </summary>
        private void deletemItem_Click(object sender, RoutedEventArgs e)
        {
            int i = int.Parse(((Border)((Grid)_currentButton.Parent).Parent).Tag.ToString());
            if (this.region.Visibility == Visibility.Visible)
            {
                ((Image)_currentButton.Content).Source = new BitmapImage(new Uri(BIMG_DEFAULT, UriKind.RelativeOrAbsolute));
            }
            else
            {
                ((Image)_currentButton.Content).Source = new BitmapImage(new Uri(SIMG_DEFAULT, UriKind.RelativeOrAbsolute));
            }
            GetAnswer(i, "");
        }
        #endregion

        #region 更改选项按钮
        /// <summary>
        /// Same steps as the double-click handler, but acts on _currentButton chosen from the
        /// context menu.
        /// </summary>
        private void changeItem_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "所有图片文件(*.*)|*.bmp;*.jpg;*.jpeg;*.png;*.gif";
            if (openFileDialog.ShowDialog() == true)
            {
                string path = openFileDialog.FileName;
                int number = int.Parse(((Border)((Grid)_currentButton.Parent).Parent).Tag.ToString());
                ((Image)_currentButton.Content).Source = CreateBitmapImage(new Uri(path, UriKind.RelativeOrAbsolute));
                GetAnswer(number, path);
            }
        }
        #endregion

        #region 右击时的事件
        /// <summary>
        /// 右击时判断图片还是默认的图片就禁用右击的弹出菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Stores the slot for the menu handlers before deciding whether the menu may open.
            _currentButton = (Button)sender;
            BitmapImage img = (BitmapImage)((Image)_currentButton.Content).Source;
            // A slot still showing a default picture has nothing to delete or change, so the event
            // is marked handled and WPF does not open the context menu. The match is on the exact
            // URI string; pictures loaded from files keep their own path in UriSource.
            if (img.UriSource.OriginalString.Equals(BIMG_DEFAULT) || img.UriSource.OriginalString.Equals(SIMG_DEFAULT))
            {
                e.Handled = true;
            }
        }
        #endregion
        #endregion


        #region 获取图片
        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static BitmapImage CreateBitmapImage(Uri uri)
        {
            // Loads the picture twice: first at full size to learn its pixel dimensions, then
            // again with decode sizes that fit the screen work area. A failure in the first load
            // reaches the caller, while a failure in the second returns the full-size image.
            BitmapImage sourceBitmapImage;  // 源始图片

            // 加载源始图片
            sourceBitmapImage = new BitmapImage(uri);

            //计算图片大小
            try
            {
                BitmapImage buffprBitmapImage = new BitmapImage();  // 缩放后的图片
                double controlW = 0d;      // 控件宽
                double controlH = 0d;      // 控件高
                double showW = 0d;      // 调整图片宽
                double showH = 0d;      // 调整图片高


                buffprBitmapImage.BeginInit();
                buffprBitmapImage.UriSource = sourceBitmapImage.UriSource;

                buffprBitmapImage.CacheOption = BitmapCacheOption.None;     // 加载时忽略缓存

                // 获取控件宽高
                controlW = (double)SystemParameters.WorkArea.Width;
                // The work area is the primary screen minus the taskbar; it serves here as the
                // size limit, not the slot's size.
                controlH = (double)(SystemParameters.WorkArea.Height);

                // 计算调整后图片大小
                CalculateImageSize(sourceBitmapImage.PixelWidth, sourceBitmapImage.PixelHeight, controlW, controlH, out showW, out showH);

                // Both decode sizes come from the same ratio, so the aspect is kept; e.g. a
                // 4000x2000 image in a 1920x1040 work area decodes at 1920x960, and the int cast
                // drops any fraction.
                buffprBitmapImage.DecodePixelWidth = (int)showW;         // 加载时进行缩放
                buffprBitmapImage.DecodePixelHeight = (int)showH;        // 加载时进行缩放

                buffprBitmapImage.EndInit();
                // Freezing makes the bitmap read-only, which also lets it be used from other
                // threads.
                buffprBitmapImage.Freeze(); // 禁止对此图片进行更改

                return buffprBitmapImage;
            }
            catch (Exception)
            {
                return sourceBitmapImage;
            }
        }

        /// <summary>
        /// 计算调整后图片大小
        /// </summary>
        /// <param name="imageW">图片宽度</param>
        /// <param name="imageH">图片高度</param>
        /// <param name="controlW">控件宽度</param>
        /// <param name="controlH">控件高度</param>
        /// <param name="showW">调整后图片宽度</param>
        /// <param name="showH">调整后图片高度</param>
        private static void CalculateImageSize(double imageW, double imageH, double controlW, double controlH, out double showW, out double showH)
        {
            // Any negative size gives 0x0.
            if (imageH < 0 || imageW < 0
                || controlH < 0 || controlW < 0)
            {
                showW = 0;
                showH = 0;
                return;
            }

            // Images that already fit keep their size; e.g. 800x600 in a 1920x1040 area stays
            // 800x600.
            if (imageH <= controlH && imageW <= controlW)
            {
                // 长宽均不大于控制元素大小
                showW = imageW;
                showH = imageH;
                return;
            }

            // Compares width-to-height ratios: a relatively wider image is bounded by the width, a
            // taller one by the height. E.g. 1000x3000 against 1920x1040: 0.33 is less than 1.85,
            // so showH is 1040 and showW is 1000*1040/3000, about 346.7.
            if ((imageW / imageH) > (controlW / controlH))
            {
                // 高宽比大于控制元素高宽比
                showW = controlW;
                showH = imageH * controlW / imageW;
                return;
            }
            else
            {
                showH = controlH;
                showW = imageW * controlH / imageH;
                return;
            }
        }
        #endregion

    }
}
