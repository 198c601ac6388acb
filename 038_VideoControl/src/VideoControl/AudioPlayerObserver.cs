/*
 * Queues a playing audio player for release on page change after its control has unloaded. A
 * static list holds at most one pending observer per media path, because AddToList and
 * RemoveFromList compare observers by MediaPath. The owning control adds to the list on unload and
 * removes from it on reload. When the subject broadcasts a close, switch-page or change-page
 * message, Update stops the player, closes it through the cache and takes itself off both the
 * subject and the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using ComponentInterface;

namespace VideoControl
{
    public class AudioPlayerObserver:IObserver
    {
        /// <summary>
        /// Shared by all instances; entries are matched by MediaPath, not by reference.
        /// </summary>
        public static List<AudioPlayerObserver> AddInList = new List<AudioPlayerObserver>();
        MediaPlayer mPlayer=null;
        ISubject mSubject = null;
        public string MediaPath { get; private set; }

        public AudioPlayerObserver(MediaPlayer player, ISubject subject)
        {
            mPlayer = player;
            mSubject = subject;
            // The player must already have a Source, since its local path becomes the identity
            // used for matching.
            MediaPath = player.Source.LocalPath;
        }

        public bool AddToList()
        {
            // Contains with the comparer checks entries one by one by path, so a second observer
            // for the same clip is refused.
            if (AddInList.Contains(this, AudioPlayerObserverComparer.Default))
            {
                return false;
            }
            AddInList.Add(this);
            return true;
        }

        public bool RemoveFromList()
        {
            if (!AddInList.Contains(this, AudioPlayerObserverComparer.Default))
            {
                return false;
            }
            // List.Remove also uses the overridden Equals, so it removes the stored observer with
            // the same path even when this is a fresh instance.
            AddInList.Remove(this);

            return true;
        }

        public void Update()
        {
            MsgType msg = (MsgType)mSubject.Message.GetMsgType();

            switch (msg)
            {
                case MsgType.CloseMediaCtrl:
                case MsgType.SwitchPage:
                case MsgType.ChangePage:
                    // Stop comes first, then RemoveMedia closes the player and drops it from the
                    // cache.
                    if (mPlayer != null)
                    {
                        mPlayer.Stop();
                        AudioMediaCacheDict.GetInstance().RemoveMedia(mPlayer);
                    }
                    mSubject.RemoveObserver(this);
                    AddInList.Remove(this);
                    break;
                default:
                    break;
            }
            
        }

        public override bool Equals(object obj)
        {
            AudioPlayerObserver audioObsv = obj as AudioPlayerObserver;
            if (audioObsv == null)
            {
                return false;
            }
            else
            {
                // Two observers are equal when their media paths match exactly, using ordinal,
                // case-sensitive comparison.
                return MediaPath.Equals(audioObsv.MediaPath);
            }
        }
    }

    public class AudioPlayerObserverComparer : IEqualityComparer<AudioPlayerObserver>
    {
        public static AudioPlayerObserverComparer Default = new AudioPlayerObserverComparer();

        #region IEqualityComparer<AudioPlayerObserver> 成员

        public bool Equals(AudioPlayerObserver x, AudioPlayerObserver y)
        {
            // Delegates to the path-based Equals of x, so x must not be null.
            return x.Equals(y);
        }

        public int GetHashCode(AudioPlayerObserver obj)
        {
            return obj.GetHashCode();
        }

        #endregion
    }
}
