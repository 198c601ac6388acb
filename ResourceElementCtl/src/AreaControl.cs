using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using ResourceElementCtl.Interface;

namespace ResourceElementCtl
{
    /// <summary>
    /// A hot area on a card: its outline (HotAreaPathData, a Geometry in XAML), its text and notes,
    /// and the audio of its first and second language. A click plays the first-language audio.
    /// </summary>
    public class AreaControl : ContentControl
    {
        private MediaPlayer mPlayer;

        public string HotAreaPathData { get; set; }
        public int Num { get; set; }
        public bool IsSelected { get; set; }
        public bool IsGroup { get; set; }
        public Guid ID { get; set; }
        public Guid ParentID { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<string> TextDataCollection { get; } = new List<string>();
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<string> NoteDataCollection { get; } = new List<string>();
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<AudioInfo> FirstLanguageAudioInfoCollection { get; } = new List<AudioInfo>();
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<AudioInfo> SecondLanguageAudioInfoCollection { get; } = new List<AudioInfo>();

        /// <summary>
        /// Draws the outline and points the audio at the card folder, where the package keeps it.
        /// </summary>
        public void Load(string cardDir)
        {
            foreach (AudioInfo audio in FirstLanguageAudioInfoCollection.Concat(SecondLanguageAudioInfoCollection))
                audio.FilePath = System.IO.Path.Combine(cardDir, System.IO.Path.GetFileName(audio.FilePath));
            if (!string.IsNullOrEmpty(HotAreaPathData))
            {
                // The outline is in page coordinates, while the control sits at the outline's
                // top-left corner.
                Geometry area = (Geometry)XamlReader.Parse(HotAreaPathData);
                Content = new Path { Data = area, Fill = Brushes.Transparent, Stroke = Brushes.Red,
                    RenderTransform = new TranslateTransform(-area.Bounds.X, -area.Bounds.Y) };
            }
            mPlayer = new MediaPlayer();
            MouseLeftButtonUp += (s, e) =>
            {
                AudioInfo audio = FirstLanguageAudioInfoCollection.FirstOrDefault();
                if (audio != null && System.IO.File.Exists(audio.FilePath))
                {
                    mPlayer.Open(new Uri(audio.FilePath));
                    mPlayer.Play();
                }
            };
        }
    }
}
