using System.Windows.Controls;

namespace EBookLib
{
    /// <summary>
    /// 热字分屏查看组件
    /// </summary>
    public class HotspotSplitView : ContentControl
    {
    }
}
