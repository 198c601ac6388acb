/*
 * Integer ids that a message reports through GetMsgType, plus the message contract itself.
 * StopMessage, ChangePageMessage and CloseMediaCtrl use ids 3, 4 and 5.
 */
namespace ComponentInterface
{
	using System.Windows;
	using System.Windows.Controls;

    public static class ObserverMsg
    {
        public const int PauseMessageId = 1;
        public const int PauseMediaCtrlId = 2;
        public const int StopMessageId = 3;
        public const int ChangePageMessageId = 4;
        public const int CloseMediaCtrlId= 5;
    }
    /// <summary>
    /// 消息。
    /// </summary>
    public interface IObserverMsg
    {
        int GetMsgType();
		object Source { get; }
    }
}
