/*
 * Turns a chosen or dropped file into the GroupUIInfo description of a widget on one book page.
 * Create picks a builder by WidgetType, then places the result at a point with zero size. Most
 * builders copy the file into the book's media folder through MakeRelativePath. They wrap the file
 * in a content info with an absolute layout, often add open and close animation events, and stamp
 * an id from CreateId. Unknown cards are first classified by reading their resource object in
 * GetCardType, then routed to the gallery or evaluation builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using ResourceIO;
using ComponentInterface;
using System.Windows;
using System.IO;
using ComponentFactory;
using ComponentBase;
using System.IO.Packaging;
using CommonUtils;
namespace EBookLib
{
    /// <summary>
    /// 逻辑组件包(Widget)件创建工厂类
    /// </summary>
    public class WidgetFactory
    {
        /// <summary>
        /// Media folder of the page's book, read once in the constructor; MakeRelativePath names
        /// and copies files against it.
        /// </summary>
        private string mediaPath;
        private string pageXamlPath;
        /// <summary>
        /// Page the factory is bound to; every builder hands it to the new controller's PageInfo.
        /// </summary>
        private BookPageInfo pageInfo;

        /// <summary>
        /// Folders are resolved from the page's book at construction, so a factory serves the page
        /// it was built for.
        /// </summary>
        public WidgetFactory(BookPageInfo pageInfo)
        {
            this.mediaPath = pageInfo.Book.GetMediaFolder();
            this.pageXamlPath = pageInfo.Book.GetUserPageXaml(pageInfo.PageIndex);
            this.pageInfo = pageInfo;
        }
        public string MediaPath
        {
            get { return this.mediaPath; }
        }
        /// <summary>
        /// 生成逻辑组件编号
        /// </summary>
        /// <param name="path"></param>
        /// <param name="widgetType"></param>
        /// <returns></returns>
        public string CreateId(string fileName, WidgetType widgetType)
        {
            // fileName is not used. The id is the widget type name, an underscore, then
            // GetRndCode's ten timestamp digits and a number from 1 to 9999, e.g. Video_ followed
            // by MMddHHmmss and 42. Two calls in the same second differ only by that random part.
            return string.Format("{0}_{1}", widgetType.ToString(), GetRndCode());
        }
        /// <summary>
        /// 生成相对路径
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fromWebcam"></param>
        /// <returns></returns>
        public string MakeRelativePath(string fileName, bool fromWebcam = false)
        {
            // With fromWebcam the source name is ignored and a fixed photo name is the base.
            // Otherwise the source's own file name is the base that CreateUniqueFileName turns
            // into a name inside the media folder.
            string newFileName = FileUtil.CreateUniqueFileName(this.MediaPath, fromWebcam ? "拍照.jpg" : Path.GetFileName(fileName));
            string toFileName = Path.Combine(this.MediaPath, newFileName);
            // The copy happens only when the source exists, overwriting any file at the target; a
            // missing source still yields a path, with no file copied behind it.
            if (File.Exists(fileName))
            File.Copy(fileName, toFileName, true);
            var uri1 = new Uri(toFileName);
            var uri2 = new Uri(this.pageXamlPath);
            // The returned reference is the literal ../media/ prefix plus the new name, e.g.
            // picture.png kept as picture.png gives ../media/picture.png; the source directory
            // never appears in it.
            return string.Format("../media/{0}", newFileName);
        }

        /// <summary>
        /// 根据载入的控件的路径以及是何种控件的信息，生成不同类型的运行时控件的UIInfo片段
        /// </summary>
        /// <param name="fileName">文件路径</param>
        /// <param name="widgetType">控件类型枚举</param>
        /// <returns></returns>
        public GroupUIInfo Create(string fileName, WidgetType widgetType, Point pos, bool fromWebcam = false)
        {
            // Stays null for types without a case here, such as Evaluate and StandardCard, and
            // SetDefaultRect then uses it, so callers must pass one of the listed types.
            GroupUIInfo widget = null;
            switch (widgetType)
            {
                case WidgetType.ImageCtrl:
                    widget = CreatImageControlInfo(fileName, fromWebcam);
                    break;
                case WidgetType.Gallery:
                    widget = CreateGalleryWidget(fileName);
                    break;
                case WidgetType.Flash:
                    widget = CreateFlashControlInfo(fileName);
                    break;
                case WidgetType.FadeCurtain:
                    widget = CreateFadeCurtainControlInfo(fileName);
                    break;
                case WidgetType.GeoPad:
                    widget = CreateGeoPadControlInfo(fileName);
                    break;
                case WidgetType.Video:
                    widget = CreateVideoControlInfo(fileName);
                    break;
                case WidgetType.Audio:
                    widget = CreateAudioControlInfo(fileName);
                    break;
                case WidgetType.Note:
                    widget = CreateNoteControlInfo(fileName);
                    break;
                case WidgetType.ClassTest:
                    // Class tests and poems pass an empty file name and use fileName as the title.
                    // Nothing is copied to media, Source stays unset, and the id is built from the
                    // Evaluate type. EvalCardType is set after the builder returns.
                    var cc = CreateEvalControlInfo(string.Empty, fileName);
                    cc.EvalCardType = "classtest";
                    widget = cc;
                    break;
                case WidgetType.Proc3rd:
                    widget = CreateProc3rdControlInfo(fileName);
                    break;
                case WidgetType.Poem:
                    var ee = CreateEvalControlInfo(string.Empty, fileName);
                    ee.EvalCardType = "poem";
                    widget = ee;
                    break;
                case WidgetType.VirLabResource:
                    widget = CreateVirLabControlInfo(fileName);
                    break;
                case WidgetType.Matts:
                    widget = CreateMattsControlInfo(fileName);
                    break;
                case WidgetType.UnknownCard:
                    // Unknown cards are classified by reading their resource object before a
                    // builder is chosen.
                    widget = CreateUnkownCard(fileName);
                    break;
            }
            // A curtain not added by dropping ignores the given point. X and Y are each drawn from
            // a Random seeded with a fresh Guid's hash, each from 300 to 799, since Next excludes
            // its upper bound.
            if (widgetType.Equals(WidgetType.FadeCurtain) && !GlobalVariables.IsDropAddCurtain)
            {
                pos = new Point();
                Guid objGUID = System.Guid.NewGuid();
                pos.X = (double)new Random(objGUID.GetHashCode()).Next(300, 800);
                pos.Y = (double)new Random(System.Guid.NewGuid().GetHashCode()).Next(300, 800);
            }
            SetDefaultRect(widget, pos);
            return widget;
        }
        private string GetRndCode()
        {
            // A new Random per call, seeded from a Guid hash, so calls in quick succession do not
            // share a seed.
            Guid objGUID = System.Guid.NewGuid();
            int rnd1 = (new Random(objGUID.GetHashCode()).Next(1, 10000));
            // The timestamp has no year and no milliseconds, and the random number is not
            // zero-padded, so the code ends in one to four digits.
            string uniqueCode = DateTime.Now.ToString("MMddHHmmss") + rnd1;
            return uniqueCode;
        }

        private void SetDefaultRect(GroupUIInfo widget, Point pos)
        {
            // Only the position is set here; e.g. a point (350, 420) gives Rect(350, 420, 0, 0),
            // with width and height zero.
            widget.Bound = new System.Windows.Rect(pos.X, pos.Y, 0, 0);
        }
        /// <summary>
        /// 虚拟实验SWF文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private GroupUIInfo CreateVirLabControlInfo(string path)
        {
            // Expects source and title joined by a pipe, e.g. lab.dat|lab.swf. Any other number of
            // parts leaves both empty, so the extension is empty and the non-Flash branch is taken
            // with blank source and title.
            var paths = path.Split('|');
            string file1 = string.Empty;
            string file2 = string.Empty;
            if (paths.Count() == 2)
            {
                file1 = paths[0];
                file2 = paths[1];
            }
            string ext = Path.GetExtension(file2);
            // The check is case-sensitive on the second part: x|y.swf builds a Flash controller,
            // while x|y.SWF falls through to a third-party process controller.
            if (ext.Equals(".swf"))
            {
                FlashControlInfo flashController = new FlashControlInfo();
                flashController.PageInfo = pageInfo;
                // The tiny style is set or added, so it ends as false whether or not the
                // controller already defined it; every builder except the curtain does the same.
                if (flashController.StylesCollection.ContainsKey("tiny"))
                {
                    flashController.StylesCollection["tiny"] = "false";
                }
                else
                {
                    flashController.StylesCollection.Add("tiny", "false");
                }
                FlashInfo flash = new FlashInfo();
                // The first part is used as the source exactly as given; unlike the file-based
                // builders it is not copied into the media folder.
                flash.Source = file1;
                flash.Title = file2;
                //数据处理
                EventInfo opendEvent = new EventInfo(GroupUIType.Flash);
                // Open and close events pair the zoomin_anim and zoomout_anim styles; every
                // builder that adds events uses this same pair.
                opendEvent.Action = "opened";
                opendEvent.Style = "zoomin_anim";

                EventInfo closedEvent = new EventInfo(GroupUIType.Flash);
                closedEvent.Action = "closed";
                closedEvent.Style = "zoomout_anim";

                //布局方式
                LayoutInfo pop = new LayoutInfo(LayoutType.Absolute);
                // Absolute layout with the pop style, used by every builder except the curtain.
                pop.SetStyle("pop");

                //组件集合添加组建
                flashController.ControlInfos.Add(flash);

                //事件集合添加控件了事加载端
                flashController.Events.Add(opendEvent);
                flashController.Events.Add(closedEvent);

                //布局方式选择浮窗
                flashController.Layout = pop;
                flashController.Id = CreateId(file2, WidgetType.VirLabResource);
                return flashController;
            }
            else
            {
                Process3rdInfo flashController = new Process3rdInfo();
                flashController.PageInfo = pageInfo;
                if (flashController.StylesCollection.ContainsKey("tiny"))
                {
                    flashController.StylesCollection["tiny"] = "false";
                }
                else
                {
                    flashController.StylesCollection.Add("tiny", "false");
                }
                MediaFileInfo flash = new MediaFileInfo();
                flash.Source = file1;
                flash.Title = file2;
                LayoutInfo pop = new LayoutInfo(LayoutType.Absolute);
                pop.SetStyle("pop");

                //组件集合添加组建
                flashController.ControlInfos.Add(flash);

                //布局方式选择浮窗
                flashController.Layout = pop;
                // Unlike CreateProc3rdControlInfo, this branch sets a Title, sets no RealPath and
                // copies nothing; like it, it adds no open or close events.
                flashController.Id = CreateId(file2, WidgetType.VirLabResource);
                return flashController;
            }
        }
        /// <summary>
        /// 三星word生成
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private FlashControlInfo CreateMattsControlInfo(string word)
        {
            FlashControlInfo flashController = new FlashControlInfo();
            flashController.PageInfo = pageInfo;
            if (flashController.StylesCollection.ContainsKey("tiny"))
            {
                flashController.StylesCollection["tiny"] = "false";
            }
            else
            {
                flashController.StylesCollection.Add("tiny", "false");
            }
            FlashInfo flash = new FlashInfo();
            // No file is involved: the source stays empty and the word itself becomes the title,
            // so nothing is copied to media.
            flash.Source = string.Empty;
            flash.Title = word;
            //数据处理
            EventInfo opendEvent = new EventInfo(GroupUIType.Flash);
            opendEvent.Action = "opened";
            opendEvent.Style = "zoomin_anim";

            EventInfo closedEvent = new EventInfo(GroupUIType.Flash);
            closedEvent.Action = "closed";
            closedEvent.Style = "zoomout_anim";

            //布局方式
            LayoutInfo pop = new LayoutInfo(LayoutType.Absolute);
            pop.SetStyle("pop");

            //组件集合添加组建
            flashController.ControlInfos.Add(flash);

            //事件集合添加控件了事加载端
            flashController.Events.Add(opendEvent);
            flashController.Events.Add(closedEvent);

            //布局方式选择浮窗
            flashController.Layout = pop;
            flashController.Id = CreateId(word, WidgetType.Matts);
            return flashController;
        }
        /// <summary>
        /// 图片信息
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private ImageControlInfo CreatImageControlInfo(string fileName, bool fromWebcam = false)
        {
            ImageControlInfo imageController = new ImageControlInfo();
            imageController.PageInfo = pageInfo;
            if (imageController.StylesCollection.ContainsKey("tiny"))
            {
                imageController.StylesCollection["tiny"] = "false";
            }
            else
            {
                imageController.StylesCollection.Add("tiny", "false");
            }
            ImageInfo image = new ImageInfo();
            // Webcam captures go through the same copy with a fixed base name. The title is taken
            // from the relative path, so it is the media file's name, not the source's.
            var img = this.MakeRelativePath(fileName, fromWebcam);
            image.Source = img;
            image.Title = Path.GetFileName(img);
            //数据处理
            EventInfo opendEvent = new EventInfo(GroupUIType.ImageCtrl);
            opendEvent.Action = "opened";
            opendEvent.Style = "zoomin_anim";

            EventInfo closedEvent = new EventInfo(GroupUIType.ImageCtrl);
            closedEvent.Action = "closed";
            closedEvent.Style = "zoomout_anim";

            //布局方式
            LayoutInfo pop = new LayoutInfo(LayoutType.Absolute);
            pop.SetStyle("pop");

            //组件集合添加组建
            imageController.ControlInfos.Add(image);

            //事件集合添加控件了事加载端
            imageController.Events.Add(opendEvent);
            imageController.Events.Add(closedEvent);

            //布局方式选择浮窗
            imageController.Layout = pop;
            // The id ignores fileName, so webcam and file images get the same ImageCtrl-prefixed
            // form.
            imageController.Id = CreateId(fileName, WidgetType.ImageCtrl);
            return imageController;
        }
        /// <summary>
        /// 音频UI信息
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private AudioControlInfo CreateAudioControlInfo(string fileName)
        {
            AudioControlInfo audioController = new AudioControlInfo();
            audioController.PageInfo = pageInfo;
            if (audioController.StylesCollection.ContainsKey("tiny"))
            {
                audioController.StylesCollection["tiny"] = "false";
            }
            else
            {
                audioController.StylesCollection.Add("tiny", "false");
            }
            AudioInfo audio = new AudioInfo();
            audio.Source = this.MakeRelativePath(fileName);
            // The title is the original file name, independent of whatever name the copy received
            // in the media folder.
            audio.Title = Path.GetFileName(fileName);

            //布局方式
            LayoutInfo pop = new LayoutInfo(LayoutType.Absolute);
            pop.SetStyle("pop");

            //组件集合添加组建
            audioController.ControlInfos.Add(audio);

            //布局方式选择浮窗
            audioController.Layout = pop;
            audioController.Id = CreateId(fileName, WidgetType.Audio);
            return audioController;
        }
        /// <summary>
        /// 视频UI信息
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private VideoControlInfo CreateVideoControlInfo(string fileName)
        {
            VideoControlInfo videoController = new VideoControlInfo();
            videoController.PageInfo = pageInfo;
            if (videoController.StylesCollection.ContainsKey("tiny"))
            {
                videoController.StylesCollection["tiny"] = "false";
            }
            else
            {
                videoController.StylesCollection.Add("tiny", "false");
            }
            VideoInfo video = new VideoInfo();
            // Copied into media like audio; the title keeps the source file name and the events
            // carry the Video type.
            video.Source = this.MakeRelativePath(fileName);
            video.Title = Path.GetFileName(fileName);
            //数据处理
            EventInfo opendEvent = new EventInfo(GroupUIType.Video);
            opendEvent.Action = "opened";
            opendEvent.Style = "zoomin_anim";

            EventInfo closedEvent = new EventInfo(GroupUIType.Video);
            closedEvent.Action = "closed";
            closedEvent.Style = "zoomout_anim";
            //布局方式
            LayoutInfo pop = new LayoutInfo(LayoutType.Absolute);
            pop.SetStyle("pop");
            //组件集合添加组建
            videoController.ControlInfos.Add(video);

            //事件集合添加控件了事加载端
            videoController.Events.Add(opendEvent);
            videoController.Events.Add(closedEvent);

            //布局方式选择浮窗
            videoController.Layout = pop;
            videoController.Id = CreateId(fileName, WidgetType.Video);
            return videoController;
        }

        /// <summary>
        /// FLASH控件属性
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private FlashControlInfo CreateFlashControlInfo(string fileName)
        {
            FlashControlInfo flashController = new FlashControlInfo();
            flashController.PageInfo = pageInfo;
            if (flashController.StylesCollection.ContainsKey("tiny"))
            {
                flashController.StylesCollection["tiny"] = "false";
            }
            else
            {
                flashController.StylesCollection.Add("tiny", "false");
            }
            FlashInfo flash = new FlashInfo();
            // Local Flash files are copied into media, unlike the Matts and VirLab Flash
            // controllers, whose source is an empty string or a given path.
            flash.Source = this.MakeRelativePath(fileName);
            flash.Title = Path.GetFileName(fileName);
            //数据处理
            EventInfo opendEvent = new EventInfo(GroupUIType.Flash);
            opendEvent.Action = "opened";
            opendEvent.Style = "zoomin_anim";

            EventInfo closedEvent = new EventInfo(GroupUIType.Flash);
            closedEvent.Action = "closed";
            closedEvent.Style = "zoomout_anim";

            //布局方式
            LayoutInfo pop = new LayoutInfo(LayoutType.Absolute);
            pop.SetStyle("pop");

            //组件集合添加组建
            flashController.ControlInfos.Add(flash);

            //事件集合添加控件了事加载端
            flashController.Events.Add(opendEvent);
            flashController.Events.Add(closedEvent);

            //布局方式选择浮窗
            flashController.Layout = pop;
            flashController.Id = CreateId(fileName, WidgetType.Flash);
            return flashController;
        }
        /// <summary>
        /// 备忘录
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private NoteControlInfo CreateNoteControlInfo(string fileName)
        {
            NoteControlInfo notePadController = new NoteControlInfo();
            notePadController.PageInfo = pageInfo;
            if (notePadController.StylesCollection.ContainsKey("tiny"))
            {
                notePadController.StylesCollection["tiny"] = "false";
            }
            else
            {
                notePadController.StylesCollection.Add("tiny", "false");
            }
            NoteInfo notePad = new NoteInfo();
            // Source points at the copy in media, not at the original note file.
            notePad.Source = this.MakeRelativePath(fileName);
            // The title drops the extension. As in every widget, the open and close events carry
            // the widget's own type, the one its animation styles are registered under.
            notePad.Title = Path.GetFileNameWithoutExtension(fileName);
            //数据处理
            EventInfo opendEvent = new EventInfo(GroupUIType.Note);
            opendEvent.Action = "opened";
            opendEvent.Style = "zoomin_anim";

            EventInfo closedEvent = new EventInfo(GroupUIType.Note);
            closedEvent.Action = "closed";
            closedEvent.Style = "zoomout_anim";

            //布局方式
            LayoutInfo pop = new LayoutInfo(LayoutType.Absolute);
            pop.SetStyle("pop");

            //组件集合添加组建
            notePadController.ControlInfos.Add(notePad);

            //事件集合添加控件了事加载端
            notePadController.Events.Add(opendEvent);
            notePadController.Events.Add(closedEvent);

            //布局方式选择浮窗
            notePadController.Layout = pop;
            notePadController.Id = CreateId(fileName, WidgetType.Note);
            return notePadController;
        }     
        /// <summary>
        /// 幕布UI信息
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private FadeCurtainControlInfo CreateFadeCurtainControlInfo(string fileName)
        {
            FadeCurtainControlInfo fadeCurtain = new FadeCurtainControlInfo();
            fadeCurtain.PageInfo = pageInfo;
            FadeCurtainInfo curtain = new FadeCurtainInfo();
            // Strips everything from the last dot on, e.g. res/sky.curtain becomes res/sky. A name
            // without any dot makes LastIndexOf return -1 and Remove throw. A dot found only in a
            // folder name cuts the path there.
            fileName = fileName.Remove(fileName.LastIndexOf("."));
            // The stripped path is stored as is, neither copied to media nor made relative, and
            // the title is its last segment.
            curtain.Source = fileName;
            curtain.Title = Path.GetFileName(fileName);
            // Curtains set an isShow style to true instead of the tiny style the other builders
            // set.
            if (fadeCurtain.StylesCollection.ContainsKey("isShow"))
            {
                fadeCurtain.StylesCollection["isShow"] = "true";
            }
            else
            {
                fadeCurtain.StylesCollection.Add("isShow", "true");
            }
            //布局方式
            LayoutInfo innersize = new LayoutInfo(LayoutType.Absolute);
            // The inside layout style replaces pop, and no open or close events are added.
            innersize.SetStyle("inside");

            //组件集合添加组建
            fadeCurtain.ControlInfos.Add(curtain);

            //布局方式选择浮窗
            fadeCurtain.Layout = innersize;
            fadeCurtain.Id = CreateId(fileName, WidgetType.FadeCurtain);
            return fadeCurtain;
        }
        /// <summary>
        /// 拿到地图对象个性化属性
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private GeoPadControlInfo CreateGeoPadControlInfo(string fileName)
        {
            GeoPadControlInfo geoPadController = new GeoPadControlInfo();
            geoPadController.PageInfo = pageInfo;
            if (geoPadController.StylesCollection.ContainsKey("tiny"))
            {
                geoPadController.StylesCollection["tiny"] = "false";
            }
            else
            {
                geoPadController.StylesCollection.Add("tiny", "false");
            }
            GeoPadInfo geoPad = new GeoPadInfo();
            // Copied like other media; like audio it gets no animation events.
            geoPad.Source = this.MakeRelativePath(fileName);
            geoPad.Title = Path.GetFileName(fileName);
            //布局方式
            LayoutInfo pop = new LayoutInfo(LayoutType.Absolute);
            pop.SetStyle("pop");
            //组件集合添加组建
            geoPadController.ControlInfos.Add(geoPad);

            //布局方式选择浮窗
            geoPadController.Layout = pop;
            geoPadController.Id = CreateId(fileName, WidgetType.GeoPad);
            return geoPadController;
        }
        /// <summary>
        /// exe
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private Process3rdInfo CreateProc3rdControlInfo(string fileName)
        {
            Process3rdInfo proc = new Process3rdInfo();
            proc.PageInfo = pageInfo;
            if (proc.StylesCollection.ContainsKey("tiny"))
            {
                proc.StylesCollection["tiny"] = "false";
            }
            else
            {
                proc.StylesCollection.Add("tiny", "false");
            }
            MediaFileInfo process = new MediaFileInfo();
            // RealPath keeps the original location while Source points at the copy, and no Title
            // is set, unlike the other media builders.
            process.RealPath = fileName;
            process.Source = this.MakeRelativePath(fileName);

            //布局方式
            LayoutInfo pop = new LayoutInfo(LayoutType.Absolute);
            pop.SetStyle("pop");
            //组件集合添加组建
            proc.ControlInfos.Add(process);

            //布局方式选择浮窗
            proc.Layout = pop;
            proc.Id = CreateId(fileName, WidgetType.Proc3rd);
            return proc;
        }

        /// <summary>
        /// 生成Gallary控件信息UI
        /// </summary>
        /// <param name="fileName">文件路径</param>
        /// <returns></returns>
        private GalleryControlInfo CreateGalleryControlInfo(string fileName)
        {
            GalleryControlInfo galleryController = new GalleryControlInfo();
            galleryController.PageInfo = pageInfo;
            if (galleryController.StylesCollection.ContainsKey("tiny"))
            {
                galleryController.StylesCollection["tiny"] = "false";
            }
            else
            {
                galleryController.StylesCollection.Add("tiny", "false");
            }
            MediaFileInfo gallery = new MediaFileInfo();
            gallery.Source = this.MakeRelativePath(fileName);
            // The title is read from the original file's resource object, not from the copy, so
            // the original must still be readable after the copy.
            gallery.Title = ResourceAccess.GetResourceObject(fileName, true).IndexInfo.Title;

            //布局方式
            LayoutInfo pop = new LayoutInfo(LayoutType.Absolute);
            pop.SetStyle("pop");

            //数据处理
            EventInfo opendEvent = new EventInfo(GroupUIType.Gallery);
            opendEvent.Action = "opened";
            opendEvent.Style = "zoomin_anim";

            EventInfo closedEvent = new EventInfo(GroupUIType.Gallery);
            closedEvent.Action = "closed";
            closedEvent.Style = "zoomout_anim";

            galleryController.Events.Add(opendEvent);
            galleryController.Events.Add(closedEvent);

            //组件集合添加组建
            galleryController.ControlInfos.Add(gallery);

            //布局方式选择浮窗
            galleryController.Layout = pop;
            galleryController.Id = CreateId(fileName, WidgetType.Gallery);
            return galleryController;
        }
        /// <summary>
        ///卡片式新增属性
        /// </summary>
        /// <param name="fileName">文件路径</param>
        /// <returns></returns>
        private EvaluateControlInfo CreateEvalControlInfo(string fileName, string title = "")
        {
            EvaluateControlInfo evalController = new EvaluateControlInfo();
            evalController.PageInfo = pageInfo;
            if (evalController.StylesCollection.ContainsKey("tiny"))
            {
                evalController.StylesCollection["tiny"] = "false";
            }
            else
            {
                evalController.StylesCollection.Add("tiny", "false");
            }
            MediaFileInfo eval = new MediaFileInfo();
            // An empty fileName skips the copy and leaves Source unset; Create relies on this for
            // class tests and poems, which pass the file name as the title instead.
            if (!string.IsNullOrEmpty(fileName))
                eval.Source = this.MakeRelativePath(fileName);
            // Without a title, the resource object at fileName supplies it; this is the path taken
            // for unknown cards.
            if (string.IsNullOrEmpty(title))
                eval.Title = ResourceAccess.GetResourceObject(fileName, true).IndexInfo.Title;
            else
                eval.Title = title;
            //数据处理
            EventInfo opendEvent = new EventInfo(GroupUIType.Evaluate);
            opendEvent.Action = "opened";
            opendEvent.Style = "zoomin_anim";

            EventInfo closedEvent = new EventInfo(GroupUIType.Evaluate);
            closedEvent.Action = "closed";
            closedEvent.Style = "zoomout_anim";

            //布局方式
            LayoutInfo pop = new LayoutInfo(LayoutType.Absolute);
            pop.SetStyle("pop");

            //组件集合添加组建
            evalController.ControlInfos.Add(eval);

            //事件集合添加控件了事加载端
            evalController.Events.Add(opendEvent);
            evalController.Events.Add(closedEvent);
            //布局方式选择浮窗
            evalController.Layout = pop;
            // The id always uses the Evaluate type, so poems, class tests and every card kind
            // share one prefix; callers set EvalCardType afterwards to tell them apart.
            evalController.Id = CreateId(fileName, WidgetType.Evaluate);
            return evalController;
        }
        /// <summary>
        /// 生成Gallery逻辑组件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private GroupUIInfo CreateGalleryWidget(string fileName)
        {
            // A pass-through to CreateGalleryControlInfo, returned as the base type for Create and
            // CreateUnkownCard.
            GalleryControlInfo card = CreateGalleryControlInfo(fileName);
            return card;
        }
        /// <summary>
        /// 未知卡片
        /// </summary>
        /// <returns></returns>
        private GroupUIInfo CreateUnkownCard(string fileName)
        {
            GroupUIInfo card = null;
            // Every type GetCardType can return is handled below: Gallery goes to the gallery
            // builder, and Poem, ClassTest, Evaluate and StandardCard go to the evaluation
            // builder, so card is assigned for each classification.
            Tuple<WidgetType, string> kv = GetCardType(fileName);
            if (kv.Item1 == WidgetType.Gallery)
                card = CreateGalleryWidget(fileName);
            else if (kv.Item1 == WidgetType.Evaluate || kv.Item1 == WidgetType.Poem ||
                kv.Item1 == WidgetType.ClassTest || kv.Item1 == WidgetType.StandardCard)
            {
                // The file is copied into media and its title read from its resource object; the
                // class name from GetCardType, e.g. situ or standardCard, becomes EvalCardType.
                var evalCard = CreateEvalControlInfo(fileName, "");
                evalCard.EvalCardType = kv.Item2;
                card=evalCard;
            }
            return card;
        }

        private Tuple<WidgetType,string> GetCardType(string cardFile)
        {
            // AdvancedCardClass in the card's index info is the first source of the class name.
            ResourceObject ro = ResourceAccess.GetResourceObject(cardFile, true);
            string cardClass = ro.IndexInfo.AdvancedCardClass;
            // When that is empty and extended info exists, the type of the first entry, converted
            // by ToString, is used instead.
            if (string.IsNullOrEmpty(cardClass) && ro.ExtendInfo != null && ro.ExtendInfo.Any())
            {
                cardClass = ro.ExtendInfo.FirstOrDefault().ExtendInfoType.ToString();
            }
            Tuple<WidgetType, string> kv;
            // Names are tested in this order through CardReader.IsClassNameEqual. cn_word,
            // en_word, immitate and situ all map to Evaluate and keep their own name as the second
            // item, e.g. situ gives (Evaluate, situ).
            if (CardReader.IsClassNameEqual(cardClass, "poem"))
                kv = new Tuple<WidgetType, string>(WidgetType.Poem, "poem");
            else if (CardReader.IsClassNameEqual(cardClass, "cn_word"))
                kv = new Tuple<WidgetType, string>(WidgetType.Evaluate, "cn_word");
            else if (CardReader.IsClassNameEqual(cardClass, "en_word"))
                kv = new Tuple<WidgetType, string>(WidgetType.Evaluate, "en_word");
            else if (CardReader.IsClassNameEqual(cardClass, "immitate"))
                kv = new Tuple<WidgetType, string>(WidgetType.Evaluate, "immitate");
            else if (CardReader.IsClassNameEqual(cardClass, "situ"))
                kv = new Tuple<WidgetType, string>(WidgetType.Evaluate, "situ");
            else if (CardReader.IsClassNameEqual(cardClass, "classtest"))
                kv = new Tuple<WidgetType, string>(WidgetType.ClassTest, "classtest");
            else if (CardReader.IsClassNameEqual(cardClass, "gallery"))
                kv = new Tuple<WidgetType, string>(WidgetType.Gallery, "gallery");
            else
                kv = new Tuple<WidgetType, string>(WidgetType.StandardCard, "standardCard");
            // Anything unmatched becomes (StandardCard, standardCard), so a pair is returned for
            // every class name.
            return kv;
        }
    }
}
