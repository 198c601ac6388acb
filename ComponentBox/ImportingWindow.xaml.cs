using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using Model;
using ResourceIO;
using WhiteboardModel;

namespace ComponentBox
{
    /// <summary>
    /// Imports local files into the demo resources (the School store that the demo view lists),
    /// one after another on a worker thread once the window shows, then raises ImportCompleted on
    /// the window's thread and closes.
    /// </summary>
    public partial class ImportingWindow : Window
    {
        private readonly List<FileItemInfo> files;
        private volatile bool cancelled;
        private bool completed;
        private volatile IntPtr handle;

        public event ImportCompletedEventHandler ImportCompleted;

        public ImportingWindow(List<FileItemInfo> files)
        {
            InitializeComponent();
            this.files = files;
            Title = Texts.Get("Importing");
            btnCancel.Content = Texts.Get("Cancel");
            progress.Maximum = files.Count;
            ContentRendered += (sender, e) => new Thread(Import) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The window's handle, readable from any thread; zero until the window is shown.
        /// </summary>
        public IntPtr Handle
        {
            get { return handle; }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            handle = new WindowInteropHelper(this).Handle;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing before the end stops the import after the file in hand.
            cancelled = true;
            e.Cancel = !completed;
            base.OnClosing(e);
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            cancelled = true;
            btnCancel.IsEnabled = false;
        }

        private void Import()
        {
            DialogResultState result = DialogResultState.Success;
            try
            {
                for (int i = 0; i < files.Count && !cancelled; i++)
                {
                    FileItemInfo file = files[i];
                    // FileInfoHelper gives null, or an item without a path, for a file it cannot take.
                    if (file == null || string.IsNullOrEmpty(file.FilePath))
                    {
                        result = DialogResultState.Fail;
                    }
                    else
                    {
                        Dispatcher.Invoke(new Action(() => fileText.Text = Path.GetFileName(file.FilePath)));
                        ResourceIndex index = new ResourceIndex { Title = Path.GetFileNameWithoutExtension(file.FilePath) };
                        index.MakeResourceID();
                        ResourceAccess.ImportResource(file.FilePath, index, ResourceCategory.School, true, null);
                    }
                    int done = i + 1;
                    Dispatcher.Invoke(new Action(() => progress.Value = done));
                }
                if (cancelled)
                {
                    result = DialogResultState.Cancel;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("ImportingWindow.Import Error[{0}]", ex.Message);
                result = DialogResultState.Error;
            }
            Dispatcher.Invoke(new Action(() =>
            {
                completed = true;
                ImportCompletedEventHandler handler = ImportCompleted;
                if (handler != null)
                {
                    handler(this, new ImportCompletedArgs(result));
                }
                Close();
            }));
        }
    }
}
