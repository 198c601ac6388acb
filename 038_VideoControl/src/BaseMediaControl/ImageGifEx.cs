using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace BaseMediaControl
{
    /// <summary>
    /// An image that shows a bitmap (SetImage) or a GIF file (Source), whose frames it plays in a
    /// loop at the delays the file gives.
    /// </summary>
    public class ImageGifEx : Image
    {
        private string mSource;

        /// <summary>
        /// Path of the GIF file shown.
        /// </summary>
        public new string Source
        {
            get { return mSource; }
            set
            {
                mSource = value;
                BeginAnimation(Image.SourceProperty, null);
                byte[] data = File.ReadAllBytes(value);
                GifBitmapDecoder decoder = new GifBitmapDecoder(new MemoryStream(data), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                base.Source = decoder.Frames[0];
                if (decoder.Frames.Count < 2)
                {
                    return;
                }
                ObjectAnimationUsingKeyFrames anim = new ObjectAnimationUsingKeyFrames();
                TimeSpan time = TimeSpan.Zero;
                foreach (BitmapFrame frame in decoder.Frames)
                {
                    anim.KeyFrames.Add(new DiscreteObjectKeyFrame(frame, KeyTime.FromTimeSpan(time)));
                    time += TimeSpan.FromMilliseconds(GetDelay(frame));
                }
                anim.Duration = time;
                anim.RepeatBehavior = RepeatBehavior.Forever;
                BeginAnimation(Image.SourceProperty, anim);
            }
        }

        public void SetImage(BitmapSource image)
        {
            mSource = null;
            BeginAnimation(Image.SourceProperty, null);
            base.Source = image;
        }

        /// <summary>
        /// The frame's delay in ms (the GIF stores hundredths of a second); 100 ms when unset.
        /// </summary>
        private static int GetDelay(BitmapFrame frame)
        {
            BitmapMetadata meta = frame.Metadata as BitmapMetadata;
            object delay = meta != null && meta.ContainsQuery("/grctlext/Delay") ? meta.GetQuery("/grctlext/Delay") : null;
            int ms = delay == null ? 0 : Convert.ToInt32(delay) * 10;
            return ms > 0 ? ms : 100;
        }
    }
}
