/*
 * Keeps one process-wide map from audio file path to MediaPlayer, so media controls can find a
 * player again across page loads and unloads. Players are added once per path. A path marked
 * isolated by MediaToIsolated belongs to no loaded control, and its player is closed and dropped
 * by the cache itself when playback ends or fails. RemoveMedia closes a player and clears it from
 * both collections at once, whether or not it is isolated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace VideoControl
{
    public class AudioMediaCacheDict
    {
        /// <summary>
        /// sLockObj guards only the creation of the single instance; sRemoveMediaObj serializes the
        /// two removal paths.
        /// </summary>
        private static object sLockObj = new Object();//锁
        private static object sRemoveMediaObj = new Object();//锁
        private static AudioMediaCacheDict sCacheDict = null;
        private Dictionary<string, MediaPlayer> mAudioMediaDict;
        /// <summary>
        /// Paths whose controls have unloaded; entries are compared with
        /// MediaPlayer.Source.LocalPath.
        /// </summary>
        private List<string> mIsolatedPathList;

        private AudioMediaCacheDict()
        {
            mAudioMediaDict = new Dictionary<string, MediaPlayer>();
            mIsolatedPathList = new List<string>();
        }
        //获取唯一实例
        public static AudioMediaCacheDict GetInstance()
        {
            lock (sLockObj)
            {
                if (sCacheDict == null)
                {
                    sCacheDict = new AudioMediaCacheDict();
                }
                return sCacheDict;
            }
        }
        //缓存音频视频资源
        public void AddMedia(string path, MediaPlayer element)
        {
            // A second add for the same path is ignored, and the new player gets no cache
            // handlers; the first one stays cached.
            if (mAudioMediaDict.ContainsKey(path))
            {
                return;
            }
            element.MediaFailed += AudioPlayer_MediaFailed;
            element.MediaEnded += AudioPlayer_MediaEnded;

            mAudioMediaDict.Add(path, element);
        } 
        //根据Url地址获取资源
        public MediaPlayer GetMedia(string path)
        {
            // Null, empty or unknown paths all yield null, which callers treat as no player yet.
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (!mAudioMediaDict.ContainsKey(path))
            {
                return null;
            }

            return mAudioMediaDict[path];
        } 
        //添加孤立的音频视频
        public void MediaToIsolated(string path)
        {

            // Each path is listed once, so repeated unloads of the same clip add no duplicates.
            if (mIsolatedPathList.Contains(path))
            {
                return;
            }
            mIsolatedPathList.Add(path);
        }
        //播放结束后，移除孤立的音频视频
        private void AudioPlayer_MediaEnded(object sender, EventArgs e)
        {
            RemoveIsolatedMedia(sender as MediaPlayer);
        }
        //播放失败后，移除孤立的音频视频
        private void AudioPlayer_MediaFailed(object sender, EventArgs e)
        {
            RemoveIsolatedMedia(sender as MediaPlayer);
        }
        //移除单独的音频视频
        private void RemoveIsolatedMedia(MediaPlayer media)
        {
            lock (sRemoveMediaObj)
            {
                if (media == null)
                {
                    return;
                }

                // A player already removed, or never cached, is left untouched.
                if (!mAudioMediaDict.ContainsValue(media))
                {
                    return;
                }

                // A player whose path is not isolated still belongs to a loaded control, so it
                // stays cached after ending and can be replayed.
                if (!mIsolatedPathList.Contains(media.Source.LocalPath))
                {
                    return;
                }

                mAudioMediaDict.Remove(media.Source.LocalPath);
                mIsolatedPathList.Remove(media.Source.LocalPath);
                media.Close();
                media = null;
            }
        }
        //退出电子书时剩余的音频视频
        public void RemoveMedia(MediaPlayer media)
        {
            lock (sRemoveMediaObj)
            {
                if (media == null)
                {
                    return;
                }
                // Without a Source there is no path to clear, but the player is still closed
                // below.
                if (media.Source!=null)
                {
                    string path = media.Source.LocalPath;
                    if (mAudioMediaDict.ContainsValue(media))
                    {
                        mAudioMediaDict.Remove(path);
                    }
                    if (mIsolatedPathList.Contains(path))
                    {
                        mIsolatedPathList.Remove(path);
                    }
                }
                // Close runs even when the player was not in the cache.
                media.Close();
                media = null;
            }
        }
    }
}
