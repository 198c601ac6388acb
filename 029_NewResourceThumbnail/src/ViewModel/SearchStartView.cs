/*
 * First step of the search chain: logs the start and passes both arguments unchanged to
 * nextStepView, which must be set beforehand.
 */
using System;

namespace NewResourceThumbnail.ViewModel
{
	/// <summary>
	/// 搜索起始搜索类
	/// </summary>
	public class SearchStartView : SearchElementViewBase
	{
		/// <summary>
		/// 当前步数
		/// </summary>
		public override Steps step { get { return Steps.SearchStartView; } }


		public override void Search(Object parasData, Object transData)
		{
			Logger.Log.Info("StartSearch!!!!!");
			//直接执行后继搜索
			nextStepView.Search(parasData, transData);
		}

	}
}
