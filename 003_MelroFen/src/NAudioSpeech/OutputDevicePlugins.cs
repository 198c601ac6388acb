/*
 * MEF exports that NAudioSpeech imports: an output device over WaveOutEvent, and a .wav reader
 * over WaveFileReader.
 */
using System;
using System.ComponentModel.Composition;
using NAudio.Wave;

namespace MelroFen.NAudioSpeech
{
    /// <summary> WaveOut output device (winmm) </summary>
    [Export(typeof(IOutputDevicePlugin))]
    class WaveOutPlugin : IOutputDevicePlugin
    {
        public IWavePlayer CreateDevice(int latency)
        {
            return new WaveOutEvent { DesiredLatency = latency };
        }

        public string Name
        {
            get { return "WaveOut"; }
        }

        public bool IsAvailable
        {
            get
            {
                // Available when at least one WaveOut device exists; any exception from the query
                // counts as unavailable.
                try { return WaveOut.DeviceCount > 0; }
                catch (Exception) { return false; }  // no winmm, e.g. under Mono
            }
        }

        public int Priority
        {
            // A fixed priority of 1; NAudioSpeech plays through the available plugin with the
            // highest value.
            get { return 1; }
        }
    }

    /// <summary> Represent a WAV input plugin </summary>
    [Export(typeof(IInputFileFormatPlugin))]
    class WaveInputFilePlugin : IInputFileFormatPlugin
    {
        public string Name
        {
            get { return "WAV File"; }
        }

        public string Extension
        {
            get { return ".wav"; }
        }

        public WaveStream CreateWaveStream(string fileName)
        {
            return new WaveFileReader(fileName);
        }
    }
}
