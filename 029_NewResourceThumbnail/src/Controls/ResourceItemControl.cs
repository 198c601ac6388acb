/*
 * A content control whose template supplies a progress bar and an image icon. After the template
 * is applied, both parts are looked up by name and exposed as read-only properties, so code
 * outside the template can update download progress and the icon directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NewResourceThumbnail.Controls
{
    [TemplatePart(Name = "PART_Progress", Type = typeof(System.Windows.Controls.ProgressBar))]
    [TemplatePart(Name = "PART_ResourceIcon", Type = typeof(System.Windows.Controls.Image))]
    class ResourceItemControl : ContentControl
    {
        public ProgressBar DownloadProgressBar { get; private set; }
        public Image ResourceIcon { get; private set; }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Each part is looked up only while its property is still null, so a later template
            // change keeps the first references. A missing part leaves the property null, and a
            // part of another type makes the cast throw.
            if (DownloadProgressBar == null)
            {
                DownloadProgressBar = (ProgressBar)this.Template.FindName("PART_Progress", this);                
            }
            if (ResourceIcon == null)
            {
                ResourceIcon = (Image)this.Template.FindName("PART_ResourceIcon", this);                
            }
        }
    }
}
