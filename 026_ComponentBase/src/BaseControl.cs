/*
 * Gives content controls on a page a shared base: each control gets its data from an
 * IControlCreator, registers with the creator's page generator while loaded, and can open a pop-up
 * card view of itself with open and close animations. CreatePopView builds the pop view and runs
 * the Opened action, whose start and end handlers set per-instance animation flags under a lock.
 * Closing runs the Closed action, and AnimMinEnd reloads the inside view. A static ID set keeps a
 * second pop view from opening for the same control until the first one unloads. SelectionService
 * is a lazily created singleton that tracks selected ISelectable items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ComponentInterface;
using CommonUtils;
using MelroFen.Localization;
using System.IO;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
namespace ComponentBase
{
    /// <summary>
    /// 控件的基类，所有的控件从该类继承。 
    /// 类中主要是继承自同一的接口中定义的方法，所有子类控件都大致如此实现。
    /// </summary>
    public class BaseControl : ContentControl, IBaseControl, IObserver, ISelectable
    {
        /// <summary>
        /// IDs of controls that currently have a pop view open, shared by every BaseControl
        /// instance; CreatePopView adds an ID and refuses a duplicate, and BaseControl_Unloaded
        /// removes it again.
        /// </summary>
        private static HashSet<string> sCtrlIds = new HashSet<string>();

        #region WorkingSection

        /// <summary>
        /// 在目录中创建控件类型
        /// </summary>
        public ViewCreatorType CreatorType { get; set; }
        /// <summary>
        /// 用来标识控件在放大动作的过程中，放大图片的起始位置和大小
        /// </summary>
        protected Rect mAnimBeginPos = new Rect();
        /// <summary>
        /// 最大化动作结束
        /// </summary>       
        private bool mIsAnimMax = false;
        /// <summary>
        /// 最小化动作正在执行
        /// </summary>       
        private bool mIsClosing = false;
        /// <summary>
        /// 控件是否已经关闭
        /// </summary>
        private bool mIsClosed = false;

        /// <summary>
        ///  控件的创建者,用于存贮创建控件需要的数据
        /// </summary>
        protected IControlCreator ctrlCreator;


        /// <summary>
        /// 用于加载控件的主界面。当为null时，主界面为当前页面。
        /// </summary>
        protected IBookPageLoader mLoader;

        /// <summary>
        /// Points DefaultStyleKey at BaseControl, so WPF looks for a theme style keyed by this type
        /// unless a subclass overrides it again.
        /// </summary>
        static BaseControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BaseControl), new FrameworkPropertyMetadata(typeof(BaseControl)));
        }

        /// <summary>
        /// Constructor for controls created inside a page: it binds the commands and defers
        /// registration and Init to the Loaded event. The Delete key gesture is added to the static
        /// Delete command, which all instances share.
        /// </summary>
        public BaseControl(IControlCreator creator)
        {
            //注册控件的Delete快捷键。
            Delete.InputGestures.Add(new KeyGesture(Key.Delete));
            BindingCommands();

            //创建控件时，控件的主界面为当前页面。
            IsDelete = true;

            ctrlCreator = creator;

            Panel.SetZIndex(this, GlobalVariables.ControlIndex);

            this.Loaded += new RoutedEventHandler(BaseControl_Loaded);
        }

        /// <summary>
        /// Registers with the page generator, applies the template so parts such as WidgetName can
        /// be found, and only then calls Init. Unloaded is subscribed here and unsubscribes itself
        /// in its handler, so each load and unload pair attaches it once.
        /// </summary>
        private void BaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (null != ctrlCreator && null != ctrlCreator.GetPageGenerator())
            {
                ctrlCreator.GetPageGenerator().RegisterInsideControl(this);
            }

            this.ApplyTemplate();
            Init();

            this.Unloaded += new RoutedEventHandler(BaseControl_Unloaded);
        }

        /// <summary>
        /// Constructor used with an explicit loader: it binds no commands and hooks no Loaded
        /// handler, so Init is not called and the control does not register on load; Unloaded is
        /// hooked directly and still unregisters.
        /// </summary>
        public BaseControl(IControlCreator creator, IBookPageLoader loader)
        {
            //创建控件时，控件的主界面为当前页面。
            IsDelete = true;

            ctrlCreator = creator;
            mLoader = loader;

            Panel.SetZIndex(this, GlobalVariables.ControlIndex);

            //卸载的时候会触发
            this.Unloaded += new RoutedEventHandler(BaseControl_Unloaded);
        }

        private void BaseControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching first keeps one unload from running this cleanup twice; BaseControl_Loaded
            // attaches the handler again on the next load.
            this.Unloaded -= new RoutedEventHandler(BaseControl_Unloaded);

            if (null != ctrlCreator && null != ctrlCreator.GetPageGenerator())
            {
                ctrlCreator.GetPageGenerator().UnRegisterInsideControl(this);
            }

            // Removing this Id frees the slot in sCtrlIds, so CreatePopView can open a pop view
            // for this ID again.
            string id = this.Id;
            sCtrlIds.Remove(id);

            // CreatePopView clears IsDelete when the inside control is itself a pop view, so in
            // that case the Content survives the unload.
            if (IsDelete)
            {
                //释放内容
                Content = null;
            }

            // mIsClosed is set by AnimMinEnd. A pop view that has finished closing goes back to
            // releasing its content on later unloads.
            if (this.mIsClosed && this.GetViewType() == ViewPlayType.Pop)
            {
                IsDelete = true;
            }

            mIsClosed = false;
        }

        /// <summary>
        /// 控件的ID
        /// </summary>
        public string Id
        {
            // Resolves the ID once and caches it in mId: first the creator's control info ID, then
            // a new GUID if that is missing or empty. CreatePopView writes mId on a new pop view
            // so that it shares the ID of the control it was opened from.
            get
            {
                if (!string.IsNullOrEmpty(mId))
                {
                    return mId;
                }

                if (null != ctrlCreator && null != ctrlCreator.GetControlInfo())
                {
                    mId = ctrlCreator.GetControlInfo().Id;
                }

                if (string.IsNullOrEmpty(mId))
                {
                    mId = System.Guid.NewGuid().ToString();
                }

                return mId;
            }
        }
        string mId = string.Empty;
        /// <summary>
        /// A Target that is null or not a BaseControl counts as Pop.
        /// </summary>
        public ViewPlayType GetTargetViewType()
        {
            if (!(this.Target is BaseControl))
            {
                return ViewPlayType.Pop;
            }

            return (this.Target as BaseControl).GetViewType();
        }

        public bool IsDelete { get; set; }


        #endregion working Section End;


        /// <summary>
        /// 返回指定名字的父对象。
        /// </summary>
        public static T GetParentObject<T>(DependencyObject obj, string name)
            where T : FrameworkElement
        {
            // Walks up the visual tree from obj and returns the nearest ancestor of type T whose
            // Name equals name; a null or empty name matches the first T found. Returns null at
            // the root.
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            while (null != parent)
            {
                if (parent is T)
                {
                    T tmp = (T)parent;
                    if (tmp.Name == name | string.IsNullOrEmpty(name))
                        return (T)parent;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;

        }

        /// <summary>
        /// Hook for subclasses; BaseControl_Loaded calls it after the template has been applied.
        /// </summary>
        protected virtual void Init()
        {
        }

        public virtual TextBlock TB_WidgetName
        {
            get
            {
                // Looks up the template part named WidgetName, so the template must already be
                // applied, as BaseControl_Loaded does.
                return (TextBlock)this.Template.FindName("WidgetName", this);
            }
        }

        /// <summary>
        /// 获得控件的名称，该函数现在用来获取媒体文件名称，用来在控件显示时的标准说明。
        /// </summary>
        public virtual string GetWidgetName(GroupUIInfo ctrl, BaseControl widget)
        {
            // 控件名称为：资源名称或第一个媒体文件的文件名;如果是绘画评测控件，则可以取组合卡片的名称
            string name = string.Empty;
            // The name comes from the first child info's Title, or from its Source path when it is
            // a MediaFileInfo with no title. It is then cut down to the file name without its
            // extension and passed to StringHelper.ShortedStr with a limit of 6; for a Source of
            // "media/lesson1.mp4", ShortedStr receives "lesson1".
            if (ctrl.ControlInfos.Count > 0 && null != ctrl.ControlInfos[0])
            {
                name = ctrl.ControlInfos[0].Title;

                if (string.IsNullOrEmpty(name) && ctrl.ControlInfos[0] is MediaFileInfo)
                {
                    name = (ctrl.ControlInfos[0] as MediaFileInfo).Source;
                }

                name = Path.GetFileNameWithoutExtension(name);
                name = StringHelper.ShortedStr(name, 6);
            }

            // When nothing usable was found, the name falls back by info type: a poem evaluation
            // card uses the title of its media info or a fixed caption, and other evaluation cards
            // and galleries get fixed captions.
            if (name.Equals(string.Empty))
            {
                if (ctrl is EvaluateControlInfo && ((EvaluateControlInfo)ctrl).EvalCardType.Equals("poem"))
                {
                    EvaluateControlInfo poem = ctrl as EvaluateControlInfo;
                    MediaFileInfo info = poem.GetInfo() as MediaFileInfo;
                    name = info.Title;
                    if (string.IsNullOrEmpty(name))
                    {
                        name = "诗词对答";
                    }
                }
                else if (ctrl is EvaluateControlInfo)
                {
                    name = "评测卡片";
                }
                else if (ctrl is GalleryControlInfo)
                {
                    name = "画廊";
                }
            }

            return name;
        }

        public GroupUIInfo GetControlInfo()
        {
            // Returns null when no creator was supplied, which callers such as GetControlType
            // treat as Unknown.
            if (null != ctrlCreator)
            {
                return ctrlCreator.GetControlInfo();
            }

            return null;
        }
        public virtual IBookPageLoader GetLoader(GroupUIInfo info)
        {
            // The loader is built lazily from the creator's page generator and its IsPopControl
            // flag, then cached; a loader passed to the second constructor is used as it is.
            // Returns null when there is no creator or control info.
            if (null != mLoader)
            {
                return mLoader;
            }

            if (null == ctrlCreator || null == ctrlCreator.GetControlInfo())
            {
                return null;
            }

            mLoader = new BookPageLoader(ctrlCreator.GetPageGenerator(), ctrlCreator.GetControlInfo().IsPopControl);

            return mLoader;
        }

        public GroupUIType GetControlType()
        {
            GroupUIInfo ctrl = this.GetControlInfo();

            if (null != ctrl)
            {
                return ctrl.GetUIType();
            }

            return GroupUIType.Unknown;
        }

        public IBaseControl Target { get; set; }

        /// <summary>
        /// Key 0 is the rectangle where the enlarge animation starts; any other key returns null.
        /// </summary>
        public object GetParam(int param)
        {
            switch (param)
            {
                case 0:
                    return mAnimBeginPos;
            }
            return null;
        }

        public void SetParam(int param, object value)
        {
            switch (param)
            {
                case 0:
                    // The value must be a boxed Rect, because the cast fails on anything else;
                    // keys other than 0 are ignored.
                    mAnimBeginPos = (Rect)value;
                    break;
            }
        }

        #region BaseShowAction

        public virtual bool CardInBook
        {
            get
            {
                // Subclasses override this; the base control reports false.
                return false;
            }
        }

        /// <summary>
        /// 通过事件来播放动画
        /// </summary>
        /// <param name="factory"></param>
        /// <param name="evt"></param>
        public virtual void Execute(IActionFactory factory, EventInfo evt)
        {
            // The action is cloned with no start or end handlers, so it plays on this control
            // without touching the maximize or minimize flags.
            IBaseActionStyle action = factory.GetBaseAction(evt);

            if (null == action)
            {
                return;
            }

            action.clone(null, null).Execute(this, evt);
        }

        public IBaseControl OnFullScreen(ref IBaseActionStyle action)
        {
            // A control that is already maximized does not open another view.
            lock (mAnimLockObj)
            {
                if (mIsAnimMax)
                {
                    return null;
                }
            }


            IControlFactory factory = ctrlCreator.GetControlFactory();

            // Prepares the factory with this control's info and page generator before
            // CreatePopView asks it for the card view.
            factory.InitCreator(ctrlCreator.GetControlInfo(), ctrlCreator.GetPageGenerator());

            return this.CreatePopView(factory, this, ref action);
        }

        public IBaseControl CreatePopView(IControlFactory factory, IBaseControl inside, ref IBaseActionStyle action)
        {
            lock (mAnimLockObj)
            {
                if (mIsAnimMax)
                {
                    return null;
                }
            }
           
            // The pop view is keyed by the inside control's ID when it is a BaseControl, and by
            // this control's ID otherwise.
            string id = string.Empty;
            if (inside is BaseControl)
            {
                id = (inside as BaseControl).Id;
            }
            else
            {
                id = this.Id;
            }

            // Only one pop view per ID can exist; the ID stays in sCtrlIds until a control with
            // that ID unloads.
            if (sCtrlIds.Contains(id))
            {
                return null;
            }

            sCtrlIds.Add(id);

            // When the inside control is itself a pop view, this control keeps its Content on
            // unload; see BaseControl_Unloaded.
            if (inside.GetViewType() == ViewPlayType.Pop)
            {
                IsDelete = false;
            }

            IBaseControl view = factory.CreateCardView(ctrlCreator.GetControlInfo(), inside);

            if (null == view)
            {
                // With no view to show, AnimMaxEnd runs on this control itself, which marks it
                // maximized and calls its Play.
                this.AnimMaxEnd(this, new RoutedEventArgs());
                return null;
            }

            // Giving the view the same ID means its unload removes this ID from sCtrlIds.
            if (view is BaseControl)
            {
                (view as BaseControl).mId = id;
            }

            EventInfo evt = ctrlCreator.GetControlInfo().GetEventInfo(ActionType.Opened);

            // With no Opened event configured, the view is marked maximized and played at once,
            // without any animation.
            if (null == evt)
            {
                this.AnimMaxEnd(view, new RoutedEventArgs());
                return view;
            }

            // The action also goes back to the caller through the ref parameter.
            action = ctrlCreator.GetActionFactory().GetBaseAction(evt);

            if (null != action)
            {
                // The clone calls AnimMaxStart and AnimMaxEnd around the animation; those handlers
                // cast their sender to BaseControl and change that control's flags.
                action.clone(new RoutedEventHandler(AnimMaxStart), new RoutedEventHandler(AnimMaxEnd)).Execute(view, evt);

                return view;
            }
           
            this.AnimMaxEnd(view, new RoutedEventArgs());

            return view;//将执行的工作交给主界面进行处理
        }
        /// <summary>
        /// Per-instance lock guarding mIsAnimMax and IsInAnim; the animation handlers lock the lock
        /// object of the control they update.
        /// </summary>
        object mAnimLockObj = new object();

        public void Closing()
        {
            lock (mAnimLockObj)
            {
                // Closing only starts after the maximize has finished and before a close is
                // already under way.
                if (!mIsAnimMax || mIsClosing)
                {
                    //如果 最大化动画还未执行完毕 || 最小化动画已经开始执行
                    return;
                }
            }

            EventInfo evt = ctrlCreator.GetControlInfo().GetEventInfo(ActionType.Closed);

            if (null == evt)
            {
                // With no Closed event configured, the close completes immediately through
                // AnimMinEnd.
                AnimMinEnd(this, new RoutedEventArgs());
                return;
            }

            IBaseActionStyle animationAction = ctrlCreator.GetActionFactory().GetBaseAction(evt);

            if (null != animationAction)
            {
                IBaseActionStyle minAction = animationAction.clone(new RoutedEventHandler(AnimMinStart), new RoutedEventHandler(AnimMinEnd));
                minAction.Execute(this, evt);
            }
            else
            {
                AnimMinEnd(this, new RoutedEventArgs());
                return;
            }

            // Marks the close as under way so repeated calls return early; AnimMinEnd clears the
            // flag.
            mIsClosing = true;
        }

        private void AnimMaxStart(object sender, RoutedEventArgs e)
        {
            BaseControl baseControl = sender as BaseControl;

            lock (baseControl.mAnimLockObj)
            {
                // While IsInAnim is true, IsCanResponse returns false.
                baseControl.IsInAnim = true;
            }

            if (null != baseControl.mMaxStartEvent)
            {
                baseControl.mMaxStartEvent(sender, e);
            }
        }

        private void AnimMaxEnd(object sender, RoutedEventArgs e)
        {
            BaseControl baseControl = sender as BaseControl;

            lock (baseControl.mAnimLockObj)
            {
                // Marks the sender as fully maximized so that Closing can run, raises
                // mMaxEndEvent, and then starts playback through Play.
                baseControl.mIsAnimMax = true;
                baseControl.IsInAnim = false;
            }

            if (null != baseControl.mMaxEndEvent)
            {
                baseControl.mMaxEndEvent(sender, e);
            }
            baseControl.Play();
        }



        private void AnimMinStart(object sender, RoutedEventArgs e)
        {
            BaseControl baseControl = sender as BaseControl;

            lock (baseControl.mAnimLockObj)
            {
                baseControl.IsInAnim = true;
            }

            if (null != baseControl.mMinStartEvent)
            {
                baseControl.mMinStartEvent(sender, e);
            }
        }



        private void AnimMinEnd(object sender, RoutedEventArgs e)
        {
            // Unlike the start handlers, this works on this instance and not on the sender: it
            // asks the factory to reload the inside view, clears the flags, and sets mIsClosed for
            // BaseControl_Unloaded.
            ctrlCreator.GetControlFactory().ReloadInsideView(ctrlCreator.GetControlInfo(), this);

            lock (mAnimLockObj)
            {
                mIsAnimMax = false;
                this.IsInAnim = false;
            }

            if (null != mMinEndEvent)
            {
                mMinEndEvent(sender, e);
            }

            mIsClosed = true;
            mIsClosing = false;
        }



        public bool CanMaxView()
        {
            // Maximizing is refused only when the Target is a BaseControl, this control is not of
            // type Css, and the target's info is a MediaPortInfo whose page type parses to Picture
            // or FlashMovie; every other case allows it.
            IBaseControl target = this.Target;

            if (null == target || !(target is BaseControl))
            {
                return true;
            }

            if (GetControlType() == GroupUIType.Css)
            {
                return true;
            }

            MediaPortInfo info = (target as BaseControl).GetControlInfo() as MediaPortInfo;

            if (null == info)
            {
                return true;
            }

            MediaViewType type = MediaPortInfo.ParseViewTyp(info.PageType);
            if (type == MediaViewType.Picture || type == MediaViewType.FlashMovie)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 动画控件不允许响应
        /// </summary>
        /// <returns></returns>
        public bool IsCanResponse()
        {
            return !IsInAnim;
        }

        /// <summary>
        /// Set by AnimMaxStart and AnimMinStart and cleared by AnimMaxEnd and AnimMinEnd.
        /// </summary>
        private bool IsInAnim = false;

        #endregion


        /// <summary>
        /// Plain CLR events raised by the animation handlers on the control that the handler
        /// updates; they do not route through the tree.
        /// </summary>
        public event RoutedEventHandler mMaxStartEvent;


        public event RoutedEventHandler mMaxEndEvent;


        public event RoutedEventHandler mMinStartEvent;


        public event RoutedEventHandler mMinEndEvent;

        /// <summary>
        /// Bubbling routed events that containers can handle for any BaseControl below them.
        /// </summary>
        public static readonly RoutedEvent ClickedEvent =
            EventManager.RegisterRoutedEvent("ClickedEvent", RoutingStrategy.Bubble, typeof(WidgetClickedHandler), typeof(BaseControl));

        public static readonly RoutedEvent DataChangedEvent =
            EventManager.RegisterRoutedEvent("DataChanged", RoutingStrategy.Bubble, typeof(WidgetDataChanagedHandler), typeof(BaseControl));


        public static readonly RoutedEvent DeletingEvent =
            EventManager.RegisterRoutedEvent("Deleting", RoutingStrategy.Bubble, typeof(WidgetDeletingChanagedHandler), typeof(BaseControl));


        /// <summary>
        /// Uses the same handler delegate type as DeletingEvent.
        /// </summary>
        public static readonly RoutedEvent ItemDragOutEvent =
            EventManager.RegisterRoutedEvent("ItemDragOut", RoutingStrategy.Bubble, typeof(WidgetDeletingChanagedHandler), typeof(BaseControl));


        public static readonly RoutedEvent CheckDongleStateEvent =
           EventManager.RegisterRoutedEvent("CheckDongleStateCompleted", RoutingStrategy.Bubble, typeof(CheckDongleStateEventHandler), typeof(BaseControl));




        #region Commands
        /// <summary>
        /// Commands shared by all instances; each control binds them to its own handlers in
        /// BindingCommands.
        /// </summary>
        public static RoutedCommand Delete = new RoutedCommand();
        public static RoutedCommand Preview = new RoutedCommand();
        public static RoutedCommand ChangePlayType = new RoutedCommand();
        public static RoutedCommand ChangeIconType = new RoutedCommand();
        public static RoutedCommand ChangeIsShowInPlayMode = new RoutedCommand();

        private void Delete_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // Deleting bubbles up with the command's source as the event source, so a container
            // handles the actual removal.
            this.RaiseEvent(new RoutedEventArgs(BaseControl.DeletingEvent, e.Source));
        }

        private void Delete_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Empty hooks that subclasses override; the base class does nothing for these commands.
        /// </summary>
        protected virtual void Preview_Execute(object sender, ExecutedRoutedEventArgs e)
        {

        }

        protected virtual void Preview_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        protected virtual void ChangePlayType_Execute(object sender, ExecutedRoutedEventArgs e)
        {

        }

        protected virtual void ChangePlayType_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        protected virtual void ChangeIconType_Executed(object sender, ExecutedRoutedEventArgs e)
        {

        }

        protected virtual void ChangeIsShowInPlayMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {

        }


        private void BindingCommands()
        {
            // Bindings are per instance, so the commands only reach the handlers of the control
            // they are executed on or below.
            this.CommandBindings.Add(new CommandBinding(Delete, Delete_Execute, Delete_Enabled));
            this.CommandBindings.Add(new CommandBinding(Preview, Preview_Execute, Preview_Enabled));
            this.CommandBindings.Add(new CommandBinding(ChangePlayType, ChangePlayType_Execute, ChangePlayType_Enabled));
            this.CommandBindings.Add(new CommandBinding(ChangeIconType, ChangeIconType_Executed));
            this.CommandBindings.Add(new CommandBinding(ChangeIsShowInPlayMode, ChangeIsShowInPlayMode_Executed));

        }
        #endregion



        #region SelectionItem

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(BaseControl), new UIPropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set
            {
                SetValue(IsSelectedProperty, value);
                // Also sets the attached Selector.IsSelected property, so selector-aware styles
                // see the state; setting IsSelectedProperty directly, as a binding does, skips
                // this setter.
                Selector.SetIsSelected(this, value);
            }
        }
        #endregion

        #region Editing
        public static readonly DependencyProperty IsEditingProperty =
           DependencyProperty.Register("IsEditing", typeof(bool), typeof(BaseControl), new UIPropertyMetadata(false));

        public bool IsEditing
        {
            get
            {
                return (bool)GetValue(IsEditingProperty);
            }
            set
            {
                SetValue(IsEditingProperty, value);
            }
        }
        #endregion

        #region Localization
        public static string ThemeNode
        {
            get
            {
                // Forwards ThemeExtensions.Node from the localization library.
                return ThemeExtensions.Node;
            }
        }
        #endregion


        public virtual void Update()
        {
        }

        /// <summary>
        /// Called by AnimMaxEnd once a pop view finishes opening; subclasses start their media
        /// here.
        /// </summary>
        public virtual void Play()
        {

        }

        public virtual ViewPlayType GetViewType()
        {
            // Subclasses that act as pop views override this; CreatePopView and
            // BaseControl_Unloaded check it.
            return ViewPlayType.Inside;
        }
    }

    public class SelectionService
    {
        private List<ISelectable> currentSelection;

        /// <summary>
        /// Created on first use of Instance; the protected constructor keeps other code from making
        /// more.
        /// </summary>
        static SelectionService instance { get; set; }

        public static SelectionService Instance
        {
            get
            {
                if (null == instance)
                {
                    instance = new SelectionService();
                }

                return instance;
            }
        }

        public System.Collections.Generic.List<ISelectable> CurrentSelection
        {
            get
            {
                // The list is created lazily, on first access.
                if (currentSelection == null)
                {
                    currentSelection = new System.Collections.Generic.List<ISelectable>();
                }

                return currentSelection;
            }
        }

        /// <summary>
        /// 对构造函数的访问进行限制。
        /// 
        /// </summary>
        protected SelectionService()
        {

        }


        /// <summary>
        /// 使控件成为当前正在选择的控件
        /// </summary>
        public void SelectOne(ISelectable item)
        {
            // After clearing, the item ends up as the only selected one.
            ClearSelection();

            if (CurrentSelection.IndexOf(item) < 0)
                Select(item);

        }

        public void Select(ISelectable item)
        {
            item.IsSelected = true;

            // Marks the item selected and adds it to the list only once.
            if (CurrentSelection.IndexOf(item) < 0)
                CurrentSelection.Add(item);
        }

        public void Unselect(ISelectable item)
        {
            item.IsSelected = false;

            if (CurrentSelection.Contains(item))
                CurrentSelection.Remove(item);
        }

        public void ClearSelection()
        {
            // Clears every item's IsSelected flag before emptying the list, so no item keeps a
            // stale flag.
            CurrentSelection.ForEach(item => item.IsSelected = false);

            CurrentSelection.Clear();
        }

        internal void Remove(ISelectable item)
        {
            // Drops the item from the list without changing its IsSelected flag.
            CurrentSelection.Remove(item);
        }


    }


    public class GifImageExceptionRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Public field, filled after construction, that carries the exception to handlers of the
        /// routed event.
        /// </summary>
        public System.Exception ErrorException;
        public GifImageExceptionRoutedEventArgs(RoutedEvent routedEvent, object obj)
            : base(routedEvent, obj)
        {
        }
    }
}
