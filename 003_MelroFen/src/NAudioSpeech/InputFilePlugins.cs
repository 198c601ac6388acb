/*
 * Exposes MP3 reading as a MEF export of IInputFileFormatPlugin. The plugin reports a display name
 * and the ".mp3" extension, and CreateWaveStream opens the named file with NAudio's Mp3FileReader,
 * so any importer of the interface can discover it through the Export attribute.
 */
using System.ComponentModel.Composition;
using NAudio.Wave;
using System.IO;

namespace MelroFen.NAudioSpeech
{
    /// <summary> Represent a MP3 input plugin </summary>
    [Export(typeof(IInputFileFormatPlugin))]
    class Mp3InputFilePlugin : IInputFileFormatPlugin
    {
        #region IInputFileFormatPlugin Members

        public string Name
        {
            get { return "MP3 File"; }
        }

        public string Extension
        {
            get { return ".mp3"; }
        }

        public WaveStream CreateWaveStream(string fileName)
        {
            return new Mp3FileReader(fileName);
        }

        #endregion
    }

    /// <summary> Interface for input file format plugin </summary>
    public interface IInputFileFormatPlugin
    {
        string Name { get; }
        string Extension { get; }
        WaveStream CreateWaveStream(string fileName);
    }
}
