/*
 * Keeps a sliding window of decoded page background images around the current page index and loads
 * missing ones, either inline or by posting work through CacheService. The window covers mSize
 * pages starting at mCurrentIndex - mSize/2 + 1, and a page's slot is its index minus that start.
 * SetCurrentIndex shifts the existing slots so that pages still in view keep their images.
 * LoadBitmap resolves the background file next to the page's XAML and hands it to OnLoadBitmap,
 * which decodes, freezes and stores the image under a lock, then sets the control's background on
 * its dispatcher.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Model;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Threading;
using ComponentInterface;

namespace EBookLib
{
    /// <summary>
    /// 位图缓存
    /// </summary>
    public class CacheBitmap
    {
        #region 内部变量

        private int mBitmapWidth;
        private int mBitmapHeigth;
        private int mCurrentIndex;

        /// <summary>
        /// 缓存大小
        /// </summary>
        private int mSize;

        /// <summary>
        /// 图片缓存/双页视图为[0,1,2,3]
        /// </summary>
        private BitmapImage[] mBitmapImages;

        /// <summary>
        /// Divisor for the decode size; 1 or less decodes at full resolution.
        /// </summary>
        private int mLowQuality = 1;

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="size">缓存大小</param>
        public CacheBitmap(int size)
        {
            // Odd sizes are rounded up so the window splits evenly around the current index, e.g.
            // 5 becomes 6.
            if (size % 2 == 1)
            {
                size++;
            }
            mSize = size;
            mBitmapImages = new BitmapImage[mSize];
            Clear();
        }

        /// <summary>
        /// 获取缓存的对象宽度高度信息
        /// </summary>
        /// <returns>宽度然后高度</returns>
        public System.Drawing.Size GetSize()
        {
            return new System.Drawing.Size(mBitmapWidth, mBitmapHeigth);
        }

        /// <summary>
        /// 清除缓存，不建议调用清理缓存
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < mSize; i++)
            {
                mBitmapImages[i] = null;
            }
        }

        public void SetLowQuality(int w, int h, int low)
        {
            mBitmapWidth = w;
            mBitmapHeigth = h;
            mLowQuality = low;
        }

        /// <summary>
        /// 设置当前缓存的index
        /// </summary>
        /// <param name="index"></param>
        public void SetCurrentIndex(int index)
        {
            if (index == mCurrentIndex)
            {
                return;
            }
            // With mSize 4 and current index 5, the old window is pages 4..7. Moving to 6 makes
            // the new window 5..8, so new slots 0..2 take old slots 1..3, and slot 3 (page 8) is
            // cleared.
            var headCount = mSize / 2;//保留头部的长度
            var oldKeyStart = mCurrentIndex - headCount + 1;//原先tag开始的位置
            var oldKeyEnd = mCurrentIndex + headCount;//原先tag结束的位置

            var newKeyStart = index - headCount + 1;//最新使用的索引的tag值

            lock (mBitmapImages)
            {
                // A snapshot is needed because shifting in place would overwrite slots before they
                // are read.
                BitmapImage[] oldBitmapImages = new BitmapImage[mSize];
                //copy原先的bitmapImage
                for (var i = 0; i < mSize; i++)
                {
                    oldBitmapImages[i] = mBitmapImages[i];
                }
                //遍历新的索引范围
                for (var i = 0; i < mSize; ++i)
                {
                    var newKey = i + newKeyStart;
                    if (newKey < oldKeyStart || newKey > oldKeyEnd)
                    {
                        mBitmapImages[i] = null;
                    }
                    else if (((newKey - oldKeyStart) >= 0) && ((newKey - oldKeyStart) < mSize))
                    {
                        mBitmapImages[i] = oldBitmapImages[newKey - oldKeyStart];
                    }
                }

                for (var i = 0; i < mSize; i++)
                {
                    oldBitmapImages[i] = null;
                }
                mCurrentIndex = index;
            }
        }

        /// <summary>
        ///  如果缓存中已存在，那么无需加载
        /// </summary>
        /// <param name="book"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public BitmapImage GetBitmap(Book book, BookPageInfo info)
        {
            // Pages outside the window give null; a cached hit returns the stored instance itself,
            // unlike LoadBitmap, which returns a clone.
            var start = mCurrentIndex - (mSize / 2) + 1;
            if (((info.PageIndex - start) < 0) || ((info.PageIndex - start) >= mSize))
            {
                return null;
            }
            if (null != mBitmapImages[info.PageIndex - start])
            {
                return mBitmapImages[info.PageIndex - start];
            }
            return null;
        }

        /// <summary>
        /// 装载图片，背景图片由后台线程进行负责
        /// </summary>
        /// <param name="book"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public BitmapImage LoadBitmap(BookPageControl ctrl, Book book, BookPageInfo info, bool isSync)
        {
            var start = mCurrentIndex - (mSize / 2) + 1;
            if (((info.PageIndex - start) < 0) || ((info.PageIndex - start) >= mSize))
            {
                return null;
            }
            if (null != mBitmapImages[info.PageIndex - start])
            {
                return mBitmapImages[info.PageIndex - start].Clone();
            }
            // A page without a background gets a white brush and no image.
            if (string.IsNullOrEmpty(info.Background))
            {
                ctrl.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
                return null;
            }
            // The background name is resolved relative to the folder of the page's XAML file.
            var dir = Path.GetDirectoryName(book.GetPageXaml(info.PageIndex));
            var background = Path.Combine(dir, info.Background);
            if (isSync)
            {
                // The synchronous path runs the loader inline with a null sender, then reads the
                // slot it may have filled. The isSync check inside the loader skips the AsyncTask
                // lookup on that null sender.
                OnLoadBitmap(null, new RoutedEventArgs(null, new object[] { ctrl, background, info.PageIndex, isSync }));
                if (null != mBitmapImages[info.PageIndex - start])
                {
                    return mBitmapImages[info.PageIndex - start].Clone();
                }
                return null;
            }
            // On the asynchronous path the call returns null at once; the control's background is
            // set later, when the posted work finishes.
            CacheService.PostHandle(new RoutedEventArgs(null, new object[] { ctrl, background, info.PageIndex, isSync }), OnLoadBitmap);
            return null;
        }

        private void OnLoadBitmap(Object sender, RoutedEventArgs args)
        {
            // Source holds the control, path, page index and isSync; shorter lists are ignored.
            var list = args.Source as object[];
            if (null == list || list.Length < 4)
            {
                return;
            }
            var isSync = (bool)list[3];
            try
            {
                // A missing file falls back to a white background, still marshalled onto the
                // control's dispatcher.
                if (!File.Exists(list[1].ToString()))
                {
                    ((BookPageControl)list[0]).Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Asynchronous results are dropped when the index AsyncTask reports for
                        // this sender no longer matches CacheService.CurrentIndex().
                        if (!isSync && AsyncTask.GetCurrentIndex(sender) != CacheService.CurrentIndex())
                        {
                            return;
                        }
                        ((BookPageControl)list[0]).Background = new SolidColorBrush(System.Windows.Media.Colors.White);
                    }));
                    return;
                }
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(list[1].ToString(), UriKind.RelativeOrAbsolute);
                // OnLoad reads the whole file during EndInit, and Freeze lets an image created on
                // this thread be used on the UI thread.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                if (mLowQuality > 1)
                {
                    // E.g. 1024x768 with mLowQuality 2 decodes at 512x384.
                    bitmapImage.DecodePixelHeight = mBitmapHeigth / mLowQuality;
                    bitmapImage.DecodePixelWidth = mBitmapWidth / mLowQuality;
                }
                bitmapImage.EndInit();
                bitmapImage.Freeze();
                lock (mBitmapImages)
                {
                    // The slot is recomputed under the lock from the current window, because
                    // SetCurrentIndex may have shifted it after the load was posted. Pages that
                    // have left the window are not stored.
                    var slot = (int)list[2] - (mCurrentIndex - (mSize / 2) + 1);
                    if (slot >= 0 && slot < mSize)
                    {
                        mBitmapImages[slot] = bitmapImage;
                    }
                }
                ((BookPageControl)list[0]).Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!isSync && AsyncTask.GetCurrentIndex(sender) != CacheService.CurrentIndex())
                    {
                        return;
                    }
                    ((BookPageControl)list[0]).Background = new ImageBrush(bitmapImage.Clone());
                }));
            }
            catch (Exception e)
            {
                // Failures while checking or decoding are only written to the console, and nothing
                // is stored or dispatched.
                Console.WriteLine(string.Format("Can not load HotspotControl backgroud image!:{0}", e.Message));
            }
        }
    }
}
