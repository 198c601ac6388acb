using System;

namespace ComponentBox
{
    /// <summary>
    /// How an import ended: all files in, an exception (Error), some file that could not be
    /// imported (Fail), or stopped by the user (Cancel).
    /// </summary>
    public enum DialogResultState
    {
        Success,
        Error,
        Fail,
        Cancel
    }

    public class ImportCompletedArgs : EventArgs
    {
        public ImportCompletedArgs(DialogResultState result)
        {
            Result = result;
        }

        public DialogResultState Result { get; private set; }
    }

    public delegate void ImportCompletedEventHandler(object sender, ImportCompletedArgs args);
}
