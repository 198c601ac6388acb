/*
 * Keeps one prototype object per element name, for basic entries and for group controls, keyed by
 * each type's GetUITypeStr. A single instance is built when the class is first used, and its
 * private constructor registers all prototypes. GetBaseUI and GetGroupUI then look a name up and
 * return the shared prototype, which callers such as LayoutControlInfo clone before parsing.
 */
using System.Collections.Generic;

namespace ComponentInterface
{
    /// <summary>
    /// 板书UI工厂
    /// </summary>
    public class UIInfoFactory
    {
        /// <summary>
        /// 基本控件工厂
        /// </summary>
        private SortedDictionary<string, BasicUIInfo> mBases = new SortedDictionary<string, BasicUIInfo>();
        /// <summary>
        /// 组控件工厂
        /// </summary>
        private SortedDictionary<string, GroupUIInfo> mGroups = new SortedDictionary<string, GroupUIInfo>();

        /// <summary>
        /// 单子
        /// </summary>
        private static UIInfoFactory mFactory = new UIInfoFactory();

        /// <summary>
        /// Base keys are plain names such as img or label, while group keys carry the eb: prefix,
        /// such as eb:img, so the two maps can share a word without clashing.
        /// </summary>
        private UIInfoFactory()
        {
            // 构造基本控件
            RegisterBase(new LabelInfo());
            RegisterBase(new MediaFileInfo());
            RegisterBase(new ImageInfo());
            RegisterBase(new RadioInfo());
            RegisterBase(new FlashInfo());
            RegisterBase(new FadeCurtainInfo());
            RegisterBase(new GeoPadInfo());
            RegisterBase(new AudioInfo());
            RegisterBase(new VideoInfo());
            RegisterBase(new NoteInfo());

            // 构造组控件
            RegisterGroup(new ImageControlInfo());
            RegisterGroup(new TextControlInfo());
            RegisterGroup(new GalleryControlInfo());
            RegisterGroup(new VideoControlInfo());
            RegisterGroup(new AudioControlInfo());
            RegisterGroup(new ExerciseControlInfo());
            RegisterGroup(new FlashControlInfo());
            RegisterGroup(new FadeCurtainControlInfo());
            RegisterGroup(new GeoPadControlInfo());
            RegisterGroup(new EvaluateControlInfo());
            RegisterGroup(new MediaPortInfo());
            RegisterGroup(new Process3rdInfo());
            RegisterGroup(new NoteControlInfo());
        }

        /// <summary>
        /// 注册控件
        /// </summary>
        /// <param name="info">注册的控件</param>
        public void RegisterBase(BasicUIInfo info)
        {
            // A second prototype with the same key is ignored, so the first one registered stays
            // in use.
            if (this.mBases.ContainsKey(info.GetUITypeStr()))
            {
                return;
            }
            this.mBases.Add(info.GetUITypeStr(), info);
        }
        /// <summary>
        ///  注册组控件
        /// </summary>
        /// <param name="group"></param>
        public void RegisterGroup(GroupUIInfo group)
        {
            if (this.mGroups.ContainsKey(group.GetUITypeStr()))
            {
                return;
            }
            this.mGroups.Add(group.GetUITypeStr(), group);
        }

        /// <summary>
        /// 获取基本控件
        /// </summary>
        /// <param name="code">控件类型</param>
        /// <returns></returns>
        public static BasicUIInfo GetBaseUI(string code)
        {
            // An unregistered name gives null, which LayoutControlInfo treats as a child to skip.
            if (!mFactory.mBases.ContainsKey(code))
            {
                return null;
            }
            return mFactory.mBases[code];
        }

        /// <summary>
        /// 获取组控件
        /// </summary>
        /// <param name="code">控件类型</param>
        /// <returns></returns>
        public static GroupUIInfo GetGroupUI(string code)
        {
            if (!mFactory.mGroups.ContainsKey(code))
            {
                return null;
            }
            // The stored prototype itself is returned, not a copy, so changing it affects every
            // later lookup.
            return mFactory.mGroups[code];
        }
    }
}
