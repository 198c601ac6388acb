/*
 * Builds and tears down the controls of one book page from the layout description in a
 * BookPageInfo. SetPage must come before LoadPage, which hands each visible GroupUIInfo to
 * BookPageFactory together with this generator. AddInsideCtrl and RemoveInsideCtrl keep three
 * things in step: the layout's children, the mCtrls list and the shared BookSubject observer list.
 * NewWidget and RemoveWidget also keep the page info's group list matching the controls. A
 * separate static slot tracks one card control shown on the global panel, apart from the page's
 * own controls.
 */
using System;
using System.Collections.Generic;
using ComponentInterface;
using Logger;
using System.Windows;
using ComponentBase;
using System.Windows.Controls;
using CommonUtils;
using Model;
namespace ComponentFactory
{
    public class BookPageGenerator : IBookPageGenerator
    {
        BookPageInfo mPageInfo;
        /// <summary>
        /// Controls this page has added to its layout; Ctrls returns this same list object, so
        /// callers that change it change the page's list.
        /// </summary>
        private List<IBaseControl> mCtrls = new List<IBaseControl>();
        ILayoutControl mLayout;

        public BookPageGenerator(ILayoutControl layout)
        {
            mLayout = layout;
        }
        /// <summary>
        /// Any control still in mCtrls when the generator is finalized is taken off the shared
        /// BookSubject observer list.
        /// </summary>
        ~BookPageGenerator()
        {
            foreach (IBaseControl c in mCtrls)
            {
                BookSubject.GetSubject().RemoveObserver(c);
            }
        }
        public void SetPage(BookPageInfo info)
        {
            mPageInfo = info;
        }

        public int Count
        {
            get { return mCtrls.Count; }
        }
        public List<IBaseControl> Ctrls
        {
            get { return mCtrls; }
        }
        public static void InitiateData()
        {
            AdvancedCardControlContainer.LoadEngine();
        }

        /// <summary>
        /// Returns without doing anything when no page is set, when controls are already loaded, or
        /// when the page has no layout info, so calling it twice never duplicates controls; call
        /// UnloadPage first to rebuild the page.
        /// </summary>
        public void LoadPage()
        {
            try
            {
                if (null == mPageInfo)
                {
                    return;
                }

                if (mCtrls.Count > 0)
                {
                    return;
                }

                LayoutControlInfo layout_info = mPageInfo.LayoutInfo;
                if (null == layout_info)
                {
                    return;
                }

                foreach (GroupUIInfo info in layout_info.GroupUIInfos)
                {
                    if (info.Visible)
                    {
                        CreateInsideView(info, null);
                    }
                }
            }
            catch (Exception e)
            {
                // The exception text is built and dropped, so a failure partway through the loop
                // leaves the controls created so far in place.
                e.ToString();
            }
        }

        public IBaseControl CreateInsideView(GroupUIInfo group, StyleCollection styles)
        {
            return BookPageFactory.CreateInsideView(group, styles, this);
        }
        /// <summary>
        /// The group is added to the page info before the control is built, so an empty page gets
        /// its layout first; the control is built with no styles.
        /// </summary>
        public IBaseControl NewWidget(GroupUIInfo group)
        {
            AddToPageInfo(group);
            return CreateInsideView(group, null);
        }
        public void RemoveWidget(IBaseControl value)
        {
            RemoveInsideCtrl(value);
            RemoveFromPageInfo(value);
        }
        /// <summary>
        /// Removes the control's own GroupUIInfo, found by List.Remove's equality check; nothing
        /// happens when the page has no layout.
        /// </summary>
        void RemoveFromPageInfo(IBaseControl wiget)
        {
            if(null != mPageInfo.LayoutInfo)
            {
                mPageInfo.LayoutInfo.GroupUIInfos.Remove(wiget.GetControlInfo());
            }
        }
        /// <summary>
        /// A page with no layout gets a new absolute layout, so the first widget can be added to
        /// an empty page.
        /// </summary>
        void AddToPageInfo(GroupUIInfo value)
        {
            BookPageInfo pageInfo = mPageInfo;
            if (null == pageInfo.LayoutInfo)
            {
                pageInfo.LayoutInfo = new LayoutControlInfo();
                pageInfo.LayoutInfo.Type = LayoutType.Absolute;
                pageInfo.LayoutInfo.GroupUIInfos = new List<GroupUIInfo>();
            }
            pageInfo.LayoutInfo.GroupUIInfos.Add(value);
        }
        public IBaseControl CreatePopView(GroupUIInfo group, ref IBaseActionStyle action)
        {
            return BookPageFactory.CreatePopView(group, this, ref action);
        }
        /// <summary>
        /// Holds at most one card control at a time, and IsMaxWindow reports whether one is loaded.
        /// </summary>
        private static IBaseControl sCurrentCtrl;
        public static bool IsMaxWindow()
        {
            return null != sCurrentCtrl;
        }
        /// <summary>
        /// Only when both the panel and ctrl exist is ctrl recorded and added; otherwise
        /// sCurrentCtrl keeps its previous value.
        /// </summary>
        public static IBaseControl LoadBaseContrl(GroupUIInfo group, IBaseControl ctrl)
        {
            if (null != GlobalVariables.GetPanel()
                && null != ctrl)
            {
                sCurrentCtrl = ctrl;
                GlobalVariables.GetPanel().Children.Add(ctrl as FrameworkElement);       
            }
            return ctrl;
        }

        /// <summary>
        /// Removes ctrl from the panel, also removes the tracked control if it is a different one,
        /// and then clears the slot in every case.
        /// </summary>
        public static bool UnLoadCurrentContrl(IBaseControl ctrl)
        {            
            bool bExists = false;

            RemoveFromMaskPanel(ctrl);

            if (ctrl != sCurrentCtrl
                && null != sCurrentCtrl)
            {
                RemoveFromMaskPanel(sCurrentCtrl);
            }
            sCurrentCtrl = null;
            return bExists;
        }
        
        private static void RemoveFromMaskPanel(IBaseControl ctrl)
        {
            Panel panel = GlobalVariables.GetPanel(); 
            if (null != panel && null != ctrl)
            {
                FrameworkElement ele = ctrl as FrameworkElement;
                panel.Children.Remove(ele);
            }
        }

        public void RegisterInsideControl(IBaseControl bs)
        {
            if(null != bs)
                BookSubject.GetSubject().RegisterObserver(bs);
        }
        public void UnRegisterInsideControl(IBaseControl bs)
        {
            if (null != bs)
                BookSubject.GetSubject().RemoveObserver(bs);
        }

        /// <summary>
        /// Each control is removed from the layout and from the subject, and the list is cleared so
        /// LoadPage can run again.
        /// </summary>
        public void UnloadPage()
        {            
            foreach (IBaseControl ctrl in mCtrls)
            {
                mLayout.RemoveChild(ctrl);
                UnRegisterInsideControl(ctrl);
            }
            mCtrls.Clear();
        } 

        /// <summary>
        /// A null control is not added to the layout or the list; RegisterInsideControl checks for
        /// null again before registering.
        /// </summary>
        public void AddInsideCtrl(IBaseControl bs)
        {
            if(null != bs)
            {
                mLayout.AddChild(bs);
                mCtrls.Add(bs);
            }
            RegisterInsideControl(bs);
        }
        /// <summary>
        /// Takes the control out of the list and the layout before it is unregistered, which
        /// reverses the steps of AddInsideCtrl.
        /// </summary>
        public void RemoveInsideCtrl(IBaseControl bs)
        {
            if (null != bs)
            {
                mCtrls.Remove(bs);
                mLayout.RemoveChild(bs);
            }
            UnRegisterInsideControl(bs);
        }

        public void AddCardCtrl(GroupUIInfo group, IBaseControl ctrl)
        {
            LoadBaseContrl(group, ctrl);
        }

        public void RemoveCardCtrl(IBaseControl ctrl)
        {
            UnLoadCurrentContrl(ctrl);
        } 

        public void NotifyObserver()
        {
            BookSubject.GetSubject().NotifyObserver();
        }

        public ISubject GetSubject()
        {
            return BookSubject.GetSubject();
        }
    }
}
