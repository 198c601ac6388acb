/*
 * Hosts one advanced card on a book page and shows it either as the card itself or as a pop button
 * that opens it. CreateCardView reads the card file named by the control info's media source,
 * picks the card kind from EvalCardType, loads it with the shared speech engine and sets it as
 * Content inside a wrapper whose close event calls Closing. CreateInsideView instead sets a pop
 * button as Content. Clicking that button checks installed resources, the dongle and engine
 * readiness, then calls OnFullScreen and broadcasts a pause message to the page's observers. The
 * icon size is a dependency property: changing it writes the "tiny" style back into the control
 * info and rebuilds the pop button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Linq;
using System.IO;
using ComponentInterface;
using ComponentBase;
using CommonUtils;
using Model;
using Dictionary;
using MelroFen.EngineService.Interface;
using AdvancedCard.ClassTest;
using AdvancedCard.ImitateRead;

using EngineServiceClient;
using ResourceElementCtl;
using System.IO.Compression;
using MelroFen.Localization;
using MelroFen.Common;




namespace ComponentFactory
{   
    /// <summary>
    /// 卡片高级控件初始代码
    /// </summary>
    public class AdvancedCardControlContainer : BaseControl
    {             
        /// <summary>
        /// Shared by every instance and set only by LoadEngine, which runs on Loaded and at the
        /// program's start (BookPageGenerator.InitiateData).
        /// CreateCardView calls mClient.GetEngine() for the word, poem, situ and immitate cards, so
        /// LoadEngine must have run before any of those cards is created.
        /// </summary>
        private static EngineSvcClient mClient = null;

        /// <summary>
        /// Holds the kind of view last built. CreateCardView sets Card for any non-empty card type,
        /// CreateInsideView sets Pop, and GetViewType returns it.
        /// </summary>
        private ViewPlayType mViewPlayType;

        /// <summary>
        /// Caches a positive dongle check only. Once true, IsDonglePlugin returns at once; a false
        /// result is stored but not trusted, so the next call checks again.
        /// </summary>
        private bool isDonglePlugin=false;

        /// <summary>
        /// Both constructors hook Loaded, so the shared engine client is fetched whichever
        /// constructor the creator uses.
        /// </summary>
        public AdvancedCardControlContainer(IControlCreator creator)
            : base(creator)
        {
            this.Loaded += new RoutedEventHandler(EvalControlContain_Loaded);
        }

        public AdvancedCardControlContainer(IControlCreator creator, IBookPageLoader loader)
            : base(creator, loader)
        {
            this.Loaded += new RoutedEventHandler(EvalControlContain_Loaded);
        }    
        #region 初始
        /// <summary>
        /// base.Init runs first. The name label is set only when TB_WidgetName exists. InitIconType
        /// then runs, which may build the pop button through the IconType change callback.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            if (TB_WidgetName != null)
            {
                TB_WidgetName.Text = GetWidgetName(GetControlInfo(), this);
            }
            this.InitIconType();
        }

        public override ViewPlayType GetViewType()
        {
            return mViewPlayType;
        }

        /// <summary>
        /// Loaded can fire each time the control re-enters the visual tree, so LoadEngine must be
        /// harmless to repeat.
        /// </summary>
        void EvalControlContain_Loaded(object sender, RoutedEventArgs e)
        {
            LoadEngine();
        }

        /// <summary>
        /// The null check keeps the first client instance, so repeated Loaded events and the
        /// start-up call do not replace it. Being static, it can be called before any container
        /// exists.
        /// </summary>
        public static void LoadEngine()
        {
            if (mClient == null)
            {
                mClient = EngineSvcClient.Instance;
            }  
        }
        #endregion

        #region 卡片内容
        /// <summary>
        /// Reads the card file as text/audio pairs and tags every item as CN. Returns null
        /// when there is no media info, the file is absent, or the content is not a list of string
        /// pairs.
        /// </summary>
        List<ImitateReadResourceInfo> GetImitateRes(EvaluateControlInfo info)
        {
            MediaFileInfo mediaInfo = info.GetInfo() as MediaFileInfo;
            if (mediaInfo != null)
            {
                string cardPath = info.GetMediaPath(mediaInfo.Source);
                if (File.Exists(cardPath))
                {
                    object cardCont = CardReader.GetCardContentFromFile(cardPath);
                    if (cardCont != null)
                    {
                        List<KeyValuePair<string, string>> items = cardCont as List<KeyValuePair<string, string>>;
                        if (items != null)
                        {
                            // The index is not used; every pair becomes one item tagged CN. For
                            // example, a file holding two pairs gives two items with Text and
                            // AudioFile taken from each pair's key and value.
                            IEnumerable<ImitateReadResourceInfo> pageInfos = items.Select((c, index) =>
                            {
                                return new ImitateReadResourceInfo()
                                {
                                    Text = c.Key,
                                    AudioFile = c.Value, 
                                    Language=ImitateReadLanguage.CN
                                };
                            });
                            return pageInfos.ToList();
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the same list of text/audio pairs as sentences and assigns roles by position:
        /// indices 0, 2 and 4 get "A" and 1 and 3 get "B", so three pairs give A, B, A. Returns
        /// null when there is no media info, no file, or the content is not a list of pairs.
        /// </summary>
        Dictionary.SentenceInfo[] GetEvalInfos(EvaluateControlInfo info)
        {
            MediaFileInfo mediaInfo = info.GetInfo() as MediaFileInfo;
            if (mediaInfo != null)
            {
                string cardPath = info.GetMediaPath(mediaInfo.Source);
                if (File.Exists(cardPath))
                {
                    object cardCont = CardReader.GetCardContentFromFile(cardPath);
                    if (cardCont != null)
                    {
                        List<KeyValuePair<string, string>> items = cardCont as List<KeyValuePair<string, string>>;
                        if (items != null)
                        {
                            IEnumerable<Dictionary.SentenceInfo> pageInfos = items.Select((c, index) =>
                            {
                                return new Dictionary.SentenceInfo()
                                {
                                    Text = c.Key,
                                    Audio = c.Value,
                                    Role = index % 2 == 0 ? "A" : "B"
                                };
                            });
                            return pageInfos.ToArray();
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the file content only when it is a string. Any other content type gives null,
        /// and unlike the poem and class-test readers there is no fallback to the title.
        /// </summary>
        string GetStuDlgXaml(EvaluateControlInfo info)
        {
            MediaFileInfo mediaInfo = info.GetInfo() as MediaFileInfo;
            if (mediaInfo != null)
            {
                string cardPath = info.GetMediaPath(mediaInfo.Source);
                if (File.Exists(cardPath))
                {
                    object cardCont = CardReader.GetCardContentFromFile(cardPath);
                    if (cardCont != null)
                    {
                        return cardCont as string;
                    } 
                } 
            }
            return null;
        }

        /// <summary>
        /// The file's existence is not checked here. The path is handed to
        /// GroupUIInfo.MountResourcePackageFile and its result is returned; an empty string is
        /// returned only when there is no media info.
        /// </summary>
        string GetCardMountPath(EvaluateControlInfo info)
        {
            MediaFileInfo mediaInfo = info.GetInfo() as MediaFileInfo;
            if (mediaInfo != null)
            {
                string cardPath = GroupUIInfo.MountResourcePackageFile(info.GetMediaPath(mediaInfo.Source));
                return cardPath;
            }
            return string.Empty;
        }
        /// <summary>
        /// 从卡片包中获取单词信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns>单词列表</returns>
        object GetWordsFromCard(EvaluateControlInfo info)
        {
            MediaFileInfo mediaInfo = info.GetInfo() as MediaFileInfo;
            if (mediaInfo != null)
            {
                string cardPath = info.GetMediaPath(mediaInfo.Source);
                if (File.Exists(cardPath))
                {
                    object cardCont = CardReader.GetCardContentFromFile(cardPath);
                    // The raw content is returned unconverted. CreateCardView casts it to string
                    // for cn_word and to IEnumerable<string> for en_word, so content of the other
                    // shape reaches LoadParam as null.
                    return cardCont;
                }                
            }
            return null;
        }

        /// <summary>
        /// Builds an empty CardControl and lets StandardCardOperation fill it from the resource
        /// object read at the card path. op.ctl is assigned before InitCard runs. Returns null when
        /// there is no media info or no file.
        /// </summary>
        object GetStandardCard(EvaluateControlInfo info)
        {
            MediaFileInfo mediaInfo = info.GetInfo() as MediaFileInfo;
            if (mediaInfo != null)
            {                
                string cardPath = info.GetMediaPath(mediaInfo.Source);
                if (File.Exists(cardPath))
                {
                    StandardCardOperation op = new StandardCardOperation();
                    op.ctl=this;
                    CardControl cardCtl = new CardControl();                    

                    op.InitCard(cardCtl,
                        ResourceIO.ResourceAccess.GetResourceObject(cardPath, true));                    
                    return cardCtl;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks for the file first and falls back to a lookup by title only when the file is
        /// absent. A file whose content is not a string gives null rather than an empty string; no
        /// media info, or no file and no title, gives an empty string.
        /// </summary>
        string GetPoemRes(EvaluateControlInfo info)
        {
            MediaFileInfo mediaInfo = info.GetInfo() as MediaFileInfo;
            if (mediaInfo != null)
            {
                string cardPath = info.GetMediaPath(mediaInfo.Source);
                if (File.Exists(cardPath))
                {
                    return CardReader.GetCardContentFromFile(cardPath) as string;
                }
                else if (!string.IsNullOrEmpty(mediaInfo.Title))
                {
                    return CardReader.GetCardContentFromTitle(mediaInfo.Title);
                    
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same order as GetPoemRes: file content first, then a lookup by title when the file is
        /// absent, otherwise an empty string.
        /// </summary>
        string GetClassTestRes(EvaluateControlInfo info)
        {
            MediaFileInfo mediaInfo = info.GetInfo() as MediaFileInfo;
            if (mediaInfo != null)
            {
                string cardPath = info.GetMediaPath(mediaInfo.Source);
                if (File.Exists(cardPath))
                {
                    return CardReader.GetCardContentFromFile(cardPath) as string;
                }
                else if (!string.IsNullOrEmpty(mediaInfo.Title))
                {
                    return CardReader.GetCardContentFromTitle(mediaInfo.Title);
                   
                }
            }
            return string.Empty;
        }
        #endregion 

        #region  创建卡片视图
        public bool CreateCardView(EvaluateControlInfo info)
        {
            // Returns false only for a null info or an empty type. An unrecognised type still
            // returns true, leaves Content unchanged and has already switched the view type to
            // Card.
            if ((info == null)  || (string.IsNullOrEmpty(info.EvalCardType)))
            {
                return false;
            }

            // Set before branching, so GetViewType reports Card for every non-empty type, known
            // or not.
            mViewPlayType = ViewPlayType.Card;

            // Every comparison ignores case under the current culture, so "CN_Word" selects this
            // branch just as "cn_word" does.
            if (info.EvalCardType.Equals("cn_word", StringComparison.CurrentCultureIgnoreCase))//识词卡               
            {
                // The Chinese word card takes its words as one string and is loaded in Word
                // evaluation mode.
                string words = GetWordsFromCard(info) as string;
                dynamic wordCard = AdvancedCardCreator.Instance.NewCard("cn_word");
                wordCard.LoadParam(mClient.GetEngine(), words, Model.CnEvalMode.Word);               
                ComponentWrapper contain = new ComponentWrapper(wordCard as ContentControl);
                contain.CloseEventHandler += CardWindow_Close;
                this.Content = contain;
            }
            else if (info.EvalCardType.Equals("en_word", StringComparison.CurrentCultureIgnoreCase))
            {
                // The English word card takes a sequence of strings instead of a single string.
                IEnumerable<string> words = GetWordsFromCard(info) as IEnumerable<string>;
                dynamic wordCard = AdvancedCardCreator.Instance.NewCard("en_word");
                wordCard.LoadParam(mClient.GetEngine(), words);              
                ComponentWrapper contain = new ComponentWrapper(wordCard as ContentControl);
                contain.CloseEventHandler += CardWindow_Close;
                this.Content = contain;
            }
            else if (info.EvalCardType.Equals("poem", StringComparison.CurrentCultureIgnoreCase))//诗词            
            {
                string res = this.GetPoemRes(info);
                dynamic poemCard = AdvancedCardCreator.Instance.NewCard("poem");
                poemCard.LoadParam(mClient.GetEngine(), res);                
                ComponentWrapper contain = new ComponentWrapper(poemCard as ContentControl);
                contain.CloseEventHandler += CardWindow_Close;
                this.Content = contain;
            }
            else if (info.EvalCardType.Equals("situ", StringComparison.CurrentCultureIgnoreCase))//情景对话
            {
                dynamic sentenceCard = AdvancedCardCreator.Instance.NewCard("situ");
                // The dialogue card receives both the card text and the mounted package path.
                // GetCardMountPath mounts the package again each time this branch runs.
                sentenceCard.LoadParam(mClient.GetEngine(), this.GetStuDlgXaml(info), this.GetCardMountPath(info));                
                ComponentWrapper contain = new ComponentWrapper(sentenceCard as ContentControl);
  
                contain.CloseEventHandler += CardWindow_Close;
                this.Content = contain;
            }
            else if (info.EvalCardType.Equals("immitate", StringComparison.CurrentCultureIgnoreCase))//感知仿说
            {
                List<ImitateReadResourceInfo> res = this.GetImitateRes(info);
                dynamic imitateCard = AdvancedCardCreator.Instance.NewCard("immitate");
                // The list passed here is null when the card file is missing or unreadable; the
                // card receives it as is.
                imitateCard.LoadParam(mClient.GetEngine(), res, true);                  
                ComponentWrapper contain = new ComponentWrapper(imitateCard as ContentControl);
            
                contain.CloseEventHandler += CardWindow_Close;
                this.Content = contain;
            }
            else if (info.EvalCardType.Equals("classtest", StringComparison.CurrentCultureIgnoreCase))//CBT测试
            {
                string res = this.GetClassTestRes(info);
                dynamic classtestCard = AdvancedCardCreator.Instance.NewCard("classtest");
                // This card is the only one here that is not given the speech engine. Preview mode
                // is set before PreviewLoad, and an empty string is passed when no resource was
                // found.
                classtestCard.CardModel = AdvancedCardModel.Preview;
                classtestCard.PreviewLoad(res, null);               
                ComponentWrapper contain = new ComponentWrapper(classtestCard as ContentControl);
 
                contain.CloseEventHandler += CardWindow_Close;
                this.Content = contain;
            }
            else if (info.EvalCardType.Equals("standardcard", StringComparison.CurrentCultureIgnoreCase))//v2卡片
            {
                // The card is built directly from the package with no engine. If the file is
                // absent, a null content is wrapped.
                ComponentWrapper contain = new ComponentWrapper(this.GetStandardCard(info) as ContentControl);              
                contain.CloseEventHandler += CardWindow_Close ;
                this.Content = contain;
            }
            return true;
        }
        /// <summary>
        /// Expects Content to be the wrapper set by CreateCardView for a recognised type. After
        /// CreateInsideView the content is a PopButton, which this cast turns into null.
        /// </summary>
        public void SetCloseBtnHidden()
        {
            ComponentWrapper contain = this.Content as ComponentWrapper;
            contain.SetCloseBtnHidden();
        }
        /// <summary>
        /// Same precondition as SetCloseBtnHidden: Content must be the ComponentWrapper built by
        /// CreateCardView.
        /// </summary>
        public void SetCloseBtnVisible()
        {
            ComponentWrapper contain = this.Content as ComponentWrapper;
            contain.SetCloseBtnVisible();
        }
        #endregion

        #region 创建非卡片视图
        /// <summary>
        /// Each call builds a new PopButton from the current control info, styles and icon type,
        /// hooks its click and replaces whatever Content held. The view type switches to Pop even
        /// if a card view was showing before.
        /// </summary>
        public void CreateInsideView(EvaluateControlInfo info, StyleCollection styles, ViewIconType iconType)
        {
            mViewPlayType = ViewPlayType.Pop;
            GroupUIInfo uiInfo = GetControlInfo();
            PopButton instance = new PopButton(uiInfo, styles, iconType);
            instance.Click += new RoutedEventHandler(evalBtn_Click);
            this.Content = instance;
        }       
        #endregion   
              
        #region 加载

        /// <summary>
        /// RaiseEvent runs the routed handlers synchronously, so any handler that updates
        /// GlobalVariables.IsDongleSuccess has done so before IsEngineReady reads it.
        /// </summary>
        private void CheckDongleState()
        {
            this.RaiseEvent(new CheckDongleStateEventArgs(ComponentBase.BaseControl.CheckDongleStateEvent, this));
        }

        /// <summary>
        /// check engine status
        /// </summary>
        /// <param name="evalType"></param>
        /// <returns></returns>
        bool IsEngineReady(string evalType)
        {
            // Reads the singleton directly rather than mClient, so this check works even before
            // LoadEngine has run.
            EngineSvcClient client = EngineSvcClient.Instance;

            //确定dongle是否正确插入
            this.CheckDongleState();
            if (!GlobalVariables.IsDongleSuccess)
            {
                return false;
            }

            // Word cards need speech synthesis and poem, dialogue and imitation cards need speech
            // evaluation. Any other type passes once the dongle check succeeds. A failed check
            // shows a message and returns false.
            switch (evalType)
            {
                case "cn_word":
                case "en_word":
                    if (!client.GetEngine().IsReady(EngineType.TTS))
                    {
                        ComponentBox.MessageBoxEx.Show(
                            "语音合成引擎尚未启动，请稍候。",
                           null);
                        return false;
                    }
                    break;
                case "poem":
                case "situ":
                case "immitate":
                    if (!client.GetEngine().IsReady(EngineType.ASR))
                    {
                        ComponentBox.MessageBoxEx.Show(
                            "语音评测引擎尚未启动，请稍候。",
                            null);
                        return false;
                    }
                    break;
            }
            return true;
        }

        bool IsDonglePlugin()
        {
            if(isDonglePlugin)
                return true;
            // The argument is passed through unchanged to DongleUtil.CheckDongleWithLock, and only
            // its result is stored.
            isDonglePlugin = DongleUtil.CheckDongleWithLock(500);
            return isDonglePlugin;
        }

        private void evalBtn_Click(object sender, RoutedEventArgs e)
        {
            EvaluateControlInfo info = (EvaluateControlInfo)GetControlInfo();
            string evalType = info.EvalCardType;

            // This comparison is exact and case-sensitive, unlike the branch choice in
            // CreateCardView. The poem resource check runs before any dongle or engine check.
            if(evalType=="poem" && !CardReader.IsPoemInstalled())
            {
                MelroFen.Localization.ResManager resMgr
                    = MelroFen.Localization.ResManager.Instance;
                // The tip text comes from the localization resources under the "MessageBoxTip"
                // group, with an empty string as the default.
                object obj = resMgr.GetResource("MessageBoxTip",
                      "notInstalledBasRes", string.Empty);
                string fewSec = obj.ToString();

                ComponentBox.MessageBoxEx.Show(
                   fewSec,
                    null);
                return;
            }

            // Only the five speech card types go through the dongle and engine checks. Class tests
            // and standard cards open without them.
            if (CheckIsEvalCard(evalType) && !this.IsEngineReady(evalType))
            {
                return;
            }
           
            IBaseActionStyle actionStyle = null;
            // OnFullScreen returns the opened control and fills actionStyle by reference. Both are
            // used only for the zoom-in animation below.
            IBaseControl aCtrl = OnFullScreen(ref actionStyle); 
            
            // The clicked element's rectangle within the mask gives the start bounds of the zoom.
            // It is computed even when no animation applies.
            Rect rect = PositionHelper.GetRectInMask(sender as FrameworkElement, ctrlCreator.GetControlInfo());
            // Only the "zoomin_anim" style, matched ignoring case, and a non-null opened control
            // receive the rectangle as parameter 0 and as their starting bounds.
            if ((actionStyle != null) && actionStyle.Style.Equals("zoomin_anim", StringComparison.CurrentCultureIgnoreCase) && (aCtrl != null))
            {
                aCtrl.SetParam(0, rect);
                PositionHelper.SetBound(aCtrl as FrameworkElement, rect, false);
            }
            // The message must be stored on the subject before NotifyObserver, since observers are
            // notified after it is set.
            ctrlCreator.GetPageGenerator().GetSubject().Message = new PauseMessge(this);
            ctrlCreator.GetPageGenerator().GetSubject().NotifyObserver();
        }

        /// <summary>
        /// Matches exactly the same five types that IsEngineReady checks for an engine, with
        /// case-sensitive comparison.
        /// </summary>
        private bool CheckIsEvalCard(string evalType)
        {
            bool isEvalCard = false;
            switch (evalType)
            {
                case "poem":
                case "cn_word":
                case "en_word":
                case "situ":
                case "immitate":
                    isEvalCard = true;
                    break;
            }
            return isEvalCard;
        }

        void CardWindow_Close(object sender, RoutedEventArgs e)
        {
            // Every card wrapper built in CreateCardView routes its close event here, so closing
            // any card runs the container's Closing.
            Closing();
        }

      
        #endregion

     
        #region 图标大小切换
        private void InitIconType()
        {
            ViewIconType type = ViewIconType.Normal;
            EvaluateControlInfo ctlInfo = GetControlInfo() as EvaluateControlInfo;
            // Only the exact value "true" gives Mini. Any other value, or a missing key, gives
            // Normal.
            if (ctlInfo != null && ctlInfo.StylesCollection.ContainsKey("tiny"))
            {
                type = ctlInfo.StylesCollection["tiny"] == "true" ? ViewIconType.Mini : ViewIconType.Normal;
            }

            // A dependency property calls its change callback only when the value actually
            // changes. The default is Normal, so assigning Normal here does not call SetIconMode and
            // does not build the inside button.
            this.IconType = type;
        }

        public ViewIconType IconType
        {
            get { return (ViewIconType)GetValue(IconTypeProperty); }
            set { SetValue(IconTypeProperty, value); }
        }
        /// <summary>
        /// Registered with Normal as its default and a change callback, so SetIconMode runs only
        /// when the stored value really changes.
        /// </summary>
        private static DependencyProperty IconTypeProperty =
                                    DependencyProperty.Register("IconType",
                                    typeof(ViewIconType),
                                    typeof(AdvancedCardControlContainer),
                                    new UIPropertyMetadata(ViewIconType.Normal, IconTypePropertyChanged));

        private static void IconTypePropertyChanged(DependencyObject sender,
                                        DependencyPropertyChangedEventArgs e)
        {
            // The property is registered only on this type, so the sender is always a container.
            AdvancedCardControlContainer control = (AdvancedCardControlContainer)sender;
            ViewIconType mode = (ViewIconType)e.NewValue;
            control.SetIconMode(mode);
        }

        /// <summary>
        /// Writes the chosen size back into the control info as the "tiny" style, adding the key if
        /// it is missing, so InitIconType reads the same size on the next Init. Then it rebuilds
        /// the pop button. For example, Normal to Mini stores "true" and builds a Mini button.
        /// Unlike InitIconType, it does not check whether the info is null.
        /// </summary>
        private void SetIconMode(ViewIconType iconType)
        {
            EvaluateControlInfo info = GetControlInfo() as EvaluateControlInfo;
            //tiny true为缩小 false为放大
            if (iconType == ViewIconType.Mini)
            {
                if (info.StylesCollection.ContainsKey("tiny"))
                {
                    info.StylesCollection["tiny"] = "true";
                }
                else
                {
                    info.StylesCollection.Add("tiny", "true");
                }

            }
            else
            {
                if (info.StylesCollection.ContainsKey("tiny"))
                {
                    info.StylesCollection["tiny"] = "false";
                }
                else
                {
                    info.StylesCollection.Add("tiny", "false");
                }
            }

            // IconType already holds the new value when the callback runs, so the rebuilt button
            // uses it.
            CreateInsideView(info, info.StylesCollection, IconType);         
        }

        /// <summary>
        /// Toggles between Normal and Mini. Any other current value switches to Normal.
        /// </summary>
        protected override void ChangeIconType_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Each assignment changes the value, so the change callback always fires and the pop
            // button is rebuilt with the new size.
            if (IconType == ViewIconType.Normal)
            {
                IconType = ViewIconType.Mini;
            }
            else
            {
                IconType = ViewIconType.Normal;
            }
        }
        #endregion    
    }

    
}
