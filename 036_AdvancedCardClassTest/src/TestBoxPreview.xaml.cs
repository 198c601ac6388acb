/*
 * Plays back a saved test one question at a time. Init loads the test from an XML file or takes
 * one directly, then shows the first question. The previous and next buttons move a 1-based
 * currentIndex, refresh the "question n of m" counter and the buttons, and slide the new question
 * in. Each item's Type picks one of three child previews, which then handles showing, checking the
 * user's pick and the slide animation. Sava writes the test to path/guid/guid.cxml, copies its
 * referenced images into the same folder, and returns the guid, or "" on failure.
 */
using AdvancedCard.ClassTest.Model;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Utils;

namespace AdvancedCard.ClassTest
{
    /// <summary>
    /// TestBoxPreview.xaml 的交互逻辑
    /// </summary>
    public partial class TestBoxPreview : UserControl
    {
        //当前随堂卡片xml
        private TestInfor _testInfor;
        //当前显示的题目序列（可能为表示第几题）
        private int currentIndex = 1;
        /// <summary>
        /// Kept equal to Items[currentIndex - 1] by Init and both navigation handlers; test_Click
        /// checks answers against it.
        /// </summary>
        private TestItem currentItem;
        public TestBoxPreview()
        {
            InitializeComponent();
        }

        public void Init(string xmlfile)
        {
            // Records the source file on the loaded object before showing it.
            _testInfor = Utils.SerializeUtil.DeserializeFromXml<TestInfor>(xmlfile);
            _testInfor.FilePath = xmlfile;
            Init(_testInfor);
        }

        /// <summary>
        /// Shows a test from its first question, as loaded from a file or as handed over by the
        /// designer.
        /// </summary>
        public void Init(TestInfor testInfor)
        {
            // Always restarts at question 1, so Items must hold at least one item.
            currentIndex = 1;
            _testInfor = testInfor;
            currentItem = _testInfor.Items[currentIndex - 1];
            ShowCurrentTestItem(currentItem);


            // An empty or missing title falls back to a fixed default heading.
            if (string.IsNullOrEmpty(_testInfor.HeadTitle))
            {
                this.cardNametxt.Text = "随堂测试卡片";
            }
            else
            {
                this.cardNametxt.Text = _testInfor.HeadTitle;
            }

            // The counter appears only for multi-question tests; for three items it first reads "第
            // 1 题 （共 3 题）".
            if (_testInfor.Items.Count == 1)
            {
                this.itemNum.Visibility = Visibility.Hidden;
            }
            else
            {
                this.itemNum.Visibility = Visibility.Visible;
                this.itemNum.Text = string.Format("第 {0} 题 （共 {1} 题）", currentIndex, _testInfor.Items.Count);
            }



            if (_testInfor.Items.Count > 1)
            {
                this.prebtn.Visibility = Visibility.Visible;
                this.nextbtn.Visibility = Visibility.Visible;
            }
            else
            {
                this.prebtn.Visibility = Visibility.Hidden;
                this.nextbtn.Visibility = Visibility.Hidden;
            }
            // On the first question, previous is disabled. With a single item, both buttons are
            // disabled as well as hidden.
            this.prebtn.IsEnabled = false;
            this.nextbtn.IsEnabled = true;
            if (_testInfor.Items.Count == 1)
            {
                this.nextbtn.IsEnabled = false;
            }
        }
        private void ShowCurrentTestItem(TestItem item)
        {
            contenttxt.Text = item.Content;
            //显示：题目类型+当前题目属性，此模板可以重用
            ShowAnswerTemplate(item);
        }


        /// <summary>
        /// Relies on the previous button being hidden and disabled at question 1, which keeps
        /// currentIndex from reaching 0.
        /// </summary>
        private void prebtn_Click(object sender, RoutedEventArgs e)
        {
            currentIndex--;
            currentItem = _testInfor.Items[currentIndex - 1];
            ShowCurrentTestItem(currentItem);

            // Starts the preview 550 units to the left and slides it to 0, so the earlier question
            // enters from the left.
            Animation(currentItem, -550, 0);

            this.itemNum.Text = string.Format("第 {0} 题 （共 {1} 题）", currentIndex, _testInfor.Items.Count);



            // Both buttons are re-shown first, then the previous button is hidden again on
            // question 1. Moving from 2 to 1 therefore hides previous, and next stays available.
            this.prebtn.Visibility = Visibility.Visible;
            this.nextbtn.Visibility = Visibility.Visible;

            this.prebtn.IsEnabled = true;
            this.nextbtn.IsEnabled = true;
            if (currentIndex == 1)
            {
                this.prebtn.IsEnabled = false;
                this.prebtn.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Mirror of prebtn_Click: the question slides in from the right, and the next button hides
        /// on the last item.
        /// </summary>
        private void nextbtn_Click(object sender, RoutedEventArgs e)
        {
            currentIndex++;
            currentItem = _testInfor.Items[currentIndex - 1];
            ShowCurrentTestItem(currentItem);

            Animation(currentItem, 550, 0);
            this.itemNum.Text = string.Format("第 {0} 题 （共 {1} 题）", currentIndex, _testInfor.Items.Count);


            this.prebtn.Visibility = Visibility.Visible;
            this.nextbtn.Visibility = Visibility.Visible;

            this.prebtn.IsEnabled = true;
            this.nextbtn.IsEnabled = true;
            if (currentIndex == _testInfor.Items.Count)
            {
                this.nextbtn.IsEnabled = false;
                this.nextbtn.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Exactly one of the three previews is visible. Any type other than PicTest or PicTextTest
        /// falls back to the text preview.
        /// </summary>
        private void ShowAnswerTemplate(TestItem item)
        {
            switch (item.Type)
            {
                case TestType.PicTest:
                    this.textTestPreview.Visibility = Visibility.Hidden;
                    this.picTestPreview.Visibility = Visibility.Visible;
                    this.pictextTestPreview.Visibility = Visibility.Hidden;
                    this.picTestPreview.ShowAnswer(item);
                    break;
                case TestType.PicTextTest:
                    this.textTestPreview.Visibility = Visibility.Hidden;
                    this.picTestPreview.Visibility = Visibility.Hidden;
                    this.pictextTestPreview.Visibility = Visibility.Visible;
                    this.pictextTestPreview.ShowAnswer(item);
                    break;
                default:
                    this.textTestPreview.Visibility = Visibility.Visible;
                    this.picTestPreview.Visibility = Visibility.Hidden;
                    this.pictextTestPreview.Visibility = Visibility.Hidden;
                    this.textTestPreview.ShowAnswer(item);
                    break;
            }
        }


        /// <summary>
        /// Animates only the preview matching the item's type, which is the one ShowAnswerTemplate
        /// has just made visible.
        /// </summary>
        private void Animation(TestItem item, double from, double to)
        {
            switch (item.Type)
            {
                case TestType.PicTest:
                    AnimationElement(picTestPreview, from, to,
                    TimeSpan.FromSeconds(0.35), FillBehavior.Stop, null);
                    break;
                case TestType.PicTextTest:
                    AnimationElement(pictextTestPreview, from, to,
                    TimeSpan.FromSeconds(0.35), FillBehavior.Stop, null);
                    break;
                default:
                    AnimationElement(textTestPreview, from, to,
                    TimeSpan.FromSeconds(0.35), FillBehavior.Stop, null);
                    break;
            }
        }
        /// <summary>
        /// The property path resolves only if the element's RenderTransform is a
        /// TranslateTransform. FillBehavior.Stop releases the animated X once the run ends. The
        /// completion handler is attached only when given; callers here pass null.
        /// </summary>
        private void AnimationElement(FrameworkElement ele, double from, double to
          , TimeSpan ts, FillBehavior fb, EventHandler e)
        {
            Storyboard storyboard = new Storyboard();
            DoubleAnimation story = new DoubleAnimation(from, to, ts, fb);
            Storyboard.SetTarget(story, ele);
            Storyboard.SetTargetProperty(story,
                new PropertyPath("(FrameworkElement.RenderTransform).(TranslateTransform.X)"));
            if (e != null)
            {
                storyboard.Completed += e;
            }
            storyboard.Children.Add(story);

            storyboard.Begin();
        }

        /// <summary>
        /// Asks the visible preview to judge the user's pick against the current question.
        /// </summary>
        private void test_Click(object sender, RoutedEventArgs e)
        {
            switch (currentItem.Type)
            {
                case TestType.PicTest:
                    this.picTestPreview.GetUserAnswer(currentItem);
                    break;
                case TestType.PicTextTest:
                    this.pictextTestPreview.GetUserAnswer(currentItem);
                    break;
                default:
                    textTestPreview.GetUserAnswer(currentItem);
                    break;
            }
        }




        /// <summary>
        /// Without a guid a new one is made; passing an existing guid writes into, and overwrites,
        /// the same folder.
        /// </summary>
        public string Sava(string path, string guid)
        {
            try
            {
                string _guid = string.Empty;
                if (string.IsNullOrEmpty(guid))
                {
                    _guid = System.Guid.NewGuid().ToString();
                }
                else
                {
                    _guid = guid;
                }

                //每个卡片资源等相关文件放到一个文件夹，文件结构：dirName + guid + cxml
                //文件夹结构：dirName + guid + img
                string dirName = System.IO.Path.Combine(path, _guid);
                if (!Directory.Exists(dirName))
                {
                    Directory.CreateDirectory(dirName);
                }
                //保存cxml
                string newFileName = System.IO.Path.Combine(dirName, _guid + ".cxml");
                // The test is serialized before any copying, so the .cxml keeps the original image
                // paths.
                SerializeUtil.SerializeToXML(newFileName, _testInfor);
                //保存相关资源
                foreach (var item in _testInfor.Items)
                {
                    if (item.Type == TestType.PicTest)
                    {
                        // For PicTest items each option is an image path; PicTextTest items keep
                        // theirs in ImgUrl. Copies are named by file name only, so two images with
                        // the same name map to one target.
                        foreach (var answer in item.Answers)
                        {
                            // Options left empty are skipped, since there is nothing to copy.
                            if (!string.IsNullOrEmpty(answer.Option))
                            {
                                FileFuncHelper.CopyFile(answer.Option, dirName + "\\" + System.IO.Path.GetFileName(answer.Option));
                            }
                        }
                    }
                    else if (item.Type == TestType.PicTextTest)
                    {
                        if (!string.IsNullOrEmpty(item.ImgUrl))
                        {
                            FileFuncHelper.CopyFile(item.ImgUrl, dirName + "\\" + System.IO.Path.GetFileName(item.ImgUrl));
                        }
                    }
                }
                return _guid;
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged. Files already written stay in place, and ""
                // tells the caller that saving failed.
                LogUtil.Log.Error("随堂测试保存失败：" + ex.StackTrace);
                return "";
            }
        }
    }
}
