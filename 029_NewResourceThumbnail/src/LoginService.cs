/*
 * Shows a modal login dialog and reports whether the user confirmed it. Login picks the
 * school-server dialog when school-based resources are available and the cloud dialog otherwise,
 * and raises LoginSuccessEvent only on success. Both dialog methods follow one pattern: a worker
 * thread waits for the dialog's handle and opens the on-screen keyboard on the dialog's
 * dispatcher, SetWindowOwner ties the dialog to the main window, ShowDialog blocks until the
 * dialog closes, and all keyboards are closed afterwards. The shared instance is created on the
 * first read of Instance.
 */
using System;
using Utils;
using System.Windows;
using System.Diagnostics;
using System.Threading;
using ComponentBox;
using System.Windows.Threading;

namespace NewResourceThumbnail
{
    public class LoginService
    {
        #region 集团化&&校本

        // 处理Login事件 确定 返回true 取消 返回false
        public bool LoginSchoolServer()
        {
            bool? result = false;
            IntranetLoginControl intranetLogin = new IntranetLoginControl();

            // The worker polls every 100 ms and then uses Dispatcher.Invoke because the keyboard
            // has to be opened on the dialog's UI thread, which keeps pumping messages while
            // ShowDialog blocks.
            new Thread(new ThreadStart(() =>
            {
                while (intranetLogin.Handle == IntPtr.Zero)
                {
                    Thread.Sleep(100);
                }
                intranetLogin.Dispatcher.Invoke(new Action(() =>
                {
                    IMEHelper.Instance.OpenScreenKeyboard(intranetLogin.Handle, null);
                }), null);
            })).Start();

            SetWindowOwner(intranetLogin);
            result = intranetLogin.ShowDialog();
            intranetLogin.Close();
            IMEHelper.Instance.CloseAllKeyboard();
            // ShowDialog returns a nullable bool, and only true counts as confirmed, so both false
            // and null return false.
            if (result == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 启动登录
        /// </summary>
        /// <returns>成功登录返回true，取消登录返回false</returns>
        public bool LoginCloud()
        {
            bool? result = false;
            LoginControl login = new LoginControl();

            new Thread(new ThreadStart(() =>
                {
                    //界面加载完成才有Handle
                    while (login.Handle == IntPtr.Zero)
                    {
                        Thread.Sleep(100);
                    }
                    login.Dispatcher.Invoke(new Action(() =>
                    {
                        IMEHelper.Instance.OpenScreenKeyboard(login.Handle, null);
                    }), null);
                }
                )).Start();

            SetWindowOwner(login);
            result = login.ShowDialog();
            login.Close();
            IMEHelper.Instance.CloseAllKeyboard();
            if (result == true)
            {
                return true;
            }
            return false;
        }
        #endregion

        public bool Login()
        {
            bool loginResult = false;
            if (ResourceIO.ResourceAccess.IsSchoolBasedResourcesAvailable())
            {
                loginResult = LoginSchoolServer();
            }
            else
            {
                loginResult = LoginCloud();
            }
            
            if (loginResult)
            {
                new EventArgs().Raise(this, ref LoginSuccessEvent);
            }

            return loginResult;
        }

        /// <summary>
        /// Looks up a top-level window whose title equals the process name. When one is found, it
        /// becomes the dialog's native owner, and SetWindowPos places it directly below the
        /// dialog's handle in z-order. For window types other than the two login controls, the
        /// insert-after handle stays zero. If no window matches, neither the owner nor the z-order
        /// changes.
        /// </summary>
        private void SetWindowOwner(Window loginControl)
        {
            IntPtr pMainWindow = NativeMethods.FindWindow(null, Process.GetCurrentProcess().ProcessName);             //获取到主进程窗体句柄 
            IntPtr pTopMainWindow = IntPtr.Zero;
            if (loginControl is LoginControl)
            {
                pTopMainWindow = (loginControl as LoginControl).Handle;
            }
            else if (loginControl is IntranetLoginControl)
            {
                pTopMainWindow = (loginControl as IntranetLoginControl).Handle;
            }

            System.Windows.Interop.WindowInteropHelper loginWindow = new System.Windows.Interop.WindowInteropHelper(loginControl);
            if (pMainWindow != IntPtr.Zero)
            {
                loginWindow.Owner = pMainWindow;
                NativeMethods.SetWindowPos(pMainWindow, pTopMainWindow, 0, 0, 0, 0, 3u); //SWP_NOSIZE | SWP_NOMOVE
            }
        }

        private static LoginService instance;
        public static LoginService Instance
        {
            get {
                if (instance == null)
                {
                    instance = new LoginService();
                }
                return instance;
            }
        }

        public event EventHandler LoginSuccessEvent;
    }
}
