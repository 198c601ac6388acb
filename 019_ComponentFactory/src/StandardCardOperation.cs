/*
 * Connects a CardControl to the ways its media can be shown outside the card: full-screen video, a
 * larger video player, an enlarged image, an embedded document opened in its own program, and
 * http(s) links. Each viewer swaps the card's Content, keeping the card in CurrentCard and the old
 * content in content, and the matching close handler puts that content back. There is only one
 * saved card and content per instance, so a second viewer opened before the first closes
 * overwrites them. PackCard copies a card's folder into the temp area and packs it into a .scard
 * file, and two static helpers sort resource types into groups.
 */
using System;
using ResourceElementCtl;
using Model;
using VideoControl;
using System.IO;
using System.Diagnostics;
using Logger;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using Utils;
using System.Xml.Linq;
using DokanLib;
namespace ComponentFactory
{
    public class StandardCardOperation
    {
        /// <summary>
        /// Waits until the handle is signalled or the timeout in milliseconds runs out; it is used
        /// below to give a started program up to two seconds.
        /// </summary>
        [DllImport("Kernel32.dll")]
        public static extern Int64 WaitForSingleObject(Int32 hHandle, Int32 dwMilliseconds);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(Int32 hWnd, Int32 hWndInsertAfter, Int32 X, int Y, Int32 cx, int cy, uint uFlags);

        
        //控制设定图片一直在最前或取消置顶
        public const int HWND_TOPMOST = -1;

        /// <summary>
        /// Passed with SWP_NOMOVE so that SetWindowPos changes only the window's z-order and keeps
        /// its size and position.
        /// </summary>
        public const int SWP_NOSIZE = 0x0001;

        public const int SWP_NOMOVE = 0x0002;

        /// <summary>
        /// Must be set before any viewer opens, because the open and close handlers hide and show
        /// its close button.
        /// </summary>
        public AdvancedCardControlContainer ctl;
        private ResourceElementCtl.MediaBox oldMediaBox;

        private VideoControl.MediaControl mMedia;
        private VideoControl.ImageControl mImage;
        /// <summary>
        /// The card is fixed at 800 by 600. The handlers are added on every call, so calling this
        /// twice on one card attaches each of them twice.
        /// </summary>
        public void InitCard(CardControl card, ResourceObject resObj)
        {
            card.ResObject = resObj;
            card.DataBind(resObj);
            card.Width = 800;
            card.Height = 600;
            card.ShowImageOut += new EventHandler(ShowImgOut);
            card.OpenFileOuter += new EventHandler(OpenFileOut);
            card.OpenVideoOuter += new EventHandler(OpenVideoOut);            
            card.HyperlinkClick += new EventHandler(CardHyperlink);
            // Opens a second MediaBox on the same file in full screen and starts it at the old
            // box's current time; it pauses again if the old box was paused or stopped. The old
            // box is kept in oldMediaBox so the state can be copied back later.
            card.OnVideoFullScreen = (sender, e) =>
                {
                    try
                    {
                        oldMediaBox = sender as ResourceElementCtl.MediaBox;
                        MediaBox m = new MediaBox(oldMediaBox.FilePath,oldMediaBox.FileTitle,oldMediaBox.MediaFileType);
                        m.VideoCtrl.IsMediaFullScreen = true;
                        m.VideoCtrl.setFullScreenIcon(true);
                        m.VideoCtrl.OnFullScreen += new EventHandler(VideoCtrl_OnFullScreen);
                        oldMediaBox.VideoCtrl.IsMediaFullScreen = false;
                        oldMediaBox.VideoCtrl.setFullScreenIcon(false);
                        m.VideoCtrl.CurrentTime = oldMediaBox.VideoCtrl.CurrentTime;
                        CurrentCard = card;
                        content = CurrentCard.Content;
                        CurrentCard.Content = m;

                        m.IsPlayingFullScreen = true;
                        m.StartPlay();
                        if (oldMediaBox.VideoCtrl.State == MediaPlayState.Pause || oldMediaBox.VideoCtrl.State == MediaPlayState.Stop)
                        {
                            m.Pause();
                        }
                    }
                    catch (Exception err)
                    {
                        Log.Error("VideoFullScreen Error[{0}].", err.Message);
                    }
                };
        }

        /// <summary>
        /// Copies the full-screen player's time and play, stop or pause state back to the original
        /// box, stops the full-screen player, and restores the card's saved content; the sender
        /// must be a ResourceElementCtl.MediaControl.
        /// </summary>
        private void VideoCtrl_OnFullScreen(object sender, EventArgs e)
        {
            
            //异步操作，执行前判断是否老控件是否不为空
            if (null != oldMediaBox)
            {
                oldMediaBox.VideoCtrl.CurrentTime = (sender as ResourceElementCtl.MediaControl).CurrentTime;
                if ((sender as ResourceElementCtl.MediaControl).State == MediaPlayState.Play)
                    oldMediaBox.StartPlay();
                else if ((sender as ResourceElementCtl.MediaControl).State == MediaPlayState.Stop)
                    oldMediaBox.Stop();
                else
                    oldMediaBox.Pause();
            }

            (sender as ResourceElementCtl.MediaControl).Stop();
            CurrentCard.Content = content;
        }

        private void CardHyperlink(object sender, EventArgs e)
        {
            Uri uri;
            // Only absolute http or https addresses are passed to Process.Start; any other scheme
            // or an invalid URL is ignored.
            if (Uri.TryCreate((sender as HyperlinkControl).Url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(uri.AbsoluteUri);
            }
        }
        
        /// <summary>
        /// The sender must be a CardControl, because its ShowOutVideoFile is read straight away.
        /// </summary>
        private void OpenVideoOut(object sender, EventArgs e)
        {
            mMedia = new VideoControl.MediaControl();
            mMedia.PlayType = ComponentInterface.ViewPlayType.Card;
            CurrentCard = sender as CardControl;            
            mMedia.FileName = CurrentCard.ShowOutVideoFile;
            mMedia.IsMax = true;
            mMedia.AnimMin += new Action(VideoClosed);
            ctl.SetCloseBtnHidden();
            content = CurrentCard.Content;
            CurrentCard.Content = mMedia;
        }

        /// <summary>
        /// Unlike the other viewers, this does not set CurrentCard from the sender, so a card must
        /// already be stored there.
        /// </summary>
        private void CardVideoFullScreen(object sender, EventArgs e)
        {
            mMedia = new VideoControl.MediaControl();
            mMedia.FileName = ((MediaBox)sender).FilePath;
            mMedia.IsMax = true;
            mMedia.AnimMin += new Action(VideoClosed);
            ctl.SetCloseBtnHidden();
            content = CurrentCard.Content;
            CurrentCard.Content = mMedia;
            
        }

        private void VideoClosed()
        {
            mMedia.Stop();
            mMedia.IsMax = false;
            CurrentCard.Content = content;
            ctl.SetCloseBtnVisible();
        }

        /// <summary>
        /// On the first open, the document is copied into a new GUID-named folder under the temp
        /// path and DataContext remembers the copy, so later opens start that same copy.
        /// </summary>
        private void OpenFileOut(object sender, EventArgs e)
        {
            OleControl ole = sender as OleControl;
            if (null != ole)
            {

                string dir = System.Guid.NewGuid().ToString() + "-卡片文档";
                string tempDir = Path.Combine(DirectoryStructure.EBookTempPath, dir);
                string tempFile = string.Empty;
                if (null == ole.DataContext)
                {
                    Directory.CreateDirectory(tempDir);
                    tempFile = Path.Combine(tempDir, Path.GetFileName(ole.FileName));
                    File.Copy(ole.FileName, tempFile);
                    ole.DataContext = tempFile;
                }
                Process p = Process.Start(ole.DataContext.ToString());
                if (null != p)
                {
                    IntPtr ptr = p.Handle;
                    // The process handle becomes signalled when the process exits, so this waits
                    // at most 2000 ms so the program can create its main window before it is
                    // pinned on top.
                    Int64 i = WaitForSingleObject(ptr.ToInt32(), 2000);
                    Int32 m = p.MainWindowHandle.ToInt32();
                    if (0 != m)
                    {
                        SetWindowPos(m, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE);
                    }
                }
            }            
        }
        
        private void ShowImgOut(object sender, EventArgs e)
        {
            mImage = new VideoControl.ImageControl();
            CurrentCard = sender as CardControl;

            // Only the first image in the list is loaded; if the list is empty, an empty
            // ImageControl is shown.
            if (CurrentCard.ShowOutImageFile.Count>0)
                mImage.Load(CurrentCard.ShowOutImageFile[0].ToString());
            mImage.IsMax = true;
            mImage.SetExitBtnVisible();
            mImage.AnimMin += new Action(ImageClosed);
            ctl.SetCloseBtnHidden();
            content = CurrentCard.Content;
            CurrentCard.Content = mImage;
        }
        private void ImageClosed()
        {
            mImage.IsMax = false;
            ctl.SetCloseBtnVisible();
            CurrentCard.Content = content;
        }

        CardControl CurrentCard;

        object content;

        /// <summary>
        /// For an ID of 42 and a folder C:\x\card1, the folder is copied to temp\42\card1 and the
        /// package becomes temp\42\&lt;title&gt;.scard. In the title, '/' becomes '-' and the
        /// characters in the regex class are removed, so "A/B:C" gives "A-BC". An existing folder
        /// or package is reused as it is.
        /// </summary>
        public string PackCard(ResourceObject cardObj)
        {
            string dirPath = Path.Combine(DirectoryStructure.EBookTempPath, cardObj.IndexInfo.ID, new DirectoryInfo(cardObj.LocalFilePath).Name);
            if (!Directory.Exists(dirPath))
            {
                CommonFunction.CopyDir(new DirectoryInfo(cardObj.LocalFilePath).FullName, dirPath);
            }
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"[｛/\\:*?""<>|→｝]"); //定义一个Regex对象实例
            String mPackagePath = String.Format("{0}.scard", Path.Combine(new DirectoryInfo(dirPath).Parent.FullName, r.Replace(cardObj.IndexInfo.Title.Replace('/', '-'), string.Empty)));
            if (!File.Exists(mPackagePath))
            {
                DokanFile file = new DokanFile(mPackagePath, dirPath, true);
                file.Save(string.Empty,string.Empty);
            }
            return mPackagePath;
        }
        /// <summary>
        /// True only for the four teaching card types CARD, LESSON_MEMO, BASICCARD and
        /// CUSTOMIZECARD.
        /// </summary>
        public static bool IsTeachMaterialCard(ResourceObject resObj)
        {
            if (resObj.IndexInfo.ResourceType == ResourceType.CARD
                 || resObj.IndexInfo.ResourceType == ResourceType.LESSON_MEMO
                 || resObj.IndexInfo.ResourceType == ResourceType.BASICCARD
                 || resObj.IndexInfo.ResourceType == ResourceType.CUSTOMIZECARD)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// True only for the eight media and document types listed; card types return false.
        /// </summary>
        public static bool IsResourceCard(ResourceObject resObj)
        {
            if (resObj.IndexInfo.ResourceType == ResourceType.Package
                 || resObj.IndexInfo.ResourceType == ResourceType.Flash
                 || resObj.IndexInfo.ResourceType == ResourceType.Audio
                 || resObj.IndexInfo.ResourceType == ResourceType.Video
                 || resObj.IndexInfo.ResourceType == ResourceType.Image
                 || resObj.IndexInfo.ResourceType == ResourceType.Document
                 || resObj.IndexInfo.ResourceType == ResourceType.EBook
                 || resObj.IndexInfo.ResourceType == ResourceType.PPT)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
