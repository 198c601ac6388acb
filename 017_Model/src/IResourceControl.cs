using System;
using System.Windows.Input;
using System.Windows;

namespace Model
{
    /// <summary>
    /// Controls are disposable, so whoever removes one must dispose it.
    /// </summary>
    public interface IResourceControl : IDisposable
    {

        string Serialize();
        String Save( String path);
        String SaveID { get;set;}

        /// <summary>
        /// 内部宽度
        /// </summary>
        double InnerWidth { get;set;}

        /// <summary>
        /// 内部高度
        /// </summary>
        double InnerHeight { get;set;}

        /// <summary>
        /// 键盘消息
        /// </summary>
        /// <param name="e"></param>
        void DoPreviewKeyDownHandler(KeyEventArgs e);

        /// <summary>
        /// 控件间数据传递接口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        object OnMessageReceived(object sender, string key, object value);

        /// <summary>
        /// Handlers return a value. With several handlers attached, the invocation returns only the
        /// last handler's result.
        /// </summary>
        event MessageNotifyHandler MessageNofiying;

        event EventHandler<UserTrackArgs> UserTraking;

    }
}
