/*
 * Drives a three-level catalog filter of grade, subject and volume, each picked from a pop-up
 * panel of block items. A click on an item maps its ID back to a model object through the
 * BlockItem list last built for that panel. The Selected* method for that level then stores it in
 * a dependency property, rebuilds the lower levels with their selections reset to the "all" entry,
 * and reports the whole triple through CourseCatalogChanged. Which subjects belong to a grade, and
 * which volumes to a grade and subject, comes from the book directory of the DataAccess singleton.
 * Each panel is filled on its first opening, and ReCheckedItems rebuilds all three from the
 * current selection.
 */
using Model;
using NewResourceThumbnai;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace NewResourceThumbnail
{
    /// <summary>
    /// CourseCatalogCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class CourseCatalogCtrl : UserControl
    {
        public CourseCatalogCtrl()
        {
            // The "all" entries are read first and become the starting selections, because every
            // list rebuild reads CurrentGrade.ID, CurrentSubject.ID or CurrentVolumn.ID and would
            // throw on a null current value.
            _wholeGrade = DataAccess .Instance .WholeGrade;
            _wholeSubject = DataAccess .Instance .WholeSubject;
            _wholeVolumn = DataAccess .Instance .WholeVolumn;

            CurrentGrade = _wholeGrade;
            CurrentSubject = _wholeSubject;
            CurrentVolumn = _wholeVolumn;

            InitializeComponent();
            // Setting DataContext to the control itself lets bindings in its XAML reach
            // CurrentGrade, CurrentSubject and CurrentVolumn by path.
            this.DataContext = this;
            
            //绑定按钮点击事件
            gradesCtrl.BlockItemClick += GradeItemClick;
            subjectsCtrl.BlockItemClick += SubjectItemClick;
            volumnsCtrl.BlockItemClick += VolumnItemClick;
        }

        private Model.Grade _wholeGrade;
        private Model.Subject _wholeSubject;
        private Model.Volumn _wholeVolumn;

        /// <summary>
        /// A public delegate field rather than an event; every selection change, at any level,
        /// invokes it with the grade, subject and volume that are current after the lower levels
        /// have been reset.
        /// </summary>
        public EventHandler<CourseCatalogChangedEventArgs> CourseCatalogChanged;

        /// <summary>
        /// Registered with a null default and no change callback, so nothing in this class reacts
        /// when these are assigned from outside; the lists keep their old check marks until
        /// ReCheckedItems runs.
        /// </summary>
        public static readonly DependencyProperty CurrentGradeProperty =
            DependencyProperty.Register("CurrentGrade", typeof(Grade), typeof(CourseCatalogCtrl), new UIPropertyMetadata(null));
        public static readonly DependencyProperty CurrentSubjectProperty =
            DependencyProperty.Register("CurrentSubject", typeof(Subject), typeof(CourseCatalogCtrl), new UIPropertyMetadata(null));
        public static readonly DependencyProperty CurrentVolumnProperty =
            DependencyProperty.Register("CurrentVolumn", typeof(Volumn), typeof(CourseCatalogCtrl), new UIPropertyMetadata(null));

        public Grade CurrentGrade
        {
            get { return (Grade)GetValue(CurrentGradeProperty); }
            set { SetValue(CurrentGradeProperty, value); }
        }

        public Subject CurrentSubject
        {
            get { return (Subject)GetValue(CurrentSubjectProperty); }
            set { SetValue(CurrentSubjectProperty, value); }
        }

        public Volumn CurrentVolumn
        {
            get { return (Volumn)GetValue(CurrentVolumnProperty); }
            set { SetValue(CurrentVolumnProperty, value); }
        }
        
        /// <summary>
        /// GetSubjects and GetVolumns compare IDs against this value: a grade or subject whose ID
        /// equals it takes the unfiltered branch.
        /// </summary>
        private string _wholeID = string.Empty;
        /// <summary>
        /// Each flag stays true until its panel is first opened, which is when that panel's list is
        /// first built from the current selection.
        /// </summary>
        private bool _isGradeFirstLoad = true;
        private bool _isSubjectFirstLoad = true;
        private bool _isVolumnFirstLoad = true;

        /// <summary>
        /// The BlockItems last handed to each block control, kept so a clicked ID can be mapped
        /// back to its model object. Each stays null until the matching *Changed method runs with a
        /// non-null list, and a later null list leaves the previous items in place.
        /// </summary>
        private List<BlockItem> GradeList { get; set; }
        private List<BlockItem> SubjectList { get; set; }
        private List<BlockItem> VolumnList { get; set; }

        #region 获取点击item对应对象
        /// <summary>
        /// 获取年级对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private Grade GetGrade(string id)
        {
            // Matches on the BlockItem ID; when several items share an ID the first in list order
            // wins, and no match gives null. The cast holds because GradeChanged only ever stores
            // Grade objects as SourceData.
            var gradeList = GradeList.Where(item => item.ID .Equals(id));
            if (gradeList.Count() == 0)
            {
                return null;
            }
            object obj = gradeList.First().SourceData;
            Grade grade = (Grade)obj;
            return grade;
        }
        /// <summary>
        /// 获取科目对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private Subject GetSubject(string id)
        {
            // Same lookup as GetGrade, over SubjectList; an ID not present gives null.
            var subjectList = SubjectList.Where(item => item.ID.Equals(id));
            if (subjectList.Count() == 0)
            {
                return null;
            }
            Subject subject = (Subject)subjectList.First().SourceData;
            return subject;
        }
        /// <summary>
        /// 获取册数对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private Volumn GetVolumn(string id)
        {
            // Same lookup as GetGrade, over VolumnList; an ID not present gives null.
            var volumnList = VolumnList.Where(item => item.ID.Equals(id));
            if (volumnList.Count() == 0)
            {
                return null;
            }
            Volumn volumn = (Volumn)volumnList.First().SourceData;
            return volumn;
        }
        #endregion

        #region 获取数据列表
        /// <summary>
        /// 获取学科列表
        /// </summary>
        /// <param name="grade"></param>
        /// <returns></returns>
        private List<Subject> GetSubjects(Grade grade)
        {
            List<Subject> subjects = new List<Subject>();
            #region 如果是全部年级,则获取学科下所有书本
            // The "all" branch returns BookLibrary.Subjects as it is, without filtering. The grade
            // must not be null, since its ID is read first.
            if (grade.ID == _wholeID)
            {
                subjects = DataAccess.Instance.BookLibrary.Subjects;
                return subjects;
            }
            #endregion
            // Only the first directory entry with this grade's ID is used, and the result keeps
            // the library's subject order, not the directory's. Example: an entry listing subjects
            // B and A, with the library holding A, B and C, gives A, B. No entry for the grade
            // gives an empty list.
            var subjectIdList = (from bookDir in DataAccess.Instance.BookLibrary.BookDirectory
                                 where bookDir.ID == grade.ID
                                 select bookDir.Subjects).ToList();
            if (subjectIdList.Count > 0)
            {
                var bsubjectIdList = subjectIdList[0].ToList();
                var allSubject = from s in DataAccess.Instance.BookLibrary.Subjects
                                 where bsubjectIdList.Any(si => si.ID == s.ID)
                                 select s;
                return allSubject.ToList();
            }
            return new List<Subject>();
        }
        /// <summary>
        /// 获取册数列表
        /// </summary>
        /// <param name="grade"></param>
        /// <param name="subject"></param>
        /// <returns></returns>
        private List<Volumn> GetVolumns(Grade grade, Subject subject)
        {
            #region 如果是全部年级或全部学科,则获取这些条件下所有书本
            // Either level at "all" returns every library volume unfiltered, even when the grade
            // is specific and only the subject is "all". Both arguments must be non-null.
            if (subject.ID == _wholeID || grade.ID == _wholeID)
            {
                List<Volumn> volumns = DataAccess.Instance.BookLibrary.Volumns;
                return volumns;
            }
            #endregion
            // Walks from the grade entry to the matching subject inside it and then to that
            // subject's volume references, returning an empty list if either step finds nothing.
            // Example: grade entry G lists subject S with volumes V2 and V1; library volumes V1,
            // V2 and V3 give V1, V2, in library order.
            var subjectIdList = (from g in DataAccess.Instance.BookLibrary.BookDirectory
                                 where g.ID == grade.ID
                                 select g.Subjects).ToList();
            if (subjectIdList.Count <= 0)
            {
                return new List<Volumn>();
            }
            var sid = subjectIdList[0].ToList();
            var volumnList = (from s in sid
                              where s.ID == subject.ID
                              select s.Volumns).ToList();
            if (volumnList.Count <= 0)
            {
                return new List<Volumn>();
            }
            var volumnIdList = volumnList[0].ToList();
            var allVolumn = from v in DataAccess.Instance.BookLibrary.Volumns
                            where volumnIdList.Any(vi => vi.ID == v.ID)
                            select v;
            return allVolumn.ToList();
        }
        #endregion

        /// <summary>
        /// 年级列表有变化
        /// </summary>
        /// <param name="grades"></param>
        private void GradeChanged(List<Grade> grades)
        {
            // The control is cleared even when grades is null, which leaves an empty panel while
            // GradeList keeps its older items.
            gradesCtrl.BlockItemCollection.Clear();
            List<BlockItem> blockItems = new List<BlockItem>();
            if (grades != null)
            {
                // The "all" item goes first and starts checked; a grade whose ID equals
                // CurrentGrade.ID takes the check from it. Example: with CurrentGrade at "all" and
                // no grade sharing that ID, only the first item ends up checked.
                BlockItem wholeBlockItem = new BlockItem(_wholeGrade.Name, _wholeGrade.ID, _wholeGrade);
                wholeBlockItem.IsChecked = true;
                blockItems.Add(wholeBlockItem);
                foreach (Grade grade in grades)
                {
                    BlockItem blockItem = new BlockItem(grade.Name, grade.ID, grade);
                    if (grade.ID == CurrentGrade.ID)
                    {
                        blockItem.IsChecked = true;
                        wholeBlockItem.IsChecked = false;
                    }
                    else
                    {
                        blockItem.IsChecked = false;
                    }
                    blockItems.Add(blockItem);
                }
                GradeList = blockItems;
                gradesCtrl.BlockItemCollection.Add(blockItems);
            }
        }
        /// <summary>
        /// 科目列表有变化
        /// </summary>
        /// <param name="subjects"></param>
        private void SubjectChanged(List<Subject> subjects)
        {
            // Built the same way as GradeChanged but keyed on CurrentSubject, so CurrentSubject
            // must already hold the wanted value when this runs.
            subjectsCtrl.BlockItemCollection.Clear();
            List<BlockItem> blockItems = new List<BlockItem>();
            if (subjects != null)
            {
                BlockItem wholeBlockItem = new BlockItem(_wholeSubject.Name, _wholeSubject.ID, _wholeSubject);
                wholeBlockItem.IsChecked = true;
                blockItems.Add(wholeBlockItem);
                foreach (Subject subject in subjects)
                {
                    BlockItem blockItem = new BlockItem(subject.Name, subject.ID, subject);
                    if (subject.ID == CurrentSubject.ID)
                    {
                        blockItem.IsChecked = true;
                        wholeBlockItem.IsChecked = false;
                    }
                    else
                    {
                        blockItem.IsChecked = false;
                    }
                    blockItems.Add(blockItem);
                }
                SubjectList = blockItems;
                subjectsCtrl.BlockItemCollection.Add(blockItems);
            }
        }
        /// <summary>
        /// 册数列表有变化
        /// </summary>
        /// <param name="volumns"></param>
        private void VolumnsChanged(List<Volumn> volumns)
        {
            // Built the same way as GradeChanged but keyed on CurrentVolumn, so CurrentVolumn must
            // already hold the wanted value when this runs.
            volumnsCtrl.BlockItemCollection.Clear();
            List<BlockItem> blockItems = new List<BlockItem>();
            if (volumns != null)
            {
                BlockItem wholeBlockItem = new BlockItem(_wholeVolumn.Name, _wholeVolumn.ID, _wholeVolumn);
                wholeBlockItem.IsChecked = true;
                blockItems.Add(wholeBlockItem);
                foreach (Volumn volumn in volumns)
                {
                    BlockItem blockItem = new BlockItem(volumn.Name, volumn.ID, volumn);
                    if (volumn.ID == CurrentVolumn.ID)
                    {
                        blockItem.IsChecked = true;
                        wholeBlockItem.IsChecked = false;
                    }
                    else
                    {
                        blockItem.IsChecked = false;
                    }
                    blockItems.Add(blockItem);
                }
                VolumnList = blockItems;
                volumnsCtrl.BlockItemCollection.Add(blockItems);
            }
        }

        #region 当年级、学科、册数有变化时
        /// <summary>
        /// A new grade narrows the subjects and resets both subject and volume to "all".
        /// CurrentGrade must be set before GetSubjects, since the lookup reads it, and each reset
        /// comes before its list is rebuilt, since the rebuild checks the item of the current one.
        /// </summary>
        private void SelectedGrade(Grade grade)
        {
            CurrentGrade = grade;
            var subjects = GetSubjects(CurrentGrade);
            CurrentSubject = _wholeSubject;
            SubjectChanged(subjects);

            var volumns = GetVolumns(CurrentGrade, CurrentSubject);
            CurrentVolumn = _wholeVolumn;
            VolumnsChanged(volumns);
            // The notification carries the reset subject and volume, so a listener sees the new
            // triple rather than the earlier lower-level choices.
            if (CourseCatalogChanged != null)
            {
                CourseCatalogChangedEventArgs eventsArg = new CourseCatalogChangedEventArgs();
                CatalogInfo catInfo = new CatalogInfo();
                catInfo.Grade = CurrentGrade;
                catInfo.Subject = CurrentSubject;
                catInfo.Volumn = CurrentVolumn;
                eventsArg.CatalogInfo = catInfo;

                // Only this path raises through the Raise helper on the event args, passing the
                // field by reference; the subject and volume paths invoke the delegate directly.
                eventsArg.Raise(this, ref CourseCatalogChanged);
            }
        }
        private void SelectedSubject(Subject subject)
        {
            // A subject change leaves the grade and its list alone and only narrows the volumes;
            // while the grade's ID equals _wholeID, GetVolumns still returns every library volume.
            CurrentSubject = subject;

            var volumns = GetVolumns(CurrentGrade, CurrentSubject);
            CurrentVolumn = _wholeVolumn;
            VolumnsChanged(volumns);
            if (CourseCatalogChanged != null)
            {
                CourseCatalogChangedEventArgs eventsArg = new CourseCatalogChangedEventArgs();
                CatalogInfo catInfo = new CatalogInfo();
                catInfo.Grade = CurrentGrade;
                catInfo.Subject = CurrentSubject;
                catInfo.Volumn = CurrentVolumn;
                eventsArg.CatalogInfo = catInfo;

                CourseCatalogChanged(this, eventsArg);
            }
        }
        private void SelectedVolumn(Volumn volumn)
        {
            // Choosing a volume narrows nothing, so no list is rebuilt; only the stored value
            // changes and listeners are told.
            CurrentVolumn = volumn;
            if (CourseCatalogChanged != null)
            {
                CourseCatalogChangedEventArgs eventsArg = new CourseCatalogChangedEventArgs();
                CatalogInfo catInfo = new CatalogInfo();
                catInfo.Grade = CurrentGrade;
                catInfo.Subject = CurrentSubject;
                catInfo.Volumn = CurrentVolumn;
                eventsArg.CatalogInfo = catInfo;

                CourseCatalogChanged(this, eventsArg);
            }
        }
        #endregion 当年级、学科、册数有变化时

        /// <summary>
        /// 重新按照当前设置勾选所有项
        /// </summary>
        public void ReCheckedItems()
        {
            // All three lists are computed before any is rebuilt, each from the stored current
            // values, so the check marks follow selections assigned from outside. The first-load
            // flags are left as they are, so a panel not yet opened is built again on its first
            // opening.
            var grades = DataAccess.Instance.BookLibrary.Grades;
            var subjects = GetSubjects(CurrentGrade);
            var volumns = GetVolumns(CurrentGrade, CurrentSubject);
            GradeChanged(grades);
            SubjectChanged(subjects);
            VolumnsChanged(volumns);
        }

        /// <summary>
        /// 隐藏所有弹出列表
        /// </summary>
        public void PullbackPopPanel()
        {
            // Collapses every pop-up without touching any selection or list.
            pnlVolumn.Visibility = System.Windows.Visibility.Collapsed;
            pnlGrade.Visibility = System.Windows.Visibility.Collapsed;
            pnlSubject.Visibility = System.Windows.Visibility.Collapsed;
        }

        #region 事件
        /// <summary>
        /// 年级按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void GradeItemClick(object sender, BlockItemClickEventArgs args)
        {
            // The panel closes only after the selection has been stored, the lower lists rebuilt
            // and listeners notified.
            var grade = GetGrade(args.ID);
            SelectedGrade(grade);
          

            pnlGrade.Visibility = System.Windows.Visibility.Collapsed;

        }
        /// <summary>
        /// 科目按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void SubjectItemClick(object sender, BlockItemClickEventArgs args)
        {
            // The panel closes only after the subject is stored, the volume list rebuilt and
            // listeners notified.
            var subject = GetSubject(args.ID);
            SelectedSubject(subject);

            pnlSubject.Visibility = System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// 册数按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void VolumnItemClick(object sender, BlockItemClickEventArgs args)
        {
            // The panel closes only after the volume is stored and listeners notified.
            var volumn = GetVolumn(args.ID);
            SelectedVolumn(volumn);
           

            pnlVolumn.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void BtnGrade_Click(object sender, RoutedEventArgs e)
        {
            // Only one panel is visible at a time: opening one collapses the other two.
            pnlGrade.Visibility = System.Windows.Visibility.Visible;
            pnlSubject.Visibility = System.Windows.Visibility.Collapsed;
            pnlVolumn.Visibility = System.Windows.Visibility.Collapsed;
            // After the first opening the grade list is not rebuilt here; later openings reuse the
            // items already in the control.
            if (_isGradeFirstLoad)
            {
                var grades = DataAccess.Instance.BookLibrary.Grades;
                GradeChanged(grades);
                _isGradeFirstLoad = false;
            }
        }

        private void BtnSubject_Click(object sender, RoutedEventArgs e)
        {
            pnlGrade.Visibility = System.Windows.Visibility.Collapsed;
            pnlSubject.Visibility = System.Windows.Visibility.Visible;
            pnlVolumn.Visibility = System.Windows.Visibility.Collapsed;
            // Choosing a grade before this panel was ever opened already fills it through
            // SelectedGrade, but the flag is still set, so the first opening builds it once more
            // from the same selection; later the list is kept current by SelectedGrade.
            if (_isSubjectFirstLoad)
            {
                var subjects = GetSubjects(CurrentGrade);
                SubjectChanged(subjects);
                _isSubjectFirstLoad = false;
            }
        }

        private void BtnVolumn_Click(object sender, RoutedEventArgs e)
        {
            pnlGrade.Visibility = System.Windows.Visibility.Collapsed;
            pnlSubject.Visibility = System.Windows.Visibility.Collapsed;
            pnlVolumn.Visibility = System.Windows.Visibility.Visible;
            if (_isVolumnFirstLoad)
            {
                // As with subjects, the first opening builds the list from the current grade and
                // subject; afterwards SelectedGrade and SelectedSubject keep it current.
                var volumns = GetVolumns(CurrentGrade, CurrentSubject);
                VolumnsChanged(volumns);
                _isVolumnFirstLoad = false;
            }
        }

        /// <summary>
        /// Clicking a panel's title closes just that panel and leaves the selection unchanged.
        /// </summary>
        private void txtGradeTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            pnlGrade.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void txtSubjectTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            pnlSubject.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void txtVolumnTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            pnlVolumn.Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion
    }
}
