/*
 * Keeps shared references to the main window, its cover and progress grids, and the progress and
 * waiting controls, all reached through one lazily built instance that ProgressBarControl also
 * reads. Nothing here assigns those fields, so they stay null until startup code sets them, and
 * every method fails before then. Each method moves its visibility change onto the UI thread with
 * Dispatcher.Invoke, which blocks the caller until the change has run.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WhiteboardModel
{
    /// <summary>
    /// 页面常用控件
    /// </summary>
    public class MainWinElements
    {
        public Window MainWindow;
        public Grid ConverGrid;
        public Grid ProgressGrid;
        public ProgressBarControl ProgressCtrl;

        public Grid WaitingGrid;
        public WaitingControl WaitingCtrl; 

        private static MainWinElements _MainWinElements;
        /// <summary>
        /// Built on first read with no lock; every later read returns that same object.
        /// </summary>
        public static MainWinElements Instance
        {
            get
            {
                if (_MainWinElements == null)
                {
                    _MainWinElements = new MainWinElements();
                }
                return _MainWinElements;
            }
        }

        /// <summary>
        /// 显示遮罩层
        /// </summary>
        public void ShowCoverLayer()
        {
            try
            {
                // Uses ConverGrid's own dispatcher, so a null ConverGrid throws before dispatch
                // and ends up in the catch below as a logged error.
                ConverGrid.Dispatcher.Invoke((Action)delegate()
                {
                    this.ConverGrid.Visibility = System.Windows.Visibility.Visible;
                });
            }
            catch (Exception ex)
            {
                Logger.Log.Error("MainElements ShowCoverLayer 异常,Error[{0}].", ex.Message);
            }
        }

        /// <summary>
        /// 隐藏遮罩层
        /// </summary>
        public void HideConverLayer()
        {
            try
            {
                MainWindow.Dispatcher.Invoke((Action)delegate()
                {
                    this.ConverGrid.Visibility = System.Windows.Visibility.Collapsed;
                });
            }
            catch (Exception ex)
            {
                Logger.Log.Error("MainElements HideConverLayer 异常,Error[{0}].", ex.Message);
            }
        }

        /// <summary>
        /// 隐藏加载进度条
        /// </summary>
        public void  HideProgress()
        {
            // Unlike the two methods above, this one has no try/catch, so a null MainWindow or
            // ProgressCtrl throws to the caller. Hide runs inside this delegate and also collapses
            // the progress grid and clears the status text.
            Instance.MainWindow.Dispatcher.Invoke((Action)delegate()
            {
                 ConverGrid.Visibility = System.Windows.Visibility.Collapsed;
                Instance.ProgressCtrl.Hide();
            });

        }
    }
}
