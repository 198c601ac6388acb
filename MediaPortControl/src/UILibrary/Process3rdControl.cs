using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using ComponentBase;
using ComponentInterface;

namespace MediaPortControl.UILibrary
{
    /// <summary>
    /// A third-party program on the page: a pop button that shows an office document in the office preview and
    /// starts any other source file.
    /// </summary>
    public class Process3rdControl : BaseControl
    {
        private static readonly string[] OfficeExts = { ".doc", ".docx", ".ppt", ".pptx", ".pps", ".ppsx", ".xls", ".xlsx", ".pdf", ".txt", ".rtf" };

        public Process3rdControl(IControlCreator creator)
            : base(creator)
        {
        }

        public void CreatePopButton(Process3rdInfo info, StyleCollection styles, ViewIconType iconType)
        {
            PopButton button = new PopButton(info, styles, iconType);
            button.Click += (s, e) =>
            {
                // A virtual-lab program's source is its package, which holds the start file (the title).
                string file = info.Id.Contains("VirLabResource") ? info.GetVirLabResource(info.Source, info.ControlInfos[0].ToString()) : info.GetMediaPath(info.Source);
                if (!File.Exists(file))
                {
                    return;
                }
                if (Array.IndexOf(OfficeExts, Path.GetExtension(file).ToLower()) >= 0)
                {
                    new WindowOfficePreview(file) { Owner = GetParentObject<Window>(this, "EBookWin") }.ShowDialog();
                    return;
                }
                try
                {
                    Process.Start(file);
                }
                catch (Exception)
                {
                    // No program for this file type: the shell's "Open with" dialog.
                    Process.Start("rundll32.exe", string.Format("shell32,OpenAs_RunDLL {0}", file));
                }
            };
            Content = button;
        }
    }
}
