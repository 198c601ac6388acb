/*
 * Drives the main window's blocking overlay during long work such as saving, uploading or opening
 * resource packages. It switches between a determinate bar (ProgressCtrl) and a waiting indicator
 * (WaitingCtrl), with status text in txtProgressInfo. A Start method sets the total
 * (_MaxProgressValue) and Remaining, later Reflesh calls pass what is left, and the bar shows
 * total minus remaining; Hide or HideProgress collapse everything. The cover and progress grids
 * belong to MainWinElements, whose fields must be set before any of this runs. Most updates go
 * through Dispatcher.Invoke at Render priority, which waits for the update and runs it inline when
 * already on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace WhiteboardModel
{
    /// <summary>
    /// ProgressBarControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressBarControl : UserControl
    {
        public ProgressBarControl()
        {
            this.InitializeComponent();
            Loaded += ProgressBarControl_Loaded;
        }

        /// <summary>
        /// The total the bar counts up to. StartSave, StartOpen and StartAutoOpenResourcePackage
        /// set it to 100 when they are given a non-positive total.
        /// </summary>
        private double _MaxProgressValue
        {
            get;
            set;
        }

        /// <summary>
        /// Amount still to do. The bar shows _MaxProgressValue minus this value, and the status
        /// text shows both as whole numbers.
        /// </summary>
        public double Remaining
        {
            get;
            set;
        }

        private DispatcherTimer ProgressTimer
        {
            get;
            set;
        }

        /// <summary>
        /// 显示进度条
        /// </summary>
        private void ShowProgress()
        {
            // Swaps the waiting indicator for the bar and shows the cover and progress grids,
            // using the main window's dispatcher rather than this control's.
            MainWinElements.Instance.MainWindow.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, (System.Action)delegate()
            {
                WaitingCtrl.Visibility = System.Windows.Visibility.Collapsed;
                ProgressCtrl.Visibility = System.Windows.Visibility.Visible;
                MainWinElements.Instance.ConverGrid.Visibility = System.Windows.Visibility.Visible;
                MainWinElements.Instance.ProgressGrid.Visibility = System.Windows.Visibility.Visible;
            });

        }

        /// <summary>
        /// 隐藏进度条
        /// </summary>
        public void HideProgress()
        {
            // Reaches the same end state as Hide, but is marshalled to the UI thread so it can be
            // called from a worker thread.
            MainWinElements.Instance.MainWindow.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, (System.Action)delegate()
             {
                 RefleshProgressInfo(string.Empty);
                 MainWinElements.Instance.ConverGrid.Visibility = System.Windows.Visibility.Collapsed;
                 MainWinElements.Instance.ProgressGrid.Visibility = System.Windows.Visibility.Collapsed;
                 ProgressCtrl.Visibility = System.Windows.Visibility.Collapsed;
                 WaitingCtrl.Visibility = System.Windows.Visibility.Collapsed;
             });

        }

        /// <summary>
        /// Sets visibility directly, so it must run on the UI thread; MainWinElements.HideProgress
        /// calls it from inside a dispatched delegate.
        /// </summary>
        public void Hide()
        {
            MainWinElements.Instance.ConverGrid.Visibility = System.Windows.Visibility.Collapsed;
            MainWinElements.Instance.ProgressGrid.Visibility = System.Windows.Visibility.Collapsed;
            ProgressCtrl.Visibility = System.Windows.Visibility.Collapsed;
            WaitingCtrl.Visibility = System.Windows.Visibility.Collapsed;
            RefleshProgressInfo(string.Empty);
        }
        /// <summary>
        /// 开始保存白板资源
        /// </summary>
        /// <param name="maxProgressValue">总的进度值</param>
        public void StartSave(double maxProgressValue)
        {
            // A positive total starts the bar at 0 and shows the saving text. A zero or negative
            // total leaves the amount unknown, so the bar is set to 99 of 100, almost full. In
            // both cases ShowProgress then reveals the bar.
            if (maxProgressValue > 0)
            {
                this.ProgressCtrl.Value = 0;
                Remaining = maxProgressValue;
                this._MaxProgressValue = maxProgressValue;
                this.Dispatcher.Invoke(DispatcherPriority.Render, (Action)delegate()
                {
                    this.ProgressCtrl.Maximum = this._MaxProgressValue;
                });
                // The text is shown as fetched here; RefleshSaveProgress later passes the same
                // text through string.Format with the total and the remaining amount.
                string savingRes = GlobalVariables.GetResourceByConfig("MessageBoxTip", "saving").ToString();
                RefleshProgressInfo(savingRes);
            }
            else
            {
                this._MaxProgressValue = 100;
                Remaining = 0;

                this.Dispatcher.Invoke(DispatcherPriority.Render, (Action)delegate()
               {
                   this.ProgressCtrl.Maximum = this._MaxProgressValue;
               });
                RefleshProgressBar(_MaxProgressValue - 1);
            }
            ShowProgress();
        }

        public void StartUpload(double maxProgressValue)
        {
            // A non-positive total leaves the previous total, Remaining and bar value untouched,
            // and only shows the bar.
            if (maxProgressValue > 0)
            {
                this.ProgressCtrl.Value = 0;
                Remaining = maxProgressValue;
                this._MaxProgressValue = maxProgressValue;
                this.Dispatcher.Invoke(DispatcherPriority.Render, (Action)delegate()
                {
                    this.ProgressCtrl.Maximum = this._MaxProgressValue;
                });
            }
            ShowProgress();
        }

        /// <summary>
        /// 开始打开资源等待
        /// </summary>
        public void StartOpenWaiting()
        {
            // Shows the waiting indicator instead of the bar and makes this control and both
            // overlay grids visible.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, (System.Action)delegate()
            {
                this.Visibility = Visibility.Visible;
                ProgressCtrl.Visibility = System.Windows.Visibility.Collapsed;

                WaitingCtrl.Visibility = System.Windows.Visibility.Visible;
                // Clears any text left over from an earlier operation.
                RefleshProgressInfo("");
                MainWinElements.Instance.ConverGrid.Visibility = System.Windows.Visibility.Visible;
                MainWinElements.Instance.ProgressGrid.Visibility = System.Windows.Visibility.Visible;
            });
        }

        /// <summary>
        ///打开资源包
        /// </summary>
        /// <param name="maxProgressValue">总的进度值</param>
        public void StartOpen(double maxProgressValue)
        {
            // Neither branch shows the cover or the progress grid, so the overlay is visible only
            // if an earlier call, such as StartOpenWaiting, already showed it.
            if (maxProgressValue > 0)
            {
                Remaining = maxProgressValue;
                this._MaxProgressValue = maxProgressValue;
                this.Dispatcher.Invoke(DispatcherPriority.Render, (Action)delegate()
                {
                    this.ProgressCtrl.Value = 0;
                    this.ProgressCtrl.Maximum = this._MaxProgressValue;
                });

                string openingRes = GlobalVariables.GetResourceByConfig("MessageBoxTip", "isOpeningPage").ToString();
                // Placeholder {0} gets the total and {1} the remaining amount, both truncated to
                // int. At the start both are equal, so a total of 12.7 gives "12" and "12".
                string info = string.Format(openingRes, ((int)this._MaxProgressValue).ToString(), ((int)this.Remaining).ToString());
                RefleshProgressInfo(info);

                this.Dispatcher.Invoke(DispatcherPriority.Render, (Action)delegate()
                {
                    ProgressCtrl.Visibility = System.Windows.Visibility.Visible;
                    WaitingCtrl.Visibility = System.Windows.Visibility.Collapsed;
                });
            }
            else
            {
                // Unknown total: the bar is set to 99 of 100 as in StartSave, and which indicator
                // is visible does not change.
                this._MaxProgressValue = 100;
                Remaining = 0;

                this.Dispatcher.Invoke(DispatcherPriority.Render, (Action)delegate()
                {
                    this.ProgressCtrl.Maximum = this._MaxProgressValue;
                });
                RefleshProgressBar(_MaxProgressValue - 1);
            }
        }

        public void StartAutoOpenResourcePackageWaiting()
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, (System.Action)delegate()
            {
                ProgressCtrl.Visibility = System.Windows.Visibility.Collapsed;

                WaitingCtrl.Visibility = System.Windows.Visibility.Visible;
                RefleshProgressInfo("");
                MainWinElements.Instance.ConverGrid.Visibility = System.Windows.Visibility.Visible;
                MainWinElements.Instance.ProgressGrid.Visibility = System.Windows.Visibility.Visible;
            });
        }

        /// <summary>
        /// 显示等待信息
        /// </summary>
        /// <param name="msg">等待提示文字</param>
        public void ShowWaiting(string msg)
        {
            // Unlike StartAutoOpenResourcePackageWaiting, this also makes the control itself
            // visible, along with the message.
            this.Dispatcher.Invoke(DispatcherPriority.Render, (Action)delegate()
            {
                MainWinElements.Instance.ConverGrid.Visibility = System.Windows.Visibility.Visible;
                MainWinElements.Instance.ProgressGrid.Visibility = System.Windows.Visibility.Visible;
                ProgressCtrl.Visibility = System.Windows.Visibility.Collapsed;
                WaitingCtrl.Visibility = System.Windows.Visibility.Visible;
                RefleshProgressInfo(msg);
                this.Visibility = System.Windows.Visibility.Visible;
            });

        }

        public void StartAutoOpenResourcePackage(double maxProgressValue)
        {
            if (maxProgressValue > 0)
            {
                // Remaining and the total are set inside the delegate; Invoke waits for the
                // delegate to finish, so the Format call below already sees the new values.
                this.Dispatcher.Invoke(DispatcherPriority.Render, (Action)delegate()
                {
                    this.ProgressCtrl.Value = 0;
                    Remaining = maxProgressValue;
                    this._MaxProgressValue = maxProgressValue;
                    this.ProgressCtrl.Maximum = this._MaxProgressValue;
                   
                });
                string openingRes = GlobalVariables.GetResourceByConfig("MessageBoxTip", "isOpeningPage").ToString();
                string info = string.Format(openingRes, ((int)this._MaxProgressValue).ToString(), ((int)this.Remaining).ToString());
                RefleshProgressInfo(info);
            }
            else
            {
                this._MaxProgressValue = 100;
                Remaining = 0;

                this.Dispatcher.Invoke(DispatcherPriority.Render, (Action)delegate()
                {
                    this.ProgressCtrl.Maximum = this._MaxProgressValue;
                });
                RefleshProgressBar(_MaxProgressValue - 1);
            }
            // Runs after both branches, so this method shows the overlay itself, unlike StartOpen.
            ShowProgress();
        }
        /// <summary>
        /// 刷新进度文字
        /// </summary>
        /// <param name="message"></param>
        private void RefleshProgressInfo(string message)
        {
            try
            {
                // Invoke rethrows an exception raised inside the delegate, so a failed text update
                // is logged here instead of reaching the caller.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, (System.Action)delegate()
                {
                    this.txtProgressInfo.Text = message;
                });
            }
            catch (Exception ex)
            {
                Logger.Log.Error("RefleshProgressInfo出错.Error[{0}].", ex.Message);
            }
        }
        /// <summary>
        /// 刷新进度条
        /// </summary>
        /// <param name="value"></param>
        private void RefleshProgressBar(double value)
        {

            try
            {
                // The value is written as given; callers compute it as total minus remaining.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, (System.Action)delegate()
                {
                    this.ProgressCtrl.Value = value;
                });
            }
            catch (Exception ex)
            {
                Logger.Log.Error("RefleshProgressBar出错.Error[{0}].", ex.Message);
            }
        }

        /// <summary>
        /// 刷新等待,不显示进度条
        /// </summary>
        /// <param name="msg"></param>
        public void RefleshWaitingProgress(string msg)
        {
            try
            {
                // ShowProgress collapses WaitingCtrl, so the line after it is what leaves the
                // waiting indicator visible.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, (System.Action)delegate()
                {
                    RefleshProgressInfo(msg);
                    ShowProgress();
                    WaitingCtrl.Visibility = System.Windows.Visibility.Visible;

                });
            }
            catch (Exception ex)
            {
                Logger.Log.Error("RefleshSaveProgress90出错.Error[{0}].", ex.Message);
            }
        }
        /// <summary>
        /// 刷新保存的进度值
        /// </summary>
        /// <param name="remaining">剩下的进度值</param>
        public void RefleshSaveProgress(double remaining)
        {
            // With a total of 10, a remaining amount of 4 puts the bar at 6 and formats the text
            // with "10" and "4". A remaining amount of 0 or less puts the bar at 9, one short of
            // full, and leaves the text as it was.
            this.Remaining = remaining;
            if (Remaining > 0)
            {
                RefleshProgressBar(_MaxProgressValue - Remaining);
                string savingRes = GlobalVariables.GetResourceByConfig("MessageBoxTip", "saving").ToString();
                string info = string.Format(savingRes, ((int)this._MaxProgressValue).ToString(), ((int)this.Remaining).ToString());
                RefleshProgressInfo(info);
            }
            else
            {
                RefleshProgressBar(_MaxProgressValue - 1);
            }
        }

        /// <summary>
        /// 刷新打开资源包的进度
        /// </summary>
        /// <param name="remaining">剩下的进度值</param>
        public void RefleshOpenProgress(double remaining)
        {
            // Works like RefleshSaveProgress, except that finishing (remaining 0 or less) fills
            // the bar to the full total instead of stopping one short.
            this.Remaining = remaining;
            if (Remaining > 0)
            {
                RefleshProgressBar(_MaxProgressValue - Remaining);
                string openingRes = GlobalVariables.GetResourceByConfig("MessageBoxTip", "isOpeningPage").ToString();
                string info = string.Format(openingRes, ((int)this._MaxProgressValue).ToString(), ((int)this.Remaining).ToString());
                RefleshProgressInfo(info);
            }
            else
            {
                RefleshProgressBar(_MaxProgressValue);
            }
        }

        /// <summary>
        /// Counterpart of RefleshOpenProgress for the automatic open; it computes the bar value and
        /// the text the same way.
        /// </summary>
        public void RefleshAutoOpenResourcePackage(double remaining)
        {
            this.Remaining = remaining;
            if (Remaining > 0)
            {
                RefleshProgressBar(_MaxProgressValue - Remaining);
                string openingRes = GlobalVariables.GetResourceByConfig("MessageBoxTip", "isOpeningPage").ToString();
                string info = string.Format(openingRes, ((int)this._MaxProgressValue).ToString(), ((int)this.Remaining).ToString());
                RefleshProgressInfo(info);
            }
            else
            {
                RefleshProgressBar(_MaxProgressValue);
            }
        }

        /// <summary>
        /// Writes the bar and the text directly without a dispatcher, so it must be called on the
        /// UI thread; a call from another thread throws, and that exception is caught and logged. A
        /// progress of 0 or less is ignored entirely, including its message.
        /// </summary>
        public void RefleshProgress(double progress, string msg)
        {

            if (progress > 0)
            {
                try
                {
                    this.ProgressCtrl.Value = progress;
                    txtProgressInfo.Text = msg;
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("RefleshProgressBar出错.Error[{0}].", ex.Message);
                }
            }
        }


        private void ProgressBarControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Theme is lower-cased before the comparison, so any casing of the uighur theme
            // switches the text to right-to-left.
            if (Model.ApplicationConfig.Theme.ToLower().Equals("uighur"))
            {
                this.txtProgressInfo.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            MainWinElements.Instance.MainWindow.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, (System.Action)delegate()
                {
                    // The third key selects the font entry for the same message, and the result is
                    // cast straight to FontFamily.
                    txtProgressInfo.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("MessageBoxTip", "isOpeningPage", "font");
                });
        }
    }
}
