using System;

namespace NewResourceThumbnail
{
   /// <summary>
   /// PageIndex is set only for OpenJumpChild, OpenLocate and PreviewLocate. For other commands it
   /// keeps its default of 0.
   /// </summary>
   public class ChangePageEventArgs:EventArgs
   {
       // 切换画面 的命令类型
       public WhiteboardModel.ChangePageCmdType ChangePageCmd { get; set; }

       /// <summary>
       /// 如果ChangePageCmd为OpenJumpChild (打开跳转子窗口)
       ///                   OpenLocate    (打开某一页)
       ///                   PreviewLocate (双击预览某一页)
       /// 则会发送PageIndex
       /// 会显示第几页
       /// </summary>
       public int PageIndex { get; set; }
   }
}
