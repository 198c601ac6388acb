/*
 * Keeps a registry that maps element types to control factories, and maps element type plus style
 * name to action styles. The static field initializer creates one shared instance that holds it.
 * The static create methods look up the factory for a GroupUIInfo's type, prime it with
 * InitCreator, and build either an inside view or a pop view. GetBaseAction resolves an event to a
 * registered style. Registration keeps the first entry for each key and ignores later duplicates.
 */
using System;
using System.Collections.Generic;
using ResourceIO;
using System.Windows;
using Model;
using System.Windows.Controls;
using ComponentInterface;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using ComponentBase;
using ComponentFactory.Style;
using MediaPortControl;
using ResourceElementCtl;
using BaseMediaControl;
using ComponentFactory.Control;
using System.IO;

namespace ComponentFactory
{
    class BookPageFactory : IActionFactory
    {
        /// <summary>
        /// Control factories keyed by each factory's own GetControlType value, so there is at most
        /// one factory per element type.
        /// </summary>
        SortedDictionary<GroupUIType, IControlFactory> ctrlFactoryList
            = new SortedDictionary<GroupUIType, IControlFactory>();

        /// <summary>
        /// Action styles keyed by element type plus style name; SortedDictionary orders keys with
        /// StyleKey's default comparer, so StyleKey must be orderable by it.
        /// </summary>
        SortedDictionary<StyleKey, IBaseActionStyle> actionFactoryList
            = new SortedDictionary<StyleKey, IBaseActionStyle>();


        /// <summary>
        /// The single object used by every static method and by GetBaseAction and
        /// UnRegisterBaseAction. The public constructor reassigns it, so after any later new
        /// BookPageFactory() the static methods use that newest object.
        /// </summary>
        private static BookPageFactory pageFactoryInstance = new BookPageFactory();

        public BookPageFactory()
        {
            // Set first: MediaPortFactory's static constructor, run by its registration below,
            // hands the shared instance on to MediaPageControlContainer.
            pageFactoryInstance = this;
            // Each factory is keyed by its GetControlType, so if two factories report the same
            // type, only the earlier one in this list is kept.
            RegisterControlFactory(new ImageFactory());
            RegisterControlFactory(new GalleryFactory());
            RegisterControlFactory(new VideoFactory());
            RegisterControlFactory(new AudioFactory());
            RegisterControlFactory(new FlashFactory());
            RegisterControlFactory(new FadeCurtainFactory());
            RegisterControlFactory(new GeoPadFactory());
            RegisterControlFactory(new EvaluateFactory());
            RegisterControlFactory(new MediaPortFactory());
            RegisterControlFactory(new Process3rdFactory());
            RegisterControlFactory(new NoteFactory());
            // The Style names of these pairs become the style half of the keys that GetBaseAction
            // later looks up.
            RegisterAllAction(new VideoControlStyle(), new VideoControlMinStyle());
            RegisterAllAction(new ScaleDownAniStyle(), new ScaleUpAniStyle());
            RegisterAllAction(new FadeInAniStyle(), new FadeOutAniStyle());
        }

        /// <summary>
        /// Registers both styles for nine element types, under keys of element type plus style
        /// name. Since duplicates are ignored, the first style registered under a given name is
        /// kept.
        /// </summary>
        private void RegisterAllAction(IBaseActionStyle zoomIn, IBaseActionStyle zoomOut)
        {
            RegisterBaseAction(GroupUIType.ImageCtrl, zoomIn);
            RegisterBaseAction(GroupUIType.ImageCtrl, zoomOut);
            RegisterBaseAction(GroupUIType.Gallery, zoomIn);
            RegisterBaseAction(GroupUIType.Gallery, zoomOut);
            RegisterBaseAction(GroupUIType.Video, zoomIn);
            RegisterBaseAction(GroupUIType.Video, zoomOut);
            RegisterBaseAction(GroupUIType.Audio, zoomIn);
            RegisterBaseAction(GroupUIType.Audio, zoomOut);
            RegisterBaseAction(GroupUIType.Flash, zoomIn);
            RegisterBaseAction(GroupUIType.Flash, zoomOut);
            RegisterBaseAction(GroupUIType.Note, zoomIn);
            RegisterBaseAction(GroupUIType.Note, zoomOut);
            RegisterBaseAction(GroupUIType.MediaPort, zoomIn);
            RegisterBaseAction(GroupUIType.MediaPort, zoomOut);
            RegisterBaseAction(GroupUIType.Proc3rd, zoomIn);
            RegisterBaseAction(GroupUIType.Proc3rd, zoomOut);
            RegisterBaseAction(GroupUIType.Evaluate, zoomIn);
            RegisterBaseAction(GroupUIType.Evaluate, zoomOut);
        }

        /// <summary>
        /// Builds a key from the event through StyleKey.GetStyle and reads the shared instance's
        /// table, not this object's. Returns null when no style is registered for that element type
        /// and name.
        /// </summary>
        public IBaseActionStyle GetBaseAction(EventInfo evt)
        {
            StyleKey key = StyleKey.GetStyle(evt);
                if (pageFactoryInstance.actionFactoryList.ContainsKey(key))
                {
                    return pageFactoryInstance.actionFactoryList[key];
                }
            
            return null;
        }

        public void RegisterControlFactory(IControlFactory factory)
        {
            // Checking first keeps Add from throwing ArgumentException on a duplicate key; a later
            // factory for the same type is dropped silently.
            if (!ctrlFactoryList.ContainsKey(factory.GetControlType()))
            {
                ctrlFactoryList.Add(factory.GetControlType(), factory);
            }
        }

        public void UnRegisterControlFactory(GroupUIType type)
        {
            // Remove returns false and changes nothing when the type is absent, so unregistering
            // twice has no further effect.
            ctrlFactoryList.Remove(type);
        }

        public void RegisterBaseAction(GroupUIType group, IBaseActionStyle baseAction)
        {
            // The key pairs the element type with the style's Style string, for example Video plus
            // scale_down for ScaleDownAniStyle.
            StyleKey key = StyleKey.Create(group, baseAction.Style);
            if (!actionFactoryList.ContainsKey(key))
            {
                actionFactoryList.Add(key, baseAction);
            }
        }

        public void UnRegisterBaseAction(GroupUIType group, string style)
        {
            StyleKey key = StyleKey.Create(group,style);
            // Presence is checked in this object's table and the entry is removed from the shared
            // instance's table; nothing happens when the key is missing.
            if (actionFactoryList.ContainsKey(key))
            {
                pageFactoryInstance.actionFactoryList.Remove(key);
            }
        }

        public IControlFactory GetControlFactory(GroupUIInfo info)
        {
            // Returns null for a type with no registered factory.
            if (ctrlFactoryList.ContainsKey(info.GetUIType()))
            {
                return ctrlFactoryList[info.GetUIType()];
            }
            return null;
        }

        public static IActionFactory GetActionFactory()
        {
            return pageFactoryInstance;
        }

        public static IBaseControl CreatePopView(GroupUIInfo info, IBookPageGenerator generator, ref IBaseActionStyle action)
        {
            // Indexing throws KeyNotFoundException when the type has no factory; a registered
            // factory that is not a ControlFactory makes the as-cast yield null, handled below.
            ControlFactory fac = pageFactoryInstance.ctrlFactoryList[info.GetUIType()] as ControlFactory;
            if (fac == null)
            {
                return null;
            }
            // The factory is primed with this info and generator before its creator is read for
            // the BaseControl.
            fac.InitCreator(info, generator);
            BaseControl view = new BaseControl(fac.GetCreator());
            // action is passed by ref, so the pop view call can set the style the caller receives.
            IBaseControl pop = view.CreatePopView(fac, view, ref action); 

            return pop;
        }

        public static IBaseControl CreateInsideView(GroupUIInfo info, StyleCollection styles, IBookPageGenerator generator)
        {
            if (info == null)
            {
                return null;
            }

            try
            {
                // Unlike CreatePopView, an unregistered type returns null here instead of
                // throwing.
                if (!pageFactoryInstance.ctrlFactoryList.ContainsKey(info.GetUIType()))
                {
                    return null;
                }
                var fac = pageFactoryInstance.ctrlFactoryList[info.GetUIType()];
                if (fac == null)
                {
                    return null;
                }
                // Same order as CreatePopView: InitCreator runs before the view is built from info
                // and styles.
                fac.InitCreator(info, generator);
                var ctrl = fac.CreateInsideView(info, styles);
                return ctrl;
            }
            catch (Exception e)
            {
                // Any exception from priming or building is caught and control falls through to
                // return null, so callers see failure only as a null result.
                e.ToString();
            }
            return null;
        }

        /// <summary>
        /// 供第三方进程调用，注册缩放效果
        /// </summary>
        /// <param name="group"></param>
        /// <param name="baseAction"></param>
        public static void RegisterAction(GroupUIType group, IBaseActionStyle baseAction)
        {
            // Goes through the shared instance, so first-registered rules apply: a style whose
            // name is already registered for that group is ignored.
            pageFactoryInstance.RegisterBaseAction(group, baseAction);
        }

        public static void UnRegisterAction(GroupUIType group, string style)
        {
            pageFactoryInstance.UnRegisterBaseAction(group, style);
        }
    }
}
