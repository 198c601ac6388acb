using System.Windows;
using Model;

namespace EBookLib
{
    /// <summary>
    /// 热点类
    /// </summary>
    public class HotspotClickedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="audioID"></param>
        /// <param name="languageID"></param>
        /// <param name="routedEvt"></param>
        /// <param name="source"></param>
        public HotspotClickedEventArgs(string audioID, int languageID, RoutedEvent routedEvt, object source)
            : base(routedEvt, source)
        {
            // Values are fixed at construction; the setters are private.
            this.AudioID = audioID;
            this.LanguageID = languageID;
        }

        /// <summary>
        /// 音频id
        /// </summary>
        public string AudioID { get; private set; }
        /// <summary>
        /// 语言id 
        /// </summary>
        public int LanguageID { get; private set; }
    }
}
