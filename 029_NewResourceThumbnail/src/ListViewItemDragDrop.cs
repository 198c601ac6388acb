/*
 * Turns a press-and-move on an assigned UI element into a WPF drag-and-drop of a resource item
 * list, showing a faded, click-through ThumbWindow that follows the cursor. Assigning DragSource
 * hooks preview mouse handlers. A press records the start point, and a move beyond the system drag
 * distance calls StartDrag. StartDrag wraps DragDropDatas under the "DESIGNER_ITEM" format, shows
 * the window and blocks in DoDragDrop while query-continue events move it. Afterwards DragFinished
 * closes the window, unhooks and clears DragSource and passes the data to DragDropCompleted, so a
 * finished drag needs DragSource assigned again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;

namespace NewResourceThumbnail
{
    public class ListViewItemDragDrop : DependencyObject
    {
        DragDropEffects _effects; //指定操作的作用效果
        DataObject _data; //封装表示给定数据格式的数据
        /// <summary>
        /// Armed by a press on the source and cleared after DoDragDrop returns; moves without a
        /// preceding press never start a drag.
        /// </summary>
        private bool IsClickOnUIElement = false; //判断是否点击在UIElement上的bool变量
        private object _DragDropDatas;
        public object DragDropDatas
        {
            get { return _DragDropDatas; }
            // Null assignments are ignored, so the data stays until another non-null value
            // replaces it. CreateDragWindow and DragFinished cast it to List<ResourceItem>.
            set { if (value != null) _DragDropDatas = value; }
        }

        protected DragDropEffects AllowedEffects = DragDropEffects.Copy;
        /// <summary>
        /// Press position relative to the sender; UpdateWindowLocation subtracts it from the cursor
        /// so the grabbed point stays under the pointer.
        /// </summary>
        private Point _startPoint;
        /// <summary>
        /// 鼠标按下时的坐标点（拖动按点击的位置放一个容器）
        /// </summary>
        public Point StartPoint
        {
            get { return _startPoint; }
            set { _startPoint = value; }
        }
        private PeHostWin32.POINT _pscreenStart = new PeHostWin32.POINT();

        private ThumbWindow _dragdropWindow = null; //拖拽时出现的图

        private bool _isDragging = false;
        protected bool IsDragging 
        {
            get { return _isDragging; }
            set { _isDragging = value; }
        }

        private UIElement _dragSource = null;
        public UIElement DragSource
        {
            get { return _dragSource; }
            set
            {
                // Unhooks the previous source before storing the new one, so no handlers stay on
                // an element that is no longer the source.
                UnRegisterEvents(_dragSource);
                _dragSource = value;
                WireEvents(_dragSource);
            }
        }

        /// <summary>
        /// 绑定相关事件(响应鼠标事件)
        /// </summary>
        private void WireEvents(UIElement uiElement)
        {
            if (uiElement != null)
            {
                // UnRegisterEvents acts on the _dragSource field, which the setter has already set
                // to this element. This removal therefore stops a double subscription when the
                // same element is assigned again.
                UnRegisterEvents(uiElement);
                uiElement.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
                uiElement.PreviewMouseMove += DragSource_PreviewMouseMove;
            }
        }

        /// <summary>
        /// 解除事件绑定
        /// </summary>
        private void UnRegisterEvents(UIElement uiElement)
        {
            if (_dragSource != null)
            {
                _dragSource.PreviewMouseLeftButtonDown -= DragSource_PreviewMouseLeftButtonDown;
                _dragSource.PreviewMouseMove -= DragSource_PreviewMouseMove;
            }
        }

        //在拖动源(即listbox)上点击时发生
        private void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Resetting here lets each new press begin a fresh drag.
            IsDragging = false;
            _startPoint = e.GetPosition(sender as FrameworkElement);
            IsClickOnUIElement = true;
        }

        private void fe_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PeHostWin32.GetCursorPos(out _pscreenStart);
        }

        //在拖动源(即listbox)上拖动时发生
        private void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            //如果鼠标左键被按下，并且此时在选择的目标存在的时候才开始拖动，否则不操作
            if (e.LeftButton == MouseButtonState.Pressed && !IsDragging && IsClickOnUIElement)
            {
                //获取点击的坐标，是指相对于哪个控件点击的位置
                Point position = e.GetPosition(sender as FrameworkElement);

                //如果当前点和之前的点（按下时的坐标点）的坐标点在X或Y方向大于了最小拖动距离
                if (Math.Abs(position.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // For example, with a minimum distance of 4, a move from (10,10) to (15,11)
                    // gives a dx of 5, which exceeds 4, so a drag starts. Setting the flag first
                    // blocks this branch from starting a second drag.
                    IsDragging = true;
                    StartDrag(e);
                }
            }
        }

        /// <summary>
        /// Needs DragDropDatas and a UIElement event source; otherwise it returns before any
        /// handler, window or drag is created.
        /// </summary>
        private void StartDrag(MouseEventArgs args)
        {
            _data = null;
            UIElement ui = null;

            ui = args.Source as UIElement;

            //如果需要拖动的目标存在
            if (DragDropDatas != null)
            {
                // Custom format name that a drop target must ask for to read the list.
                _data = new DataObject("DESIGNER_ITEM", DragDropDatas);
                if (ui == null || _data == null)
                    return;
            }
            else
                return;

            // Handlers are kept in fields and added before DoDragDrop, so they fire during the
            // drag loop.
            DragDrop.AddPreviewQueryContinueDragHandler(_dragSource, queryContinue = new QueryContinueDragEventHandler(onQueryContinueDrag));//绑定拖动过程中的相关事件
            DragDrop.AddGiveFeedbackHandler(_dragSource, giveFeedback = new GiveFeedbackEventHandler(onGiveFeedback));


            _effects = GetDragDropEffects();//获得当前部分表示拖拽控件被拖动到目标控件时执行的操作

            bool create = CreateDragDropWindow(ui);
            if (!create)
                return;

            _dragdropWindow.Show();

            try
            {
                // Blocks until the drop completes or is cancelled; meanwhile onQueryContinueDrag
                // moves the window.
                DragDrop.DoDragDrop(_dragSource, _data, _effects);

                IsClickOnUIElement = false;
            }
            catch (Exception exceptionObject)
            {
                Logger.Log.Error("StartDrag Error[{0}]", exceptionObject.Message);
            }
            finally
            {
                // Runs even when DoDragDrop throws: the window is closed, the handlers are removed
                // and completion is reported.
                DestroyDragDropWindow();
                    DragDrop.RemovePreviewQueryContinueDragHandler(_dragSource, new QueryContinueDragEventHandler(onQueryContinueDrag));
                    DragDrop.RemoveGiveFeedbackHandler(_dragSource, new GiveFeedbackEventHandler(onGiveFeedback));
                DragFinished();
            }
        }

        private DragDropEffects GetDragDropEffects()
        {
            // Always Copy, the same value AllowedEffects starts with.
            return DragDropEffects.Copy;
        }

        private void onGiveFeedback(object sender, GiveFeedbackEventArgs args)
        {
            //设置拖动过程中鼠标样式
            args.UseDefaultCursors = true;

            // Only the last assignment counts: default drag cursors are turned off and the event
            // is marked handled.
            args.UseDefaultCursors = false;
            args.Handled = true;

        }

        //在拖动源窗口按下左键继续拖动时发生（如不按下左键，则松开时发生）
        private void onQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Raised repeatedly while the drag runs, so the window keeps tracking the cursor.
            UpdateWindowLocation();
        }

        QueryContinueDragEventHandler queryContinue;
        GiveFeedbackEventHandler giveFeedback;
        protected void DestroyDragDropWindow()
        {
            if (_dragdropWindow != null)
            {
                // Delegates to sb_Completed, which closes and clears the window.
                sb_Completed(null, null);
            }
        }

        private void sb_Completed(object sender, EventArgs e)
        {
            if (_dragdropWindow != null)
            {
                _dragdropWindow.Close();
                // Clearing after Close makes repeated calls from StartDrag and DragFinished do
                // nothing.
                _dragdropWindow = null;
            }
        }
        /// <returns>创建是否成功</returns>
        protected bool CreateDragDropWindow(Visual dragElement)
        {
            // Positions the window before StartDrag shows it, so it first appears at the cursor.
            CreateDragWindow(dragElement);
            UpdateWindowLocation();
            return true;
        }

        /// <summary>
        /// 生成拖动窗体
        /// </summary>
        private void CreateDragWindow(Visual dragElement)
        {
            _dragdropWindow = new ThumbWindow(dragElement);
            List<ResourceItem> list = null;
            if(DragDropDatas!=null)
            {
                list= (List<ResourceItem>)DragDropDatas;
            }
            Logger.Log.Info("\r\n\r\n 创建一个拖动窗体 DragDropDatas.Count = {0}.",((List<ResourceItem>)DragDropDatas).Count+" id = "+id);
            // More than one item gives the stacked-card look; one item gives a single thumbnail.
            if (list != null && list.Count > 1)
            {
                _dragdropWindow.SetOverlappingEffects();
            }
            else
            {
                _dragdropWindow.SetNormalEffects();
            }
            // Extended styles can only be changed once the native handle exists, which is why this
            // waits for SourceInitialized.
            _dragdropWindow.SourceInitialized += (object sender, EventArgs args) =>
            {
                var source = PresentationSource.FromVisual(_dragdropWindow);
                var handle = ((HwndSource)source).Handle;
                int styles = PeHostWin32.GetWindowLong(handle, PeHostWin32.GWL_EXSTYLE);
                // Adds the layered and transparent bits to the existing style, making the window
                // click-through so mouse input passes to the windows beneath it.
                PeHostWin32.SetWindowLong(handle, PeHostWin32.GWL_EXSTYLE, styles | PeHostWin32.WS_EX_LAYERED | PeHostWin32.WS_EX_TRANSPARENT);
            };
        }
        string id = "Id_0";
        //当拖动的过程中将该窗体固定到拖动的UI上（其实是窗体左上角）
        protected void UpdateWindowLocation()
        {
            if (_dragdropWindow != null)
            {
                // GetCursorPos returns screen coordinates; if it fails, the window keeps its last
                // position.
                if (!PeHostWin32.GetCursorPos(out CurrentCursorPosition))
                    return;

                // For example, pressed at (20,8) inside the element with the cursor now at
                // (500,300), the window moves to (480,292).
                _dragdropWindow.Left = CurrentCursorPosition.X - _startPoint.X; //_dragdropWindow的坐标位置
                _dragdropWindow.Top = CurrentCursorPosition.Y - _startPoint.Y;
            }
        }

        private PeHostWin32.POINT CurrentCursorPosition;

        protected void DragFinished()
        {
            // Releases any mouse capture left over from the drag.
            Mouse.Capture(null);    //释放鼠标捕获
            if (IsDragging)
            {
                DestroyDragDropWindow();
            }
            IsDragging = false;

            //把此在控件上注册的鼠标相应事件删除，其实就是把_dragSource置为空
            UnRegisterEvents(_dragSource);
            _dragSource = null;

            if (DragDropCompleted != null)
            {
                // The callback receives the data as List<ResourceItem> on the thread that ran the
                // drag.
                DragDropCompleted((List<ResourceItem>)DragDropDatas);
            }
        }

        public DragDropCompletedDelegate DragDropCompleted = null;
    }
}
