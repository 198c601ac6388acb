/*
 * Hooks the app domain's and the WPF dispatcher's unhandled-exception events so that a crash
 * reaching either one is logged, along with its direct inner exception when there is one. Only the
 * dispatcher handler marks the exception as handled, which lets the UI thread keep running; the
 * domain handler only logs.
 */
using System;
using System.Windows;

namespace EBookLib
{
    public static class AppExceptionHandler
    {
        public static void InitializeExceptionHandling(Application application)
        {
            // Each call adds both handlers again, so calling this more than once logs every crash
            // repeatedly.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            application.DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception; in that case nothing is logged.
            var exception = e.ExceptionObject as Exception;
            if (exception != null)
            {
                Utils.LogUtil.Log.Error(string.Format("Ops,EBook crash! CurrentDomain_UnhandledException, message:{0}", exception.Message), exception);
                if (exception.InnerException != null)
                {
                    Utils.LogUtil.Log.Error(string.Format("InnerException, message:{0}", exception.InnerException.Message), exception.InnerException);
                }
            }
        }

        private static void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Utils.LogUtil.Log.Error(string.Format("Ops,EBook crash! App_DispatcherUnhandledException,message:{0}", e.Exception.Message), e.Exception);
            if (e.Exception.InnerException != null)
            {
                Utils.LogUtil.Log.Error(string.Format("InnerException, message:{0}", e.Exception.InnerException.Message), e.Exception.InnerException);
            }
            e.Handled = true;
        }
    }
}
