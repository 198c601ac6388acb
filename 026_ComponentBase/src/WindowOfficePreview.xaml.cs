/*
 * Shows a local HTML page from a FlexPaper folder under the current directory in a browser
 * control. It gives page script a COM-visible object through which the page can read the file
 * source passed to the constructor and close the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ComponentInterface;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace ComponentBase
{
    /// <summary>
    /// WindowOfficePreview.xaml 的交互逻辑
    /// </summary>
    public partial class WindowOfficePreview : Window
    {
        public string FileSource
        {
            get { return _fileSource; }
        }
        private string _fileSource = string.Empty;
        public WindowOfficePreview(string fileSource)
        {

            InitializeComponent();
            // Stored before Init, so the page script can fetch it through GetFileUrl once the page
            // has loaded.
            _fileSource = fileSource;
            Init();
        }

        private void Init()
        {
            //把Javascript可以调用的WPF类设置下去，这步很重要。
            WebBroswer.ObjectForScripting = new WPFPublicFunc(this);
            // Built from Environment.CurrentDirectory, so it depends on the process working
            // directory; if the page file is missing, the browser is left without a source.
            string filepath = string.Format("{0}/FlexPaper/FlexPaper.htm", Environment.CurrentDirectory);
            if (!string.IsNullOrEmpty(filepath) && System.IO.File.Exists(filepath))
            {
                WebBroswer.Source = new Uri(filepath);
            }
        }
        #region 试卷按钮事件


        /// <summary>
        /// 关闭按钮
        /// </summary>
        private void close_btn_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        #endregion

        /// <summary>
        /// 关闭窗体
        /// </summary>
        private void CloseWindow()
        {
            this.Close();
        }
    }

    /// <summary>
    /// 公开的方法
    /// </summary>
    [ComVisible(true)]
    public class WPFPublicFunc
    {
        /// <summary>
        /// ObjectForScripting requires a COM-visible class; page script calls these public methods
        /// as window.external.CloseWindow() and window.external.GetFileUrl().
        /// </summary>
        public WindowOfficePreview instance;
        public WPFPublicFunc(WindowOfficePreview instance)
        {
            this.instance = instance;
        }

        public void CloseWindow()
        {
            instance.Close();
        }

        public string GetFileUrl()
        {
            return instance.FileSource;
        }

    }
}
