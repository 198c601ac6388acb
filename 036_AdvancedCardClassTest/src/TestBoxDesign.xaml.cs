/*
 * Edits a classroom test in a WPF user control: an ordered list of questions, each with answer
 * options, a right-answer index and an optional image. Init starts a new test with one empty
 * question, or LoadXml restores a saved one. After that, _items, currentItem and the 1-based
 * currentIndex are shared state that the add, delete and paging handlers keep in step. Three
 * answer sub-controls (textTest, picTest, pictextTest) display the current question according to
 * its type, and their callbacks write edits straight into currentItem. Question text is copied
 * from contenttxt into currentItem only when leaving a question or finishing, and finishing checks
 * every question for a right answer before raising CreateCard and OnClose.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

using AdvancedCard.ClassTest.Model;
using Utils;

namespace AdvancedCard.ClassTest
{
    /// <summary>
    /// TestBoxDesign.xaml 的交互逻辑
    /// </summary>
    public partial class TestBoxDesign : System.Windows.Controls.UserControl
    {
        #region 变量
        /// <summary>
        /// Placeholder shown while the title box is empty. Other handlers compare against it by
        /// value, so a title typed exactly equal to it is saved as empty.
        /// </summary>
        private const string CARDNAME_DEFAULT = "点击此处添加标题";//标题默认占位
        /// <summary>
        /// Placeholder for the question box, compared by value in the same way as the title
        /// placeholder.
        /// </summary>
        private const string CONTENT_DEFAULT = "点击此处添加测试题目";//题目内容默认占位
        /// <summary>
        /// Option count for every newly created question; ShowOptionNum ticks the option-count
        /// entry whose label matches it.
        /// </summary>
        private const int NUM_DEFAULT =4;//选项数默认个数

        /// <summary>
        /// Root object passed to CreateCard; its Items refers to the same list as _items, so every
        /// insert and remove on _items changes what gets produced.
        /// </summary>
        private TestInfor _testInfors = null;//测试对象

        /// <summary>
        /// Ordered questions: position i holds question number i + 1 as shown in the counter.
        /// </summary>
        private List<TestItem> _items = null;//题目集合
        /// <summary>
        /// Question being edited; the sub-control callbacks and the option-count handler write into
        /// it.
        /// </summary>
        private TestItem currentItem = null;//当前题目
        /// <summary>
        /// 1-based position of currentItem in _items, so a value of 3 means _items[2].
        /// </summary>
        private int currentIndex=1;// 当前题目序号
        #endregion
        /// <summary>
        /// Default no-op delegates let the handlers invoke these actions without null checks.
        /// </summary>
        public System.Action OnClose = () => { };//关闭当前设计器窗口事件
        public System.Action<TestInfor> CreateCard = (testInfor) => { };//生成课堂测试事件
        /// <summary>
        /// Receives the Thumb's drag change since the last drag event, not an absolute position.
        /// </summary>
        public System.Action<Point> DragExecute = (point) => { };//拖动当前控件事件
        #region 构造函数
        public TestBoxDesign()
        {
            InitializeComponent();
            // The lambdas read currentItem each time they run, so edits always go to whichever
            // question is current at that moment. Index i must be within currentItem.Answers.
            textTest.GetAnswer = (i, answer) => { this.currentItem.Answers[i].Option = answer; };
            textTest.GetRightAnswer = (i) => { this.currentItem.RightAnswerIndex = i; };
            picTest.GetAnswer = (i, answer) => { this.currentItem.Answers[i].Option = answer; };
            picTest.GetRightAnswer = (i) => { this.currentItem.RightAnswerIndex = i; };
            pictextTest.GetAnswer = (i, answer) => { this.currentItem.Answers[i].Option = answer; };
            // Only the picture-text control reports an image path, which is stored on the current
            // question.
            pictextTest.GetImgPath = (imgPath) => { this.currentItem.ImgUrl = imgPath; };
            pictextTest.GetRightAnswer = (i) => { this.currentItem.RightAnswerIndex = i; };
        }
        #endregion

        #region public 方法
        /// <summary>
        /// 初始化测试项
        /// </summary>
        /// <param name="type">测试题类型</param>
        public void Init(TestType type = TestType.TextTest)
        {
            // Resets the title and question boxes to their placeholders.
            this.cardNametxt.Text = CARDNAME_DEFAULT;
            this.contenttxt.Text = CONTENT_DEFAULT;
            // A new test has one question, so the counter and paging buttons are hidden and
            // disabled.
            this.itemNum.Visibility = Visibility.Collapsed;
            this.prebtn.IsEnabled = false;
            this.nextbtn.IsEnabled = false;
            this.prebtn.Visibility = Visibility.Collapsed;
            this.nextbtn.Visibility = Visibility.Collapsed;

            this._testInfors = new TestInfor();
            this._testInfors.Type = type;
            this._testInfors.HeadTitle = "";

            _items = new List<TestItem>();
            // The test root and _items share one list from here on.
            this._testInfors.Items = this._items;

            this.currentItem = new TestItem();
            // The index comes from currentIndex as it stands, which is 1 on a freshly constructed
            // control.
            this.currentItem = this.CreateTestItem(this.currentIndex,type);
            this._items.Add(currentItem);

            // A new question goes through CreateAnswerTemplate (AddOption) rather than
            // ShowAnswerTemplate (PagingShow).
            CreateAnswerTemplate(this.currentItem);
            ShowOptionNum(NUM_DEFAULT);
        }

        /// <summary>
        /// 编辑状态下初始化测验题
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public void LoadXml(string filePath)
        {
            try
            {
                // Any failure here or below, such as a missing file, bad XML or an empty Items
                // list, goes to the catch, which only logs the stack trace. Fields set before the
                // failure keep their new values.
                this._testInfors = SerializeUtil.DeserializeFromXml<TestInfor>(filePath);
                // Records the source path on the loaded object.
                this._testInfors.FilePath = filePath;
                this.currentIndex = 1;
                this._items = this._testInfors.Items;
                // Starts on the first question; an empty Items list throws here.
                this.currentItem = _items[this.currentIndex - 1];
                ShowAnswerTemplate(this.currentItem);
                ShowOptionNum(this.currentItem.Answers.Count);

                // An empty saved title or question text is shown as its placeholder.
                this.cardNametxt.Text = this._testInfors.HeadTitle == "" ? CARDNAME_DEFAULT : this._testInfors.HeadTitle;
                this.contenttxt.Text = this.currentItem.Content == "" ? CONTENT_DEFAULT : this.currentItem.Content;

                // The counter shows the position and the total, and is visible only when there is
                // more than one question.
                this.itemNum.Visibility = this._items.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
                this.itemNum.Text = string.Format("第 {0} 题 （共 {1} 题）", this.currentIndex, this._items.Count);
                // Real text is drawn in black. Placeholders keep whatever foreground the boxes
                // already have.
                if(this._testInfors.HeadTitle!="")
                {
                    this.cardNametxt.Foreground = System.Windows.Media.Brushes.Black;
                }
                if(this.currentItem.Content!="")
                {
                    this.contenttxt.Foreground = System.Windows.Media.Brushes.Black;
                }
                if (this._items.Count > 1)
                {
                    this.prebtn.Visibility = Visibility.Visible;
                    this.nextbtn.Visibility = Visibility.Visible;
                }
                else
                {
                    this.prebtn.Visibility = Visibility.Collapsed;
                    this.nextbtn.Visibility = Visibility.Collapsed;
                }
                // Opening on the first question disables previous; next is enabled unless there is
                // only one question.
                this.prebtn.IsEnabled = false;
                this.nextbtn.IsEnabled = true;
                if (this._testInfors.Items.Count == 1)
                {
                    this.nextbtn.IsEnabled = false;
                }

            }
          catch (Exception ex)
            {
                LogUtil.Log.Error("课堂测试编辑失败：" + ex.StackTrace);
            }           
        }
        #endregion
        #region 右控制栏按钮事件
        /// <summary>
        /// 增添测试项
        /// </summary>
        private void Select_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saves the typed text before contenttxt is reset for the new question. The
                // placeholder is stored as an empty string.
                this.currentItem.Content = contenttxt.Text == CONTENT_DEFAULT ? "" : contenttxt.Text;
                currentIndex++;
                // The clicked button's Name must match a TestType member, ignoring case. Otherwise
                // Enum.Parse throws and the catch logs it.
                TestType testType = GetTestType((sender as Button).Name);
                currentItem = this.CreateTestItem(currentIndex, testType);
                // The new question goes directly after the old current one. Example: with 3
                // questions on question 2, currentIndex becomes 3, the insert is at position 2,
                // and the old third question becomes question 4.
                this._items.Insert(currentIndex - 1, currentItem);
                CreateAnswerTemplate(currentItem);
                ShowOptionNum(NUM_DEFAULT);
                this.contenttxt.Text = CONTENT_DEFAULT;
                // Grey foreground marks the question box as showing its placeholder.
                this.contenttxt.Foreground = new SolidColorBrush(Color.FromRgb(0x66, 0x66, 0x66)); 

                this.prebtn.Visibility = Visibility.Visible;
                this.nextbtn.Visibility = Visibility.Visible;
                this.prebtn.IsEnabled = true;
                // Next is hidden only when the new question is the last one.
                if (currentIndex == _items.Count)
                {
                    this.nextbtn.Visibility = Visibility.Collapsed;
                }
                this.itemNum.Visibility = Visibility.Visible;
                this.itemNum.Text = string.Format("第 {0} 题 （共 {1} 题）", currentIndex, this._items.Count);
                // Closes the template picker that holds the type buttons.
                this.selectTemplate.Visibility = Visibility.Collapsed;
            }
          catch (Exception ex)
            {
                LogUtil.Log.Error("增添一题时失败原因：" + ex.StackTrace);
            }            
        }

        /// <summary>
        /// 生成一份作答题
        /// </summary>
        /// <returns></returns>
        private TestItem CreateTestItem(int index,TestType type)
        {
            // Builds an empty question with NUM_DEFAULT blank options, indexed 0 to 3.
            // RightAnswerIndex -1 means no answer chosen, which finishItem_Click refuses.
            TestItem item = new TestItem();

            item.Index = index;
            item.Content = "";

            List<AnswerOption> options = new List<AnswerOption>();
            for (int i = 0; i < NUM_DEFAULT; i++)
            {
                AnswerOption op = new AnswerOption() { Index = i, Option = "" };
                options.Add(op);
            }
            item.Answers = options;
            item.Type = type;
            item.ImgUrl = "";
            item.RightAnswerIndex = -1;
            return item;
        }

        /// <summary>
        /// 获取测试题类型
        /// </summary>
        private TestType GetTestType(string type)
        {
            // Parses case-insensitively and throws on a name that is not a TestType member.
            return (TestType)Enum.Parse(typeof(TestType), type, true);
        }

        /// <summary>
        /// 删除测试题
        /// </summary>
        private void delItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With a single question, deleting replaces it with a fresh empty question of the
                // same type and also resets the title to its placeholder.
                if (this._items.Count == 1)
                {
                    this.cardNametxt.Text = CARDNAME_DEFAULT;
                    this.contenttxt.Text = CONTENT_DEFAULT;
                    this._items.RemoveAt(0);
                    // This replacement question is created with Index 0.
                    this.currentItem = this.CreateTestItem(0, this.currentItem.Type);
                    this._items.Add(currentItem);
                    CreateAnswerTemplate(currentItem);
                    ShowOptionNum(NUM_DEFAULT);
                    this.itemNum.Visibility = Visibility.Collapsed;
                    this.cardNametxt.Foreground = new SolidColorBrush(Color.FromRgb(0x66, 0x66, 0x66));
                    this.contenttxt.Foreground = new SolidColorBrush(Color.FromRgb(0x66, 0x66, 0x66)); 

                    return;
                }
                // Chooses which question to show after the removal. Removing the first shows the
                // new first. Removing the last shows the new last and decrements currentIndex.
                // Removing a middle question shows the following one under the same number, so at
                // question 3 of 5, the old fourth question appears as question 3 of 4.
                if (this.currentIndex == 1)
                {
                    this._items.RemoveAt(0);
                    this.currentItem = _items[0];
                }
                else if (this.currentIndex == this._items.Count)
                {
                    this._items.RemoveAt(this._items.Count - 1);
                    this.currentIndex = this._items.Count;
                    this.currentItem = this._items[this._items.Count - 1];
                }
                else
                {
                    this._items.RemoveAt(this.currentIndex - 1);
                    this.currentItem = this._items[this.currentIndex - 1];
                }
                // Existing questions are redrawn with PagingShow via ShowAnswerTemplate.
                ShowAnswerTemplate(this.currentItem);
                ShowOptionNum(this.currentItem.Answers.Count);
                // Assigns the stored text directly, so an empty question text leaves the box empty
                // instead of showing the placeholder.
                this.contenttxt.Text = currentItem.Content;

                this.itemNum.Text = string.Format("第 {0} 题 （共 {1} 题）", this.currentIndex, this._items.Count);

                // Sets the paging buttons by position: previous only when not first, next only
                // when not last.
                if (this._items.Count == 1 && this.currentIndex == 1)
                {
                    this.prebtn.IsEnabled = false;
                    this.nextbtn.IsEnabled = false;
                }
                else if (this._items.Count > 1 && this.currentIndex == 1)
                {
                    this.prebtn.IsEnabled = false;
                    this.nextbtn.IsEnabled = true;
                }
                else if (this._items.Count > 1 && this.currentIndex != this._items.Count)
                {
                    this.prebtn.IsEnabled = true;
                    this.nextbtn.IsEnabled = true;
                }
                else if (this._items.Count > 1 && this.currentIndex == this._items.Count)
                {
                    this.prebtn.IsEnabled = true;
                    this.nextbtn.IsEnabled = false;
                }
            }
          catch (Exception ex)
            {
                LogUtil.Log.Error("删除题目时失败原因：" + ex.StackTrace);
            }
        }

        /// <summary>
        /// 完成当前测试
        /// </summary>
        private void finishItem_Click(object sender, RoutedEventArgs e)
        {
            // Saves the current text and the title before validating, so both are kept even if
            // validation stops the finish.
            this.currentItem.Content = contenttxt.Text == CONTENT_DEFAULT ? "" : contenttxt.Text;
            this._testInfors.HeadTitle = this.cardNametxt.Text == CARDNAME_DEFAULT ? "" : this.cardNametxt.Text;
            // Any question without a right answer shows a message and returns; CreateCard and
            // OnClose are not raised.
            foreach (TestItem item in _items)
            {
                if (item.RightAnswerIndex == -1)
                {
                    MessageBox.Show("请为所有测试题设置参考答案");
                    return;
                }
            }
            CreateCard(this._testInfors);//执行生成课堂测试操作
            OnClose();//执行关闭课堂测试设计窗口操作
        }

        /// <summary>
        /// 输入框失去焦点
        /// </summary>
        private void txt_LostFocus(object sender, RoutedEventArgs e)
        {
            // Shared handler for the title and question boxes, told apart by Name. A box left
            // empty gets its placeholder back in grey.
            TextBox text = (TextBox)sender;
            if (text.Name == this.cardNametxt.Name)
            {
                if (this.cardNametxt.Text == "")
                {
                    this.cardNametxt.Text = CARDNAME_DEFAULT;
                    this.cardNametxt.Foreground = new SolidColorBrush(Color.FromRgb(0x66, 0x66, 0x66)); 
                }
            }
            else if (text.Name == this.contenttxt.Name)
            {
                if (this.contenttxt.Text == "")
                {
                    this.contenttxt.Text = CONTENT_DEFAULT;
                    this.contenttxt.Foreground = new SolidColorBrush(Color.FromRgb(0x66, 0x66, 0x66)); 
                }
            }
        }

        /// <summary>
        /// 输入框获取焦点
        /// </summary>
        private void txt_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears a placeholder on focus so typing starts in an empty black box. Real text is
            // left untouched.
            TextBox text = sender as TextBox;
            if (text.Name == this.cardNametxt.Name)
            {
                if (this.cardNametxt.Text == CARDNAME_DEFAULT)
                {
                    this.cardNametxt.Text = "";
                    this.cardNametxt.Foreground = System.Windows.Media.Brushes.Black;
                }
            }
            else if (text.Name == this.contenttxt.Name)
            {
                if (this.contenttxt.Text == CONTENT_DEFAULT)
                {
                    this.contenttxt.Text = "";
                    this.contenttxt.Foreground = System.Windows.Media.Brushes.Black;
                }
            }
        }

        /// <summary>
        /// 上一题按钮
        /// </summary>
        private void prebtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saves the current text before stepping back one position.
                this.currentItem.Content = this.contenttxt.Text == CONTENT_DEFAULT ? "" : this.contenttxt.Text;
                this.currentIndex--;
                this.currentItem = this._items[this.currentIndex - 1];
                ShowAnswerTemplate(this.currentItem);
                // Slides the panel in from X = -550 to 0. nextbtn_Click uses +550, so the page
                // enters from the other side.
                Animation(this.currentItem, -550, 0);
                ShowOptionNum(this.currentItem.Answers.Count);
                this.contenttxt.Text = currentItem.Content == "" ? CONTENT_DEFAULT : currentItem.Content;
                this.itemNum.Text = string.Format("第 {0} 题 （共 {1} 题）", this.currentIndex, this._items.Count);
                this.prebtn.Visibility = Visibility.Visible;
                this.nextbtn.Visibility = Visibility.Visible;
                this.prebtn.IsEnabled = true;
                this.nextbtn.IsEnabled = true;
                // On the first question, previous is disabled and hidden.
                if (currentIndex == 1)
                {
                    this.prebtn.IsEnabled = false;
                    this.prebtn.Visibility = Visibility.Collapsed;
                }
            }
          catch (Exception ex)
            {
                LogUtil.Log.Error("翻到上一页时失败原因：" + ex.StackTrace);
            }           
        }

        /// <summary>
        /// 下一题按钮
        /// </summary>
        private void nextbtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saves the current text before stepping forward. Callers rely on next being
                // disabled at the last question, because the index below would otherwise go out of
                // range.
                this.currentItem.Content = this.contenttxt.Text == CONTENT_DEFAULT ? "" : this.contenttxt.Text;
                this.currentIndex++;
                this.currentItem = this._items[this.currentIndex - 1];
                this.contenttxt.Text = currentItem.Content == "" ? CONTENT_DEFAULT : currentItem.Content;
                ShowAnswerTemplate(this.currentItem);
                Animation(this.currentItem, 550, 0);
                ShowOptionNum(this.currentItem.Answers.Count);
                this.prebtn.Visibility = Visibility.Visible;
                this.nextbtn.Visibility = Visibility.Visible;
                this.prebtn.IsEnabled = true;
                this.nextbtn.IsEnabled = true;
                this.itemNum.Text = string.Format("第 {0} 题 （共 {1} 题）", this.currentIndex, this._items.Count);
                // On the last question, next is disabled and hidden.
                if (this.currentIndex == this._items.Count)
                {
                    this.nextbtn.IsEnabled = false;
                    this.nextbtn.Visibility = Visibility.Collapsed;
                }
            }
          catch (Exception ex)
            {
                LogUtil.Log.Error("翻到下一页时失败原因：" + ex.StackTrace);
            }
        }
        #endregion
        
        #region 测试项按钮点击事件
        /// <summary>
        /// 点击选项数量
        /// </summary>  
        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each option-count entry is a Border whose Grid has a tick TextBlock first and the
            // count, as digits, second.
            TextBlock text = ((sender as Border).Child as Grid).Children[1] as TextBlock;
            int currentNum = int.Parse(text.Text);
            // A positive difference removes that many options from the end; a negative one appends
            // blank options. Example: going from 4 to 6 gives -2 and adds options with Index 4 and
            // 5, while going from 4 to 2 removes the last two.
            int num = this.currentItem.Answers.Count - currentNum;
            if (num >= 0)
            {
                for (int i = 0; i < num; i++)
                {
                    this.currentItem.Answers.RemoveAt(this.currentItem.Answers.Count - 1);
                }
            }
            else
            {
                for (int i = 0; i < Math.Abs(num); i++)
                {
                    this.currentItem.Answers.Add(new AnswerOption() { Index = this.currentItem.Answers.Count,Option="" });
                }
            }
            
            this.currentItem.RightAnswerIndex = -1;//当改变了选择个数或答案时，所设置的参考答案就无效了
            ShowAnswerTemplate(this.currentItem);
            // Ticks the chosen count and closes the option-count panel.
            ShowOptionNum(currentNum);
            this.optionPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 添加问题按钮
        /// </summary>
        private void addItem_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the template picker and closes the option-count panel, so that only one of
            // the two is open.
            if (this.selectTemplate.Visibility == Visibility.Collapsed)
            {
                this.selectTemplate.Visibility = Visibility.Visible;
                this.optionPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.selectTemplate.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 设置选择个数按钮
        /// </summary>
        private void optionNum_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the option-count panel and closes the template picker.
            if (this.optionPanel.Visibility == Visibility.Collapsed)
            {
                this.optionPanel.Visibility = Visibility.Visible;
                this.selectTemplate.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.optionPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 问题按钮鼠标挪入
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            Border border = sender as Border;
            // Highlights a hovered entry with a light blue border.
            border.BorderBrush = new SolidColorBrush(Color.FromRgb(0x8f, 0xcc, 0xe2));
        }
        /// <summary>
        /// 问题按钮鼠标挪出
        /// </summary>
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            Border border = sender as Border;
            // Replaces the highlight with a new default SolidColorBrush.
            border.BorderBrush = new SolidColorBrush() ;
        }

        /// <summary>
        /// 鼠标挪入答案区域
        /// </summary>
        private void answerRegion_MouseEnter(object sender, MouseEventArgs e)
        {
            // Entering the answer area closes both popups.
            this.selectTemplate.Visibility = Visibility.Collapsed;
            this.optionPanel.Visibility = Visibility.Collapsed;
        }
        #endregion
        #region 其他
        /// <summary>
        /// 展示选项数量
        /// </summary>
        private void ShowOptionNum(int num)
        {
            try
            {
                // Walks every option-count entry, ticks the one whose label equals num and updates
                // the option button caption. All other entries are cleared. If no entry matches,
                // nothing is ticked and the caption keeps its old text. Errors are logged.
                StackPanel panel = this.optionPanel.Child as StackPanel;
                for (int i = 0; i < panel.Children.Count; i++)
                {
                    Grid g = ((panel.Children[i] as Border).Child as Grid);
                    if ((g.Children[1] as TextBlock).Text == num.ToString())
                    {
                        (g.Children[0] as TextBlock).Text = "√";
                        ((optionNum.Content as StackPanel).Children[0] as TextBlock).Text = "选项数" + num;
                    }
                    else
                    {
                        (g.Children[0] as TextBlock).Text = "";
                    }
                }
            }
          catch (Exception ex)
            {
                LogUtil.Log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// 切换答案模板
        /// </summary>
        /// <param name="item">测试题信息</param>
        private void ShowAnswerTemplate(TestItem item)
        {
            // Used for questions that already exist (loading, paging, deleting), while
            // CreateAnswerTemplate is used for freshly created ones. The default branch covers
            // TextTest and any other type value.
            switch (item.Type)
            {
                case TestType.PicTest:
                    this.textTest.Visibility = Visibility.Collapsed;
                    this.picTest.Visibility = Visibility.Visible;
                    this.pictextTest.Visibility = Visibility.Collapsed;
                    picTest.PagingShow(item);
                    break;
                case TestType.PicTextTest:
                    this.picTest.Visibility = Visibility.Collapsed;
                    this.pictextTest.Visibility = Visibility.Visible;
                    this.textTest.Visibility = Visibility.Collapsed;
                    pictextTest.PagingShow(item);
                    break;
                default:
                    this.textTest.Visibility = Visibility.Visible;
                    this.picTest.Visibility = Visibility.Collapsed;
                    this.pictextTest.Visibility = Visibility.Collapsed;
                    textTest.PagingShow(item);
                    break;
            }
        }

        /// <summary>
        /// 翻页动画
        /// </summary>
        private void Animation(TestItem item, double from, double to)
        {
            // Animates the same sub-control that ShowAnswerTemplate has just made visible for this
            // type.
            switch (item.Type)
            {
                case TestType.PicTest:
                    AnimationElement(picTest, from, to, TimeSpan.FromSeconds(0.35), FillBehavior.Stop, null);
                    break;
                case TestType.PicTextTest:
                    AnimationElement(pictextTest, from, to, TimeSpan.FromSeconds(0.35), FillBehavior.Stop, null);
                    break;
                default:
                    AnimationElement(textTest, from, to, TimeSpan.FromSeconds(0.35), FillBehavior.Stop, null);
                    break;
            }
        }
        //元素水平平移动画
        private void AnimationElement(FrameworkElement ele, double from, double to, TimeSpan ts, FillBehavior fb, EventHandler e)
        {
            // Animates the X of the element's RenderTransform, so the path resolves only when that
            // transform is a TranslateTransform.
            Storyboard sb = new Storyboard();
            // With FillBehavior.Stop, the property returns to its base value once the 0.35 s slide
            // ends.
            DoubleAnimation da = new DoubleAnimation(from, to, ts, fb);
            Storyboard.SetTarget(da, ele);
            Storyboard.SetTargetProperty(da, new PropertyPath("(FrameworkElement.RenderTransform).(TranslateTransform.X)"));
            // Optional completion handler; the callers here pass null.
            if (e != null)
            {
                sb.Completed += e;
            }
            sb.Children.Add(da);
            sb.Begin();
        }

        /// <summary>
        /// 新增题目时切换答案模板
        /// </summary>
        /// <param name="item">测试题信息</param>
        private void CreateAnswerTemplate(TestItem item)
        {
            // Same visibility switch as ShowAnswerTemplate, but calls AddOption to set up a
            // freshly created question.
            switch (item.Type)
            {
                case TestType.PicTest:
                    this.textTest.Visibility = Visibility.Collapsed;
                    this.picTest.Visibility = Visibility.Visible;
                    this.pictextTest.Visibility = Visibility.Collapsed;
                    picTest.AddOption(item);
                    break;
                case TestType.PicTextTest:
                    this.picTest.Visibility = Visibility.Collapsed;
                    this.pictextTest.Visibility = Visibility.Visible;
                    this.textTest.Visibility = Visibility.Collapsed;
                    pictextTest.AddOption(item);
                    break;
                default:
                    this.textTest.Visibility = Visibility.Visible;
                    this.picTest.Visibility = Visibility.Collapsed;
                    this.pictextTest.Visibility = Visibility.Collapsed;
                    textTest.AddOption(item);
                    break;
            }
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            // Closes without building a test; current edits stay only in memory.
            OnClose();//执行关闭课堂测试设计窗口操作
        }
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Hands the drag change to the host, which moves the control.
            DragExecute(new Point() { X = e.HorizontalChange, Y = e.VerticalChange });
        }
        #endregion
    }
}
