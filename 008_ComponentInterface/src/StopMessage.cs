/*
 * Three observer messages. Each keeps the object given to its constructor as Source and reports a
 * fixed id from ObserverMsg.
 */
namespace ComponentInterface
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// 清除所有媒体对象。
	/// </summary>
	public class StopMessage : IObserverMsg
	{
		public StopMessage(object src)
		{
			Source = src;
		}
		#region IObserverMsg Members

		/// <summary>
		/// Source has a public setter, so it can be changed after construction.
		/// </summary>
		public object Source
		{
			get ;set;
		}

		/// <summary>
		/// Every StopMessage reports id 3, whatever its Source.
		/// </summary>
		public int GetMsgType()
		{
			return ObserverMsg.StopMessageId;
		}

		#endregion
	}  
	/// <summary>
	/// 跳转到其他页面。
	/// </summary>
	public class ChangePageMessage : IObserverMsg
	{
		public ChangePageMessage(object src)
		{
			Source = src;
		}
		#region IObserverMsg Members

		public  object Source
		{			
			get;set;
		}

		public int GetMsgType()
		{
			return ObserverMsg.ChangePageMessageId;
		}

		#endregion
	}  
	
	/// <summary>
	/// 关闭媒体。
	/// </summary>
	public class CloseMediaCtrl : IObserverMsg
	{
		public CloseMediaCtrl(object src)
		{
			Source = src;
		}
		#region IObserverMsg Members

		public object Source
		{
			get;set;
		}

		public int GetMsgType()
		{
			return ObserverMsg.CloseMediaCtrlId;
		}

		#endregion
	}
}
