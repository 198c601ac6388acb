/*
 * Loads resource item icons off the UI thread and shows them in WPF Image elements, recording
 * progress in a read-only attached LoadState property. A single lazily created instance owns a
 * frozen loading image, a frozen error image and one shared spinning transform. LoadImageAsync
 * starts a worker thread for each call. That thread posts the loading image and spinner to the
 * image's dispatcher, computes the icon, posts the result or the error image, and finally posts
 * removal of the spinner. A background loop also serves a locked request list one task at a time,
 * paced by an auto-reset event.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Logger;

namespace NewResourceThumbnail.Common
{
    internal sealed class ItemIconLoader
    {
        #region Fields

        /// <summary>
        /// Registered read-only, so only code holding this private key can change the state, which
        /// here means SetImageLoadState; everyone else reads it through GetImageLoadState or
        /// LoadStateProperty.
        /// </summary>
        private static readonly DependencyPropertyKey LoadStatePropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("LoadState",
                typeof (IconLoadState), typeof (ItemIconLoader), new PropertyMetadata());

        /// <summary>
        /// Public identifier of the attached property, for bindings and triggers that watch the
        /// load state.
        /// </summary>
        public static readonly DependencyProperty LoadStateProperty = LoadStatePropertyKey.DependencyProperty;

        private readonly ImageSource _errorThumbnail;
        /// <summary>
        /// Pending requests taken from index 0 by LoadImage. Every access locks the list itself,
        /// because the loop runs on its own thread while the Clear methods run on callers' threads.
        /// </summary>
        private readonly List<ImageRequestTask> _imageRequestList = new List<ImageRequestTask>();
        /// <summary>
        /// One transform instance shared by every loading image, so all spinners turn in step; the
        /// reset code compares against this exact instance.
        /// </summary>
        private readonly TransformGroup _loadingAnimationTransform;
        private readonly ImageSource _loadingImage;
        private static ItemIconLoader _instance;

        #endregion

        #region Methods

        /// <summary>
        /// Lets designers offer LoadState only on Image elements.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof (Image))]
        public static IconLoadState GetImageLoadState(Image image)
        {
            return (IconLoadState) image.GetValue(LoadStateProperty);
        }

        private static void SetImageLoadState(Image image, IconLoadState value)
        {
            // Must write through the key because the property is read-only. It must also run on
            // the image's dispatcher thread, which is why every caller reaches it through
            // Dispatcher.Invoke or BeginInvoke.
            image.SetValue(LoadStatePropertyKey, value);
        }

        /// <summary>
        /// Auto-reset: each Set releases one WaitOne in LoadImage and then closes again. It starts
        /// unsignaled and is set only after a task's result has been applied on the UI thread.
        /// </summary>
        private AutoResetEvent _imageLoadEvent = new AutoResetEvent(false);

        /// <summary>
        /// Builds all shared visuals before starting the loader thread, so LoadImage never reads an
        /// unassigned image or transform.
        /// </summary>
        private ItemIconLoader()
        {
            // Background, so it does not keep the process alive; below-normal priority, so icon
            // work yields to other threads.
            var loaderThread = new Thread(LoadImage)
            {
                IsBackground = true,
                Priority = ThreadPriority.BelowNormal
            };

            var resourceDictionary = new ResourceDictionary();
            // Relative pack URI into the helper's assembly; the dictionary supplies the ImageError
            // drawing used as the error thumbnail.
            resourceDictionary.Source = new System.Uri(string.Format("{0};component/Resources/ImageIconResource.xaml", ResourceItemIconHelper.AssemblyName), System.UriKind.Relative);
            _loadingImage =
                new BitmapImage(
                    new System.Uri(
                        string.Format(@"pack://application:,,,/{0};component/Images/loading.png",
                            ResourceItemIconHelper.AssemblyName), System.UriKind.Absolute));
            // Frozen, so one bitmap can be shared by many Image elements and read from any thread.
            _loadingImage.Freeze();

            _errorThumbnail = (DrawingImage)resourceDictionary["ImageError"];
            _errorThumbnail.Freeze();
            // The 0.5 scale shows the spinner at half size; skew and translate stay at identity,
            // and only the rotation is animated.
            var scaleTransform = new ScaleTransform(0.5, 0.5);
            var skewTransform = new SkewTransform(0, 0);
            var rotateTransform = new RotateTransform(0);
            var translateTransform = new TranslateTransform(0, 0);
            var transformGroup = new TransformGroup();
            transformGroup.Children.Add(scaleTransform);
            transformGroup.Children.Add(skewTransform);
            transformGroup.Children.Add(rotateTransform);
            transformGroup.Children.Add(translateTransform);
            // Turns the angle from 0 to 359 degrees over 1000 ms and repeats forever.
            var animation = new DoubleAnimation(0, 359, new System.TimeSpan(0, 0, 0, 0, 1000))
            {
                RepeatBehavior = RepeatBehavior.Forever
            };
            rotateTransform.BeginAnimation(RotateTransform.AngleProperty, animation);
            _loadingAnimationTransform = transformGroup;
            // Started last, after every field the loop reads has been assigned.
            loaderThread.Start();
        }

        /// <summary>
        /// Creates the single instance on first read; later reads return the same object, so the
        /// constructor's thread is started once.
        /// </summary>
        public static ItemIconLoader Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ItemIconLoader();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Endless worker loop: wait for the event, take the first request under the lock, then
        /// process it. If the list is empty, it goes straight back to waiting.
        /// </summary>
        private void LoadImage()
        {
            while (true)
            {
                _imageLoadEvent.WaitOne();

                ImageRequestTask task = null;

                lock (_imageRequestList)
                {
                    if (_imageRequestList.Count > 0)
                    {
                        var t = _imageRequestList[0];
                        task = t;
                        _imageRequestList.RemoveAt(0);
                    }
                }

                if (task != null)
                {
                    var image = task.Image;

                    // Invoke rather than BeginInvoke, so the Loading state is set before the slow
                    // icon lookup begins.
                    image.Dispatcher.Invoke(
                        new System.Action(() => { SetImageLoadState(image, IconLoadState.Loading); })
                        );

                    // Runs on the loader thread, off the UI thread; a null result is shown as the
                    // error thumbnail.
                    var bitmapSource = ResourceItemIconHelper.GetImageIcon(task.ResourceItem);
                    image.Dispatcher.BeginInvoke(
                        new System.Action(() =>
                        {
                            if (bitmapSource == null)
                            {
                                image.Source = _errorThumbnail;
                                SetImageLoadState(image, IconLoadState.Error);
                            }
                            else
                            {
                                image.Source = bitmapSource;
                                SetImageLoadState(image, IconLoadState.Completed);
                            }
                            // Removes the spinner only if this loader's transform is still
                            // applied, leaving any transform set elsewhere untouched.
                            if (image.RenderTransform == _loadingAnimationTransform)
                                image.RenderTransform = System.Windows.Media.Transform.Identity;
                            // Signals from the UI thread after the result is shown, releasing the
                            // next wait, so the list advances one task per completed display.
                            _imageLoadEvent.Set();
                        }));
                }
            }
        }

        /// <summary>
        /// Drops all pending requests; a task the loop has already taken still finishes.
        /// </summary>
        public void ClearAllTask()
        {
            lock (_imageRequestList)
            {
                _imageRequestList.Clear();
            }
        }

        public void ClearTaskByGroupId(int taskGroupID)
        {
            lock (_imageRequestList)
            {
                // Walks backwards so RemoveAt does not shift entries not yet checked. For example,
                // with groups [5,7,5] and id 5, index 2 and then index 0 are removed, leaving [7].
                for (int i = _imageRequestList.Count - 1; i > -1; i--)
                {
                    if (_imageRequestList[i].TaskGroupID == taskGroupID)
                    {
                        _imageRequestList.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Each call starts its own thread, so several icons can load in parallel, independently of
        /// the request list.
        /// </summary>
        public void LoadImageAsync(ResourceItem resourceItem, Image image, int taskGroupID)
        {
            // A null image returns with nothing posted and no state change.
            if (image == null) return;

            try
            {
                System.Threading.ThreadStart loadThumbnailThread = delegate()
                {
                    try
                    {
                        // Posted rather than invoked, so the worker does not wait for the UI.
                        // Posts at the same priority run in order, so the spinner appears before
                        // the result posted below.
                        image.Dispatcher.BeginInvoke(
                            new System.Action(() =>
                            {
                                //设置一个 loading 的效果
                                image.Source = _loadingImage;
                                // A centred origin makes the shared rotation spin about the middle
                                // of the image.
                                image.RenderTransformOrigin = new Point(0.5, 0.5);
                                image.RenderTransform = _loadingAnimationTransform;
                            }));

                        var bitmapSource = ResourceItemIconHelper.GetImageIcon(resourceItem);
                        image.Dispatcher.BeginInvoke(
                            new System.Action(() =>
                            {
                                if (bitmapSource == null)
                                {
                                    image.Source = _errorThumbnail;
                                    SetImageLoadState(image, IconLoadState.Error);
                                }
                                else
                                {
                                    image.Source = bitmapSource;
                                    SetImageLoadState(image, IconLoadState.Completed);
                                }
                            }));
                    }
                    catch (System.Exception ex)
                    {
                        // Failures in the icon lookup or in posting are logged, and the image is
                        // switched to the error icon.
                        Log.Error("loadThumbnailThread 线程内部错误Error[{0}].", ex.Message);
                        SetErrorIcon(image);
                    }
                    finally
                    {
                        // Runs on both success and failure, queuing the spinner removal after the
                        // result post.
                        SetImageRenderTransform(image);
                    }
                };

                // A new Thread is foreground by default, unlike the loader thread.
                var thread = new Thread(loadThumbnailThread);
                thread.Start();
            }
            catch (System.Exception e)
            {
                // Catches failures to create or start the thread itself.
                Log.Error("LoadImageAsync 异步获取缩略图错误Error[{0}].", e.Message);
                SetErrorIcon(image);
            }
        }

        /// <summary>
        /// Posts a check-and-reset, so only images still showing this loader's spinner get the
        /// identity transform.
        /// </summary>
        private void SetImageRenderTransform(Image image)
        {
            try
            {
                System.Action action =
                    () =>
                    {
                        if (image.RenderTransform == _loadingAnimationTransform)
                            image.RenderTransform = System.Windows.Media.Transform.Identity;
                    };

                image.Dispatcher.BeginInvoke(action);
            }
            catch (System.Exception e)
            {
                Log.Error("SetImageRender Error[{0}].", e.Message);
            }
        }

        private void SetErrorIcon(Image image)
        {
            try
            {
                // Queued before the source change, so the spinner is removed first.
                SetImageRenderTransform(image);

                System.Action action =
                    () =>
                    {
                        image.Source = _errorThumbnail;
                        SetImageLoadState(image, IconLoadState.Error);
                    };

                image.Dispatcher.BeginInvoke(action);
            }
            catch (System.Exception e)
            {
                Log.Error("SetErrorIcon Error[{0}].", e.Message);
            }
        }

        #endregion

        #region Enums

        /// <summary>
        /// Values run from 0 to 3; WatingForLoad is the zero value, so default(IconLoadState) gives
        /// it.
        /// </summary>
        internal enum IconLoadState
        {
            WatingForLoad = 0,
            Loading,
            Completed,
            Error,
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// One queued request: the item to render, the target Image, and the group id matched by
        /// ClearTaskByGroupId. Its properties are set only by the constructor.
        /// </summary>
        private class ImageRequestTask
        {
            public ImageRequestTask(ResourceItem resourceItem, Image image, int groupId)
            {
                ResourceItem = resourceItem;
                Image = image;
                TaskGroupID = groupId;
            }

            #region Properties

            public ResourceItem ResourceItem { get; private set; }

            public Image Image { get; private set; }

            public int TaskGroupID { get; private set; }

            #endregion
        }

        #endregion
    }
}
