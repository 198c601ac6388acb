using System;
using System.Diagnostics;
using System.IO;
using ComponentBase;
using ComponentInterface;

namespace MediaPortControl.UILibrary
{
    /// <summary>
    /// A third-party program on the page: a pop button that starts the group's source file.
    /// </summary>
    public class Process3rdControl : BaseControl
    {
        public Process3rdControl(IControlCreator creator)
            : base(creator)
        {
        }

        public void CreatePopButton(Process3rdInfo info, StyleCollection styles, ViewIconType iconType)
        {
            PopButton button = new PopButton(info, styles, iconType);
            button.Click += (s, e) =>
            {
                string file = info.GetMediaPath(info.Source);
                try
                {
                    if (File.Exists(file))
                    {
                        Process.Start(file);
                    }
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
