namespace Model
{
    /// <summary>
    /// 控件间消息通知
    /// </summary>
    public delegate object MessageNotifyHandler(object sender, string key, object value);
}
