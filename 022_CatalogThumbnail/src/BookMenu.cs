/*
 * Shows a book's visible units as a scrollable list of UnitItem buttons and keeps the selected
 * unit, the current page index and the current book in sync with GlobalVariables. Setting BookCode
 * or the Loaded event calls LoadBook, which reads the book from the ebook resource folder and
 * rebuilds the list through LoadUnitItems. Clicking an item routes the GetPageIndex command back
 * here, which selects it and raises UnitSelected. Setting CurrentBookPageIndex from outside works
 * the other way: it picks the unit holding that page and scrolls the list, which moves by changing
 * its Canvas.Top.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using System.Reflection;
using System.Windows.Media.Animation;
using Model;
using WhiteboardModel;
using ResourceIO;

namespace CatalogThumbnail
{
    [TemplatePart(Name = "PART_UnitList", Type = typeof(WrapPanel))]
    [TemplatePart(Name = "PART_BtnUp", Type = typeof(Button))]
    [TemplatePart(Name = "PART_BtnNext", Type = typeof(Button))]
    public class BookMenu : Control
    {
        public static RoutedCommand ShowUnitItems = new RoutedCommand();
        public static RoutedCommand GetPageIndex = new RoutedCommand();

        /// <summary>
        /// 选中单元：BookCode 与该单元首页的下标
        /// </summary>
        public event EventHandler<BookChangedArgs> UnitSelected;

        static BookMenu()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BookMenu), new FrameworkPropertyMetadata(typeof(BookMenu)));
        }

        public BookMenu()
        {
            Loaded += BookMenu_Loaded;
            // Each UnitItem's Command is GetPageIndex, so clicks bubble up to this binding;
            // CanExecute always returns true, which keeps every item enabled.
            CommandBindings.Add(new CommandBinding(GetPageIndex, GetPageIndex_Execute, GetPageIndex_CanExecute));
        }

        /// <summary>
        /// Looks up the template parts by name and then wires the buttons, so the template has to
        /// supply both buttons.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            unitList = GetTemplateChild("PART_UnitList") as WrapPanel;
            btnUp = GetTemplateChild("PART_BtnUp") as Button;
            btnNext = GetTemplateChild("PART_BtnNext") as Button;
            AddHandleToButton();
        }

        public int CurrentBookPageIndex { get { return currentBookPageIndex; } set { SetCurrentBookPageIndex(value); } }

        private Book book;
        private WrapPanel unitList;
        private List<UnitItem> unitItems = new List<UnitItem>();
        public List<UnitItem> UnitItems { get { return unitItems; } set { unitItems = value; } }
        private int currentBookPageIndex;
        public WrapPanel UnitList { get { return unitList; } set { unitList = value; } }
        private string currentBookUnit = "";
        private Unit currentUnit;
        public Unit CurrentUnit { get { return currentUnit; } set { currentUnit = value; } }

        /// <summary>
        /// Order matters: the field is set first because setSelectedItem and SetCurrentPosition
        /// both read it, and the global value is published last.
        /// </summary>
        private void SetCurrentBookPageIndex(int value)
        {
            currentBookPageIndex = value;
            setSelectedItem(null, null);
            SetCurrentPosition();

            WhiteboardModel.GlobalVariables.Instance.CurrentBookPageIndex = value;
        }

        public class BookChangedArgs : EventArgs
        {
            public BookChangedArgs(string bookCode, int pageIndex)
            {
                this.BookCode = bookCode;
                this.PageIndex = pageIndex;
            }
            public string BookCode { get; set; }
            public int PageIndex { get; set; }
        }

        public string CurrentBookUnit { get { return currentBookUnit; } set { currentBookUnit = value; } }
        private string bookCode = string.Empty;

        private UnitItem currentUnitItem;
        public string BookCode
        {
            get
            {
                return bookCode;
            }
            set
            {
                ///bookChanged event
                if (!value.Equals(bookCode))
                {
                    bookCode = value;
                    ctx_BookChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Row height in pixels that the scroll math assumes for every UnitItem.
        /// </summary>
        private readonly int ITEMHEIGHT = 30;

        private void GetPageIndex_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Runs when a UnitItem is clicked; its CommandParameter is the item itself. It moves the
        /// selection highlight, stores the unit and its first page in the fields and in
        /// GlobalVariables, and then raises UnitSelected. It does not scroll the list.
        /// </summary>
        private void GetPageIndex_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            UnitItem unitItem = e.Parameter as UnitItem;

            currentBookPageIndex = unitItem.PageIndex;
            currentUnit = unitItem.BookUnit;
            GlobalVariables.Instance.CurrentUnit = currentUnit;

            #region temporarily.               
            GlobalVariables.Instance.CurrentBookPageIndex = currentBookPageIndex;
            GlobalVariables.Instance.CurrentUnit = currentUnit;
            currentBookUnit = unitItem.UnitName;

            if (currentUnitItem != null)
                currentUnitItem.IsSelect = false;

            currentUnitItem = unitItem;

            currentUnit = currentUnitItem.BookUnit;
            currentUnitItem.IsSelect = true;

            #endregion
            if (UnitSelected != null)
                UnitSelected(this, new BookChangedArgs(bookCode, currentBookPageIndex));
        }

        private void ctx_BookChanged(object sender, BookChangedArgs e)
        {
            LoadBook();
        }

        /// <summary>
        /// Selects the last item whose PageIndex is at or below currentBookPageIndex. With items
        /// starting at pages 0, 5 and 12, page 7 stops at i=2 and gives index 1, while page 20 runs
        /// to the end and gives index 2.
        /// </summary>
        private void setSelectedItem(object sender, EventArgs e)
        {
            if (unitList != null)
            {
                try
                {
                    int index = -1;
                    for (int i = 0; i < unitList.Children.Count; i++)
                    {
                        UnitItem unit = unitList.Children[i] as UnitItem;
                        if (unit.PageIndex > currentBookPageIndex)
                        {
                            index = i - 1;
                            break;
                        }
                        else if (i == unitList.Children.Count - 1)
                        {
                            index = i;
                        }
                    }
                    // A page before the first item's PageIndex leaves index at -1, so it falls
                    // back to item 0. With no items at all, Children[0] throws and the catch only
                    // logs the error.
                    index = index > 0 ? index : 0;
                    UnitItem temp = unitList.Children[index] as UnitItem;

                    if (currentUnitItem != null)
                        currentUnitItem.IsSelect = false;

                    currentUnitItem = temp;
                    currentUnit = temp.BookUnit;
                    GlobalVariables.Instance.CurrentUnit = currentUnit;
                    currentUnitItem.IsSelect = true;
                }
                catch (Exception ex)
                {
                    Logger.Log.Error( "bookmenu setSelectedItem Error[{0}]", ex.Message);
                }
            }
        }
        /// <summary>
        /// With 30-pixel rows and a 420 step, the list stays at the top while the selected index is
        /// below 15. Index 20, for example, sets Top to -540, which puts the item in the third
        /// visible row. When nothing is selected, IndexOf returns -1 and the list stays at the top.
        /// </summary>
        private void SetCurrentPosition()
        {
            int current = unitList.Children.IndexOf(currentUnitItem);
            int itemTop = current * ITEMHEIGHT;

            if (MOVE_HEIGHT + ITEMHEIGHT - itemTop > 0)
            {
                Canvas.SetTop(unitList, 0);
            }
            else
            {
                Canvas.SetTop(unitList, -(current - 2) * ITEMHEIGHT);
            }
        }

        /// <summary>
        /// Scroll step in pixels, which is 14 rows of ITEMHEIGHT.
        /// </summary>
        int MOVE_HEIGHT = 420;
        private void BookMenu_Loaded(object sender, RoutedEventArgs e)
        {
            LoadBook();
        }

        private bool isMoveToUp = true;
        double currentHeight;
        /// <summary>
        /// Canvas.Top is NaN until it has been set, and then neither comparison holds, so nothing
        /// moves. Otherwise the list moves 420 pixels back toward the top, and DoMove stops it at
        /// 0.
        /// </summary>
        private void btnUp_MouseDown(object sender, RoutedEventArgs e)
        {
            currentHeight = Canvas.GetTop(UnitList);
            if (currentHeight < 0 || currentHeight > MOVE_HEIGHT)
            {
                if (isMoveToUp)
                {
                    DoMove(Canvas.TopProperty, currentHeight + MOVE_HEIGHT, 0.05, 0.25, 300);
                }
            }
        }

        /// <summary>
        /// Both buttons use this handler for MouseUp, and it re-enables one of them depending on
        /// isMoveToUp.
        /// </summary>
        private void btnUp_MouseUp(object sender, RoutedEventArgs e)
        {
            if (isMoveToUp)
            {
                btnUp.IsEnabled = true;
                return;
            }
            btnNext.IsEnabled = true;
        }


        private void btnNext_MouseDown(object sender, RoutedEventArgs e)
        {
            currentHeight = Canvas.GetTop(UnitList);
            // The list scrolls down only while Top is above -(rows*30 - 420). With 20 rows that
            // limit is -180, so from Top 0 the list moves to -420.
            if ((currentHeight) > -(UnitItems.Count * ITEMHEIGHT - MOVE_HEIGHT))
            {
                DoMove(Canvas.TopProperty, currentHeight - MOVE_HEIGHT, 0.05, 0.25, 300);
                return;
            }
        }

        public void InitUnitList()
        {
            LoadBook();
        }

        /// <summary>
        /// The handlers are added with handledEventsToo set to true because Button marks mouse-down
        /// as handled, and ordinary handlers would not fire.
        /// </summary>
        public void AddHandleToButton()
        {
            btnUp.AddHandler(UIElement.MouseDownEvent, new RoutedEventHandler(btnUp_MouseDown), true);
            btnUp.AddHandler(UIElement.MouseUpEvent, new RoutedEventHandler(btnUp_MouseUp), true);
            btnNext.AddHandler(UIElement.MouseDownEvent, new RoutedEventHandler(btnNext_MouseDown), true);
            btnNext.AddHandler(UIElement.MouseUpEvent, new RoutedEventHandler(btnUp_MouseUp), true);
        }

        /// <summary>
        /// ar and dr are the fractions of the duration spent speeding up and slowing down. Targets
        /// above 0 are clamped so the list never scrolls past its top edge.
        /// </summary>
        private void DoMove(DependencyProperty dp, double to, double ar, double dr, double duration)
        {
            to = to > 0 ? 0 : to;

            DoubleAnimation doubleAnimation = new DoubleAnimation();
            doubleAnimation.To = to;
            doubleAnimation.Duration = TimeSpan.FromMilliseconds(duration);
            doubleAnimation.AccelerationRatio = ar;
            doubleAnimation.DecelerationRatio = dr;
            // FillBehavior.Stop removes the animated value when the animation ends. The Completed
            // handler then writes the final Top as a local value, otherwise the list would jump
            // back to where it started.
            doubleAnimation.FillBehavior = FillBehavior.Stop;
            doubleAnimation.Completed += (object sender, EventArgs e) =>
            {
                Canvas.SetTop(unitList, to);
            };
            unitList.BeginAnimation(dp, doubleAnimation);
        }

        Button btnUp, btnNext;

        private void LoadBook()
        {
            // Reading CurrentBookResDir throws DirectoryNotFoundException itself when the
            // resources folder or the book's folder is missing.
            if (!Directory.Exists(CurrentBookResDir))
            {
                throw new DirectoryNotFoundException(string.Format(
                 "未找到电子书资源目录:{0}", bookCode));
            }

            try
            {
                book = ResourceAccess.GetBookInfo(ResourceCategory.EBook, bookCode, false, false);
            }
            catch (Exception ex)
            {
                Logger.Log.Error("BookMenu。LoadBook() Error:   ", ex);
            }

            if (book != null)
            {
                GlobalVariables.Instance.CurrentBook = book;
                LoadUnitItems();
            }
        }

        /// <summary>
        /// One UnitItem per shown unit; its PageIndex is the index of the unit's first page in the
        /// book's page list.
        /// </summary>
        private void LoadUnitItems()
        {
            if (unitList == null)
                return;
            unitList.Children.Clear();
            unitItems.Clear();
            currentUnitItem = null;
            int pageIndex = 0;
            // pageIndex adds up the pages of every unit, hidden ones included. With A (3 pages,
            // shown), B (2, hidden) and C (4, shown), A gets PageIndex 0 and C gets 5, while
            // UnitIndex numbers only the shown units: "1" and "2".
            foreach (Unit unit in book.Units)
            {
                if (!unit.Hide)
                {
                    UnitItem item = new UnitItem { UnitName = unit.Name, UnitIndex = (unitItems.Count + 1).ToString(), UnitCode = unit.Code, BookUnit = unit, PageIndex = pageIndex, Command = GetPageIndex };
                    // Passing the item as its own parameter lets GetPageIndex_Execute read its
                    // unit and PageIndex.
                    item.CommandParameter = item;
                    unitItems.Add(item);
                    unitList.Children.Add(item);
                }
                pageIndex += unit.Pages.Count;
            }
            setSelectedItem(null, null);
            SetCurrentPosition();
        }

        public string CurrentBookResDir
        {
            get
            {
                string currentBookResDir = System.IO.Path.Combine(ResourceDir, this.bookCode);

                if (!Directory.Exists(currentBookResDir))
                {
                    throw new DirectoryNotFoundException(string.Format(
                         "未找到 ebook resources 目录:{0} !", currentBookResDir));
                }

                return currentBookResDir;
            }
        }

        /// <summary>
        /// Resolves to the resources\ebook folder inside the parent of the folder holding the
        /// executing assembly, and throws when that folder does not exist.
        /// </summary>
        private string ResourceDir
        {
            get
            {
                string directoryName = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                string resourceDir = System.IO.Path.Combine(Directory.GetParent(directoryName).FullName
                               , "resources\\ebook");

                if (!Directory.Exists(resourceDir))
                {
                    throw new System.IO.DirectoryNotFoundException(string.Format(
                           "未找到 resources 目录:{0} !", resourceDir));
                }

                return resourceDir;
            }
        }
    }
}
